/*
 * Contract for a setting that appends its instrument commands to a shared command list and returns
 * an int.
 */
using Agilent.B1500.DataModels;
using System.Collections.Generic;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives.ServiceInterface;

namespace Agilent.B1500.Test.Methods.TracerTest
{
    public interface IInstrumentalSetting
    {
        int Collect(List<ICommandCache> commands);
    }
}
