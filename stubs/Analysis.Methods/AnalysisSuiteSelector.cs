// Stand-in for the host's Analysis.Methods.AnalysisSuiteSelector: gives the suite a setup's output
// goes to.
namespace Agilent.B1500.Analysis.Methods
{
    public delegate AnalysisSuite AnalysisSuiteSelector();
}
