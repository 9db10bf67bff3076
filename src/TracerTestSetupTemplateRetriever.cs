/*
 * Builds an ordered catalogue of setup templates from a folder tree. The root's index.txt lists
 * which subfolders appear and in what order, and each subfolder's index.txt does the same for its
 * files. Folders or files without an index line are left out, and a folder with no index file
 * contributes nothing. The catalogue is read once in the constructor, and GetFileInfo turns a
 * folder and template pair back into a file path with the configured extension.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace Agilent.B1500.Test.Methods.TracerTest
{
    public class TracerTestSetupTemplateRetriever : ITracerTestSetupTemplateRetriever
    {
        public const String IndexFileName = "index.txt";


        private readonly DirectoryInfo root;

        private readonly IList<KeyValuePair<String, IList<String>>> maps;

        private readonly String extension;


        public TracerTestSetupTemplateRetriever(String root, String extension)
        {
            try
            {
                this.root = new DirectoryInfo(root);
                this.maps = TracerTestSetupTemplateRetriever.RetrieveMaps(this.root);

                this.extension = Typesafe.ThrowForNull<String>(extension);
            }
            catch (Exception ex)
            {
                // Any failure while reading the tree, or a null extension, surfaces as an
                // ArgumentException that wraps the cause.
                throw new ArgumentException("Retrieval failure of Tracer Test Setup templates.", ex);
            }
        }

        public IList<KeyValuePair<String, IList<String>>> Maps
        {
            get { return this.maps; }
        }


        /// <summary>
        /// The key pairs a folder name with a template name, which the maps hold without its
        /// extension; the configured extension is appended, so dots in the name stay.
        /// </summary>
        public FileInfo GetFileInfo(KeyValuePair<String, String> key)
        {
            // For example, the key (Basic, Id-Vd) with the extension "xml" turns "Id-Vd." into
            // "Id-Vd.xml" under root/Basic.
            return new FileInfo(

                Path.Combine(root.FullName, Path.Combine(key.Key, Path.ChangeExtension(key.Value + ".", extension)))

            );
        }


        private static IList<KeyValuePair<String, IList<String>>> RetrieveMaps(DirectoryInfo directory)
        {
            IList<String> entries = TracerTestSetupTemplateRetriever.ReadIndex(directory);

            DirectoryInfo[] subdirectories = directory.GetDirectories();


            SortedList<Int32, KeyValuePair<String, IList<String>>> keySorted
                = new SortedList<Int32, KeyValuePair<String, IList<String>>>();

            for (Int32 i = 0; i < subdirectories.Length; i++) {

                DirectoryInfo subDirectory = subdirectories[i];

                // A folder's position in the index sets its order, and its name must match a line
                // exactly, including case.
                Int32 index = entries.IndexOf(subDirectory.Name);

                if (index < 0) { continue; }


                keySorted.Add(index, TracerTestSetupTemplateRetriever.RetrieveMap(subDirectory));
            }

            // The values come out in ascending index order, so the index lines [B, A] give B
            // before A.
            return keySorted.Values;
        }

        private static KeyValuePair<String, IList<String>> RetrieveMap(DirectoryInfo directory)
        {
            IList<String> entries = TracerTestSetupTemplateRetriever.ReadIndex(directory);

            FileInfo[] subfiles = directory.GetFiles();


            SortedList<Int32, String> keySorted
                = new SortedList<Int32, String>();

            for (Int32 i = 0; i < subfiles.Length; i++) {

                FileInfo subFile = subfiles[i];

                // Index lines name files with their extension, while the map stores each name
                // without it.
                Int32 index = entries.IndexOf(subFile.Name);

                if (index < 0) { continue; }


                keySorted.Add(index, Path.GetFileNameWithoutExtension(subFile.Name));
            }


            return new KeyValuePair<String, IList<String>>(directory.Name, keySorted.Values);
        }


        private static IList<String> ReadIndex(DirectoryInfo directory)
        {
            IList<String> entries = new List<String>();


            FileInfo indexFile = new FileInfo(Path.Combine(directory.FullName, IndexFileName));

            // With no index file the list stays empty, so nothing in this folder matches.
            if (indexFile.Exists) {

                using (TextReader reader = indexFile.OpenText()) {

                    for (String line = null; (line = reader.ReadLine()) != null; ) {

                        entries.Add(line);
                    }
                }
            }

            return entries;
        }
    }
}
