/*
 * Provides the common setting for a staircase spot measurement through a single Mcws command
 * preset to a linear single sweep of one step. That command is the only thing collected for
 * sending, and its cached state alone decides stillness.
 */
namespace Agilent.B1500.Test.Methods.TracerTest
{
    using System.Collections.Generic;
    using AttrTools;
    using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives;
    using Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics;

    public class SmuStaircaseSpotCommonSetting : SmuSpotCommonSetting
    {
        public SmuStaircaseSpotCommonSetting(ISetupContext context) : base(context)
        {
            this.mcws = new Command<Mcws>();
            this.mcws.Buffer.Mode = SweepMode.LinearSingle;
            // One step makes the staircase a single spot point.
            this.mcws.Buffer.NumOfStep = 1;
        }

        protected override void CollectSetting(List<ICommandCache> commands) { commands.Add(this.mcws); }
        protected override bool TestSettingStillness() { return this.mcws.Cached; }

        private Command<Mcws> mcws;
    }
}
