/*
 * Adapts PhysicalUnit.Parse to the generic parser interface, passing the text through unchanged.
 */
namespace Agilent.B1500.Test.Methods.TracerTest
{
	using Agilent.B1500.DataModels;
	using Agilent.B1500.Transport;

	public class PhysicalUnitParser : IParser<PhysicalUnit>
	{
		public PhysicalUnit Parse(string value)
		{
			return PhysicalUnit.Parse(value);
		}
	}
}
