/*
 * Holds a stop range and reports it as null when its minimum equals its maximum; Nullify swaps in
 * a newly constructed Range. The explicit interface members take the inherited sync lock, while
 * the public members of the same names read and write the field without it.
 */
namespace Agilent.B1500.Test.Methods.TracerTest
{
    using ServiceInterface;
    using SIM = Agilent.B1500.Instrumentation.Models;

    public class StopCondition<TX, TY> : InstrumentalSetting, IStopCondition<TX, TY>
    {
        private Range<TX, TY> stopRange;

        public StopCondition(SIM.AgB1500A.Primitives.ISetupContext context)
            : base(context)
        {
            stopRange = new Range<TX, TY>();
        }

        #region IStopCondition<TX, TY> Members

        bool IStopCondition<TX, TY>.IsNull
        {
            get
            {
                lock (sync)
                    return IsNullStopRange;
            }
        }

        /// <summary>
        /// Same test as the interface property, but it reads without taking the lock.
        /// </summary>
        public bool IsNull { get { return IsNullStopRange; } }

        Range<TX, TY> IStopCondition<TX, TY>.StopRange
        {
            get
            {
                lock (sync)
                    return stopRange;
            }

            set
            {
                lock (sync)
                    stopRange = value;
            }
        }

        public Range<TX, TY> StopRange { get { return stopRange; } }

        /// <summary>
        /// Replacing the whole range object under the lock means a locked reader sees either the
        /// old range or the new one.
        /// </summary>
        void IStopCondition<TX, TY>.Nullify()
        {
            lock (sync)
                NullifyStopRange();
        }

        public void Nullify()
        {
            NullifyStopRange();
        }

        #endregion

        /// <summary>
        /// Adds nothing to commands, so this setting sends no instrument commands of its own.
        /// </summary>
        protected override void CollectSetting(System.Collections.Generic.List<ICommandCache> commands)
        {
        }

        private bool IsNullStopRange { get { return stopRange.Minimum.Equals(stopRange.Maximum); } }

        private void NullifyStopRange()
        {
            stopRange = new Range<TX, TY>();
        }
    }
}
