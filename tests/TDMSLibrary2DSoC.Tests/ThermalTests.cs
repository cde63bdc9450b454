/*
 * Runs the chain from derivation to temperatures against the hotspot files copied into each test
 * folder. Simulate derives with the floorplanner and loads the result. It then scales power and
 * schedules greedily with a power trace. After that it runs each simulator process returned by
 * hotspotConf2D in order and writes the temperature totals. The tests check the floorplan and
 * interconnect files, the trace, steady-state and grid outputs for one or two runs, that
 * temperature rises with the power factor, the readers that feed plots, and the checker for the
 * simulator settings.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using TDMSLibrary2DSoC;
using Xunit;

namespace TDMSLibrary2DSoC.Tests
{
    public class ThermalTests
    {
        static readonly TimeScale Period = new TimeScale(10, "us");

        static string[] Parameters(string runs, string grid)
        {
            // Index 2 "true" makes Data.Derive run the floorplanner. 318.15 K is 45 °C, the
            // starting temperature that the totals are expected to show.
            return new[] { "WIN", "true", "true", "318.15", runs, grid };
        }

        /// <summary>
        /// Derives the SoC with its floorplan, schedules it greedily with a power trace and runs the
        /// thermal simulator stand-in as the caller does.
        /// </summary>
        static SoC2DConf Simulate(string dir, string hotspot, string[] parameters, float powerFactor = 1)
        {
            Data.Derive(dir, hotspot, parameters);
            SoC2DConf soc = Data.Load(dir, hotspot, parameters);
            // The factor is set before scheduling, so the power trace the scheduler writes, and
            // therefore the temperatures, are scaled by it.
            soc.hotspot.setPowerFactor(powerFactor);
            Assert.NotNull(new Greedy(soc, 5000000, 0, soc.Plimit, Period, true, true, true, false, true, false, new string[0]).StartGreedy());
            hotspotConf2D thermal = new hotspotConf2D(soc.SOCfile, hotspot, parameters);
            foreach (ProcessStartInfo info in thermal.InstantTemperatureWFP())
            {
                // The processes must run one after another, and Data.Run throws on any nonzero
                // exit code, so a failed run stops the test before totals are written.
                Data.Run(info);
            }
            thermal.WriteSoCTtotalFile(soc.SOCfile, parameters[3]);
            return soc;
        }

        [Fact]
        public void DeriveWithFloorplan()
        {
            string dir = Data.Copy();
            createSoC cs = Data.Derive(dir, Data.CopyHotspot(dir), Parameters("2", "false"));
            List<cRectangle> blocks = new List<cRectangle>();
            Assert.Equal("OK", new SyntaxChecker().checkFLPSyntax(Path.Combine(dir, "soc1.flp"), blocks)[0]);
            Assert.Equal(new[] { "C1", "C2", "C3", "C4" }, blocks.Select(b => b.core));
            Assert.Equal(new[] { "C1", "C2", "C3", "C4" }, File.ReadAllLines(Path.Combine(dir, "soc1.tempptrace")));
            string[] icd = File.ReadAllLines(Path.Combine(dir, "soc1.icd"));
            Assert.Equal("CORES\tC1\tC2\tC3\tC4", icd[0]);
            cRectangle c1 = blocks[0];
            cRectangle c4 = blocks[3];
            // The .icd header lists C1 to C4. In C1's row, column 4 must hold the horizontal gap
            // from C1's right edge to C4, and column 2 must hold 0 for C2.
            float gap = c4.p.x - (c1.p.x + c1.width);
            Assert.Equal(gap, float.Parse(icd[1].Split('\t')[4], System.Globalization.CultureInfo.InvariantCulture), 6);
            Assert.Equal("0", icd[1].Split('\t')[2]);
            SyntaxChecker sc = new SyntaxChecker();
            sc.checkSoCSyntax(Path.Combine(dir, "soc1.soc"));
            sc.checkTAMSyntax(Path.Combine(dir, "soc1.tam"), Path.Combine(dir, "soc1.soc"));
            Assert.Equal("OK", sc.SCResults.SOCMESSAGES[0]);
            Assert.Equal("OK", sc.SCResults.TAMMESSAGES[0]);
            Assert.Equal(2, cs.Bus.Distinct().Count());
        }

        /// <summary>
        /// Each floorplan method, and the normal one with a core wider than the square root of the
        /// chip's surface.
        /// </summary>
        [Theory]
        [InlineData(createSoC.flpChoice.flpSimple, "300 300")]
        [InlineData(createSoC.flpChoice.flpDirect, "300 300")]
        [InlineData(createSoC.flpChoice.flpNormal, "300 300")]
        [InlineData(createSoC.flpChoice.flpNormal, "3000 30")]
        public void FloorplanMethods(createSoC.flpChoice method, string geometry)
        {
            string dir = Data.Copy();
            // "3000 30" makes coreC a strip wider than the square root of the chip's surface,
            // which the normal method must still place.
            Data.Replace(Path.Combine(dir, "coreC.cdf"), "0 0 300 300", "0 0 " + geometry);
            string soc = Path.Combine(dir, "soc1.soc");
            createSoC cs = new createSoC();
            cs.CoreDataFiles = Data.CoreFiles(dir);
            IP2DSoC data = cs.Derive2DIPSoCWFP(soc, Path.Combine(dir, "soc1.init2D"), Data.CopyHotspot(dir), Parameters("2", "false"));
            Data.Run(data.StartInfo);
            // Only flpNormal places cores itself. The other methods read the positions the
            // floorplanner wrote to soc1.flp.
            List<IPCORE> cores = method == createSoC.flpChoice.flpNormal ? data.AllCores : cs.getCoresFromFlpWFP(data.AllCores, Path.Combine(dir, "soc1.flp"));
            Assert.True(System.Threading.Tasks.Task.Run(() => cs.create2DFloorplanWFP(data.NumIsland, cores, data.AllCores.Count, soc, method)).Wait(60000));
            string[] names = File.ReadAllLines(Path.Combine(dir, "soc1.tempptrace"));
            Assert.Equal(new[] { "C1", "C2", "C3", "C4" }, names.Take(4));
            // The .icd file has one more line than the trace names, for its header row.
            Assert.Equal(names.Length + 1, File.ReadAllLines(Path.Combine(dir, "soc1.icd")).Length);
            // soc1_floorplan.flp must exist for flpNormal and must not exist for the other
            // methods.
            Assert.Equal(method == createSoC.flpChoice.flpNormal, File.Exists(Path.Combine(dir, "soc1_floorplan.flp")));
        }

        [Theory]
        [InlineData("1", "false", "soc1_onerun.ttrace", "soc1.fsteady", null)]
        [InlineData("2", "false", "soc1_tworuns.ttrace", "soc1.fsteady", null)]
        [InlineData("1", "true", "soc1_onerun.ttrace", "soc1.fsteady", "soc1.grid.fsteady")]
        [InlineData("2", "true", "soc1_tworuns.ttrace", "soc1.fsteady", "soc1.grid.fsteady")]
        public void ThermalSimulationOfSchedule(string runs, string grid, string trace, string steady, string gridSteady)
        {
            string dir = Data.Copy();
            Simulate(dir, Data.CopyHotspot(dir), Parameters(runs, grid));
            SyntaxChecker sc = new SyntaxChecker();
            List<tMeasurementSet> temperatures = new List<tMeasurementSet>();
            Assert.Equal("OK", sc.checkTtraceSyntax(Path.Combine(dir, trace), Period, temperatures)[0]);
            Assert.Equal(4, temperatures.Count);
            Dictionary<string, float> blocks = new Dictionary<string, float>();
            Assert.Equal("OK", sc.checkSteadyTSyntax(Path.Combine(dir, steady), 4, blocks)[0]);
            Assert.All(blocks.Values, t => Assert.True(t > 45));
            if (gridSteady != null)
            {
                Dictionary<string, float> cells = new Dictionary<string, float>();
                Assert.Equal("OK", sc.checkGridSteadyTSyntax(Path.Combine(dir, gridSteady), cells)[0]);
                // The grid output must hold 64 cells, and the steady block temperatures must all
                // be above the 45 °C start.
                Assert.Equal(64, cells.Count);
            }
            List<tMeasurementSet> totals = new List<tMeasurementSet>();
            Assert.Equal("OK", sc.checkTtotalSyntax(Path.Combine(dir, "soc1.ttotal2D"), Period, totals)[0]);
            Assert.Equal(new[] { "45.00", "45.00", "45.00" }, File.ReadAllLines(Path.Combine(dir, "soc1.ttotal2D"))[0].Split('\t'));
        }

        [Fact]
        public void TemperaturesRiseWithPower()
        {
            float[] peaks = new float[2];
            for (int i = 0; i < 2; i++)
            {
                string dir = Data.Copy();
                Simulate(dir, Data.CopyHotspot(dir), Parameters("1", "false"), i + 1);
                peaks[i] = File.ReadAllLines(Path.Combine(dir, "soc1.ttotal2D")).Max(l => float.Parse(l.Split('\t').Last(), System.Globalization.CultureInfo.InvariantCulture));
            }
            Assert.True(peaks[0] > 45);
            // The second run doubles the power, so its rise above 45 must be more than 1.5 times
            // the first. For example, a first peak of 49 requires a second above 51.
            Assert.True(peaks[1] - 45 > 1.5f * (peaks[0] - 45), string.Join(" ", peaks));
        }

        [Fact]
        public void ReadResultsBackForPlots()
        {
            string dir = Data.Copy();
            Simulate(dir, Data.CopyHotspot(dir), Parameters("1", "false"));
            SyntaxChecker sc = new SyntaxChecker();
            List<pMeasurementSet> power = new List<pMeasurementSet>();
            List<pMeasurementSet> powerFP = new List<pMeasurementSet>();
            Assert.Equal("OK", sc.checkPtraceSyntax(Path.Combine(dir, "soc1.ptrace"), Period, power)[0]);
            // The FP readers must find the same number of series as the plain readers in both the
            // power and temperature files.
            Assert.Equal("OK", sc.checkPtraceSyntaxFP(Path.Combine(dir, "soc1.ptrace"), Period, powerFP)[0]);
            Assert.Equal(4, power.Count);
            Assert.Equal(power.Count, powerFP.Count);
            List<tMeasurementSet> temperature = new List<tMeasurementSet>();
            List<tMeasurementSet> temperatureFP = new List<tMeasurementSet>();
            Assert.Equal("OK", sc.checkTtraceSyntax(Path.Combine(dir, "soc1_onerun.ttrace"), Period, temperature)[0]);
            Assert.Equal("OK", sc.checkTtraceSyntaxFP(Path.Combine(dir, "soc1_onerun.ttrace"), Period, temperatureFP)[0]);
            Assert.Equal(4, temperature.Count);
            Assert.Equal(temperature.Count, temperatureFP.Count);

            List<cRectangle> floorplan = new List<cRectangle>();
            Assert.Equal("OK", sc.checkFLPSyntax(Path.Combine(dir, "soc1.flp"), floorplan)[0]);
            string r2d = Path.Combine(dir, "soc1_Grd.r2d");
            Assert.Equal("OK", sc.CheckTestsFromFile(r2d)[0]);
            List<cRectangle> schedule = File.ReadAllLines(r2d).Where(l => l.StartsWith("I")).Select(sc.checkScheduleLinesSyntax).ToList();

            Assert.Equal(7, IP2DSoCData.GetData(schedule).Count);
            List<cMeasurement> cores = IP2DSoCData.GetCoreDataAndIsland(floorplan, new[] { "I1", "I1", "I1", "I2" });
            // Each core's island comes from the list given in core order, so C1 to C3 are detected
            // in island 1 and C4 in island 2.
            Assert.Equal(new[] { 1, 1, 1, 2 }, cores.OrderBy(c => c.core.core).Select(c => c.DetectorId));
            List<pMeasurement> points = IP2DSoCData.GetPowerData(1, power[0].powerSerie);
            Assert.Equal(power[0].powerSerie.Count, points.Count);
            List<tMeasurementSet> sets = IP2DSoCData.GetThermalDataSet(temperature.Select(t => t.thermalSerie).ToList());
            Assert.Equal(temperature.Count, sets.Count);
        }

        [Fact]
        public void ThermalSimulatorSettings()
        {
            string dir = Data.Copy();
            string hotspot = Data.CopyHotspot(dir);
            Data.Derive(dir, hotspot, Parameters("2", "false"));
            string soc = Path.Combine(dir, "soc1.soc");
            // A trace holding only core names is enough for the settings check, which is given a
            // path to it.
            File.WriteAllText(Path.Combine(dir, "soc1.ptrace"), "C1\nC2\n");
            SyntaxChecker sc = new SyntaxChecker();
            sc.checkHotspotParameters(soc, true, hotspot, true, "318.15", true, false);
            Assert.Equal(new[] { "HOTSPOT:OK", "Proceed:Syntax OK. " }, sc.SCResults.HOTSPOTMESSAGES);
            // On success, the checker returns the six parameters in the same order that Parameters
            // builds.
            Assert.Equal(new[] { "WIN", "true", "true", "318.15", "2", "false" }, sc.SCResults.HOTSPOTPARAMETERS);

            sc = new SyntaxChecker();
            // The test folder has no simulator executable, so the same check must fail and name
            // the missing executable.
            sc.checkHotspotParameters(soc, true, dir, true, "318.15", true, false);
            Assert.Equal("HOTSPOT:FAIL", sc.SCResults.HOTSPOTMESSAGES[0]);
            Assert.Contains("HotSpotPath:Error:No hotspot executable.", sc.SCResults.HOTSPOTMESSAGES);
        }
    }
}
