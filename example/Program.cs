// The host's part, as short as it can be: drives the tracer test module from the command line,
// on the simulated instrument behind Setup.GlobalContext.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using Agilent.B1500.Analysis.Methods;
using Agilent.B1500.DataModels;
using Agilent.B1500.Test.Methods.TracerTest;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;
using Agilent.B1500.Transport.ServiceInterface;
using Envelope = Agilent.B1500.Transport.TestSetup;

public static class Program
{
    /// <summary>
    /// Dispatches on the first argument, and each command also needs its exact argument count.
    /// Anything unmatched falls through to the usage text and exit code 2. Argument, I/O and format
    /// errors print one line and give exit code 1. Success gives 0.
    /// </summary>
    public static int Main(string[] args)
    {
        // With no arguments the command is empty, so it matches no case and the usage text is
        // printed.
        string command = args.Length > 0 ? args[0] : string.Empty;
        try
        {
            switch (command)
            {
                case "describe" when args.Length == 1: return Describe();
                case "export" when args.Length == 2: return Export(args[1]);
                // "run FILE" runs one circulation. "run FILE 3" parses 3 with the invariant
                // culture. A non-numeric count throws FormatException, which the catch below turns
                // into exit code 1.
                case "run" when args.Length == 2 || args.Length == 3: return Run(args[1], args.Length == 3 ? int.Parse(args[2], CultureInfo.InvariantCulture) : 1);
                case "templates" when args.Length == 3: return Templates(args[1], args[2]);
            }
        }
        catch (Exception e) when (e is ArgumentException || e is IOException || e is FormatException)
        {
            // The inner exception's message is appended on the same line, so the cause of a
            // wrapped failure is not lost.
            Console.Error.WriteLine("error: " + e.Message + (e.InnerException == null ? string.Empty : " " + e.InnerException.Message));
            return 1;
        }
        Console.Error.WriteLine("usage: describe | export FILE | run FILE [COUNT] | templates ROOT EXT");
        return 2;
    }

    private static int Describe()
    {
        // Prints each catalog entry by index with its description and the pixel size of its
        // profile icon.
        ITracerTestCatalog catalog = new IvTracerTestCatalog();
        for (int i = 0; i < catalog.Count; i++)
        {
            ITracerTestDescriptor test = catalog[i];
            Console.WriteLine(test.Name + ": " + test.Description + " (icon " + test.Profile.Icon.Width + "x" + test.Profile.Icon.Height + ")");
        }
        return 0;
    }

    private static int Export(string file)
    {
        Envelope envelope;
        // Builds a fresh setup from the first catalog entry and exports it into an envelope, which
        // is then saved to the file. The file is created or overwritten.
        new IvTracerTestCatalog()[0].CreateSetup().Export(out envelope);
        using (Stream stream = File.Create(file)) envelope.Save(stream);
        Console.WriteLine("exported " + envelope.Title + " to " + file);
        return 0;
    }

    private static int Run(string file, int count)
    {
        TracerTestSetup setup;
        try
        {
            // Broken XML or a failed package import is reported separately from a well-formed file
            // that holds some other kind of setup. For the latter, ImportSetup gives null and the
            // check below catches it.
            using (Stream stream = File.OpenRead(file)) setup = new IvTracerTestCatalog().ImportSetup(Envelope.Load(stream));
        }
        catch (Exception e) when (e is XmlException || e is PackageImportFailureException)
        {
            Console.Error.WriteLine("error: " + file + " is broken: " + e.Message);
            return 1;
        }
        if (setup == null)
        {
            Console.Error.WriteLine("error: " + file + " is not an I/V trace setup.");
            return 1;
        }
        // The imported setup is cast to the I/V setup here, because its tracer carries the
        // Completed event and the recorder read below.
        IvTracer tracer = ((IvTracerTestSetup)setup).Tracer;
        Exception failure = null;
        // The handler keeps the exception that the completion reports. failure is checked right
        // after Trace returns, so an exception reported there turns the run into exit code 1.
        tracer.Completed += (sender, e) => failure = e.Exception;
        ITracer<double, double> run = tracer;
        // Sets how many circulations the trace repeats before it completes, for example 3 for "run
        // FILE 3".
        run.PresetFiniteCirculation(count);
        run.Trace();
        if (failure != null)
        {
            Console.Error.WriteLine("error: the trace failed: " + failure.Message);
            return 1;
        }
        Console.WriteLine(setup.Profile.Name);
        // Each recorded track holds one array of samples per trace. Each trace is printed as
        // "t.i", followed by the track's key names and then one tab-separated row per sample, with
        // six significant digits.
        for (int t = 0; t < run.Recorder.Count; t++)
        {
            KeyValuePair<TraceTrackKey, ExtendedSample<IQualifiedDouble>[][]> track = run.Recorder.RecallAt(t);
            for (int i = 0; i < track.Value.Length; i++)
            {
                Console.WriteLine("trace " + t + "." + i + ": " + string.Join("\t", track.Key.Keys));
                foreach (ExtendedSample<IQualifiedDouble> sample in track.Value[i])
                {
                    Console.WriteLine("  " + string.Join("\t", Array.ConvertAll(sample.Data, x => x.Value.ToString("G6", CultureInfo.InvariantCulture))));
                }
            }
        }
        // Builds the analysis of the tracked trace and prints its title, its first X and Y axes
        // and the number of rows in its data sink.
        AnalysisSuite suite = setup.QueryTrackedTrace();
        Console.WriteLine("analysis \"" + suite.Setup.Title + "\": " + Axis(suite.Setup.Vector.Graph.XAxis) + " against " + Axis(suite.Setup.Vector.Graph.YAxes[0])
            + ", " + suite.GetDataStream().DataSink.Count + " rows");
        return 0;
    }

    /// <summary>
    /// Formats an axis as name, unit and range to four significant digits, followed by the scale
    /// type. The scale type is the descriptor's class name with "ScaleDescriptor" removed and
    /// lowercased, so a class named LogScaleDescriptor prints as "log".
    /// </summary>
    private static string Axis(AxisSetup axis)
    {
        DatumDescriptor d = axis.Descriptor;
        return d.Name + " [" + d.Unit + "] " + d.Range.Minimum.Value.ToString("G4", CultureInfo.InvariantCulture) + ".." + d.Range.Maximum.Value.ToString("G4", CultureInfo.InvariantCulture)
            + " " + axis.ScaleType.GetType().Name.Replace("ScaleDescriptor", string.Empty).ToLowerInvariant();
    }

    /// <summary>
    /// Lists each template group key, then each template name in that group with the full path the
    /// retriever resolves for that key and name pair.
    /// </summary>
    private static int Templates(string root, string extension)
    {
        TracerTestSetupTemplateRetriever retriever = new TracerTestSetupTemplateRetriever(root, extension);
        foreach (KeyValuePair<string, IList<string>> map in retriever.Maps)
        {
            Console.WriteLine(map.Key);
            foreach (string name in map.Value)
            {
                Console.WriteLine("  " + name + "  " + retriever.GetFileInfo(new KeyValuePair<string, string>(map.Key, name)).FullName);
            }
        }
        return 0;
    }
}
