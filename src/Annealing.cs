/*
 * Runs simulated annealing over each task's frequency index to shorten the packed schedule.
 * CLStartAnnealing prepares tasks through Schedule: IDs, the Fmax constraint, a lower bound and
 * the second constraint. It then loops while the temperature falls: computeNext builds a randomly
 * changed copy of the current tasks, clamped to Fmax and the power limits; getThirdConstraint
 * packs it; the copy is adopted through assign when accepted. The whole search repeats rerun + 1
 * times, the best packing of each run is collected, and the fastest one goes to
 * WriteResults.store_results.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace TDMSLibrary2DSoC
{
    public class Annealing
    {
        /// <summary>
        /// Supplies the frequency table (F), islands (I), voltages (V), static power (spower), the
        /// core array C and the power_enable switch that computeNext reads.
        /// </summary>
        public SoC2DConf soc;

        /// <summary>
        /// Number of random draws computeNext makes per move; the same task can be drawn more than
        /// once.
        /// </summary>
        public int NoFChanged;
        /// <summary>
        /// Multiplicative cooling factor; the temperature loops in CLStartAnnealing end only when
        /// it is below 1.
        /// </summary>
        public double step;
        /// <summary>
        /// Starting temperature; at or below 0.001 no annealing step runs and each run keeps its
        /// starting packing.
        /// </summary>
        public int initTemp;
        public int binheight;
        public int algorithm;
        public int binalgorithm;
        public System.Random rnd = new System.Random();
        public float[] power_limit;
        public TimeScale timescale;
        public bool power_enable;
        public bool thermal_enable;
        public bool includeSR;
        public bool SA_mid_results;
        public bool producePtrace;
        public bool produceRegSched;
        public bool use_power_intervals;

        /// <summary>
        /// When true, computeNext adds static island power to the dynamic power before comparing it
        /// with power_limit.
        /// </summary>
        public bool spower_enable = true;

        private GetMetricUnit mu = new GetMetricUnit();

        /// <summary>
        /// Default unit strings passed to WriteResults; loadedunits overwrites them by position.
        /// </summary>
        private string[] baseunits = new string[] { "nm", "um", "V", "MHz", "us", "uW", "um^2" };

        public Annealing()
        {

        }

        public Annealing(SoC2DConf soc, int NoFChanged, double step, int initTemp, int binheight, int algorithm, int binalgorithm, float[] power_limit, TimeScale timescale,
                               bool power_enable, bool thermal_enable, bool includeSR, bool SA_mid_results, bool produceRegSched, bool producePtrace, bool use_power_intervals,
                               string[] loadedunits)
        {
            this.soc = soc;
            this.NoFChanged = NoFChanged;
            this.step = step;
            this.initTemp = initTemp;
            this.binheight = binheight;
            this.algorithm = algorithm;
            this.binalgorithm = binalgorithm;
            this.power_limit = power_limit;
            this.timescale = timescale;
            this.power_enable = power_enable;
            this.thermal_enable = thermal_enable;
            this.includeSR = includeSR;
            this.SA_mid_results = SA_mid_results;
            this.produceRegSched = produceRegSched;
            this.producePtrace = producePtrace;
            this.use_power_intervals = use_power_intervals;

            // A null loadedunits keeps all defaults, and a shorter array replaces only the leading
            // entries.
            for (int k = 0; loadedunits != null && k < loadedunits.Length; k++)
            {
                baseunits[k] = loadedunits[k];
            }
        }

        /// <summary>
        /// Copies the frequency index and execution time from each task in n onto the task in c
        /// with the same taskID, making an accepted candidate the current state; tasks without a
        /// match keep their values, and with duplicate IDs in n the last match wins.
        /// </summary>
        public void assign(List<Task> c, List<Task> n)
        {
            for (int i = 0; i < c.Count; i++)
            {
                foreach (Task t in c)
                {
                    foreach (Task t2 in n)
                    {
                        if (t.taskID == t2.taskID)
                        {

                            t.setSelectedFQ(t2.selectedFQ);
                            t.setET(t2.ET);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a neighbour of c into n: n is cleared and refilled with new Task objects
        /// mirroring c, then the drawn tasks get a random frequency index, and every task is pushed
        /// to higher indices until it meets Fmax and the power limit; the same list n is returned.
        /// </summary>
        public List<Task> computeNext(List<Task> c, List<Task> n, int number)
        {
            int[] selectedF = new int[number];
            int[] selectedId = new int[number];
            int[] selectedV = new int[number];
            Task rTask = new Task();


            // Indices are drawn with replacement, so with number=3 and two tasks at least one task
            // is changed twice and only its last draw survives.
            for (int k = 0; k < number; k++)
            {
                selectedF[k] = 0;
                selectedId[k] = rnd.Next(c.Count);
                selectedV[k] = 0;

            }

            n.Clear();

            //Copy C to N
            for (int k = 0; k < c.Count; k++)
            {
                if (use_power_intervals)
                {
                    // The core is passed as its index in soc.C; selectedV is 1-based, which is why
                    // every table is read at selectedV - 1.
                    rTask = new Task(Array.IndexOf(soc.C, c[k].core), c[k].selectedV, c[k].selectedFQ, soc, use_power_intervals);
                }
                else
                {
                    rTask = new Task(Array.IndexOf(soc.C, c[k].core), c[k].selectedV, c[k].selectedFQ, soc);
                }
                rTask.taskID = c[k].taskID;
                // ET is re-read from the table at the copied indices, e.g. FQ=2, V=1 reads t[2,0].
                rTask.setET(c[k].t[c[k].selectedFQ, c[k].selectedV - 1]);
                n.Add(rTask);
            }

            //Change randomly 1 task or more (number of tasks defined from the user)
            for (int k = 0; k < number; k++)
            {
                // Only the frequency index changes; the voltage index stays as copied.
                selectedF[k] = rnd.Next(soc.F.Length);
                //Change Task metrics according to the random numbers
                n[selectedId[k]].setSelectedFQ(selectedF[k]);
                n[selectedId[k]].setET(n[selectedId[k]].t[selectedF[k], n[selectedId[k]].selectedV - 1]);
            }
            //Apply the frequency limit

            for (int i = 0; i < n.Count; i++)
            {
                int FQ = n[i].selectedFQ;
                int V = n[i].selectedV;
                bool cond = true;

                // While Fk[FQ] exceeds Fmax the index moves up one step: with four entries, Fk[1]
                // > Fmax and Fk[2] <= Fmax take FQ from 1 to 2; if even the last entry exceeds
                // Fmax, a message is printed and FQ stays at the last index.
                while (cond)
                {
                    if (n[i].Fk[FQ] > n[i].Fmax)
                    {
                        if (FQ + 1 < soc.F.Length)
                            FQ++;
                        else
                        {
                            Console.WriteLine("Cannot hold frequency limit. Please increase it!");
                            cond = false;
                        }
                    }
                    else
                    {
                        cond = false;
                    }
                }
                //Apply the power limit
                if (soc.power_enable)
                {
                    // The power clamp starts from the index left by the frequency clamp and also
                    // only moves upward; more than one limit means one per island, indexed by
                    // island - 1, exactly one means a shared limit, and an empty array applies no
                    // power clamp.
                    if (power_limit.Length > 1)
                    {
                        if (use_power_intervals)
                        {
                            float max = 0;
                            bool cond1 = true;
                            // With power intervals the peak of Pik[FQ, V-1, k] over k is scaled by
                            // 1,000,000, optionally plus the island's static power at its voltage,
                            // and compared with the island's limit.
                            float[] indPik = new float[n[i].Pik.GetLength(2)];
                            while (cond1)
                            {
                                for (int k = 0; k < n[i].Pik.GetLength(2); k++)
                                {
                                    indPik[k] = n[i].Pik[FQ, V - 1, k];
                                }

                                if (spower_enable)
                                {
                                    max = indPik.Max() * 1000000 + soc.spower[n[i].island - 1, n[i].selectedV - 1];

                                }
                                else
                                {
                                    max = indPik.Max() * 1000000;
                                }

                                if (max > power_limit[n[i].island - 1])
                                {
                                    if (FQ + 1 < soc.F.Length)
                                        FQ++;
                                    else
                                    {
                                        Console.WriteLine("Cannot hold power limit. Please increase it!");
                                        cond1 = false;
                                    }
                                }
                                else
                                {
                                    cond1 = false;
                                }
                            }
                        }
                        else
                        {
                            // Without intervals the single value Pk[FQ, V-1] is compared instead.
                            float pwr = 0;
                            bool cond2 = true;

                            while (cond2)
                            {

                                if (spower_enable)
                                {
                                    pwr = n[i].Pk[FQ, n[i].selectedV - 1] + soc.spower[n[i].island - 1, n[i].selectedV - 1];

                                }
                                else
                                {
                                    pwr = n[i].Pk[FQ, n[i].selectedV - 1];

                                }

                                if (pwr > power_limit[n[i].island - 1])
                                {
                                    if (FQ + 1 < soc.F.Length)
                                        FQ++;
                                    else
                                    {
                                        Console.WriteLine("Cannot hold power limit. Please increase it!");
                                        cond2 = false;
                                    }
                                }
                                else
                                {
                                    cond2 = false;

                                }
                            }
                        }
                    }
                    else if (power_limit.Length == 1)
                    {
                        if (use_power_intervals)
                        {

                            float max = 0;
                            float pwrsum = 0;
                            bool cond1 = true;
                            float[] indPik = new float[n[i].Pik.GetLength(2)];
                            while (cond1)
                            {
                                for (int k = 0; k < n[i].Pik.GetLength(2); k++)
                                {
                                    indPik[k] = n[i].Pik[FQ, V - 1, k];
                                }
                                if (spower_enable)
                                {
                                    // For the shared limit, the static power of every island is
                                    // summed at the last voltage column whatever voltage each
                                    // island uses; the sum is reset each pass so it is not
                                    // accumulated across frequency steps.
                                    pwrsum = 0;
                                    for (int u = 0; u < soc.I.Length; u++)
                                    {
                                        pwrsum += soc.spower[u, soc.V.Length - 1];
                                    }
                                    max = indPik.Max() * 1000000 + pwrsum;
                                }
                                else
                                {
                                    max = indPik.Max() * 1000000;
                                }

                                if (max > power_limit[0])
                                {
                                    if (FQ + 1 < soc.F.Length)
                                        FQ++;
                                    else
                                    {
                                        Console.WriteLine("Cannot hold power limit. Please increase it!");
                                        cond1 = false;
                                    }
                                }
                                else
                                {
                                    cond1 = false;
                                }
                            }
                        }
                        else
                        {
                            float pwr = 0;
                            float pwrsum = 0;
                            bool cond2 = true;

                            while (cond2)
                            {

                                if (spower_enable)
                                {
                                    pwrsum = 0;
                                    for (int u = 0; u < soc.I.Length; u++)
                                    {
                                        pwrsum += soc.spower[u, soc.V.Length - 1];
                                    }
                                    pwr = n[i].Pk[FQ, n[i].selectedV - 1] + pwrsum;

                                }
                                else
                                {
                                    pwr = n[i].Pk[FQ, n[i].selectedV - 1];
                                }

                                if (pwr > power_limit[0])
                                {
                                    if (FQ + 1 < soc.F.Length)
                                        FQ++;
                                    else
                                    {
                                        Console.WriteLine("Cannot hold power limit. Please increase it!");
                                        cond2 = false;
                                    }
                                }
                                else
                                {
                                    cond2 = false;

                                }
                            }
                        }
                    }
                }
                else
                {
                    if (use_power_intervals)
                    {
                        float[] indPik = new float[n[i].Pik.GetLength(2)];
                        for (int k = 0; k < n[i].Pik.GetLength(2); k++)
                        {
                            indPik[k] = n[i].Pik[FQ, V - 1, k];
                        }
                    }
                }

                // The clamped index is written back and ET is reloaded at it.
                n[i].setSelectedFQ(FQ);
                n[i].setET(n[i].t[FQ, V - 1]);
            }
            return n;
        }

        /// <summary>
        /// Runs rerun + 1 annealing runs, because the do-while decrements before testing rerun
        /// &gt;= 0 (rerun=0 gives one run, rerun=2 gives three), keeps the best packing of each and
        /// writes results for the fastest. Returns the final run's tasks sorted by ET, or null when
        /// result writing or register scheduling throws.
        /// </summary>
        public List<Task> CLStartAnnealing(int rerun)
        {
            float LB = 0;

            WriteResults wr = new WriteResults();
            Schedule sch = new Schedule(soc, binheight, algorithm, binalgorithm, use_power_intervals, power_limit);
            // A0 is built once; each run restarts from getFirstConstraintFmax(A0).
            List<Task> A0 = sch.applyTaskID(sch.initTasks());
            List<Task> C0 = new List<Task>();
            int[,] extra0 = null;
            int min = 0;

            List<TaskPacking> tplist = new List<TaskPacking>();

            Stopwatch stw = new Stopwatch();
            string etime = "";
            stw.Start();

            do
            {
                rerun--;

                C0 = sch.getFirstConstraintFmax(A0);
                LB = sch.findLB(C0, soc.I.Length, soc.V.Length);
                Console.WriteLine(string.Format("{0} {1}", "Lower Bound =", LB));
                extra0 = sch.getSecondConstraint(C0);


                ////////////OPTIMIZATION ALGORITHMS START HERE!!!!
                //////////////////SIMULATED ANNEALING

                List<Task> B = new List<Task>();
                int i = 0;
                double t = initTemp;
                int prog = 0;
                double progress = 0;
                min = -1;
                double delta;
                double coolingRate = step;
                double currentT = initTemp;
                double absoluteT = 0.001;

                TaskPacking bestBin = null;

                // Packing of the starting assignment; its bestTime seeds currentTime.
                TaskPacking B0 = sch.getThirdConstraint(C0, extra0, power_limit, power_enable, includeSR);
                double currentTime = B0.bestTime();
                // Counts the cooling steps, used as the progress denominator: initTemp=100 with
                // step=0.9 drops below 0.001 after 110 multiplications, so i=110, while the main
                // loop runs 110 times with min going from 0 to 109.
                while (t > absoluteT)
                {
                    t = t * coolingRate;
                    i++;
                }
                while (currentT > absoluteT)
                {
                    min++;
                    // Each step builds a fresh neighbour of C0 into B; C0 changes only when assign
                    // adopts it.
                    B = computeNext(C0, B, NoFChanged);
                    //apply third constraint
                    B0 = sch.getThirdConstraint(B, extra0, power_limit, power_enable, includeSR);
                    // A positive delta means the candidate packing is slower.
                    delta = B0.bestTime() - currentTime;
                    //HAPPENS IF DELTA <0 Time is absolutely better
                    if (delta < 0)
                    {
                        // On an improvement, the candidate is adopted, and its packing is kept as
                        // bestBin when it beats every packing kept so far.
                        assign(C0, B);
                        // currentTime becomes the candidate's bestTime.
                        currentTime = delta + currentTime;
                        if (bestBin == null || B0.bestTime() < bestBin.bestTime())
                            bestBin = B0;

                        etime = String.Format("{0}:ms", stw.Elapsed.TotalMilliseconds);

                        if (SA_mid_results && bestBin != null)
                        {
                            wr.store_results(soc, sch, C0, bestBin, extra0, bestBin.bestTime(), etime, LB, timescale,
                                               mu, baseunits, use_power_intervals, producePtrace, power_limit, power_enable);
                        }

                    }
                    else
                    {//HAPPENS IF DELTA >0 Time is absolutely worst, must calculate if we move on or skip
                        // boltzman distribution probability
                        if (rnd.NextDouble() < Math.Exp(-delta / currentT))
                        {
                            // Acceptance follows exp(-delta / currentT): delta=5 at currentT=10 is
                            // taken with probability about 0.61; delta=0 also lands here and is
                            // always taken, since exp(0)=1 exceeds any NextDouble value.
                            assign(C0, B);
                            // bestBin is not updated here, so it keeps the lowest time seen.
                            currentTime = delta + currentTime;
                        }
                    }
                    //updating temperature
                    currentT = currentT * coolingRate;
                    //progress %
                    progress = Math.Round((double)(100 * min / i), 1);
                    // 100 * min / i is integer division, so progress is whole; it is printed on
                    // reaching a new multiple of 5, and because prog starts at 0 the 0 % mark
                    // never prints (min=11, i=110 gives 10).
                    if (((int)progress % 5) == 0)
                    {
                        if (prog != (int)progress)
                        {
                            prog = (int)progress;
                            Console.WriteLine("[SA] Progress: {0} %, Current Schedule Time: {1}", prog, currentTime);


                        }
                    }
                }

                // With no improvement in a run, B0 is the last evaluated packing, accepted or not;
                // if no annealing step ran, it is the starting packing.
                if (bestBin == null)
                {
                    tplist.Add(B0);
                }
                else
                {
                    tplist.Add(bestBin);
                }
            } while (rerun >= 0);

            etime = String.Format("{0}:ms", stw.Elapsed.TotalMilliseconds);

            //-----------------------------------------------------


            try
            {
                //For metrics use the best bin from the best iteration of task SA
                tplist.Sort((TaskPacking p1, TaskPacking p2) =>
                {
                    // Ascending by bestTime, so tplist[0] is the fastest packing across all runs.
                    return p1.bestTime().CompareTo(p2.bestTime());
                });

                if (tplist != null)
                {
                    // The tasks and extra0 passed alongside come from the final run, even when
                    // tplist[0] came from an earlier run.
                    wr.store_results(soc, sch, C0, tplist[0], extra0, tplist[0].bestTime(), etime, LB, timescale,
                                      mu, baseunits, use_power_intervals, producePtrace, power_limit, power_enable);
                }

                //write down the task properties for reference on the schedule
                C0.Sort((Task p1, Task p2) =>
                {
                    // C0 is sorted by ET ascending before register scheduling and is returned in
                    // that order.
                    return p1.ET.CompareTo(p2.ET);
                });
                if (produceRegSched)
                {
                    sch.soc.RegisterVector(sch.soc.FillRegisters(sch.soc.ScheduleRegisters(C0)));
                }
            }
            catch
            {
                // Any exception in writing, sorting or register scheduling makes the method return
                // null.
                C0 = null;
            }

            Console.WriteLine("------END-------");

            return C0;
        }
    }
}
