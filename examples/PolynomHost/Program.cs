/*
 * Reads a command word and an optional argument from the command line, then runs exactly one call
 * on a PolynomFuncs instance. A recognised command returns exit code 0, and anything else returns
 * 2 after printing usage to standard error.
 */
using System;
using PolynomEquipment;

namespace PolynomHost
{
    /// <summary>
    /// The host's part: installs the COM activation stand-in, creates PolynomFuncs and calls one
    /// IPolynomFuncs method per command, printing what comes back.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            // Installed before PolynomFuncs is created, so any CLSID or ProgID lookup made by the
            // calls below goes through the hook; a second Install call returns at once.
            ComServers.ComActivation.Install();
            IPolynomFuncs funcs = new PolynomFuncs();
            // A missing command becomes the empty string, which no case matches, so it falls
            // through to the usage branch.
            var command = args.Length > 0 ? args[0] : "";
            var argument = args.Length > 1 ? args[1] : null;

            switch (command)
            {
                case "sync-polynom":
                    funcs.SyncPolynom();
                    Console.WriteLine("SyncPolynom done");
                    return 0;
                case "select":
                    Console.WriteLine("Location: \"{0}\"", funcs.SelectFromPolynom());
                    return 0;
                // The when guards send a command that lacks its argument to the usage branch; for
                // example, "get-object" alone exits with 2.
                case "get-object" when argument != null:
                    // A null object prints the fallback text instead of throwing, through ?. and
                    // ??.
                    Console.WriteLine(funcs.GetBaseObjectByLocation(argument)?.ToString() ?? "No object for this location");
                    return 0;
                case "partlib-export" when argument != null:
                    funcs.PartLibAnalizeExport(argument);
                    Console.WriteLine("PartLibAnalizeExport done");
                    return 0;
                case "sync-partlib" when argument != null:
                    // Debug mode is on only when the third argument is exactly "debug"; any other
                    // third word is ignored.
                    funcs.SyncPartLib(args.Length > 2 && args[2] == "debug", argument);
                    Console.WriteLine("SyncPartLib done");
                    return 0;
                default:
                    Console.Error.WriteLine("Usage: PolynomHost sync-polynom | select | get-object LOCATION | partlib-export DIR | sync-partlib DIR [debug]");
                    return 2;
            }
        }
    }
}
