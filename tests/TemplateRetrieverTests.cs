/*
 * Tests how TracerTestSetupTemplateRetriever lists template folders and files under a root by
 * following index.txt files, and how it fails on a missing root. The first test builds a throwaway
 * tree under the temp folder and deletes it afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace Agilent.B1500.Test.Methods.TracerTest.Tests
{
    public class TemplateRetrieverTests
    {
        [Fact]
        public void ListsFoldersAndTemplatesInIndexOrderAndSkipsUnlistedOnes()
        {
            // A unique folder name keeps repeated or parallel runs apart.
            string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(Path.Combine(root, "Diodes"));
            Directory.CreateDirectory(Path.Combine(root, "Transistors"));
            Directory.CreateDirectory(Path.Combine(root, "Unlisted"));
            // The root index lists Transistors before Diodes and leaves out Unlisted, so Unlisted
            // never appears.
            File.WriteAllLines(Path.Combine(root, "index.txt"), new[] { "Transistors", "Diodes" });
            File.WriteAllLines(Path.Combine(root, "Diodes", "index.txt"), new[] { "Zener.xtd", "Forward.xtd", "Diode.1N4148.xtd" });
            // Other.xtd exists but isn't in the Diodes index, so it is skipped.
            foreach (string name in new[] { "Forward.xtd", "Zener.xtd", "Other.xtd", "Diode.1N4148.xtd" }) File.WriteAllText(Path.Combine(root, "Diodes", name), "");
            File.WriteAllText(Path.Combine(root, "Unlisted", "index.txt"), "A.xtd");
            try
            {
                TracerTestSetupTemplateRetriever retriever = new TracerTestSetupTemplateRetriever(root, "xtd");

                // Folders follow index order; Transistors has no index and so no templates.
                Assert.Equal(new[] { "Transistors", "Diodes" }, new[] { retriever.Maps[0].Key, retriever.Maps[1].Key });
                Assert.Empty(retriever.Maps[0].Value);
                // Only the trailing .xtd is dropped, so Diode.1N4148 keeps its inner dot.
                Assert.Equal(new[] { "Zener", "Forward", "Diode.1N4148" }, retriever.Maps[1].Value);
                // GetFileInfo rebuilds root, folder and name plus extension.
                Assert.Equal(Path.Combine(root, "Diodes", "Zener.xtd"), retriever.GetFileInfo(new KeyValuePair<string, string>("Diodes", "Zener")).FullName);
                Assert.True(retriever.GetFileInfo(new KeyValuePair<string, string>("Diodes", "Diode.1N4148")).Exists);
            }
            finally
            {
                // Removes the whole tree even when an assertion fails.
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void AMissingRootIsAnArgumentException()
        {
            // The DirectoryNotFoundException is kept as the inner exception.
            ArgumentException e = Assert.Throws<ArgumentException>(() => new TracerTestSetupTemplateRetriever(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()), "xtd"));
            Assert.IsType<DirectoryNotFoundException>(e.InnerException);
        }
    }
}
