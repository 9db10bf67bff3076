using Agilent.B1500.DataModels;
using Agilent.B1500.Transport;

namespace Agilent.B1500.Test.Methods.TracerTest
{
	/// <summary>
	/// Turns a descriptor into text by its Name, the reverse of DescriptorNameParser.
	/// </summary>
	public class DescriptorNameTextizer : ITextizer<IDescriptor>
	{
		public string Textize(IDescriptor value)
		{
			return value.Name;
		}
	}
}
