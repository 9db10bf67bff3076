// Stand-in for the host's setup of an analysis suite: its title and its vector (graph and list) view.
namespace Agilent.B1500.Analysis.Methods
{
    public class AnalysisSuiteSetup
    {
        private readonly VectorAnalysisSetup vector = new VectorAnalysisSetup();

        public string Title { get; set; }

        public VectorAnalysisSetup Vector { get { return this.vector; } }
    }
}
