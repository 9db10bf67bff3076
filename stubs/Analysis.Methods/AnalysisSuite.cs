// Stand-in for the host's Analysis.Methods.AnalysisSuite: a test result as the host shows it, the
// setup of its graph and list and the data stream they show.
using Agilent.B1500.Test.Methods;

namespace Agilent.B1500.Analysis.Methods
{
    public class AnalysisSuite
    {
        private readonly AnalysisSuiteSetup setup = new AnalysisSuiteSetup();
        private TestDataStream stream;

        public AnalysisSuiteSetup Setup { get { return this.setup; } }

        public void SetDataStream(TestDataStream stream) { this.stream = stream; }

        /// <summary>
        /// The stream last set, or null; the host hands it to TestSetup.Restore with the suite.
        /// </summary>
        public TestDataStream GetDataStream() { return this.stream; }
    }
}
