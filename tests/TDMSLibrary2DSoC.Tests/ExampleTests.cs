/*
 * Runs the TDMSExample program in-process on copied example data. Setup places the console
 * executable in a root folder and the data and hotspot files in a run folder beneath it, then
 * calls Main with the setup file and three core data files. Each test then calls Main again with a
 * configuration file and checks the exit code, the paths it printed and the files it wrote.
 * Because Data.Printed swaps the process-wide Console.Out, these classes share the "Console"
 * collection, which xUnit runs without parallelization.
 */
using System;
using System.IO;
using Xunit;

namespace TDMSLibrary2DSoC.Tests
{
    /// <summary>
    /// Tests that capture the console run alone.
    /// </summary>
    [CollectionDefinition("Console", DisableParallelization = true)]
    public class ConsoleCollection
    {
    }

    /// <summary>
    /// Runs the example on a copy of its data, laid out as the README lays it out.
    /// </summary>
    [Collection("Console")]
    public class ExampleTests
    {
        static string Run(int expected, params string[] args)
        {
            int result = 0;
            // Main runs inside Data.Printed, so a call that never returns fails after 60 seconds
            // instead of stalling the run.
            string output = Data.Printed(() => result = TDMSExample.Program.Main(args));
            Assert.Equal(expected, result);
            return output;
        }

        static string Setup()
        {
            string root = Path.Combine(Path.GetTempPath(), "tdms-example-" + Guid.NewGuid().ToString("N"));
            string run = Path.Combine(root, "run");
            Directory.CreateDirectory(run);
            // The executable goes one level above the run folder, while the data files go into run
            // itself.
            File.Copy(Path.Combine(Data.Root, "example", "2DTDMConsole.exe"), Path.Combine(root, "2DTDMConsole.exe"));
            foreach (string file in Directory.GetFiles(Path.Combine(Data.Root, "example", "data")))
            {
                File.Copy(file, Path.Combine(run, Path.GetFileName(file)));
            }
            Data.CopyHotspot(run);
            // Exit code 0 and the printed TAM path show that the setup step wrote soc1.tam, which
            // the configuration runs read.
            string output = Run(0, Path.Combine(run, "soc1.init2D"), Path.Combine(run, "alu.cdf"), Path.Combine(run, "fpu.cdf"), Path.Combine(run, "dma.cdf"));
            Assert.Contains("CDF:IPCORES:OK", output);
            Assert.Contains(Path.Combine(run, "soc1.tam"), output);
            return run;
        }

        [Theory]
        [InlineData("soc1.c2d")]
        [InlineData("soc1-sa.c2d")]
        public void SetupThenConfiguration(string config)
        {
            string run = Setup();
            string output = Run(0, Path.Combine(run, config));
            Assert.Contains("Schedule time: ", output);
            foreach (string written in new[] { "soc1_Grd.r2d", "soc1_Grd2D.tex", "soc1_Grd2D.log", "soc1.ptrace", "soc1.ttotal2D", "soc1_RegSched_soc1.v2d" })
            {
                Assert.Contains(Path.Combine(run, written), output);
            }
            // The thermal run samples at the schedule's PtracePeriod, 10 us, from the first run on.
            Assert.Contains("-sampling_intvl \t1E-05", File.ReadAllText(Path.Combine(run, "hotspot", "hotspot.config")));
        }

        [Fact]
        public void ConfigurationWithAMistake()
        {
            string run = Setup();
            // Emptying Binheight must make Main return 1, report the missing value and write no
            // schedule file.
            Data.Replace(Path.Combine(run, "soc1.c2d"), "Binheight=5000000", "Binheight=");
            Assert.Contains("Binheight:No value.", Run(1, Path.Combine(run, "soc1.c2d")));
            Assert.False(File.Exists(Path.Combine(run, "soc1_Grd.r2d")));
        }
    }
}
