/*
 * Wraps a UnityEngine Rect together with one task's tables and its selected frequency and voltage
 * indices, so the task can be placed as a rectangle whose width is the frequency at sFQ and whose
 * height is the execution time at sFQ and sV. The setters copy arrays element by element. The Task
 * constructor shares tk, pk, spk and fk with the task and copies only the Pik slice.
 * testCorePowerLimitFunction probes how far the frequency index must rise to meet Fmax and the
 * power limit, then restores sFQ and pik.
 */
using System;
using System.Linq;
using UnityEngine;

namespace TDMSLibrary2DSoC
{
    public class ExtRect
    {
        /// <summary>
        /// Geometry set by the constructors; none of the frequency or power methods here resize it.
        /// </summary>
        public Rect r;

        public int taskid;
        public int bus;
        public int island;
        public float[] fk;
        public float[,] tk;
        public float[,] pk;
        /// <summary>
        /// Interval power values for the current sFQ and sV only; reload them with setpikfromTask
        /// whenever those indices change.
        /// </summary>
        public float[] pik;
        public float[,] spk;
        public float SR;
        public int sFQ;
        /// <summary>
        /// 1-based voltage index; tables are read at sV - 1.
        /// </summary>
        public int sV;
        public float Fmax;
        public int FR;
        public bool SR_checked;
        public float wrapper_impact;
        public float P_INTERVAL;

        public ExtRect()
        {
            this.SR_checked = false;
        }

        public ExtRect(Rect r)
        {
            this.r = r;
            this.SR_checked = false;
        }

        /// <summary>
        /// The indices are set first because pik and the rectangle are read at [sFQ, sV - 1]; SR
        /// takes the task's value for its selected voltage.
        /// </summary>
        public ExtRect(Task task)
        {
            sFQ = task.selectedFQ;
            sV = task.selectedV;
            // These assignments share the task's arrays, so later changes made to those tables
            // through the task show here too.
            tk = task.t;
            SR = task.SR[task.selectedV - 1];
            pk = task.Pk;
            pik = new float[task.Pik.GetLength(2)];
            for (int k = 0; k < pik.Length; k++)
            {
                pik[k] = task.Pik[sFQ, sV - 1, k];
            }

            spk = task.SPk;
            fk = task.Fk;
            taskid = task.taskID;
            bus = task.bus;
            island = task.island;
            Fmax = task.Fmax;
            SR_checked = false;
            // Example: sFQ=1 and sV=2 give width fk[1] and height tk[1,1].
            r.width = fk[sFQ];
            r.height = tk[sFQ, sV - 1];

            P_INTERVAL = task.P_INTERVAL;
        }

        //FUNCTIONS

        public void setsFQ(int index)
        {
            sFQ = index;
        }

        public void setsV(int index)
        {
            sV = index;
        }

        /// <summary>
        /// Copies element by element, so later edits to the caller's array do not reach this
        /// rectangle; setpk, setspk, setfk and setpik copy the same way.
        /// </summary>
        public void settk(float[,] tk)
        {
            this.tk = new float[tk.GetLength(0), tk.GetLength(1)];
            for (int i = 0; i < this.tk.GetLength(0); i++)
            {
                for (int j = 0; j < this.tk.GetLength(1); j++)
                {
                    this.tk[i, j] = tk[i, j];
                }
            }
        }

        public void setpk(float[,] pk)
        {
            this.pk = new float[pk.GetLength(0), pk.GetLength(1)];
            for (int i = 0; i < this.pk.GetLength(0); i++)
            {
                for (int j = 0; j < this.pk.GetLength(1); j++)
                {
                    this.pk[i, j] = pk[i, j];
                }
            }
        }

        /// <summary>
        /// Reads the slice at the current sFQ and sV, so call it after setsFQ and setsV.
        /// </summary>
        public void setpikfromTask(float[,,] pikTask)
        {
            pik = new float[pikTask.GetLength(2)];
            for (int k = 0; k < pikTask.GetLength(2); k++)
            {
                pik[k] = pikTask[sFQ, sV - 1, k];
            }
        }
        public void setpik(float[] pik)
        {
            this.pik = new float[pik.Length];
            for (int k = 0; k < this.pik.Length; k++)
            {
                this.pik[k] = pik[k];
            }
        }
        public void setspk(float[,] spk)
        {
            this.spk = new float[spk.GetLength(0), spk.GetLength(1)];
            for (int i = 0; i < this.spk.GetLength(0); i++)
            {
                for (int j = 0; j < this.spk.GetLength(1); j++)
                {
                    this.spk[i, j] = spk[i, j];
                }
            }
        }

        public void setfk(float[] fk)
        {
            this.fk = new float[fk.Length];
            for (int i = 0; i < this.fk.Length; i++)
            {
                this.fk[i] = fk[i];
            }
        }

        public void setsP_INTERVAL(float P_INTERVAL)
        {
            this.P_INTERVAL = P_INTERVAL;
        }

        /// <summary>
        /// Starting at currentFindex, finds the first frequency index that meets Fmax and the power
        /// limit, and returns it, or the last index when none does. sFQ is set back to its value on
        /// entry, and pik is reloaded for that index when use_power_intervals is set.
        /// </summary>
        public int testCorePowerLimitFunction(int currentFindex, Task task, float[,] staticPower, float[] power_limit, bool use_power_intervals, bool spower_enable)
        {
            // wnPower is the static power added to the dynamic value; it is computed once per call
            // and not updated as FIndex rises.
            float wnPower = 0;
            float M = 0;
            int FIndexOriginal = sFQ;
            int FIndex = currentFindex;
            // sFQ moves with FIndex so the pk, spk and pik reads below follow the candidate index.
            setsFQ(FIndex);

            //corrections regarding the FQ
            while (fk[FIndex] > Fmax && FIndex + 1 < fk.Length)
            {
                FIndex++;
                setsFQ(FIndex);
            }
            if (use_power_intervals)
            {
                // pik is reloaded here so the first power check uses the index after the Fmax
                // correction.
                setpikfromTask(task.Pik);
            }

            //Power Limitation
            if (power_limit.Length > 1)
            {
                if (spower_enable)
                {
                    // Per-island limit: the island's static power at sV minus the task's own entry
                    // spk[sFQ, sV-1], e.g. 8 - 3 adds 5 to the dynamic power.
                    wnPower = (staticPower[this.island - 1, sV - 1] - this.spk[this.sFQ, sV - 1]);
                }
                if (use_power_intervals)
                {
                    if (spower_enable)
                    {
                        // Interval values are scaled by 1,000,000 before comparison, as in
                        // computeNext.
                        M = this.pik.Max() * 1000000 + wnPower;
                    }
                    else
                    {
                        M = this.pik.Max() * 1000000;
                    }

                    while (M > power_limit[this.island - 1])
                    {
                        if (FIndex + 1 >= fk.Length)
                        {
                            Console.WriteLine("Cannot hold power limit. Please increase it!");
                            break;
                        }
                        else
                        {
                            FIndex++;
                            setsFQ(FIndex);
                            for (int j = 0; j < task.Pik.GetLength(2); j++)
                            {
                                pik[j] = task.Pik[this.sFQ, sV - 1, j];
                            }
                            if (spower_enable)
                            {
                                M = this.pik.Max() * 1000000 + wnPower;
                            }
                            else
                            {
                                M = this.pik.Max() * 1000000;
                            }
                        }
                    }
                }
                else
                {
                    if (spower_enable)
                    {
                        M = this.pk[sFQ, sV - 1] + wnPower;
                    }
                    else
                    {
                        M = this.pk[sFQ, sV - 1];
                    }

                    while (M > power_limit[this.island - 1])
                    {
                        if (FIndex + 1 >= fk.Length)
                        {
                            Console.WriteLine("Cannot hold power limit. Please increase it!");
                            break;
                        }
                        else
                        {
                            FIndex++;
                            setsFQ(FIndex);
                            if (spower_enable)
                            {
                                M = this.pk[sFQ, sV - 1] + wnPower;
                            }
                            else
                            {
                                M = this.pk[sFQ, sV - 1];
                            }
                        }
                    }
                }
            }
            else if (power_limit.Length == 1)// common power limit
            {
                // Shared limit: the task's island adds its static power at sV, each other island
                // adds its largest static entry over all columns, and the task's own spk entry is
                // then subtracted; with three islands, own island 5, others peaking at 4 and 6 and
                // spk 1, wnPower is 14.
                if (spower_enable)
                {
                    for (int i = 0; i < staticPower.GetLength(0); i++)
                    {
                        if (i == this.island - 1)
                        {
                            wnPower = wnPower + staticPower[this.island - 1, sV - 1];
                        }
                        else
                        {
                            float max = 0;
                            for (int j = 0; j < staticPower.GetLength(1); j++)
                            {
                                if (staticPower[i, j] > max)
                                {
                                    max = staticPower[i, j];
                                }
                            }
                            wnPower = wnPower + max;
                        }
                    }
                    wnPower = wnPower - spk[sFQ, sV - 1];
                }
                if (use_power_intervals)
                {

                    if (spower_enable)
                    {
                        M = this.pik.Max() * 1000000 + wnPower;
                    }
                    else
                    {
                        M = this.pik.Max() * 1000000;
                    }

                    while (M > power_limit[0])
                    {
                        if (FIndex + 1 >= fk.Length)
                        {
                            Console.WriteLine("Cannot hold power limit. Please increase it!");
                            break;
                        }
                        else
                        {
                            FIndex++;
                            setsFQ(FIndex);
                            for (int j = 0; j < task.Pik.GetLength(2); j++)
                            {
                                pik[j] = task.Pik[this.sFQ, sV - 1, j];
                            }
                            if (spower_enable)
                            {
                                M = this.pik.Max() * 1000000 + wnPower;
                            }
                            else
                            {
                                M = this.pik.Max() * 1000000;
                            }
                        }
                    }
                }
                else
                {
                    if (spower_enable)
                    {
                        M = this.pk[sFQ, sV - 1] + wnPower;
                    }
                    else
                    {
                        M = this.pk[sFQ, sV - 1];
                    }
                    while (M > power_limit[0])
                    {
                        if (FIndex + 1 >= fk.Length)
                        {
                            Console.WriteLine("Cannot hold power limit. Please increase it!");
                            break;
                        }
                        else
                        {
                            FIndex++;
                            setsFQ(FIndex);
                            if (spower_enable)
                            {
                                M = this.pk[sFQ, sV - 1] + wnPower;
                            }
                            else
                            {
                                M = this.pk[sFQ, sV - 1];
                            }
                        }
                    }
                }

            }
            // The probe leaves sFQ unchanged: it is restored and pik reloaded for the original
            // index, so callers must apply the returned index themselves.
            setsFQ(FIndexOriginal);
            if (use_power_intervals)
            {
                for (int i = 0; i < task.Pik.GetLength(2); i++)
                {
                    pik[i] = task.Pik[this.sFQ, sV - 1, i];
                }
            }
            // When the table runs out the result can still exceed the limit; a console message
            // marks that case for power, but not for Fmax.
            return FIndex;
        }

    }
}
