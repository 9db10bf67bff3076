/*
 * Tracer-test specialisation of the shared code module that adds no members of its own.
 */
using Agilent.B1500.InterOpModels;
using Agilent.B1500.Transport;

namespace Agilent.B1500.Test.Methods.TracerTest
{
    public class CodeModule : Agilent.B1500.Test.Methods.CodeModule
    {
    }
}
