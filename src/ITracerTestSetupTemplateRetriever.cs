/*
 * Exposes lists of strings keyed by string and resolves a pair of strings to the FileInfo of a
 * tracer test setup template.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Agilent.B1500.Test.Methods.TracerTest {
    public interface ITracerTestSetupTemplateRetriever {
        IList<KeyValuePair<String, IList<String>>> Maps { get; }

        FileInfo GetFileInfo(KeyValuePair<String, String> key);
    }
}
