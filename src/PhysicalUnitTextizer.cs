/*
 * Turns a physical unit into text with its own ToString, for the generic textizer interface.
 */
namespace Agilent.B1500.Test.Methods.TracerTest
{
	using Agilent.B1500.DataModels;
	using Agilent.B1500.Transport;
	using System.Diagnostics;

	public class PhysicalUnitTextizer : ITextizer<PhysicalUnit>
	{
		public string Textize(PhysicalUnit value)
		{
			Debug.Assert(value != null);
			return value.ToString();
		}
	}
}
