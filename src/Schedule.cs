using System;
using System.Collections.Generic;
using System.Linq;

namespace TDMSLibrary2DSoC
{
    /// <summary>
    /// Turns a SoC into test tasks and packs them under the three constraints: the frequency
    /// limit, the concurrency of islands and the bus packing. The packing is chosen by algorithm:
    /// 0 and 1 (GRDImpl Normal/Enhanced, and SAImpl Enhanced) use the greedy insert, which picks
    /// each task's frequency itself, with enhance = algorithm; 2 and 3 (SAImpl Normal/Fast) keep
    /// the frequencies annealing chose and pack with the RPImpl heuristic in binalgorithm
    /// (BestAreaFit 0, BottomLeftRule 1, ContactPoint 2, BestLongSideFit 3, BestShortSideFit 4):
    /// Normal through NormalInsert, Fast by placing the tasks in order through DirectInsert.
    /// </summary>
    public class Schedule
    {
        public SoC2DConf soc;
        public int binheight;
        public int algorithm;
        public int binalgorithm;
        public bool use_power_intervals;
        public float[] power_limit;

        private static readonly TaskPacking.FreeRectChoiceHeuristic[] heuristics =
        {
            TaskPacking.FreeRectChoiceHeuristic.RectBestAreaFit,
            TaskPacking.FreeRectChoiceHeuristic.RectBottomLeftRule,
            TaskPacking.FreeRectChoiceHeuristic.RectContactPointRule,
            TaskPacking.FreeRectChoiceHeuristic.RectBestLongSideFit,
            TaskPacking.FreeRectChoiceHeuristic.RectBestShortSideFit
        };

        public Schedule(SoC2DConf soc, int binheight, int algorithm, int binalgorithm, bool use_power_intervals, float[] power_limit)
        {
            this.soc = soc;
            this.binheight = binheight;
            this.algorithm = algorithm;
            this.binalgorithm = binalgorithm;
            this.use_power_intervals = use_power_intervals;
            this.power_limit = power_limit;
        }

        /// <summary>
        /// One task per core and voltage level; a pair with no test (Fmax 0) gives no task.
        /// </summary>
        public List<Task> initTasks()
        {
            List<Task> tasks = new List<Task>();
            for (int c = 0; c < soc.C.Length; c++)
            {
                for (int v = 1; v <= soc.V.Length; v++)
                {
                    Task task = use_power_intervals ? new Task(c, v, 0, soc, use_power_intervals) : new Task(c, v, 0, soc);
                    if (task.Fmax > 0)
                    {
                        tasks.Add(task);
                    }
                }
            }
            return tasks;
        }

        /// <summary>
        /// Numbers the tasks 1..n in list order; id 0 marks empty room in the packing.
        /// </summary>
        public List<Task> applyTaskID(List<Task> tasks)
        {
            for (int i = 0; i < tasks.Count; i++)
            {
                tasks[i].taskID = i + 1;
            }
            return tasks;
        }

        /// <summary>
        /// Lowers each task's frequency until Fmax and the power limit hold; no random move.
        /// </summary>
        public List<Task> getFirstConstraintFmax(List<Task> tasks)
        {
            Annealing limits = new Annealing();
            limits.soc = soc;
            limits.power_limit = power_limit;
            limits.use_power_intervals = use_power_intervals;
            return limits.computeNext(tasks, new List<Task>(), 0);
        }

        public float findLB(List<Task> tasks, int NoI, int NoV)
        {
            return new createSoC().findLBWFP(tasks, NoI, NoV);
        }

        /// <summary>
        /// Concurrency by task id: 0 where two tasks of one island need different voltages.
        /// </summary>
        public int[,] getSecondConstraint(List<Task> tasks)
        {
            int size = tasks.Count == 0 ? 1 : tasks.Max(p => p.taskID) + 1;
            int[,] concurrency = new int[size, size];
            foreach (Task a in tasks)
            {
                foreach (Task b in tasks)
                {
                    bool conflict = a.island == b.island && a.selectedV != b.selectedV;
                    concurrency[a.taskID, b.taskID] = conflict ? 0 : 1;
                }
            }
            return concurrency;
        }

        /// <summary>
        /// Packs every task onto the buses with the packing that algorithm selects.
        /// </summary>
        public TaskPacking getThirdConstraint(List<Task> tasks, int[,] extra, float[] power_limit, bool power_enable, bool includeSR)
        {
            float[,] spower = soc.spower ?? new float[soc.I.Length, soc.V.Length];
            TaskPacking bin = new TaskPacking(soc.ATEF * soc.BusNum, binheight, soc.ATEF, soc.BusNum, extra, soc.FQ, power_limit, spower, power_enable, includeSR, use_power_intervals);
            List<ExtRect> rects = tasks.Select(p => new ExtRect(p)).ToList();
            List<ExtRect> placed = new List<ExtRect>();
            if (algorithm == 3)
            {
                int positionScore = 0;
                while (rects.Count > 0)
                {
                    if (bin.DirectInsert(rects[0], heuristics[binalgorithm]).r.height == 0)
                    {
                        bin.DirectPlaceRemainedRectangles(rects, positionScore);
                        positionScore++;
                    }
                    else
                    {
                        rects.RemoveAt(0);
                        positionScore = 0;
                    }
                }
            }
            else if (algorithm > 1)
            {
                bin.NormalInsert(rects, placed, heuristics[binalgorithm]);
            }
            else if (use_power_intervals)
            {
                bin.GreedyInsertUsingIntervals(tasks, rects, placed, TaskPacking.FreeRectChoiceHeuristic.Greedy, algorithm);
            }
            else
            {
                bin.GreedyInsert(rects, placed, TaskPacking.FreeRectChoiceHeuristic.Greedy, algorithm);
            }
            return bin;
        }

        /// <summary>
        /// Copies each placed rect back onto the task with the same id.
        /// </summary>
        public void reform(List<Task> tasks, TaskPacking packing)
        {
            foreach (ExtRect r in packing.usedRectangles)
            {
                Task task = tasks.Find(p => p.taskID == r.taskid);
                if (task != null)
                {
                    task.setSelectedFQ(r.sFQ);
                    task.setST(r.r.yMin);
                    task.setET(r.r.yMax);
                    task.bus = r.bus;
                    task.f = r.r.x;
                }
            }
        }

        /// <summary>
        /// The number of task pairs that may not overlap in time and do.
        /// </summary>
        public int checkConstraints(List<Task> tasks, int[,] concurrency)
        {
            int errors = 0;
            for (int i = 0; i < tasks.Count; i++)
            {
                for (int j = i + 1; j < tasks.Count; j++)
                {
                    if (concurrency[tasks[i].taskID, tasks[j].taskID] == 0 && tasks[i].ST < tasks[j].ET && tasks[j].ST < tasks[i].ET)
                    {
                        errors++;
                    }
                }
            }
            return errors;
        }

        /// <summary>
        /// True when every task sits on a bus and no two tasks of a bus overlap.
        /// </summary>
        public bool checkBuses(List<Task> tasks)
        {
            for (int i = 0; i < tasks.Count; i++)
            {
                if (tasks[i].bus < 1 || tasks[i].bus > soc.BusNum)
                {
                    return false;
                }
                for (int j = i + 1; j < tasks.Count; j++)
                {
                    Task a = tasks[i];
                    Task b = tasks[j];
                    bool overlap = a.ST < b.ET && b.ST < a.ET && a.f < b.f + b.Fk[b.selectedFQ] && b.f < a.f + a.Fk[a.selectedFQ];
                    if (a.bus == b.bus && overlap)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
