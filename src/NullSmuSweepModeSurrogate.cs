namespace Agilent.B1500.Test.Methods.TracerTest
{
    /// <summary>
    /// Provides an implementation of <see cref="ISmuSweepModeSurrogate" /> which guarantees there is nothing to do for
    /// any events.
    /// </summary>
    public class NullSmuSweepModeSurrogate : ISmuSweepModeSurrogate
    {
        /// <summary>
        /// Does nothing for the event.
        /// </summary>
        public void ActForSweepModeChange()
        {
        }
    }
}
