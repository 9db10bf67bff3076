// Stand-in for the host's Analysis.Methods.GraphAnalysisSetup: an X axis and any number of Y axes.
using System.Collections.Generic;

namespace Agilent.B1500.Analysis.Methods
{
    public class GraphAnalysisSetup
    {
        private readonly AxisSetup xAxis = new AxisSetup();
        private readonly List<AxisSetup> yAxes = new List<AxisSetup>();

        public bool Enabled { get; set; }

        public AxisSetup XAxis { get { return this.xAxis; } }

        public IList<AxisSetup> YAxes { get { return this.yAxes; } }
    }
}
