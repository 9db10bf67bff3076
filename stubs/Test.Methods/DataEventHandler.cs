// Stand-in for the host's Test.Methods.DataEventHandler: told when a setup's data stream has new
// rows or is sealed.
namespace Agilent.B1500.Test.Methods
{
    public delegate void DataEventHandler(object sender, TestDataStream stream);
}
