// Stand-in for the host's Analysis.Methods.VectorAnalysisSetup: a graph and a list of data columns.
namespace Agilent.B1500.Analysis.Methods
{
    public class VectorAnalysisSetup
    {
        private readonly GraphAnalysisSetup graph = new GraphAnalysisSetup();
        private readonly ListAnalysisSetup list = new ListAnalysisSetup();

        public GraphAnalysisSetup Graph { get { return this.graph; } }

        public ListAnalysisSetup List { get { return this.list; } }
    }
}
