/*
 * Tracer-test specialisation of the shared data module that adds no members of its own.
 */
using Agilent.B1500.InterOpModels;
using Agilent.B1500.Transport;

namespace Agilent.B1500.Test.Methods.TracerTest
{
    public class DataModule : Agilent.B1500.Test.Methods.DataModule
    {
    }
}
