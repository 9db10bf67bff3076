// The host's part, as short as it can be: drives the tracer test module from the command line.
using System;
using System.Collections.Generic;
using Agilent.B1500.Test.Methods.TracerTest;

public static class Program
{
    public static int Main(string[] args)
    {
        string command = args.Length > 0 ? args[0] : string.Empty;
        try
        {
            switch (command)
            {
                case "templates" when args.Length == 3: return Templates(args[1], args[2]);
            }
        }
        catch (ArgumentException e)
        {
            Console.Error.WriteLine("error: " + e.Message + (e.InnerException == null ? string.Empty : " " + e.InnerException.Message));
            return 1;
        }
        Console.Error.WriteLine("usage: templates ROOT EXT");
        return 2;
    }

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
