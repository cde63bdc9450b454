/*
 * A command-line front end that chooses its job by the extension of the first argument. A .c2d
 * configuration goes to Schedule. Any other file is taken as a setup file and goes to Derive, with
 * the remaining arguments as core data files. Both jobs run SyntaxChecker checks first and return
 * exit code 1 at the first check that Failed reports. Main records last-write times in the first
 * argument's folder before the job and, on success, lists the files that changed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using TDMSLibrary2DSoC;

namespace TDMSExample
{
    /// <summary>
    /// The caller's part: derives a SoC from a setup file, or schedules the tests of a SoC as a
    /// scheduler configuration says.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Usage: 2DTDMConsole.exe setup.init2D (core.cdf ... | Default), or 2DTDMConsole.exe
        /// config.c2d. Returns 1 when a check fails.
        /// </summary>
        public static int Main(string[] args)
        {
            // Without arguments there is nothing to decide on, so the usage line is printed and
            // the run counts as failed.
            if (args.Length == 0)
            {
                Console.WriteLine("Usage: 2DTDMConsole.exe setup.init2D (core.cdf ... | Default) | config.c2d");
                return 1;
            }
            // Made absolute so GetDirectoryName yields a real folder even for a bare name like
            // soc1.c2d.
            string file = Path.GetFullPath(args[0]);
            string folder = Path.GetDirectoryName(file);
            // Snapshot of the folder's top level only, keyed by full path; files written into
            // subfolders such as hotspot are never listed afterwards.
            Dictionary<string, DateTime> before = Directory.GetFiles(folder).ToDictionary(f => f, File.GetLastWriteTimeUtc);
            // The comparison is ordinal and case-sensitive, so config.C2D is sent to Derive, not
            // Schedule.
            int result = Path.GetExtension(file) == ".c2d" ? Schedule(file) : Derive(file, args.Skip(1).ToArray());
            if (result == 0)
            {
                Console.WriteLine("Files written:");
                // A file counts as written when it is missing from the snapshot or its UTC write
                // time moved; deleted files are not reported.
                foreach (string written in Directory.GetFiles(folder).Where(f => !before.ContainsKey(f) || before[f] != File.GetLastWriteTimeUtc(f)).OrderBy(f => f))
                {
                    Console.WriteLine("  " + written);
                }
            }
            return result;
        }

        /// <summary>
        /// Prints the messages of a check and tells whether it failed.
        /// </summary>
        static bool Failed(string[] messages)
        {
            // Null entries are dropped before printing; the verdict rests only on the first entry,
            // e.g. "soc1:FAIL" or a bare "FAIL".
            Console.WriteLine(string.Join(Environment.NewLine, messages.Where(m => m != null)));
            return messages[0].EndsWith("FAIL");
        }

        /// <summary>
        /// Checks the setup and core data files, then derives the SoC beside the setup file. A
        /// "hotspot" folder there with the floorplanner lays out the floorplan.
        /// </summary>
        static int Derive(string init2D, string[] names)
        {
            // For dir/soc1.init2D the SoC is written as dir/soc1.soc.
            string soc = Path.ChangeExtension(init2D, ".soc");
            string hotspot = Path.Combine(Path.GetDirectoryName(init2D), "hotspot");
            // Floorplanning is switched on only by the presence of hotfloorplan.exe in the hotspot
            // folder.
            bool floorplan = File.Exists(Path.Combine(hotspot, "hotfloorplan.exe"));
            // Same six-entry layout that the configuration check returns as HOTSPOTPARAMETERS;
            // only the third entry varies, carrying the floorplan flag as "true" or "false".
            string[] parameters = { "WIN", "false", floorplan.ToString().ToLower(), "318.15", "2", "false" };
            // A lone "Default" argument means no core file is checked, and CoreDataFiles receives
            // the literal {"Default"}; otherwise the names are made absolute, checked and handed
            // over.
            bool defaults = names.Length == 1 && names[0] == "Default";
            createSoC cs = new createSoC();
            string[] coreFiles = defaults ? new string[0] : names.Select(Path.GetFullPath).ToArray();
            cs.CoreDataFiles = defaults ? names : coreFiles;

            SyntaxChecker sc = new SyntaxChecker();
            sc.checkInit2DSyntax(init2D, soc);
            if (Failed(sc.SCResults.INITMESSAGES))
            {
                return 1;
            }
            // The frequency check follows the setup check on the same checker, the order the tests
            // also use.
            sc.checkFrequencyCombatibility(cs);
            if (Failed(sc.SCResults.FREQCOMPMESSAGES))
            {
                return 1;
            }
            // Each check overwrites COREDATAMESSAGES, so the first failing core file stops the
            // run.
            foreach (string cdf in coreFiles)
            {
                sc.checkCoreDataFileSyntax(cdf, soc);
                if (Failed(sc.SCResults.COREDATAMESSAGES))
                {
                    return 1;
                }
            }

            IP2DSoC data = cs.Derive2DIPSoCWFP(soc, init2D, hotspot, parameters);
            Console.WriteLine(string.Join(Environment.NewLine, data.COREMESSAGE));
            // No derived cores counts as failure even though every check passed.
            if (data.AllCores.Count == 0)
            {
                return 1;
            }
            if (floorplan)
            {
                // WaitForExit blocks so concludeFloorplanWFP runs only after the floorplanner has
                // finished.
                Process.Start(data.StartInfo).WaitForExit();
            }
            cs.concludeFloorplanWFP(data);
            return 0;
        }

        /// <summary>
        /// Checks the configuration, then schedules its SoC by the method it names and runs the
        /// thermal simulation when it is on.
        /// </summary>
        static int Schedule(string c2d)
        {
            // Relative paths in the configuration, resolved below by GetFullPath, are taken from
            // the configuration's folder, so this must come first.
            Directory.SetCurrentDirectory(Path.GetDirectoryName(c2d));
            SyntaxChecker sc = new SyntaxChecker();
            sc.checkConfigSyntax(c2d, new createSoC());
            if (Failed(sc.SCResults.CONFIGMESSAGES))
            {
                return 1;
            }
            string[] config = sc.SCResults.CONFIG;
            string[] parameters = sc.SCResults.HOTSPOTPARAMETERS;
            // Only the exact string "true" is on; null or any other text is off.
            Func<int, bool> flag = i => config[i] == "true";
            // E.g. "nm,um,V,MHz,us,uW,um^2": units[4] is the time unit printed with the schedule
            // length.
            string[] units = config[25].Split(',');
            bool powerEnable = flag(20);
            bool thermalEnable = flag(18);
            // With config[13] "10" and config[14] "us" this gives TimeScale(10, "us").
            TimeScale timescale = flag(12) ? new TimeScale(int.Parse(config[13]), config[14]) : new TimeScale();
            string hotspot = config[24] == null ? "" : Path.GetFullPath(config[24]);

            SoC2DConf soc = new SoC2DConf(Path.GetFullPath(config[0]), Path.GetFullPath(config[1]), hotspot, parameters, powerEnable, flag(17), flag(12), flag(16), units);
            // A single 0 stays the limit when power is off or no constraint form matches.
            float[] limit = { 0 };
            if (powerEnable && config[21] == "PerIslandFromFile")
            {
                limit = soc.Plimit;
            }
            else if (powerEnable && config[21] != null && config[21].StartsWith("TotalSoC"))
            {
                // "TotalSoC <value>:<unit>", converted to the power unit of the schedule.
                string[] total = config[21].Split(' ')[1].Split(':');
                // For "TotalSoC 5:W", Split gives "5" and "W"; 5 is scaled by the W factor over
                // the factor of baseunits[5], parsed invariantly so "." is the decimal point.
                GetMetricUnit mu = new GetMetricUnit();
                limit = new[] { float.Parse(total[0], System.Globalization.CultureInfo.InvariantCulture) * (float)(mu.unitsByAbrev[total[1].Trim()].c / mu.unitsByAbrev[soc.baseunits[5]].c) };
            }

            List<Task> tasks;
            // Any method other than "SA", including "GRD", takes the greedy branch.
            if (config[2] == "SA")
            {
                tasks = new Annealing(soc, int.Parse(config[5]), double.Parse(config[7], System.Globalization.CultureInfo.InvariantCulture), int.Parse(config[8]), int.Parse(config[10]),
                    int.Parse(config[4]), int.Parse(config[11]), limit, timescale, powerEnable, thermalEnable, flag(16), flag(9), flag(19), flag(12), flag(15), units).CLStartAnnealing(int.Parse(config[6]));
            }
            else
            {
                tasks = new Greedy(soc, int.Parse(config[10]), int.Parse(config[3]), limit, timescale, powerEnable, thermalEnable, flag(16), flag(19), flag(12), flag(15), units).StartGreedy();
            }
            if (tasks == null)
            {
                Console.WriteLine("The schedule could not be written.");
                return 1;
            }
            // Schedule length is the largest end time ET among the tasks.
            Console.WriteLine("Schedule time: " + tasks.Max(t => t.ET) + " " + units[4]);

            if (thermalEnable)
            {
                // Built after the schedule, so that it samples at the period in the timescale.txt
                // that the schedule wrote.
                hotspotConf2D thermal = new hotspotConf2D(soc.SOCfile, hotspot, parameters);
                // "WSL" in the first parameter picks the WSL runs; anything else the Windows ones,
                // each run to completion before the next.
                foreach (ProcessStartInfo info in parameters[0] == "WSL" ? thermal.InstantTemperatureWSL() : thermal.InstantTemperatureWFP())
                {
                    Process.Start(info).WaitForExit();
                }
                thermal.WriteSoCTtotalFile(soc.SOCfile, parameters[3]);
            }
            return 0;
        }
    }
}
