// Stand-in for the host's Analysis.Methods.ListAnalysisSetup: the data columns a list shows, in order.
using System.Collections.ObjectModel;
using Agilent.B1500.DataModels;

namespace Agilent.B1500.Analysis.Methods
{
    public class ListAnalysisSetup : Collection<DatumDescriptor>
    {
    }
}
