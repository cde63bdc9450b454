/*
 * Loads the copied SoC and TAM files into SoC2DConf and checks the values read, then schedules
 * them. Greedy, Annealing and the Schedule class run against the loaded configuration. Each test
 * checks the written schedule, log, register schedule and power trace files, or the voltage,
 * frequency and power rules that the returned tasks keep. Lower-level tests call the free-rect
 * merge of TaskPacking, the core power limit probe and the core power trace rescaler directly. The
 * class joins the "Console" collection because several tests capture Console.Out, which is shared
 * by the whole process.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TDMSLibrary2DSoC;
using Xunit;

namespace TDMSLibrary2DSoC.Tests
{
    [Collection("Console")]
    public class ScheduleTests
    {
        /// <summary>
        /// The same 10 us period is given to the scheduler and to the trace checkers. The number of
        /// lines in soc1.ptotal2D depends on it.
        /// </summary>
        static readonly TimeScale Period = new TimeScale(10, "us");

        static List<Task> RunGreedy(SoC2DConf soc, int enhance, float[] limit, bool produceRegSched = false, bool producePtrace = false, bool intervals = false)
        {
            // 5000000 is the same value the example configuration gives as Binheight. The three
            // optional flags switch on the register schedule, the power trace and the use of
            // per-core power intervals.
            return new Greedy(soc, 5000000, enhance, limit, Period, true, false, true, produceRegSched, producePtrace, intervals, null).StartGreedy();
        }

        static void AssertResultFiles(string dir, List<Task> tasks)
        {
            Assert.NotNull(tasks);
            Assert.Equal(7, tasks.Count);
            // The schedule file must pass the test-file checker with both messages, which shows it
            // is well formed and not merely present.
            Assert.Equal(new[] { "OK", "Proceed:Syntax OK." }, new SyntaxChecker().CheckTestsFromFile(Path.Combine(dir, "soc1_Grd.r2d")));
            Assert.True(File.Exists(Path.Combine(dir, "soc1_Grd2D.tex")));
            Assert.True(File.Exists(Path.Combine(dir, "timescale.txt")));
            string log = File.ReadAllText(Path.Combine(dir, "soc1_Grd2D.log"));
            Assert.Contains("Number of constraint-oriented errors: 0", log);
            // Both log lines are needed: the count of constraint errors and the absence of a
            // failed "No Errors" line.
            Assert.DoesNotContain("No Errors: False", log);
        }

        [Fact]
        public void LoadSoCAndTAM()
        {
            string dir = Data.Copy();
            SoC2DConf soc = Data.Load(dir, "", Data.NoThermal);
            Assert.Equal(new[] { 1, 2 }, soc.I);
            Assert.Equal(new[] { 1, 2, 3, 4 }, soc.C);
            // Ids start at 1 while the arrays below are indexed from 0, so Fmax[1, 0] is island 2
            // at V1. Island 2, which holds only C4, has an Fmax of 0 at V2.
            Assert.Equal(new[] { 1, 1, 1, 2 }, soc.CoresPerIsland);
            Assert.Equal(new float[] { 100, 50 }, soc.FQ);
            Assert.Equal(0, soc.Fmax[1, 1]);
            Assert.Equal(100, soc.Fmax[1, 0]);
            Assert.Equal(1000, soc.TperCperFperV[1, 1, 2]);
            Assert.Equal(180000, soc.PperCperFperV[1, 0, 0]);
            Assert.Equal(30000, soc.spower[0, 1]);
            Assert.Equal(new[] { 1, 1, 2, 2 }, soc.Bus);
            Assert.Equal(2, soc.BusNum);
            Assert.Equal(100, soc.ATEF);
            Assert.Equal(new float[] { 900000, 400000 }, soc.Plimit);
            Assert.Equal(new float[] { 70000, 70000, 120000, 20000 }, soc.LoadPerCore);
            // LoadPerBus adds up LoadPerCore by Bus {1,1,2,2}: B1 gets 70000 + 70000 = 140000 and
            // B2 gets 120000 + 20000 = 140000.
            Assert.Equal(new float[] { 140000, 140000 }, soc.LoadPerBus());
        }

        /// <summary>
        /// A tester frequency in KHz, frequencies loaded in KHz, quanta in GHz and a bus list split
        /// by a tab all give quanta and lanes in one unit and one bus per name.
        /// </summary>
        [Fact]
        public void LoadOtherFrequencyUnits()
        {
            string dir = Data.Copy();
            string tam = Path.Combine(dir, "soc1.tam");
            // A tester frequency of 100000 KHz must still load as an ATEF of 100, the same value
            // as the original 100 MHz. A tab inside the bus list must still give two buses.
            Data.Replace(tam, "100 :   MHz", "100000 : KHz");
            Data.Replace(tam, "[ B1 B2 ]", "[ B1\t B2 ]");
            SoC2DConf soc = Data.Load(dir, "", Data.NoThermal);
            Assert.Equal(100, soc.ATEF);
            Assert.Equal(2, soc.BusNum);
            // The last argument is the list of units to load in. With KHz requested, FQ[0] and
            // Fmax[0, 0] are compared to three decimal places.
            soc = new SoC2DConf(Path.Combine(dir, "soc1.soc"), tam, "", Data.NoThermal, true, true, true, true, new[] { "nm", "um", "V", "KHz", "us", "uW", "um^2" });
            Assert.Equal(100, soc.FQ[0], 3);
            Assert.Equal(100, soc.Fmax[0, 0], 3);
            Assert.Equal(100, soc.ATEF);
            Data.Replace(Path.Combine(dir, "soc1.soc"), "(F1) 100 (F2) 50 ]    :   MHz", "(F1) 2 (F2) 1 ]    :   GHz");
            Data.Replace(tam, "100000 : KHz", "4 : GHz");
            soc = Data.Load(dir, "", Data.NoThermal);
            // With GHz in both files, the quanta load as 2 and 1 and the tester frequency loads as
            // 4, all in the same unit.
            Assert.Equal(new float[] { 2, 1 }, soc.FQ);
            Assert.Equal(4, soc.ATEF);
        }

        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        public void GreedySchedule(int enhance)
        {
            string dir = Data.Copy();
            SoC2DConf soc = Data.Load(dir, "", Data.NoThermal);
            List<Task> tasks = RunGreedy(soc, enhance, soc.Plimit);
            AssertResultFiles(dir, tasks);
            // C4 is island 2's only core, and island 2's Fmax at V2 is 0, so no schedule may run
            // C4 at V2, whichever enhance level is used.
            Assert.DoesNotContain(tasks, t => t.core == 4 && t.selectedV == 2);
        }

        /// <summary>
        /// Anneals chip2 (three islands, settling times, per-island budgets) with each SAImpl
        /// (Enhanced 1, Normal 2, Fast 3) and RPImpl (BestAreaFit 0, BottomLeftRule 1), with and
        /// without power intervals. Enhanced packs greedily whatever the RPImpl, Normal through
        /// NormalInsert and Fast through DirectInsert, so these cases take every packing. Each run
        /// must end, print nothing from its power checks and keep each island's budget in the
        /// totals it writes.
        /// </summary>
        [Theory]
        [InlineData(1, 0, false)]
        [InlineData(2, 0, false)]
        [InlineData(3, 1, false)]
        [InlineData(1, 0, true)]
        [InlineData(2, 0, true)]
        [InlineData(3, 1, true)]
        public void AnnealingSchedule(int saImpl, int rpImpl, bool intervals)
        {
            string dir = Data.Copy("chip2");
            SoC2DConf soc = new SoC2DConf(Path.Combine(dir, "chip2.soc"), Path.Combine(dir, "chip2.tam"), "", Data.NoThermal, true, false, true, true, null);
            Annealing annealing = new Annealing(soc, 2, 0.9, 100, 5000000, saImpl, rpImpl, soc.Plimit, new TimeScale(50, "us"),
                true, false, true, false, false, true, intervals, null);
            // The fixed seed makes each annealing run repeat the same moves, so the counts and
            // budgets asserted below are stable from run to run.
            annealing.rnd = new System.Random(1);
            List<Task> tasks = null;
            string output = Data.Printed(() => tasks = annealing.CLStartAnnealing(0));
            // Every printed line must start with one of the expected progress prefixes or be
            // blank, so any other message, such as a power check warning, fails the case.
            Assert.All(output.Split('\n'), l => Assert.Matches(@"^(Lower Bound|\[SA\]|Static Power|------END|There are no available data to run hotspot|\s*$)", l));
            Assert.Equal(10, tasks.Count);
            Assert.Equal("OK", new SyntaxChecker().CheckTestsFromFile(Path.Combine(dir, "chip2_Grd.r2d"))[0]);
            foreach (string line in File.ReadAllLines(Path.Combine(dir, "chip2.ptotal2D")))
            {
                float[] totals = line.Split('\t').Select(v => float.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                // Each ptotal2D line holds one column per island. The value is scaled by 1000000
                // to the limit's unit, and the +1 absorbs float rounding.
                Assert.All(soc.I, i => Assert.True(totals[i - 1] * 1000000 <= soc.Plimit[i - 1] + 1, line));
            }
        }

        /// <summary>
        /// An Fmax below every frequency, or a per-island or chip-wide power limit that no
        /// frequency meets: the first constraint and the packer's probe stop at the last frequency
        /// index and report it.
        /// </summary>
        [Theory]
        [InlineData(false, 2, false)]
        [InlineData(true, 2, false)]
        [InlineData(true, 2, true)]
        [InlineData(true, 1, false)]
        [InlineData(true, 1, true)]
        public void LimitsThatNoFrequencyMeets(bool lowPower, int limits, bool intervals)
        {
            string dir = Data.Copy();
            if (!lowPower)
            {
                // Only island 1's Fmax is lowered to 10, below both quanta (100 and 50), so the
                // frequency case checks island 1's tasks only.
                Data.Replace(Path.Combine(dir, "soc1.soc"), "(I1,V1) 100 (I1,V2) 100", "(I1,V1) 10 (I1,V2) 10");
            }
            SoC2DConf soc = Data.Load(dir, "", Data.NoThermal);
            // With limits set to 2 there is one budget of 1000 per island. With 1 there is a
            // single chip-wide budget of 1000.
            float[] limit = lowPower ? Enumerable.Repeat(1000f, limits).ToArray() : soc.Plimit;
            Schedule sch = new Schedule(soc, 5000000, 0, 0, intervals, limit);
            List<Task> tasks = null;
            int probed = -1;
            string output = Data.Printed(() =>
            {
                tasks = sch.getFirstConstraintFmax(sch.applyTaskID(sch.initTasks()));
                Task task = new Task(0, 1, 0, soc, true);
                probed = new ExtRect(task).testCorePowerLimitFunction(0, task, soc.spower, limit, intervals, true);
            }, 20);
            Assert.Contains(lowPower ? "Cannot hold power limit" : "Cannot hold frequency limit", output);
            Assert.All(tasks.FindAll(t => lowPower || t.island == 1), t => Assert.Equal(soc.F.Length - 1, t.selectedFQ));
            // A new task with no frequency that meets the limit must be placed at the last index,
            // F.Length - 1, and not beyond it.
            Assert.Equal(soc.F.Length - 1, probed);
        }

        /// <summary>
        /// With more than 2000 free rects, two side by side that start together merge into one
        /// wider rect over their common span, and the taller one's rest stays free above it.
        /// </summary>
        [Fact]
        public void MergeFreeRects()
        {
            TaskPacking bin = new TaskPacking(200, 5000000, 100, 2, new int[1, 1], new float[] { 100 }, new float[] { 1 }, new float[1, 1], false, false, false);
            // The 1999 narrow rects at x = 100 only push the count over the 2000 threshold. They
            // do not touch the two rects at y = 10.
            List<ExtRect> free = Enumerable.Range(0, 1999).Select(i => new ExtRect(new UnityEngine.Rect(100, i * 10, 1, 5))).ToList();
            free.Add(new ExtRect(new UnityEngine.Rect(0, 10, 50, 20)));
            free.Add(new ExtRect(new UnityEngine.Rect(50, 10, 50, 40)));
            bin.ReArrangefreeRects(free);
            Assert.Contains(free, f => f.r.Equals(new UnityEngine.Rect(0, 10, 100, 20)));
            Assert.Contains(free, f => f.r.Equals(new UnityEngine.Rect(50, 30, 50, 20)));
            // Both rects start at y = 10, and their common height is 20. They become
            // Rect(0,10,100,20), and the taller one's remaining 20 becomes Rect(50,30,50,20). Two
            // rects are removed and two are added, so the count stays at 2001.
            Assert.Equal(2001, free.Count);
        }

        [Fact]
        public void RegisterSchedule()
        {
            string dir = Data.Copy();
            SoC2DConf soc = Data.Load(dir, "", Data.NoThermal);
            RunGreedy(soc, 0, soc.Plimit, produceRegSched: true);
            string[] lines = File.ReadAllLines(Path.Combine(dir, "soc1_RegSched_soc1.v2d"));
            // The third-last and second-last lines are the last time stamp and the core and
            // voltage active at it.
            Assert.Equal(new[] { "T: 1418", "C2 V2," }, lines.Skip(lines.Length - 3).Take(2));
            Assert.Contains(lines, l => l.StartsWith("T: 0"));
            Assert.Contains(lines, l => l.Contains("C4 V1"));
            Assert.Contains(lines, l => l.StartsWith("Vector  0: "));
        }

        [Fact]
        public void PowerTraceOfSchedule()
        {
            string dir = Data.Copy();
            SoC2DConf soc = Data.Load(dir, "", Data.NoThermal);
            List<Task> tasks = null;
            // Under de-DE a culture-bound writer would put commas in the trace. The checkers below
            // only accept the files if they were written in a culture-neutral form.
            Data.UnderGermanCulture(() => tasks = RunGreedy(soc, 0, soc.Plimit, producePtrace: true));
            float end = tasks.Max(t => t.ET);
            SyntaxChecker sc = new SyntaxChecker();
            List<pMeasurementSet> power = new List<pMeasurementSet>();
            Assert.Equal("OK", sc.checkPtraceSyntax(Path.Combine(dir, "soc1.ptrace"), Period, power)[0]);
            Assert.Equal(4, power.Count);
            string[] totals = File.ReadAllLines(Path.Combine(dir, "soc1.ptotal2D"));
            Assert.Equal("OK", sc.checkPtotalSyntax(totals, Period, new List<pMeasurementSet>())[0]);
            // The expected count is the end time divided by the 10 us period, one less when the
            // end falls exactly on a period boundary. For example, an end of 1418 gives 141 lines,
            // and an end of 1420 gives 142 - 1 = 141.
            Assert.Equal((int)(end / 10) - (end % 10 == 0 ? 1 : 0), totals.Length);
            Assert.True(power.Single(p => p.coreId == "C1").powerSerie[0].y > 0.12f);
        }

        [Fact]
        public void PowerTraceFromCorePowerIntervals()
        {
            string dir = Data.Copy();
            SyntaxChecker sc = new SyntaxChecker();
            Assert.Equal("OK", sc.checkCPtraceSyntaxSimple(Path.Combine(dir, "coreA.cptrace"), new List<pMeasurementSet>())[0]);
            SoC2DConf soc = Data.Load(dir, "", Data.NoThermal);
            List<Task> tasks = RunGreedy(soc, 0, soc.Plimit, producePtrace: true, intervals: true);
            Assert.NotNull(tasks);
            // With intervals on, every task must take its power interval from the cptrace files,
            // 100 here, and timescale.txt must record 100:us.
            Assert.All(tasks, t => Assert.Equal(100, t.P_INTERVAL));
            Assert.Equal("100:us", File.ReadAllLines(Path.Combine(dir, "timescale.txt"))[0]);
            Assert.Equal(new[] { "OK", "Proceed:OK" }, sc.checkPtraceSyntax(Path.Combine(dir, "soc1.ptrace"), new TimeScale(100, "us"), new List<pMeasurementSet>()));
            Assert.Equal("OK", sc.checkPtotalSyntax(File.ReadAllLines(Path.Combine(dir, "soc1.ptotal2D")), new TimeScale(100, "us"), new List<pMeasurementSet>())[0]);

            File.Move(Path.Combine(dir, "coreA.cptrace"), Path.Combine(dir, "coreA.txt"));
            // With coreA's trace renamed, a task for coreA must find no intervals, which leaves
            // the third dimension of Pik empty.
            Assert.Equal(0, new Task(0, 1, 0, soc, true).Pik.GetLength(2));
            File.Move(Path.Combine(dir, "coreA.txt"), Path.Combine(dir, "coreA.cptrace"));
            File.AppendAllText(Path.Combine(dir, "coreA.cptrace"), "0.1\t0.2\t0.3\n");
            string[] result = sc.checkCPtraceSyntaxSimple(Path.Combine(dir, "coreA.cptrace"), new List<pMeasurementSet>());
            Assert.Equal(new[] { "Fail", "Error:Check syntax in .cptrace file (Line 18). " }, result.Take(2));
        }

        [Fact]
        public void RescaleCorePowerTrace()
        {
            string dir = Data.Copy();
            string trace = Path.Combine(dir, "scan.cptrace");
            File.WriteAllLines(trace, new[] { "timescale:10:us", "9 9 9 9", "9 9 9 9 9" });
            SyntaxChecker sc = new SyntaxChecker();
            // The new file is written beside the input as scan_new.cptrace and replaced by each
            // call. The last argument chooses between rescaling by frequency and rescaling by
            // voltage.
            sc.handlecptrace(trace, 1, true);
            string[] byFrequency = File.ReadAllLines(Path.Combine(dir, "scan_new.cptrace"));
            Assert.Equal("timescale:10:us", byFrequency[0]);
            // Input rows of four and five values both come out as the same five-value row.
            Assert.Equal("20\t10\t10\t10\t10", byFrequency[1]);
            Assert.Equal("20\t10\t10\t10\t10", byFrequency[2]);
            Data.UnderGermanCulture(() => sc.handlecptrace(trace, 1, false));
            string[] byVoltage = File.ReadAllLines(Path.Combine(dir, "scan_new.cptrace"));
            // The voltage rescale runs under de-DE but must still write periods and six decimals.
            Assert.StartsWith("6.712810\t9.000000\t11.621901\t6.712810\t", byVoltage[1]);
        }

        [Fact]
        public void ScheduleKeepsVoltageFrequencyAndPowerRules()
        {
            string dir = Data.Copy();
            // Setting C4's F1, V1 time to 0 leaves C4 only F2, so its Fmax must be 50.
            Data.Replace(Path.Combine(dir, "soc1.soc"), "(C4,F1,V1) 200", "(C4,F1,V1) 0");
            SoC2DConf soc = Data.Load(dir, "", Data.NoThermal);
            float[] limit = { 400000, 400000 };
            List<Task> tasks = RunGreedy(soc, 0, limit);
            Assert.NotNull(tasks);
            Task c4 = tasks.Single(t => t.core == 4);
            Assert.Equal(50, c4.Fmax);
            Assert.Equal(400, c4.ET - c4.ST);
            foreach (Task t in tasks)
            {
                Assert.True(t.Fk[t.selectedFQ] <= t.Fmax);
                // These are the tasks already running on the same island when t starts. All of
                // them must share t's voltage.
                List<Task> active = tasks.FindAll(p => p.island == t.island && p.ST <= t.ST && p.ET > t.ST);
                Assert.DoesNotContain(active, p => p.selectedV != t.selectedV);
                // The dynamic power of the running tasks, at each one's frequency and its 1-based
                // voltage, plus the island's static power at t's voltage, must stay within that
                // island's limit.
                Assert.True(active.Sum(p => p.Pk[p.selectedFQ, p.selectedV - 1]) + soc.spower[t.island - 1, t.selectedV - 1] <= limit[t.island - 1]);
            }
        }
    }
}
