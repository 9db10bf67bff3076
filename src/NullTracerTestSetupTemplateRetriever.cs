/*
 * Template lookup with no templates: Maps is a fresh empty list per read, and GetFileInfo ignores
 * its key and wraps the common configuration directory path.
 */
namespace Agilent.B1500.Test.Methods.TracerTest
{
	using Agilent.B1500.InterOpModels;
	using System.Collections.Generic;
	using System.IO;

	public class NullTracerTestSetupTemplateRetriever : ITracerTestSetupTemplateRetriever
    {
		public IList<KeyValuePair<string, IList<string>>> Maps
		{
			get
			{
				return new List<KeyValuePair<string, IList<string>>>();
			}
		}
		public FileInfo GetFileInfo(KeyValuePair<string, string> key)
		{
			return new FileInfo(ServiceConfigurationDirectory.GetCommonConfigDirectory());
		}
	}
}
