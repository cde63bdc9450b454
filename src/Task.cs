using System;
using System.Collections.Generic;
using System.IO;

namespace TDMSLibrary2DSoC
{
    public class Task
    {
        public int taskID;
        public int island;
        public int core;
        public int[] Vk;
        public int bus;
        public float[] Fk;
        public float Fmax;
        public float[] SR;
        public float ST;
        public float ET;
        public float[,] Pk;
        public float[,,] Pik;
        public float[,] SPk;
        //Useful for selecting voltage and corresponding frequency for scheduling
        public int selectedFQ;
        public int selectedV;
        public float P_INTERVAL;
        public float[,] t;
        public float f;
        
        //Size of the wrapper around the core
        public int core_wrapper_size;

        //Time scale to be used
        public TimeScale timescale = new TimeScale();

        GetMetricUnit mu = new GetMetricUnit();
        /// <summary>
        /// Index 4 ("us") is the time unit that P_INTERVAL is converted into.
        /// </summary>
        string[] baseunits = new string[] {"nm", "um", "V", "MHz", "us", "uW", "um^2"};

        public Task()
        {
           
        }

        /// <summary>
        /// Builds a task for the core at coreIndex. selectedV is 1-based, and the cycle, power and
        /// static power tables are copied for every frequency and voltage pair.
        /// </summary>
        public Task(int coreIndex, int selectedV, int selectedFQ, SoC2DConf soc)
        {
            //Useless Task ID
            this.taskID = 0;
            island = soc.CoresPerIsland[coreIndex];
            core = soc.C[coreIndex]; 
            this.Vk = new int[soc.V.Length];
            for (int i = 0; i < soc.V.Length; i++)
            {
                this.Vk[i] = soc.V[i];
            }
            this.bus = soc.Bus[coreIndex];
            //Get cycle counts for cores for all voltage and frequency combinations
            t = new float[soc.FQ.Length, soc.V.Length];
            //First dimension is the frequency
            //Second dimension is the voltage
            for (int i = 0; i < soc.V.Length; i++)
            {
                for (int j = 0; j < soc.FQ.Length; j++)
                {
                    // The source table is indexed voltage, frequency, core. The local tables swap
                    // this to frequency first and voltage second.
                    this.t[j, i] = soc.TperCperFperV[i, j, coreIndex];
                }
            }

            // Fmax is the first frequency, in FQ order, with a nonzero cycle count at the selected
            // voltage. If every entry is zero, Fmax keeps its default of 0.
            for (int i = 0; i < this.t.GetLength(0); i++)
            {
                // selectedV is 1-based, so selectedV - 1 is the column index.
                if (t[i, selectedV - 1] != 0)
                {
                    this.Fmax = soc.FQ[i];
                    break;
                }
            }
            // The island limit caps Fmax. Array.IndexOf returns -1 when the core's island is not
            // listed in soc.I, and indexing with -1 throws.
            if (this.Fmax > soc.Fmax[selectedV - 1, Array.IndexOf(soc.I, soc.CoresPerIsland[coreIndex])])
            {
                this.Fmax = soc.Fmax[selectedV - 1, Array.IndexOf(soc.I, soc.CoresPerIsland[coreIndex])];
            }



            this.SR = new float[soc.V.Length];
            for (int i = 0; i < soc.V.Length; i++)
            {
                // Each entry holds its own voltage's value. soc.V values are 1-based row numbers
                // into soc.SR.
                this.SR[i] = soc.SR[soc.V[i] - 1, coreIndex];
            }

            this.Fk = new float[soc.FQ.Length];
            for (int i = 0; i < soc.FQ.Length; i++)
            {
                this.Fk[i] = soc.FQ[i];
            }
            this.ST = 0;
            this.ET = 0;
            //Get joint power dissipation for core when in active state for different voltages and frequencies, including leakage
            this.Pk = new float[soc.FQ.Length, soc.V.Length];


            //For power, they are all 0 by default
            //First dimension is frequency
            //Second dimension is voltage
            for (int i = 0; i < soc.V.Length; i++)
            {
                for (int j = 0; j < soc.FQ.Length; j++)
                {
                    if (soc.PperCperFperV != null)
                    {
                        // When the SoC gives no active power table, every entry stays 0.
                        this.Pk[j, i] = soc.PperCperFperV[i, j, coreIndex];
                    }
                    else
                    {
                        this.Pk[j, i] = 0;
                    }
                }
            }

            //Empty power array
            this.Pik = new float[soc.FQ.Length, soc.V.Length, 1];
            for (int i = 0; i < soc.FQ.Length; i++)
            {
                for (int j = 0; j < soc.V.Length; j++)
                {
                    for (int k = 0; k < 1; k++)
                    {
                        this.Pik[i, j, k] = 0;
                    }
                }
            }

            // 0 marks that no power trace interval is in use.
            this.P_INTERVAL = 0;

            //Get static power array
            this.SPk = new float[soc.FQ.Length, soc.V.Length];
            for (int i = 0; i < soc.V.Length; i++)
            {
                for (int j = 0; j < soc.FQ.Length; j++)
                {
                    if (soc.SPperCperFperV != null)
                    {
                        // When the SoC gives no static power table, every entry stays 0.
                        this.SPk[j, i] = soc.SPperCperFperV[i, j, coreIndex];
                    }
                    else
                    {
                        this.SPk[j, i] = 0;
                    }
                }
            }

            //Get selected FQ and V
            this.selectedFQ = selectedFQ;
            this.selectedV = selectedV;

            //Get wrapper size
            this.core_wrapper_size = soc.Wrapper[coreIndex];

            //Frequency mapping for processors - every task gets assigned this property but is effective if this
            //frequency mapping is disabled for the energy-aware heuristic algorithm
            f = 0;
        }





        /// <summary>
        /// Same as the basic constructor, plus an optional per-core power trace. The trace is read
        /// from &lt;Corename&gt;.ptrace or .cptrace next to soc.SOCfile, and it also sets
        /// P_INTERVAL and writes timescale.txt.
        /// </summary>
        public Task(int coreIndex, int selectedV, int selectedFQ, SoC2DConf soc, bool use_power_intervals)
        {
            //Useless Task ID
            this.taskID = 0;
            island = soc.CoresPerIsland[coreIndex];
            core = soc.C[coreIndex];
            this.Vk = new int[soc.V.Length];
            for (int i = 0; i < soc.V.Length; i++)
            {
                this.Vk[i] = soc.V[i];
            }
            this.bus = soc.Bus[coreIndex];
            //Get cycle counts for cores for all voltage and frequency combinations
            t = new float[soc.FQ.Length, soc.V.Length];
            //First dimension is the frequency
            //Second dimension is the voltage
            for (int i = 0; i < soc.V.Length; i++)
            {
                for (int j = 0; j < soc.FQ.Length; j++)
                {
                    this.t[j, i] = soc.TperCperFperV[i, j, coreIndex];
                }
            }

            for (int i = 0; i < this.t.GetLength(0); i++)
            {
                if (t[i, selectedV - 1] != 0)
                {
                    this.Fmax = soc.FQ[i];
                    break;
                }
            }
            if (this.Fmax > soc.Fmax[selectedV - 1, Array.IndexOf(soc.I, soc.CoresPerIsland[coreIndex])])
            {
                this.Fmax = soc.Fmax[selectedV - 1, Array.IndexOf(soc.I, soc.CoresPerIsland[coreIndex])];
            }



            this.SR = new float[soc.V.Length];
            for (int i = 0; i < soc.V.Length; i++)
            {
                this.SR[i] = soc.SR[soc.V[i] - 1, coreIndex];
            }

            this.Fk = new float[soc.FQ.Length];
            for (int i = 0; i < soc.FQ.Length; i++)
            {
                this.Fk[i] = soc.FQ[i];
            }
            this.ST = 0;
            this.ET = 0;
            //Get joint power dissipation for core when in active state for different voltages and frequencies, including leakage
            this.Pk = new float[soc.FQ.Length, soc.V.Length];


            //For power, they are all 0 by default
            //First dimension is frequency
            //Second dimension is voltage
            for (int i = 0; i < soc.V.Length; i++)
            {
                for (int j = 0; j < soc.FQ.Length; j++)
                {
                    if (soc.PperCperFperV != null)
                    {
                        this.Pk[j, i] = soc.PperCperFperV[i, j, coreIndex];
                    }
                    else
                    {
                        this.Pk[j, i] = 0;
                    }
                }
            }

            //Checking pik frequency
            if (use_power_intervals == true)
            {
                //Go into power array folder and find names
                ReadWriteTextFile readTXT = new ReadWriteTextFile();
                string path = "";
                string[] power_content = new string[0];
                List<string> timestamps_power = new List<string>();
                //Check if file exists, then write a timescale and proceed
                //Or do nothing
                if (System.IO.File.Exists(System.IO.Path.Combine(Path.GetDirectoryName((soc.SOCfile)), soc.Corename[coreIndex] + ".ptrace")))
                {
                    path = System.IO.Path.Combine(Path.GetDirectoryName((soc.SOCfile)), soc.Corename[coreIndex] + ".ptrace");
                    power_content = readTXT.readtxtfile(path);
                }
                else if (System.IO.File.Exists(System.IO.Path.Combine(Path.GetDirectoryName((soc.SOCfile)), soc.Corename[coreIndex] + ".cptrace")))
                {
                    path = System.IO.Path.Combine(Path.GetDirectoryName((soc.SOCfile)), soc.Corename[coreIndex] + ".cptrace");
                    power_content = readTXT.readtxtfile(path);
                }

                //Convert file to timescale
                for (int i = 0; i < power_content.Length; i++)
                {
                    // Empty lines and lines starting with '#' are dropped. Trailing '#' comments
                    // on kept lines are cut off.
                    if (power_content[i].Length != 0 && !power_content[i].StartsWith("#", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // The timescale line is added to the list too. The Pik loop skips only
                        // index 0, so the timescale line is expected to come first among the kept
                        // lines.
                        timestamps_power.Add(power_content[i].Split('#')[0].Trim());
                        if (power_content[i].Trim().StartsWith("timescale"))
                        {
                            // A timescale line is read as "timescale:<value>:<unit>, NoF:<n>,
                            // NoV:<n>", with anything after '#' ignored. The factor rescales the unit to
                            // microseconds, so for example "timescale:10:ns" gives P_INTERVAL =
                            // 0.01.
                            float timefactor = Convert.ToSingle(mu.unitsByAbrev[power_content[i].Split('#')[0].Split(',')[0].Split(':')[2].Trim()].c / mu.unitsByAbrev[baseunits[4]].c);
                            P_INTERVAL = float.Parse(power_content[i].Split(':')[1].Split('#')[0].Trim(), System.Globalization.CultureInfo.InvariantCulture.NumberFormat) * timefactor;
                        }
                    }
                }
                string[] timescale = new string[]
                    {
                        this.P_INTERVAL.ToString() + ":" + baseunits[4]
                    };
                // The timescale is written into the SoC file's folder, overwriting any earlier
                // one. It is written in microseconds even when no timescale line was found, and
                // then P_INTERVAL is 0.
                readTXT.writeFile(timescale, Path.Combine(Path.GetDirectoryName((soc.SOCfile)), "timescale.txt"));

                //Convert file to power values in 3D array array[FQ.Length][V.Length][power_values_line]
                power_content = new string[1];

                // The first kept line is skipped, so the third dimension holds one slot per
                // remaining line. If no trace file was found, the list is empty and so is Pik.
                this.Pik = new float[soc.FQ.Length, soc.V.Length, Math.Max(timestamps_power.Count - 1, 0)];
                //First dimension is frequency
                //Second dimension is voltage
                for (int i = 0; i < this.Pik.GetLength(0); i++)
                {
                    for (int j = 0; j < this.Pik.GetLength(1); j++)
                    {
                        for (int k = 0; k < this.Pik.GetLength(2); k++)
                        {
                            // Each data line after the first kept line is tab-separated, with one
                            // column per frequency and voltage pair, frequency-major: column = i *
                            // V.Length + j. For example, with 3 voltages, frequency index 1 and
                            // voltage index 2 read column 5.
                            string content_current = timestamps_power[k + 1].Split('\t')[(i * (this.Pik.GetLength(1))) + j];
                            this.Pik[i, j, k] = float.Parse(content_current, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
                        }
                    }
                }
            }



                //Get static power array
                this.SPk = new float[soc.FQ.Length, soc.V.Length];
            for (int i = 0; i < soc.V.Length; i++)
            {
                for (int j = 0; j < soc.FQ.Length; j++)
                {
                    if (soc.SPperCperFperV != null)
                    {
                        this.SPk[j, i] = soc.SPperCperFperV[i, j, coreIndex];
                    }
                    else
                    {
                        this.SPk[j, i] = 0;
                    }
                }
            }

            //Get selected FQ and V
            this.selectedFQ = selectedFQ;
            this.selectedV = selectedV;

            //Get wrapper size
            this.core_wrapper_size = soc.Wrapper[coreIndex];

            //Frequency mapping for processors - every task gets assigned this property but is effective if this
            //frequency mapping is disabled for the energy-aware heuristic algorithm
            f = 0;
        }


        //Setter for setting start time of tasks
        public void setST(float st)
        {
            this.ST = st;
        }

        public void setET(float et)
        {
            this.ET = et;
        }

        public void setSelectedFQ(int index)
        {
            this.selectedFQ = index;
        }

        public void setSelectedV(int index)
        {
            this.selectedV = index;
        }
    }
}
