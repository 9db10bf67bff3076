/*
 * Parses text with DoubleParser and wraps the number in a new full-scale qualified value.
 */
namespace Agilent.B1500.Test.Methods.TracerTest
{
	using Agilent.B1500.DataModels;
	using Agilent.B1500.Transport;

	public class QualifiedDoubleValueParser : IParser<IQualifiedDouble>
	{
		public IQualifiedDouble Parse(string value)
		{
			return new FullScaleQualifiedDouble(new DoubleParser().Parse(value));
		}
	}
}
