/*
 * Builds one schedule without any search: tasks from Schedule get IDs, are fitted to Fmax,
 * bounded, passed through the second constraint and packed once by getThirdConstraint. That single
 * packing goes to WriteResults, and register scheduling follows when produceRegSched is set.
 * Returns the constrained task list, or null when writing results or register scheduling throws.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace TDMSLibrary2DSoC
{
    public class Greedy
    {
        public SoC2DConf soc;
        public int enhance;
        public int binheight;
        public float[] power_limit;
        public bool power_enable;
        public bool thermal_enable;
        public bool includeSR;
        public bool produceRegSched;
        public bool producePtrace;
        public TimeScale timescale;
        public bool use_power_intervals;

        GetMetricUnit mu = new GetMetricUnit();

        private string[] baseunits = new string[] { "nm", "um", "V", "MHz", "us", "uW", "um^2" };

        public Greedy()
        {

        }

        public Greedy(SoC2DConf soc, int binheight, int enhance, float[] power_limit, TimeScale timescale,
                            bool power_enable, bool thermal_enable, bool includeSR, bool produceRegSched, bool producePtrace, bool use_power_intervals,
                            string[] loadedunits)
        {
            this.soc = soc;
            this.enhance = enhance;
            this.binheight = binheight;
            this.power_limit = power_limit;
            this.timescale = timescale;
            this.power_enable = power_enable;
            this.thermal_enable = thermal_enable;
            this.includeSR = includeSR;
            this.producePtrace = producePtrace;
            this.use_power_intervals = use_power_intervals;
            this.produceRegSched = produceRegSched;

            for (int k = 0; loadedunits != null && k < loadedunits.Length; k++)
            {
                baseunits[k] = loadedunits[k];
            }
        }

        public List<Task> StartGreedy()
        {
            float LB = 0;

            WriteResults wr = new WriteResults();
            // enhance is passed where Annealing passes its algorithm, and the bin algorithm is
            // fixed at 0.
            Schedule sch = new Schedule(soc, binheight, enhance, 0, use_power_intervals, power_limit);
            List<Task> A0 = new List<Task>();
            List<Task> B = sch.applyTaskID(sch.initTasks());
            Stopwatch stw = new Stopwatch();
            string etime = "";
            stw.Start();

            // Exceptions in these constraint steps occur outside the try block and reach the
            // caller.
            A0 = sch.getFirstConstraintFmax(B);
            LB = sch.findLB(A0, soc.I.Length, soc.V.Length);

            int[,] extra0 = sch.getSecondConstraint(A0);
            TaskPacking last_bin = sch.getThirdConstraint(A0, extra0, power_limit, power_enable, includeSR);
            Console.WriteLine(string.Format("{0} {1}", "Lower Bound =", LB));

            // Elapsed time is taken before results are written, so it covers only task preparation
            // and packing.
            etime = String.Format("{0}:ms", stw.Elapsed.TotalMilliseconds);


            try
            {
                wr.store_results(soc, sch, A0, last_bin, extra0, last_bin.bestTime(), etime, LB, timescale,
                                   mu, baseunits, use_power_intervals, producePtrace, power_limit, power_enable);
                // Register scheduling uses A0 in its constrained order, unlike Annealing, which
                // sorts by ET first.
                if (produceRegSched)
                {
                    sch.soc.RegisterVector(sch.soc.FillRegisters(sch.soc.ScheduleRegisters(A0)));//All discrete bins in table
                }
                Console.WriteLine("------END-------");

                return A0;
            }
            catch
            {
                Console.WriteLine("------BROKEN PROCEDURE-------");
                return null;
            }
        }
    }
}
