/*
 * Formats only the numeric Value through DoubleTextizer, so any qualification carried by the value
 * does not appear in the text.
 */
namespace Agilent.B1500.Test.Methods.TracerTest
{
	using Agilent.B1500.DataModels;
	using Agilent.B1500.Transport;
	using System.Diagnostics;

	public class QualifiedDoubleValueTextizer : ITextizer<IQualifiedDouble>
	{
		public string Textize(IQualifiedDouble value)
		{
			Debug.Assert(value != null);
			return new DoubleTextizer().Textize(value.Value);
		}
	}
}
