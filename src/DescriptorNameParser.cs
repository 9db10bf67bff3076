using Agilent.B1500.DataModels;
using Agilent.B1500.Transport;

namespace Agilent.B1500.Test.Methods.TracerTest
{
	/// <summary>
	/// Turns text into a descriptor by passing the whole string to the Descriptor constructor.
	/// </summary>
	public class DescriptorNameParser : IParser<IDescriptor>
	{
		public IDescriptor Parse(string value)
		{
			return new Descriptor(value);
		}
	}
}
