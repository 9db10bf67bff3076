/*
 * Conformance step that does nothing, leaving timing settings as they are.
 */
namespace Agilent.B1500.Test.Methods.TracerTest
{
	public class NullSmuPulseTimingConformity : ISmuPulseTimingConformable
    {
		void ISmuPulseTimingConformable.ConformToConstraints()
		{
		}
	}
}
