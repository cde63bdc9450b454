using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using TDMSLibrary2DSoC;
using Xunit;

namespace TDMSLibrary2DSoC.Tests
{
    /// <summary>
    /// Copies the test inputs to a fresh folder, since the library writes beside its inputs.
    /// </summary>
    static class Data
    {
        public static readonly string[] NoThermal = { "WIN", "false", "false", "318.15", "2", "false" };

        public static string Root
        {
            get
            {
                string dir = AppContext.BaseDirectory;
                while (!File.Exists(Path.Combine(dir, "TDMSLibrary2DSoC.sln")))
                {
                    dir = Path.GetDirectoryName(dir);
                }
                return dir;
            }
        }

        /// <summary>
        /// Copies the files of tests/data, or of the set of inputs in its folder of that name, to a
        /// folder whose name holds a space.
        /// </summary>
        public static string Copy(string set = "")
        {
            string dir = Path.Combine(Path.GetTempPath(), "tdms " + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            foreach (string file in Directory.GetFiles(Path.Combine(Root, "tests", "data", set)))
            {
                File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
            }
            return dir;
        }

        /// <summary>
        /// Copies the thermal simulator stand-in, whose configuration the library rewrites.
        /// </summary>
        public static string CopyHotspot(string dir)
        {
            string hotspot = Path.Combine(dir, "hotspot");
            Directory.CreateDirectory(hotspot);
            foreach (string file in Directory.GetFiles(Path.Combine(Root, "stubs", "hotspot")))
            {
                File.Copy(file, Path.Combine(hotspot, Path.GetFileName(file)));
            }
            return hotspot;
        }

        public static string[] CoreFiles(string dir)
        {
            return new[] { "coreA", "coreB", "coreC" }.Select(c => Path.Combine(dir, c + ".cdf")).ToArray();
        }

        /// <summary>
        /// Derives soc1.soc and soc1.tam from the setup file, running the floorplanner when asked.
        /// </summary>
        public static createSoC Derive(string dir, string hotspot, string[] parameters)
        {
            createSoC cs = new createSoC();
            cs.CoreDataFiles = CoreFiles(dir);
            IP2DSoC data = cs.Derive2DIPSoCWFP(Path.Combine(dir, "soc1.soc"), Path.Combine(dir, "soc1.init2D"), hotspot, parameters);
            if (parameters[2] == "true")
            {
                Run(data.StartInfo);
            }
            cs.concludeFloorplanWFP(data);
            return cs;
        }

        public static void Run(ProcessStartInfo info)
        {
            using (Process process = Process.Start(info))
            {
                process.WaitForExit();
                if (process.ExitCode != 0)
                {
                    throw new InvalidOperationException(info.FileName + " exited with " + process.ExitCode);
                }
            }
        }

        public static SoC2DConf Load(string dir, string hotspot, string[] parameters)
        {
            return new SoC2DConf(Path.Combine(dir, "soc1.soc"), Path.Combine(dir, "soc1.tam"), hotspot, parameters, true, true, true, true, null);
        }

        /// <summary>
        /// Runs the call with the console captured and returns what it printed. A call that has
        /// not ended within the time limit fails the test instead of stalling the run.
        /// </summary>
        public static string Printed(Action call, int seconds = 60)
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                System.Threading.Tasks.Task run = System.Threading.Tasks.Task.Run(call);
                Assert.True(run.Wait(TimeSpan.FromSeconds(seconds)), "Still running after " + seconds + " s.");
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        /// <summary>
        /// Runs the call with de-DE, which writes a comma as the decimal mark, as the current
        /// culture.
        /// </summary>
        public static void UnderGermanCulture(Action call)
        {
            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                call();
            }
            finally
            {
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }
        }

        public static void Replace(string file, string oldText, string newText)
        {
            string text = File.ReadAllText(file);
            if (!text.Contains(oldText))
            {
                throw new ArgumentException(oldText + " is not in " + file);
            }
            File.WriteAllText(file, text.Replace(oldText, newText));
        }
    }
}
