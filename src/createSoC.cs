/*
 * Builds a system-on-chip test description from a scenario file and per-core data files,
 * optionally floorplans the cores, and writes the result out as text files. Derive2DIPSoCWFP
 * parses the scenario into islands, voltage levels, frequencies, bus counts and power limits.
 * Through CreateListOfCoresWFP and createFullCoreWFP it turns each listed core name into IPCORE
 * objects, with values converted to the units in baseunits. concludeFloorplanWFP must then run on
 * the returned IP2DSoC: when the Hotspot flag is "true" it reads a .flp floorplan and writes trace
 * and distance files, and in every case derive2DSoCFromConfWFP writes the .soc and .tam files,
 * splitting cores onto buses by load. The hotspot, box, LoadPerCore, ls and Bus fields carry state
 * between these steps, so the call order matters.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using System.Globalization;

namespace TDMSLibrary2DSoC
{

    //WF: includes WF changes to TDMS algorithm + Hotspot
    public class createSoC
    {
        /// <summary>
        /// Selects how create2DFloorplanWFP lays out cores. flpNormal packs them bottom-left into a
        /// roughly square area and fills gaps with idle blocks. flpDirect keeps each core's
        /// position and carves it out of one bin. flpSimple uses the floorplan coordinates
        /// unchanged. concludeFloorplanWFP always passes flpSimple.
        /// </summary>
        public enum flpChoice
        {
            flpNormal,
            flpDirect,
            flpSimple
        }
        //WF: Hotspot support added
        //WF: additional simulation parameters added in hotspotConf class
        public hotspotConf2D hotspot;
        /// <summary>
        /// Replaced in create2DFloorplanWFP and again in concludeFloorplanWFP. getDistanceWFP
        /// writes interCoreDistance into it, and partitionFLPCoresInBusWFP_ipcores reads its gs
        /// statistics.
        /// </summary>
        public IP2DSoCBox box;

        public string SOCfile;
        public string Conffile;
        /// <summary>
        /// Read by findLB and LoadPerCores, which use C and V only for their lengths and index
        /// MinTime as [voltage, core].
        /// </summary>
        public int[] I, C, CoresPerIsland, CoresInIsland;
        /// <summary>
        /// One entry per core, in list order. derive2DSoCFromConfWFP fills it with the sum of that
        /// core's test times over every usable frequency and voltage pair, and both bus
        /// partitioners depend on it through ls.
        /// </summary>
        public float[] LoadPerCore;
        /// <summary>
        /// Same layout as LoadPerCore. It sums dynamic power and, once per frequency, static power
        /// over the usable pairs.
        /// </summary>
        public float[] PowerLoadPerCore;
        public int[] V;
        public float[] F;
        public int[,] Fmax;
        public int[,] MinTime, SR;
        public float[,] P;
        public float[,] SP;
        /// <summary>
        /// Rebuilt by PrintBusClusterWFP: Bus[index - 1] holds the 1-based bus number given to the
        /// core with that index.
        /// </summary>
        public int[] Bus;
        public int[] Wrapper;
        public int[] Plimit;

        public int ATEF;
        public int BusNum;
        /// <summary>
        /// Holds the last result of findLB.
        /// </summary>
        public int LB;
        public int BusLines;
        public bool power_enable, wrapper_enable;
        /// <summary>
        /// Either a first entry of "Default", which switches core lookup to embedded resources, or
        /// paths of core files. In the second case each file name without its last four characters
        /// must match a core name in the scenario file. It must be set before Derive2DIPSoCWFP
        /// runs, because CreateListOfCoresWFP reads element 0.
        /// </summary>
        public string[] CoreDataFiles;

        //WF: added for placement tool
        private GetMetricUnit mu = new GetMetricUnit();
        /// <summary>
        /// The unit table behind every conversion. A value read in unit u is multiplied by
        /// unitsByAbrev[u].c divided by the c of the matching base unit.
        /// </summary>
        public GetMetricUnit MU { get { return mu; } set { mu = value; } }
        /// <summary>
        /// Target units by position: 0 technology length, 1 geometry, 2 voltage, 3 frequency, 4
        /// time, 5 power, 6 area. Parsers and writers index this array rather than naming units, so
        /// reordering it changes every conversion and every unit label written.
        /// </summary>
        private string[] baseunits = { "nm", "um", "V", "MHz", "us", "uW", "um^2" };

        /// <summary>
        /// Rebuilt on each CreateListOfCoresWFP call. Each entry has the form
        /// section:text:severity, for example "CDF:IPCORES:OK".
        /// </summary>
        public List<string> Messages;

        /// <summary>
        /// Filled by Loadstats from LoadPerCore. The bus partitioners use its mean both for the
        /// starting load limit and as the amount added on each retry.
        /// </summary>
        private LoadStatistics ls;
        public createSoC()
        {
        }

        /// <summary>
        /// For each core column j, sums MinTime over all voltage rows and keeps the largest sum.
        /// For example, a core with values 3 and 5 gives 8 and a core with 4 and 1 gives 5, so LB
        /// becomes 8. The result is also stored in LB; with no cores it stays 0.
        /// </summary>
        public int findLB()
        {
            //this = T1 * p_SoC.V.Length where T1 = MAX_C for each C[j] -> for(j=0; j< p_SoC.C.Length; j++){MAX_Vk(t[j][i]);}
            LB = 0;

            for (int j = 0; j < C.Count(); j++)
            {
                int Tmax = 0;
                for (int k = 0; k < V.Count(); k++)
                {
                    Tmax = Tmax + MinTime[k, j];
                }
                if (Tmax > LB)
                {
                    LB = Tmax;
                }
            }
            return LB;
        }

        //WF: added
        public float findLBWFP(List<Task> tests, int NoI, int NoV)
        {
            // Computes a lower bound per island. Within island i, tasks are grouped by the level
            // their selected voltage slot maps to (Vk[selectedV - 1]). Only the longest selected
            // test time t[selectedFQ, selectedV - 1] in each group counts, and those maxima are
            // added together. The bound is the largest island total; islands and levels are
            // numbered from 1.
            float LBWFP = 0;
            for (int i = 1; i <= NoI; i++)
            {
                float islandTime = 0;
                List<Task> TestsInIsland = tests.FindAll(p => p.island == i);
                for (int j = 1; j <= NoV; j++)
                {
                    List<Task> tasksValluj = TestsInIsland.FindAll(p => p.Vk[p.selectedV - 1] == j);
                    if (tasksValluj.Count > 0)
                    {
                        // The ascending sort puts the longest selected time last, which the next
                        // line reads. Example: an island with level-1 times 4 and 6 and a level-2
                        // time 3 contributes 6 + 3 = 9.
                        tasksValluj.Sort((p1, p2) => p1.t[p1.selectedFQ, p1.selectedV - 1].CompareTo(p2.t[p2.selectedFQ, p2.selectedV - 1]));
                        islandTime = islandTime + tasksValluj[tasksValluj.Count - 1].t[tasksValluj[tasksValluj.Count - 1].selectedFQ, tasksValluj[tasksValluj.Count - 1].selectedV - 1];
                    }
                }
                if (LBWFP < islandTime)
                {
                    LBWFP = islandTime;
                }
            }
            return LBWFP;
        }

        //WF: Modifications brought to derive method:
        //WF: modification for processing power
        //WF: modification for wrapper
        public IP2DSoC Derive2DIPSoCWFP(string socname, string confname, string hotspotpath, string[] hotspotparameters)
        {
            // Elements 1 and 2 of hotspotparameters are parsed with bool.Parse, so both must hold
            // text it accepts. If either is true, the constructor that also takes hotspotpath is
            // used. Later checks compare HotspotParameters[2] with the exact string "true".
            if (bool.Parse(hotspotparameters[1]) || bool.Parse(hotspotparameters[2]))
            {
                //WF: added
                hotspot = new hotspotConf2D(socname, hotspotpath, hotspotparameters);
            }
            else
            {
                //WF: power considerations and wrapper added
                //WF: run system with only hotfloorplanner.exe
                hotspot = new hotspotConf2D(socname, hotspotparameters);
            }
            // Every scenario line is tested against each keyword below. The keyword is the text
            // before the first colon, and the values sit between the first '[' and the following
            // ']'. For unit-bearing lines, the unit abbreviation is the third colon field, up to
            // any '#'.
            string[] scenario_lines = File.ReadAllLines(confname);

            // Island numbers in file order. coreNo and coreNames hold, per island and in the same
            // order, each core name and how many copies of it to create.
            List<int> numIsland = new List<int>();
            List<List<int>> coreNo = new List<List<int>>();

            List<List<string>> coreNames = new List<List<string>>();

            List<int> NumBusOfIsland = new List<int>();

            SoCVoltageLevels socVoltage = new SoCVoltageLevels();
            SoCFQLevels soCFQLevels = new SoCFQLevels();

            SoCPowerLimit pL = new SoCPowerLimit();
            // One list per island, with one slot per SoC voltage level: the level number if the
            // island is supplied with that level, otherwise 0. Filled from V_ASSIGN.
            List<List<int>> VIsland = new List<List<int>>();

            List<float> islsurface = new List<float>();

            ATEF ate = new ATEF();
            // Defaults used when the scenario has no MAX_TAM_BUS_No or BUS_LINES_No line.
            int num_scanchains = 1;
            int busLinesNo = 1;

            IP2DSoC data = new IP2DSoC();

            for (int i = 0; i < scenario_lines.Length; i++)
            {
                string[] tokens = scenario_lines[i].Split(':');
                // Any failure while handling a line, such as a missing bracket, an unknown unit or
                // a bad number, is caught below and only printed. Parsing moves on and the
                // affected setting keeps its previous or default value.
                try
                {
                    if (tokens[0].StartsWith("Island"))
                    {
                        // The island number is the text after the six letters of "Island"; for
                        // example, "Island2" gives 2.
                        numIsland.Add(int.Parse(tokens[0].Substring(6).TrimEnd()));
                        List<int> numbers = new List<int>();
                        List<string> names = new List<string>();
                        // Values alternate name, then count. After a name is added, k is advanced
                        // so the count right after it is read; for example, "[ a 2 b 1 ]" gives
                        // names (a, b) and counts (2, 1). Empty strings from repeated spaces are
                        // skipped only where a name is expected.
                        string[] array = scenario_lines[i].Split('[')[1].Split(']')[0].Trim().Replace("\t", " ").Split(' ');
                        for (int k = 0; k < array.Length; k++)
                        {
                            if (array[k] != "")
                            {
                                names.Add(array[k]);
                                k++;
                                numbers.Add(int.Parse(array[k]));
                            }
                        }

                        coreNo.Add(numbers);
                        coreNames.Add(names);
                    }
                    if (tokens[0] == "BUS")
                    {
                        // Tokens containing "(I" are labels. Every other nonempty token is a bus
                        // count appended in order, so its position in the list stands for the
                        // island.
                        string[] array = scenario_lines[i].Split('[')[1].Split(']')[0].Trim().Replace("\t", " ").Split(' ');
                        for (int k = 0; k < array.Length; k++)
                        {
                            if (!array[k].Contains("(I") && array[k] != "")
                            {
                                NumBusOfIsland.Add(int.Parse(array[k]));
                            }
                        }
                    }
                    if (tokens[0] == "V_LEVEL")
                    {
                        //WF: added
                        string unitabrev = tokens[2].Trim().Split('#')[0];
                        // Ratio that converts the file's unit into volts. For example, if the file
                        // unit's c is one thousandth of the base unit's c, every value is
                        // multiplied by 0.001.
                        float convR = Convert.ToSingle(mu.unitsByAbrev[unitabrev].c / mu.unitsByAbrev[baseunits[2]].c);

                        string[] array = scenario_lines[i].Split('[')[1].Split(']')[0].Trim().Replace("\t", " ").Split(' ');
                        // Sized for label/value pairs. Labels containing "(V" and empty tokens are
                        // skipped, so k counts values only.
                        float[] numbers = new float[array.Length / 2];
                        int k = 0;
                        for (int p = 0; p < array.Length; p++)
                        {
                            //WF: dynamic typing resolved, explicit typing
                            if (!array[p].Contains("(V") && array[p] != "")
                            {
                                numbers[k] = float.Parse(array[p], CultureInfo.InvariantCulture.NumberFormat) * convR;
                                k++;
                            }
                        }
                        //WF: added unit: baseunits[2]
                        socVoltage = new SoCVoltageLevels(numbers, baseunits[2]);
                    }
                    // Reads numIsland.Count and the length of socVoltage, so the Island and
                    // V_LEVEL lines must come earlier in the scenario file.
                    if (tokens[0] == "V_ASSIGN")
                    {
                        string[] array = scenario_lines[i].Split('[')[1].Split(']')[0].Trim().Replace("\t", " ").Split(' ');
                        for (int p = 1; p <= numIsland.Count; p++)
                        {
                            List<int> vj = new List<int>();
                            for (int q = 1; q <= socVoltage.V_LEVEL.Length; q++)
                            {
                                bool val = true;
                                // Pairs are read as island label, then voltage label. Example with
                                // two levels: "[ (I1) V1 (I1) V2 (I2) V2 ]" yields island 1 → (1,
                                // 2) and island 2 → (0, 2).
                                for (int k = 0; k < array.Length; k += 2)
                                {
                                    val = true;
                                    if (array[k].Contains("(I" + p.ToString())
                                         && array[k] != ""
                                         && array[k + 1].Contains("V" + q.ToString())
                                         && array[k + 1] != "")
                                    {
                                        val = false;
                                        vj.Add(q);
                                        break;
                                    }
                                }
                                if (val)
                                {
                                    vj.Add(0);
                                }
                            }
                            VIsland.Add(vj);
                        }
                    }
                    if (tokens[0] == "MAX_ATE_F")
                    {
                        string unitabrev = tokens[2].Trim().Split('#')[0];
                        // Same ratio scheme as V_LEVEL, converting into MHz (baseunits[3]).
                        float convR = Convert.ToSingle(mu.unitsByAbrev[unitabrev].c / mu.unitsByAbrev[baseunits[3]].c);
                        // The ATE frequency is parsed as a double, scaled into MHz and stored
                        // together with that unit.
                        ate = new ATEF(double.Parse(tokens[1].Trim(), CultureInfo.InvariantCulture.NumberFormat) * convR, baseunits[3]);
                    }
                    if (tokens[0] == "TDM_FQ")
                    {
                        string unitabrev = tokens[2].Trim().Split('#')[0];
                        float convR = Convert.ToSingle(mu.unitsByAbrev[unitabrev].c / mu.unitsByAbrev[baseunits[3]].c);

                        string[] array = scenario_lines[i].Split('[')[1].Split(']')[0].Trim().Replace("\t", " ").Split(' ');
                        float[] numbers = new float[array.Length / 2];
                        int k = 0;
                        for (int p = 0; p < array.Length; p++)
                        {
                            //WF: dynamic typing resolved, explicit typing
                            if (!array[p].Contains("(F") && array[p] != "")
                            {
                                numbers[k] = float.Parse(array[p], CultureInfo.InvariantCulture.NumberFormat) * convR;
                                k++;
                            }
                        }
                        //WF: added unit: baseunits[3]
                        soCFQLevels = new SoCFQLevels(numbers, baseunits[3]);
                    }
                    if (tokens[0] == "BUS_LINES_No")
                    {
                        //WF: dynamic typing resolved, explicit typing
                        busLinesNo = Convert.ToInt32(double.Parse(scenario_lines[i].Split(':')[1].Trim(), CultureInfo.InvariantCulture.NumberFormat));
                    }
                    if (tokens[0] == "MAX_TAM_BUS_No")
                    {
                        //WF: dynamic typing resolved, explicit typing
                        num_scanchains = Convert.ToInt32(double.Parse(scenario_lines[i].Split(':')[1].Trim(), CultureInfo.InvariantCulture.NumberFormat));
                    }
                    if (tokens[0] == "P_ISLAND")
                    {
                        string unitabrev = tokens[2].Trim().Split('#')[0];
                        float convR = Convert.ToSingle(mu.unitsByAbrev[unitabrev].c / mu.unitsByAbrev[baseunits[5]].c);

                        string[] array = scenario_lines[i].Split('[')[1].Split(']')[0].Trim().Replace("\t", " ").Split(' ');
                        // One power limit per island label, converted to uW.
                        // derive2DSoCFromConfWFP later reads one entry per island from this array.
                        float[] PLlist = new float[array.Length / 2];
                        int k = 0;
                        for (int p = 0; p < array.Length; p++)
                        {
                            if (!array[p].Contains("(I") && array[p] != "")
                            {
                                // Values are stored in the order the island labels appear, not by
                                // the island number inside a label.
                                PLlist[k] = float.Parse(array[p], CultureInfo.InvariantCulture.NumberFormat) * convR;
                                k++;
                            }
                        }
                        //WF: added unit baseunits[5]
                        pL = new SoCPowerLimit(PLlist, baseunits[5]);
                    }
                }
                catch (Exception e)
                {
                    // Only the exception message is printed; the line number and keyword are not
                    // reported.
                    Console.WriteLine(e.Message);
                }
            }

            // Builds every core instance from the island lists; this also resets Messages, which
            // the returned data then shares. When no core is produced, because names are missing
            // from the data files or none are listed, only AllCores and COREMESSAGE are set on the
            // result.
            data.AllCores = CreateListOfCoresWFP(coreNo, coreNames).AllCores;
            data.COREMESSAGE = Messages;
            if (data.AllCores.Count > 0)
            {
                // Writes the per-island area estimate file before any floorplanning.
                socinfoperIslandWFP(data.AllCores, numIsland.Count, socname);
                // A string comparison with "true". When it matches, the hotspot object prepares
                // its floorplanner run from the cores and returns its start information; otherwise
                // an empty ProcessStartInfo is stored.
                if (hotspot.HotspotParameters[2] == "true")
                {
                    // PROCESSING HOTSPOT AROUND CORES
                    data.StartInfo = hotspot.IPCOREHotfloorplannerWFP(data.AllCores, socname);
                }
                else
                {
                    data.StartInfo = new System.Diagnostics.ProcessStartInfo();
                }
                data.CoreNamePerIsland = coreNames;
                data.CoreNumberPerIsland = coreNo;
                data.NumBusOfIsland = NumBusOfIsland;
                data.NumBusOfSoC = num_scanchains;
                data.NumIsland = numIsland;
                data.SurfacePerIsland = islsurface;
                data.VoltageLevels = socVoltage;
                data.PowerLimit = pL;
                data.VoltagesPerIsland = VIsland;
                data.ATE_F = ate;
                data.NumBusLines = busLinesNo;
                data.SOCNAME = socname;
            }

            return data;
        }

        /// <summary>
        /// Second step after Derive2DIPSoCWFP, taking the IP2DSoC it returned. The floorplan file
        /// name is SOCNAME with its last four characters replaced by ".flp", and getCoresFromFlpWFP
        /// waits for that file to exist before reading it. The SoC description files are written in
        /// both branches.
        /// </summary>
        public void concludeFloorplanWFP(IP2DSoC data)
        {
            //WF: added, whether or not hotspot is evoked as a process
            if (hotspot.HotspotParameters[2] == "true")
            {
                List<IPCORE> flpcores = new List<IPCORE>();
                // With flpSimple the coordinates read from the .flp file are used as they are, and
                // only the trace and distance files are written.
                createSoC.flpChoice fpmethod = createSoC.flpChoice.flpSimple;
                // LOAD CORES DATA FROM FLPFILE
                flpcores = getCoresFromFlpWFP(data.AllCores, data.SOCNAME.Remove(data.SOCNAME.Length - 4) + ".flp");
                // CREATE FLOORPLAN USING TWO STEPS FLOORPLANNER
                create2DFloorplanWFP(data.NumIsland, flpcores, data.AllCores.Count, data.SOCNAME, fpmethod);
                // The box is rebuilt from the SoC name and the hotspot settings after
                // create2DFloorplanWFP has written its files.
                box = new IP2DSoCBox(data.SOCNAME, hotspot);
                flpcores.Clear();
            }
            //WF: added whether or not hotspot was evoked
            //WF: calling for power loads, and wrapper characteristics
            derive2DSoCFromConfWFP(data.NumIsland.Count, data.AllCores, data.VoltageLevels, data.VoltagesPerIsland, data.ATE_F, data.NumBusOfSoC, data.NumBusLines, data.PowerLimit, data.SOCNAME);
            Console.WriteLine("SoC configuration ready");
        }

        /// <summary>
        /// Checks that every core name listed in the scenario has data available, then creates one
        /// IPCORE per requested copy. Names from the scenario form the governing set. The governed
        /// set is either the resource keys (Default) or the data file names without their last four
        /// characters. Missing names give Error messages and block core creation, while extra data
        /// files only give Warning messages.
        /// </summary>
        public IP2DSoC CreateListOfCoresWFP(List<List<int>> corenumber, List<List<string>> corename)
        {
            IP2DSoC data = new IP2DSoC();
            List<IPCORE> allcores = new List<IPCORE>();
            List<string> governingcorenames = new List<string>();
            List<string> governedcorenames = new List<string>();
            List<string> missingcorenames = new List<string>();
            List<string> redundantcorenames = new List<string>();
            //WF
            Messages = new List<string>();
            // valvD decides whether any cores are built; it becomes true only when no scenario
            // name is missing.
            bool valvD = false;
            bool identifiedCDF = false;

            foreach (List<string> lstcn in corename)
            {
                if (lstcn != null)
                {
                    foreach (string cn in lstcn)
                    {
                        governingcorenames.Add(cn);
                    }
                }
            }

            // Duplicates are dropped, so a core used on several islands is checked once.
            governingcorenames = governingcorenames.Distinct().ToList();

            if (CoreDataFiles[0] == "Default")
            {
                // Reads the resource set for the invariant culture, creating it if needed but not
                // falling back to parent cultures. Every resource key is taken as an available
                // core name.
                var resourceSet = TDMSLibrary2DSoC.Properties.Resources.ResourceManager.GetResourceSet(CultureInfo.InvariantCulture, true, false);

                if (resourceSet == null)
                {
                    Messages.Add("CDF:Local benchmark cores cannot be found.:Error");
                    //CFD Error, no local stored benchmark cores
                }
                else
                {
                    // identifiedCDF marks Default mode with resources found; it suppresses the
                    // redundant-file warnings below.
                    identifiedCDF = true;
                    foreach (System.Collections.DictionaryEntry item in resourceSet)
                    {
                        governedcorenames.Add(item.Key.ToString());
                    }
                    Messages.Add("CDF:Default:OK");
                    //CFD OK, local cores refreshed
                }
            }

            if (CoreDataFiles[0] != "Default")
            {
                for (int i = 0; i < CoreDataFiles.Length; i++)
                {
                    //WF: simplified
                    string cname = Path.GetFileName(CoreDataFiles[i]);
                    // Assumes a four-character extension such as ".txt". A file name shorter than
                    // four characters makes Remove throw.
                    string tempName = cname.Remove(cname.Length - 4);
                    governedcorenames.Add(tempName);
                }
                governedcorenames = governedcorenames.Distinct().ToList();
            }

            // Example: scenario names (a, b) and files (a, c) give missing (b) and redundant (c).
            missingcorenames = (governingcorenames.Except(governedcorenames)).ToList();
            redundantcorenames = (governedcorenames.Except(governingcorenames)).ToList();

            if (missingcorenames.Count > 0)
            {
                for (int i = 0; i < missingcorenames.Count; i++)
                {
                    //Core data file missingcorenames[i] in initialization file, is not loaded. Check selected IP cores.
                    Messages.Add("CDF:Core data file " + missingcorenames[i] + " in initialization file, is not loaded. Check selected IP cores.:Error");
                }
            }
            else
            {
                //CFD selected cores OK
                valvD = true;
                Messages.Add("CDF:IPCORES:OK");
            }
            // Extra data files are reported only outside Default mode, or when the resource set
            // was not found; unused resources in Default mode give no message.
            if (!identifiedCDF)
            {
                if (redundantcorenames.Count > 0)
                {
                    // stubMessage joins all redundant names into one sentence; for example, (c, d,
                    // e) gives "Core data files c, d, e are not included in initialization file.".
                    // Here it only decides valvD and is not added to Messages.
                    string stubMessage = "";
                    for (int i = 0; i < redundantcorenames.Count; i++)
                    {
                        //Core data file redundantcorenames[i] is not included in initialization file.
                        Messages.Add("CDF:Core data file " + redundantcorenames[i] + " is not included in initialization file.:Warning");
                        if (redundantcorenames.Count == 1)
                        {
                            stubMessage = stubMessage + "Core data file " + redundantcorenames[i] + " is not included in initialization file.";
                        }
                        if (redundantcorenames.Count > 1)
                        {
                            if (i == 0)
                            {
                                stubMessage = "Core data files " + redundantcorenames[i] + ", ";
                            }
                            if (0 < i && i < redundantcorenames.Count - 1)
                            {
                                stubMessage = stubMessage + redundantcorenames[i] + ", ";
                            }
                            if (i == redundantcorenames.Count - 1)
                            {
                                stubMessage = stubMessage + redundantcorenames[i] + " are not included in initialization file.";
                            }
                        }
                    }
                    // A warning alone does not block core creation: valvD is set as long as
                    // nothing is missing.
                    if (stubMessage.Length > 0 && missingcorenames.Count == 0)
                    {
                        valvD = true;
                    }
                }
                else if (missingcorenames.Count == 0)
                {
                    valvD = true;
                    Messages.Add("CDF:IPCORES:OK");
                }
            }
            //CFD, OK, loaded from local cores
            if (valvD)
            {
                // Cores are numbered from 1 across all islands, in the order islands and names
                // appear. Each gets an island number equal to its list position + 1. Example:
                // island lists (a×2) and (b×1) give a#1 and a#2 on island 1, and b#3 on island 2.
                int globalcorecount = 1;
                foreach (List<int> ln in corenumber)
                {
                    for (int lnelement = 0; lnelement < ln.Count; lnelement++)
                    {
                        if (ln[lnelement] > 0)
                        {
                            for (int j = 0; j < ln[lnelement]; j++)
                            {
                                // IndexOf finds the island list by reference, so each island's
                                // list must be a distinct object, as Derive2DIPSoCWFP creates
                                // them.
                                allcores.Add(createFullCoreWFP(corename[corenumber.IndexOf(ln)].ElementAt(lnelement), globalcorecount, corenumber.IndexOf(ln) + 1));
                                globalcorecount++;
                            }
                        }
                    }
                }
            }
            data.AllCores = allcores;
            data.COREMESSAGE = Messages;
            return data;
        }



        /// <summary>
        /// Reads one core's data, from its file or from an embedded benchmark in Default mode, and
        /// returns an IPCORE with the given global index and island. Each recognised keyword line
        /// fills one part, converting numbers to the base units. CreateListOfCoresWFP only calls
        /// this for names it found among the data files, so a matching file is expected.
        /// </summary>
        public IPCORE createFullCoreWFP(string CoreName, int index, int island)
        {
            ReadWriteTextFile read = new ReadWriteTextFile();
            string[] core = null;
            LibraryInfo libinfo = new LibraryInfo();
            coreFrame frame = new coreFrame();
            TDMFrequency tdmfreq = new TDMFrequency();
            supportedVoltages supv = new supportedVoltages();
            stateRetention sret = new stateRetention();
            testTime tt = new testTime();
            testPower tp = new testPower();
            testStaticPower tsp = new testStaticPower();
            //add wrapper test row
            testWrapper wrp = new testWrapper();
            coreFactor factor = new coreFactor();
            // Keywords that count as present only when their line occurs. After parsing they are
            // compared with guidingelements to find which optional parts are missing.
            List<string> loadedelements = new List<string>();
            loadedelements.Add("REF_TECH");
            loadedelements.Add("GEOMETRY");
            loadedelements.Add("FQ");
            loadedelements.Add("V_LEVEL");
            loadedelements.Add("TI_TIME");
            loadedelements.Add("SR_TIME");
            loadedelements.Add("P_CORE");
            //WF: added
            loadedelements.Add("SP_CORE");
            //WF: added
            loadedelements.Add("CORE_WRAPPER_PP");
            loadedelements.Add("FACTOR");

            List<string> guidingelements = new List<string>();
            List<string> missingcorenames = new List<string>();

            // In Default mode the core text is fetched by name through getBenchmarksDataFromFile;
            // otherwise the first data file whose name matches is read.
            if (CoreDataFiles[0] == "Default")
            {
                core = read.getBenchmarksDataFromFile(CoreName);
            }
            else
            {
                for (int k = 0; k < CoreDataFiles.Length; k++)
                {
                    string cname = Path.GetFileName(CoreDataFiles[k]);
                    string tempName = cname.Remove(cname.Length - 4);
                    if (tempName == CoreName)
                    {
                        core = read.readtxtfile(CoreDataFiles[k]);
                        break;
                    }
                }
            }

            foreach (string lines in core)
            {
                string[] words = lines.Split(':');
                if (words[0] == "REF_TECH")
                {
                    guidingelements.Add(words[0]);
                    string[] numbers = lines.Split('[')[1].Split(']')[0].Trim().Replace("\t", " ").Split(' ');
                    string initial = numbers[0];
                    string unitabrev = words[2].Trim().Split('#')[0];
                    // The technology value is the second bracket entry, converted to nm; the first
                    // entry is kept as text.
                    float technology = ((float)(mu.unitsByAbrev[unitabrev].c / mu.unitsByAbrev[baseunits[0]].c) * float.Parse(numbers[1], CultureInfo.InvariantCulture.NumberFormat));
                    libinfo = new LibraryInfo(initial, technology, baseunits[0]);
                }

                if (words[0] == "GEOMETRY")
                {
                    guidingelements.Add(words[0]);
                    string[] array = lines.Split('[')[1].Split(']')[0].Trim().Replace("\t", " ").Split(' ');

                    string unitabrev = words[2].Trim().Split('#')[0];
                    float convR = Convert.ToSingle(mu.unitsByAbrev[unitabrev].c / mu.unitsByAbrev[baseunits[1]].c);

                    // Bracket order is x, y, width, height, each converted to um.
                    float x = float.Parse(array[0], CultureInfo.InvariantCulture.NumberFormat) * convR;
                    float y = float.Parse(array[1], CultureInfo.InvariantCulture.NumberFormat) * convR;
                    float w = float.Parse(array[2], CultureInfo.InvariantCulture.NumberFormat) * convR;
                    float h = float.Parse(array[3], CultureInfo.InvariantCulture.NumberFormat) * convR;
                    frame = new coreFrame(new Rect(x, y, w, h), baseunits[1]);
                }

                if (words[0] == "FQ")
                {
                    guidingelements.Add(words[0]);
                    string[] array = lines.Split('[')[1].Split(']')[0].Trim().Replace("\t", " ").Split(' ');
                    // One frequency per "(F" label, converted to MHz, in file order.
                    float[] freqlevs = new float[array.Length / 2];
                    int k = 0;
                    string unitabrev = words[2].Trim().Split('#')[0];
                    float convR = Convert.ToSingle(mu.unitsByAbrev[unitabrev].c / mu.unitsByAbrev[baseunits[3]].c);
                    for (int p = 0; p < array.Length; p++)
                    {
                        if (!array[p].Contains("(F") && array[p] != "")
                        {
                            freqlevs[k] = float.Parse(array[p], CultureInfo.InvariantCulture.NumberFormat) * convR;
                            k++;
                        }
                    }
                    //WF: added unit
                    tdmfreq = new TDMFrequency(freqlevs,baseunits[3]);
                }
                if (words[0] == "V_LEVEL")
                {
                    guidingelements.Add(words[0]);
                    string[] array = lines.Split('[')[1].Split(']')[0].Trim().Replace("\t", " ").Split(' ');
                    float[] voltlevs = new float[array.Length / 2];
                    int k = 0;
                    string unitabrev = words[2].Trim().Split('#')[0];
                    float convR = Convert.ToSingle(mu.unitsByAbrev[unitabrev].c / mu.unitsByAbrev[baseunits[2]].c);
                    for (int p = 0; p < array.Length; p++)
                    {
                        if (!array[p].Contains("(V") && array[p] != "")
                        {
                            voltlevs[k] = float.Parse(array[p], CultureInfo.InvariantCulture.NumberFormat) * convR;
                            k++;
                        }
                    }
                    //WF: added unit
                    supv = new supportedVoltages(voltlevs, baseunits[2]);
                }

                if (words[0] == "TI_TIME")
                {
                    guidingelements.Add(words[0]);
                    string[] array = lines.Split('[')[1].Split(']')[0].Trim().Replace("\t", " ").Split(' ');
                    // numTDMfq holds the number of voltage levels from this file's V_LEVEL line,
                    // so that line must come earlier in the file. numV is then the number of
                    // values per voltage.
                    int numTDMfq = supv.V_LEVEL.Length;
                    int numV = array.Length / 2 / numTDMfq;
                    float[] time = new float[numV * numTDMfq];
                    int temp2 = 0;
                    int temp1 = 0;
                    string unitabrev = words[2].Trim().Split('#')[0];
                    float convR = Convert.ToSingle(mu.unitsByAbrev[unitabrev].c / mu.unitsByAbrev[baseunits[4]].c);
                    // Values are stored in file order, since temp2 + temp1 * numV just counts up.
                    // Example with 2 voltages and 3 frequencies: 12 tokens give numV = 3 and six
                    // slots. Slots 0–2 belong to the first voltage and 3–5 to the second, matching
                    // the j - 1 + FQ.Length * indV lookup in derive2DSoCFromConfWFP.
                    for (int i = 0; i < array.Length; i++)
                    {
                        if (!array[i].Contains("(F") && array[i] != "")
                        {
                            time[(temp2 + temp1 * numV)] = float.Parse(array[i], CultureInfo.InvariantCulture.NumberFormat) * convR;
                            temp2++;
                            if (temp2 == numV)
                            {
                                temp2 = 0;
                                temp1++;
                            }
                        }
                    }
                    //WF: added unit
                    tt = new testTime(time, baseunits[4]);
                }
                if (words[0] == "SR_TIME")
                {
                    guidingelements.Add(words[0]);
                    string[] array = lines.Split('[')[1].Split(']')[0].Trim().Replace("\t", " ").Split(' ');
                    // One retention time per voltage level, in file order, converted to us.
                    float[] time = new float[array.Length / 2];
                    int temp = 0;
                    string unitabrev = words[2].Trim().Split('#')[0];
                    float convR = Convert.ToSingle(mu.unitsByAbrev[unitabrev].c / mu.unitsByAbrev[baseunits[4]].c);
                    for (int i = 0; i < array.Length; i++)
                    {
                        if (!array[i].Contains("(V") && array[i] != "")
                        {
                            time[temp] = float.Parse(array[i], CultureInfo.InvariantCulture.NumberFormat) * convR;
                            temp++;
                        }
                    }
                    //WF: added unit
                    sret = new stateRetention(time, baseunits[4]);
                }
                if (words[0] == "P_CORE")
                {
                    guidingelements.Add(words[0]);
                    string[] array = lines.Split('[')[1].Split(']')[0].Trim().Replace("\t", " ").Split(' ');
                    // Same layout as TI_TIME (per voltage, one value per frequency), converted to
                    // uW.
                    int numTDMfq = supv.V_LEVEL.Length;
                    int numV = array.Length / 2 / numTDMfq;
                    float[] power = new float[numV * numTDMfq];
                    int temp2 = 0;
                    int temp1 = 0;
                    string unitabrev = words[2].Trim().Split('#')[0];
                    float convR = Convert.ToSingle(mu.unitsByAbrev[unitabrev].c / mu.unitsByAbrev[baseunits[5]].c);
                    for (int i = 0; i < array.Length; i++)
                    {
                        if (!array[i].Contains("(F") && array[i] != "")
                        {
                            power[(temp2 + temp1 * numV)] = float.Parse(array[i], CultureInfo.InvariantCulture.NumberFormat) * convR;
                            temp2++;
                            if (temp2 == numV)
                            {
                                temp2 = 0;
                                temp1++;
                            }
                        }
                    }
                    //WF: added unit
                    tp = new testPower(power, baseunits[5]);
                }
                //WF: added
                if (words[0] == "SP_CORE")
                {
                    guidingelements.Add(words[0]);
                    string[] array = lines.Split('[')[1].Split(']')[0].Trim().Replace("\t", " ").Split(' ');
                    // One static power value per voltage level. derive2DSoCFromConfWFP reads it by
                    // voltage index alone.
                    float[] power = new float[array.Length / 2];
                    int temp = 0;
                    string unitabrev = words[2].Trim().Split('#')[0];
                    float convR = Convert.ToSingle(mu.unitsByAbrev[unitabrev].c / mu.unitsByAbrev[baseunits[5]].c);
                    for (int i = 0; i < array.Length; i++)
                    {
                        if (!array[i].Contains("(V") && array[i] != "")
                        {
                            power[temp] = float.Parse(array[i], CultureInfo.InvariantCulture.NumberFormat) * convR;
                            temp++;
                        }
                    }
                    tsp = new testStaticPower(power, baseunits[5]);
                }
                //WF: added
                if (words[0] == "CORE_WRAPPER_PP")
                {
                    guidingelements.Add(words[0]);
                    // The wrapper value is the plain integer after the colon, not a bracketed
                    // list.
                    wrp = new testWrapper(int.Parse(words[1].Trim(), CultureInfo.InvariantCulture.NumberFormat));
                }
                if (words[0] == "FACTOR")
                {
                    guidingelements.Add(words[0]);
                    string[] array = lines.Split('[')[1].Split(']')[0].Trim().Replace("\t", " ").Split(' ');
                    // Each factor defaults to 1 and is replaced by the token after its label.
                    // "(SP" does not contain "(P", so the static and dynamic labels do not clash.
                    float af = 1;
                    float tf = 1;
                    float pf = 1;
                    float spf = 1;
                    int k = 0;
                    for (int p = 0; p < array.Length; p++)
                    {
                        if (array[p].Contains("(A"))
                        {
                            af = float.Parse(array[p + 1], CultureInfo.InvariantCulture.NumberFormat);
                            k++;
                        }
                        if (array[p].Contains("(T"))
                        {
                            tf = float.Parse(array[p + 1], CultureInfo.InvariantCulture.NumberFormat);
                            k++;
                        }
                        if (array[p].Contains("(P"))
                        {
                            pf = float.Parse(array[p + 1], CultureInfo.InvariantCulture.NumberFormat);
                            k++;
                        }
                        if (array[p].Contains("(SP"))
                        {
                            spf = float.Parse(array[p + 1], CultureInfo.InvariantCulture.NumberFormat);
                            k++;
                        }
                    }
                    factor = new coreFactor(af, tf, pf, spf);
                }
            }
            // Lists keywords that never appeared. Only the four optional parts are disabled; a
            // missing REF_TECH, GEOMETRY, FQ, V_LEVEL, TI_TIME or FACTOR leaves its default object
            // as it is.
            missingcorenames = (loadedelements.Except(guidingelements)).ToList();
            for (int i = 0; i < missingcorenames.Count; i++)
            {
                if (missingcorenames[i] == "SR_TIME")
                {
                    // Disabled parts later drop their whole section from the .soc or .tam output
                    // if any core has them disabled.
                    sret.Enable = false;
                }
                if (missingcorenames[i] == "P_CORE")
                {
                    tp.Enable = false;
                }
                if (missingcorenames[i] == "SP_CORE")
                {
                    tsp.Enable = false;
                }
                if (missingcorenames[i] == "CORE_WRAPPER_PP")
                {
                    wrp.Enable = false;
                }
            }
            // The layer is passed as 0.
            IPCORE newcore = new IPCORE(CoreName, libinfo, frame, factor, tdmfreq, supv, tt, sret, tp, tsp, index, island, 0, wrp);
            //WF: wrapper included
            return newcore;
        }


        /// <summary>
        /// Writes one line per island with the summed core frame areas, for example "Island 1
        /// Surface: 2500um^2", to socname followed by "_estimate_fp.txt". Islands are numbered
        /// 1..numIsland, and an island without cores gets 0.
        /// </summary>
        public void socinfoperIslandWFP(List<IPCORE> allcores, int numIsland, string socname)
        {
            ReadWriteTextFile read = new ReadWriteTextFile();
            string[] socisland = new string[numIsland];
            for (int i = 0; i < numIsland; i++)
            {
                // Cores are matched by their 1-based island number.
                List<IPCORE> oncores = allcores.FindAll(p => p.island == i + 1);
                double islperf = GetSurfaceWFP(oncores);

                //WF: added
                socisland[i] = "Island " + (i + 1).ToString() + " Surface: " + islperf.ToString(CultureInfo.InvariantCulture.NumberFormat) + baseunits[6];
            }
            read.writeFile(socisland, socname + "_estimate_fp.txt");
        }

        //WF: added
        public double GetSurfaceWFP(List<IPCORE> islandcores)
        {
            // Adds up each frame's GetSurface value, so it is the total core area rather than the
            // area of a bounding box.
            double totalwIsland = 0;
            for (int i = 0; i < islandcores.Count; i++)
            {
                totalwIsland = totalwIsland + islandcores[i].Frame.GetSurface();
            }
            return totalwIsland;
        }

        //WF: checked, usefull
        public List<IPCORE> getCoresFromFlpWFP(List<IPCORE> allcores, string flpfile)
        {
            // Keeps polling until the floorplan file exists. Nothing in this method creates the
            // file, so the call does not return before some other step writes it.
            do
            {

            } while (!File.Exists(flpfile));


            ReadWriteTextFile read = new ReadWriteTextFile();
            List<IPCORE> flpcores = new List<IPCORE>();
            string[] allFlpLines = read.readtxtfile(flpfile);
            // Each line is tab-separated as name, width, height, x, y. Only the first eight
            // characters of each number are parsed, so each numeric field needs at least eight
            // characters or Substring throws.
            for (int i = 0; i < allFlpLines.Length; i++)
            {
                string[] lineFLP = allFlpLines[i].Split('\t');
                string strx = lineFLP[3].Substring(0, 8);
                string stry = lineFLP[4].Substring(0, 8);
                string strw = lineFLP[1].Substring(0, 8);
                string strh = lineFLP[2].Substring(0, 8);
                float x = float.Parse(strx, CultureInfo.InvariantCulture.NumberFormat);
                float y = float.Parse(stry, CultureInfo.InvariantCulture.NumberFormat);
                float w = float.Parse(strw, CultureInfo.InvariantCulture.NumberFormat);
                float h = float.Parse(strh, CultureInfo.InvariantCulture.NumberFormat);
                Rect rectX = new Rect(x, y, w, h);
                string unitabrev = mu.METER.abbrev;
                coreFrame frame = new coreFrame(rectX, unitabrev);

                // Lines are matched to cores by position: line i takes the data of allcores[i],
                // takes only its geometry from the file, and resets the factor. Extra lines become
                // placeholder blocks named from the file, with island 0 and index i + 1.
                if (allcores.Count > i)
                {
                    //WF: wrapper included
                    IPCORE core = new IPCORE(allcores[i].coreName, allcores[i].Lib, frame, new coreFactor(), allcores[i].TDMFQ, allcores[i].VoltageLevels, allcores[i].coreTestTime, allcores[i].coreStateRetention, allcores[i].coreTestDynamicPower, allcores[i].coreTestStaticPower, allcores[i].index, allcores[i].island, 0, allcores[i].coreWrapper);
                    flpcores.Add(core);
                }
                else
                {
                    //WF: wrapper included
                    IPCORE core = new IPCORE(lineFLP[0], new LibraryInfo(), frame, new coreFactor(), new TDMFrequency(), new supportedVoltages(), new testTime(), new stateRetention(), new testPower(), new testStaticPower(), i + 1, 0, 0, new testWrapper());
                    flpcores.Add(core);
                }
            }
            return flpcores;
        }

        //WF: checked, ok
        public void create2DFloorplanWFP(List<int> numIsland, List<IPCORE> flpcores, int corenumber, string socname, flpChoice method)
        {
            // The box is built from the cores' frames and the hotspot settings. The Normal method
            // uses its surface as the area target, and the Direct method uses its bin width and
            // height.
            box = new IP2DSoCBox(flpcores, hotspot);

            List<IPCORE> freeRectangles = new List<IPCORE>();
            List<IPCORE> usedRectangles = new List<IPCORE>();
            List<IPCORE> corelist = new List<IPCORE>();

            // The chosen method runs once for each entry of flpcores. The free and used lists are
            // cleared after each Normal or Direct run, so every run starts from an empty layout.
            for (int i = 0; i < flpcores.Count; i++)
            {
                switch (method)
                {
                    case flpChoice.flpNormal:
                        {
                            corelist = NormalFloorplanWFP(freeRectangles, usedRectangles, flpcores, box.surface);
                            freeRectangles.Clear();
                            usedRectangles.Clear();
                            WriteFlpandPtraceNormalWFP(corelist, corenumber, socname);
                            break;
                        }
                    case flpChoice.flpDirect:
                        {
                            // Direct mode writes only the trace file, not a new floorplan.
                            corelist = DirectFloorplanWFP(freeRectangles, usedRectangles, flpcores, box.binwidth, box.binheight);
                            freeRectangles.Clear();
                            usedRectangles.Clear();
                            WritePtraceWFP(corelist, corenumber, socname);
                            break;
                        }
                    case flpChoice.flpSimple:
                        {
                            // Simple mode takes the cores as read from the floorplan file.
                            // WritePtraceWFP then sorts this same list by index and renumbers the
                            // island-0 entries.
                            corelist = flpcores;
                            WritePtraceWFP(corelist, corenumber, socname);
                            break;
                        }
                    default:
                        break;

                }
            }

            // Distances are computed on the list produced by the last run.
            getDistanceWFP(corelist, socname);
        }

        /// <summary>
        /// Lays cores into one bin of the given size without moving them. The bin starts as a
        /// single free rectangle, cores are taken in order of x + y, and each core's own frame is
        /// cut out of the free space. The result lists the placed cores followed by the leftover
        /// free rectangles, which are named "idle" and have island 0.
        /// </summary>
        public List<IPCORE> DirectFloorplanWFP(List<IPCORE> freeRectangles, List<IPCORE> usedRectangles, List<IPCORE> allcores, float binwidth, float binheight)
        {
            List<IPCORE> corelist = new List<IPCORE>();

            Rect bins = new Rect(0, 0, binwidth, binheight);
            string unitabrev = mu.METER.abbrev;
            // The bin frame is labelled with the METER abbreviation from mu.
            coreFrame frame = new coreFrame(bins, unitabrev);

            //WF: wrapper included
            IPCORE idlecore = new IPCORE("idle", new LibraryInfo(), frame, new coreFactor(), new TDMFrequency(), new supportedVoltages(), new testTime(), new stateRetention(), new testPower(), new testStaticPower(), 0, 0, 0, new testWrapper());

            // The caller's free list receives the bin, and it is cut up in place as cores are
            // inserted.
            freeRectangles.Add(idlecore);

            // Sorting also reorders the caller's list.
            allcores.Sort((p1, p2) => (p1.Frame.rect.y + p1.Frame.rect.x).CompareTo(p2.Frame.rect.y + p2.Frame.rect.x));

            foreach (IPCORE core in allcores)
            {
                DirectInsertWFP(freeRectangles, usedRectangles, core);
            }
            foreach (IPCORE core in usedRectangles)
            {
                corelist.Add(core);
            }
            foreach (IPCORE core in freeRectangles)
            {
                corelist.Add(core);
            }
            return corelist;
        }

        /// <summary>
        /// Cuts newNode's rectangle out of every free rectangle it overlaps, replacing each with up
        /// to four smaller ones. It then prunes free rectangles held inside others and records
        /// newNode as used. The node keeps its existing position; no search is made.
        /// </summary>
        public IPCORE DirectInsertWFP(List<IPCORE> freeRectangles, List<IPCORE> usedRectangles, IPCORE newNode)
        {
            // SplitFreeNode removes element from vector so need to store its size before executing.
            int numfreeRects = freeRectangles.Count;



            // Remove the free space we lost in the bin.
            for (int i = 0; i < numfreeRects; i++)
            {
                // New pieces are appended at the end and are not visited, because the loop bound
                // was taken beforehand. On a removal, i and the bound both step back, so the
                // rectangle now in slot i is still checked.
                if (SplitFreeNodeWFP(freeRectangles, freeRectangles[i], ref newNode))
                {
                    freeRectangles.RemoveAt(i);
                    i--;
                    numfreeRects--;
                }
            }


            // Remove rectangles that have become empty/overlap/were subsumed by other rectangles
            PruneFreeListWFP(freeRectangles);

            // Remember the new used rectangle.
            usedRectangles.Add(newNode);

            return newNode;
        }

        /// <summary>
        /// Packs the island cores bottom-left into a strip 50000 high. Its width is the rounded
        /// square root of maxsurface, or the widest core if that is larger; for example, maxsurface
        /// 1,000,000 and a widest core of 800 give width 1000. The tight bounding box of the placed
        /// cores is then measured. A loop fills free space inside that box with idle blocks until
        /// the used area equals the box area, or no free piece lies inside.
        /// </summary>
        public List<IPCORE> NormalFloorplanWFP(List<IPCORE> freeRectangles, List<IPCORE> usedRectangles, List<IPCORE> islandcores, float maxsurface)
        {
            List<IPCORE> corelist = new List<IPCORE>();
            List<IPCORE> bufflist = new List<IPCORE>();
            //WF
            //Sqrt of island surface rounded, to get initial width for core placement, or the widest
            //core's width when that is larger. Height was taken as arbitrary value.
            float width = Math.Max((float)Math.Round(Math.Sqrt(maxsurface)), islandcores.Max(c => c.Frame.rect.width));
            // The height of 50000 bounds the strip; a core taller than the remaining free space
            // cannot be placed until free rectangles are merged.
            float height = 50000;
            coreFrame frame = new coreFrame(new Rect(0, 0, width, height), "m");

            //WF: wrapper included
            IPCORE idlecore = new IPCORE("idle", new LibraryInfo(), frame, new coreFactor(), new TDMFrequency(), new supportedVoltages(), new testTime(), new stateRetention(), new testPower(), new testStaticPower(), 0, 0, 0, new testWrapper());
            freeRectangles.Add(idlecore);

            // Consumes islandcores: NormalInsertWFP removes each core from the list as it is
            // placed.
            NormalInsertWFP(freeRectangles, usedRectangles, islandcores);

            // Sorting by yMax, then by xMax, lets the last element give the largest extent in each
            // direction. The second sort also leaves usedRectangles ordered by xMax.
            usedRectangles.Sort((p1, p2) => p1.Frame.rect.yMax.CompareTo(p2.Frame.rect.yMax));
            // This needs at least one placed core; an empty list makes the index -1.
            float height_new = usedRectangles[usedRectangles.Count - 1].Frame.rect.yMax;
            usedRectangles.Sort((p1, p2) => p1.Frame.rect.xMax.CompareTo(p2.Frame.rect.xMax));
            float width_new = usedRectangles[usedRectangles.Count - 1].Frame.rect.xMax;
            double totalsurf = width_new * height_new;
            // Both areas are rounded to whole units before comparing, so tiny float gaps left by
            // the splits do not keep the loop running.
            while (Math.Round(GetSurfaceWFP(usedRectangles),0) != Math.Round(totalsurf,0))
            {
                //WF: populate island with free rectangles at borders
                foreach (IPCORE core in freeRectangles)
                {
                    float x0 = 0;
                    float x1 = 0;
                    float y0 = 0;
                    float y1 = 0;

                    // A free rectangle counts only if its lower-left corner lies inside the
                    // bounding box, and its height and width are cut back to the box edge where it
                    // runs past. Example: with height_new 100, a free piece from y 80 with height
                    // 50 becomes y 80, height 20.
                    if (core.Frame.rect.yMin < height_new && core.Frame.rect.xMin < width_new)
                    {
                        if (core.Frame.rect.yMax > height_new)
                        {
                            y0 = core.Frame.rect.yMin;
                            y1 = height_new - core.Frame.rect.yMin;
                        }
                        else
                        {
                            y0 = core.Frame.rect.yMin;
                            y1 = core.Frame.rect.height;
                        }
                        if (core.Frame.rect.xMax > width_new)
                        {
                            x0 = core.Frame.rect.xMin;
                            x1 = width_new - core.Frame.rect.xMin;
                        }
                        else
                        {
                            x0 = core.Frame.rect.xMin;
                            x1 = core.Frame.rect.width;
                        }
                        // Each clipped piece becomes an idle block with island 0, ready to be
                        // inserted like a core.
                        idlecore = new IPCORE("idle", new LibraryInfo(), new coreFrame(new Rect(x0, y0, x1, y1), "m"), new coreFactor(), new TDMFrequency(), new supportedVoltages(), new testTime(), new stateRetention(), new testPower(), new testStaticPower(), 0, 0, 0, new testWrapper());
                        bufflist.Add(idlecore);
                    }

                }
                // Pruning drops idle candidates contained in others, so overlapping free pieces
                // are not all inserted.
                PruneFreeListWFP(bufflist);
                // When no candidate remains the loop stops, even if the two areas still differ.
                if (bufflist.Count == 0)
                {
                    break;
                }
                else
                {
                    // The idle candidates are placed like cores, in bottom-left order, which also
                    // removes them from bufflist.
                    NormalInsertWFP(freeRectangles, usedRectangles, bufflist);
                    //Border cases that may extend island beyond given borders
                    foreach (IPCORE core in usedRectangles)
                    {
                        // Placed blocks that extend beyond the box are trimmed to its edges.
                        // Blocks trimmed to zero or less, or lying at negative coordinates, are
                        // dropped just below.
                        if (core.Frame.rect.xMax > width_new)
                        {
                            core.Frame.rect.width = width_new - core.Frame.rect.xMin;
                        }
                        if (core.Frame.rect.yMax > height_new)
                        {
                            core.Frame.rect.height = height_new - core.Frame.rect.yMin;
                        }
                    }
                    // After a removal, i steps back so the element that moves into slot i is
                    // still checked.
                    for (int i = 0; i < usedRectangles.Count; i++)
                    {
                        if (usedRectangles[i].Frame.rect.height <= 0
                            || usedRectangles[i].Frame.rect.width <= 0
                            || usedRectangles[i].Frame.rect.xMin < 0
                            || usedRectangles[i].Frame.rect.yMin < 0)
                        {
                            usedRectangles.RemoveAt(i);
                            i--;
                        }
                    }
                }
            }

            foreach (IPCORE core in usedRectangles)
            {
                // Position and size are rounded to whole units before the blocks are returned.
                core.Frame.rect.xMin = (float)Math.Round(core.Frame.rect.xMin);
                core.Frame.rect.yMin = (float)Math.Round(core.Frame.rect.yMin);
                core.Frame.rect.height = (float)Math.Round(core.Frame.rect.height);
                core.Frame.rect.width = (float)Math.Round(core.Frame.rect.width);
                corelist.Add(core);
            }

            //WF: checking potential deviations from surface target
            Console.WriteLine((GetSurfaceWFP(corelist)- (width_new * height_new)));
            // Prints the difference between the final area and the bounding box area, then the
            // idle area as a percentage of the box.
            Console.WriteLine(GetSurfaceWFP(corelist.FindAll(p=>p.coreName.StartsWith("idle"))) / (width_new * height_new) * 100);
            return corelist;
        }

        /// <summary>
        /// Places all cores in corelist one at a time. Each round scores every remaining core
        /// against the free rectangles and picks the one whose top edge would be lowest, breaking
        /// ties by the smaller x. That core is placed and removed from corelist. When no core fits
        /// any free rectangle, adjacent free rectangles are merged and the round repeats.
        /// </summary>
        public void NormalInsertWFP(List<IPCORE> freeRectangles, List<IPCORE> usedRectangles, List<IPCORE> corelist)
        {
            while (corelist.Count > 0)
            {
                // The start values act as "no placement yet"; any real fit scores lower.
                float bestPositionScore1 = 2147483647;
                float bestPositionScore2 = 2147483647;
                int bestScoreCore = -1;
                IPCORE bestNode = new IPCORE("", new LibraryInfo(), new coreFrame(new Rect(), "m"), new coreFactor(), new TDMFrequency(), new supportedVoltages(), new testTime(), new stateRetention(), new testPower(), new testStaticPower(), 0, 0, 0, new testWrapper());

                for (int i = 0; i < corelist.Count; ++i)
                {
                    float score1 = 0;
                    float score2 = 0;

                    IPCORE newnode = ScoreRectWFP(freeRectangles, usedRectangles, corelist[i], 0, ref score1, ref score2);

                    // When nothing fits, FindPositionForNewNodeBottomLeftWFP leaves both scores at
                    // their start value. 2147483647 as a float equals int.MaxValue as a float, so
                    // the strict comparison fails and bestScoreCore stays -1.
                    if (score1 < bestPositionScore1 || (score1 == bestPositionScore1 && score2 < bestPositionScore2))
                    {
                        bestPositionScore1 = score1;
                        bestPositionScore2 = score2;
                        bestNode = newnode;
                        bestScoreCore = i;
                    }
                }

                // Rearranging only merges free rectangles that touch side by side; the loop then
                // tries every remaining core again.
                if (bestScoreCore == -1 && corelist.Count > 0)
                {
                    //core cannot be placed on the initial guessed dimension, rearrange free space
                    ReArrangefreeRectsWFP(freeRectangles);
                }
                else if (bestScoreCore == -1 && corelist.Count == 0)
                {
                    return;
                }
                else
                {
                    // Core placed on the island, continue with cycle....
                    PlaceRectWFP(freeRectangles, usedRectangles, bestNode);
                    corelist.RemoveAt(bestScoreCore);
                }
            }
        }

        /// <summary>
        /// Returns false when the rectangles do not overlap. Otherwise it adds up to four free
        /// rectangles: the parts of freeNode below, above, left of and right of usedNode, each
        /// spanning freeNode fully in the other direction. It returns true so the caller removes
        /// freeNode. Example: free (0, 0, 10, 10) and used (2, 3, 4, 4) give (0, 0, 10, 3), (0, 7,
        /// 10, 3), (0, 0, 2, 10) and (6, 0, 4, 10). Edges are rounded to six decimals.
        /// </summary>
        private bool SplitFreeNodeWFP(List<IPCORE> freeRectangles, IPCORE freeNode, ref IPCORE usedNode)
        {
            // Test with SAT if the rectangles even intersect.
            if (usedNode.Frame.rect.x >= (freeNode.Frame.rect.x + freeNode.Frame.rect.width) || (usedNode.Frame.rect.x + usedNode.Frame.rect.width) <= freeNode.Frame.rect.x || usedNode.Frame.rect.y >= (freeNode.Frame.rect.y + freeNode.Frame.rect.height) || (usedNode.Frame.rect.y + usedNode.Frame.rect.height) <= freeNode.Frame.rect.y)
            {
                return false;
            }

            // Once the separating-axis test has passed, this condition always holds, so both
            // vertical splits are always tried; the same holds for the horizontal check further
            // down.
            if (usedNode.Frame.rect.x < (freeNode.Frame.rect.x + freeNode.Frame.rect.width) && (usedNode.Frame.rect.x + usedNode.Frame.rect.width) > freeNode.Frame.rect.x)
            {
                // New node at the top side of the used node.
                if (usedNode.Frame.rect.y > freeNode.Frame.rect.y && usedNode.Frame.rect.y < (freeNode.Frame.rect.y + freeNode.Frame.rect.height))
                {
                    //WF: wrapper included
                    IPCORE newNode = new IPCORE("idle", new LibraryInfo(), new coreFrame(freeNode.Frame.rect, "m"), new coreFactor(), new TDMFrequency(), new supportedVoltages(), new testTime(), new stateRetention(), new testPower(), new testStaticPower(), 0, 0, 0, new testWrapper());
                    newNode.Frame.rect.height = (float)Math.Round((usedNode.Frame.rect.y - newNode.Frame.rect.y), 6);
                    freeRectangles.Add(newNode);
                }

                // New node at the bottom side of the used node.
                if ((usedNode.Frame.rect.y + usedNode.Frame.rect.height) < (freeNode.Frame.rect.y + freeNode.Frame.rect.height))
                {
                    //WF: wrapper included
                    IPCORE newNode = new IPCORE("idle", new LibraryInfo(), new coreFrame(freeNode.Frame.rect, "m"), new coreFactor(), new TDMFrequency(), new supportedVoltages(), new testTime(), new stateRetention(), new testPower(), new testStaticPower(), 0, 0, 0, new testWrapper());
                    newNode.Frame.rect.y = (float)Math.Round((usedNode.Frame.rect.y + usedNode.Frame.rect.height), 6);

                    newNode.Frame.rect.height = (float)Math.Round(freeNode.Frame.rect.y + freeNode.Frame.rect.height - (usedNode.Frame.rect.y + usedNode.Frame.rect.height), 6);
                    freeRectangles.Add(newNode);
                }
            }

            // Left and right pieces keep freeNode's full height, so they overlap the pieces above
            // and below. Pruning later removes only those pieces that are fully contained in
            // another.
            if (usedNode.Frame.rect.y < (freeNode.Frame.rect.y + freeNode.Frame.rect.height) && (usedNode.Frame.rect.y + usedNode.Frame.rect.height) > freeNode.Frame.rect.y)
            {
                // New node at the left side of the used node.
                if (usedNode.Frame.rect.x > freeNode.Frame.rect.x && usedNode.Frame.rect.x < (freeNode.Frame.rect.x + freeNode.Frame.rect.width))
                {
                    //WF: wrapper included
                    IPCORE newNode = new IPCORE("idle", new LibraryInfo(), new coreFrame(freeNode.Frame.rect, "m"), new coreFactor(), new TDMFrequency(), new supportedVoltages(), new testTime(), new stateRetention(), new testPower(), new testStaticPower(), 0, 0, 0, new testWrapper());
                    newNode.Frame.rect.width = (float)Math.Round((usedNode.Frame.rect.x - newNode.Frame.rect.x), 6);

                    freeRectangles.Add(newNode);
                }

                // New node at the right side of the used node.
                if ((usedNode.Frame.rect.x + usedNode.Frame.rect.width) < (freeNode.Frame.rect.x + freeNode.Frame.rect.width))
                {
                    //WF: wrapper included
                    IPCORE newNode = new IPCORE("idle", new LibraryInfo(), new coreFrame(freeNode.Frame.rect, "m"), new coreFactor(), new TDMFrequency(), new supportedVoltages(), new testTime(), new stateRetention(), new testPower(), new testStaticPower(), 0, 0, 0, new testWrapper());
                    newNode.Frame.rect.x = (float)Math.Round(usedNode.Frame.rect.x + usedNode.Frame.rect.width, 6);

                    newNode.Frame.rect.width = (float)Math.Round(freeNode.Frame.rect.x + freeNode.Frame.rect.width - (usedNode.Frame.rect.x + usedNode.Frame.rect.width), 6);
                    freeRectangles.Add(newNode);
                }
            }
            return true;
        }

        /// <summary>
        /// Removes every rectangle contained in another one. When rectangle i is removed, the inner
        /// loop stops and i steps back so the next element is checked; when j is removed, j steps
        /// back. Of two identical rectangles the earlier one is removed, so one copy stays.
        /// </summary>
        private void PruneFreeListWFP(List<IPCORE> freeRectangles)
        {
            for (int i = 0; i < freeRectangles.Count; i++)
            {
                for (int j = i + 1; j < freeRectangles.Count; j++)
                {
                    if (IsContainedInWFP(freeRectangles[i], freeRectangles[j]))
                    {
                        freeRectangles.RemoveAt(i);
                        i--;
                        break;
                    }
                    if (IsContainedInWFP(freeRectangles[j], freeRectangles[i]))
                    {
                        freeRectangles.RemoveAt(j);
                        j--;
                    }
                }
            }
        }

        /// <summary>
        /// Edges may touch, so a rectangle equal to b counts as contained in it.
        /// </summary>
        private bool IsContainedInWFP(IPCORE a, IPCORE b)
        {
            return a.Frame.rect.x >= b.Frame.rect.x && a.Frame.rect.y >= b.Frame.rect.y
               && (a.Frame.rect.x + a.Frame.rect.width) <= (b.Frame.rect.x + b.Frame.rect.width)
               && (a.Frame.rect.y + a.Frame.rect.height) <= (b.Frame.rect.y + b.Frame.rect.height);
        }

        /// <summary>
        /// Same cut-and-prune steps as DirectInsertWFP, used for nodes whose position was chosen by
        /// FindPositionForNewNodeBottomLeftWFP.
        /// </summary>
        private void PlaceRectWFP(List<IPCORE> freeRectangles, List<IPCORE> usedRectangles, IPCORE node)
        {
            // The bound is taken before splitting, so pieces appended during the loop are not
            // split again against the same node.
            int numRectanglesTodo = freeRectangles.Count;
            for (int i = 0; i < numRectanglesTodo; ++i)
            {
                if (SplitFreeNodeWFP(freeRectangles, freeRectangles[i], ref node))
                {
                    freeRectangles.RemoveAt(i);
                    i--;
                    numRectanglesTodo--;
                }
            }

            PruneFreeListWFP(freeRectangles);
            usedRectangles.Add(node);

        }


        /// <summary>
        /// Resets both scores to int.MaxValue and returns the bottom-left placement, which writes
        /// the top edge into score1 and the x position into score2.
        /// </summary>
        private IPCORE ScoreRectWFP(List<IPCORE> freeRectangles, List<IPCORE> usedRectangles, IPCORE core, int positionScore, ref float score1, ref float score2)
        {
            IPCORE newNode = new IPCORE("", new LibraryInfo(), new coreFrame(new Rect(), "m"), new coreFactor(), new TDMFrequency(), new supportedVoltages(), new testTime(), new stateRetention(), new testPower(), new testStaticPower(), 0, 0, 0, new testWrapper());
            score1 = int.MaxValue;
            score2 = int.MaxValue;
            //WF: position score method option removed
            return FindPositionForNewNodeBottomLeftWFP(freeRectangles, usedRectangles, core, ref score1, ref score2);
        }


        /// <summary>
        /// Merges free rectangles that sit side by side. When t's right edge equals p's left edge
        /// and their vertical ranges overlap, both are replaced by one rectangle covering both
        /// widths over the shared height, plus slices of whichever extends further below or above.
        /// Example: t (0, 0, 2, 10) and p (2, 4, 3, 4) give (0, 4, 5, 4), (0, 0, 2, 4) and (0, 8,
        /// 2, 2). The new rectangles are appended to f after both loops.
        /// </summary>
        public void ReArrangefreeRectsWFP(List<IPCORE> f)
        {
            List<IPCORE> newfreerects = new List<IPCORE>();
            // Both loops walk snapshots taken by ToList, so every pair from the original list is
            // visited even after members are removed from f.
            f.ToList().ForEach(t =>
            {
                f.ToList().ForEach(p =>
                {
                    // Edges are compared for exact float equality, so only rectangles that share
                    // an edge exactly are merged.
                    if (t.Frame.rect.xMax == p.Frame.rect.xMin)
                    {
                        if ((t.Frame.rect.y >= p.Frame.rect.y && t.Frame.rect.y < (p.Frame.rect.y + p.Frame.rect.height))
                            || (t.Frame.rect.y <= p.Frame.rect.y && (t.Frame.rect.y + t.Frame.rect.height) > p.Frame.rect.y))
                        {

                            IPCORE mergedRect = new IPCORE("", new LibraryInfo(), new coreFrame(new Rect(), "m"), new coreFactor(), new TDMFrequency(), new supportedVoltages(), new testTime(), new stateRetention(), new testPower(), new testStaticPower(), 0, 0, 0, new testWrapper());
                            IPCORE resFrect = new IPCORE("", new LibraryInfo(), new coreFrame(new Rect(), "m"), new coreFactor(), new TDMFrequency(), new supportedVoltages(), new testTime(), new stateRetention(), new testPower(), new testStaticPower(), 0, 0, 0, new testWrapper());
                            IPCORE resSrect = new IPCORE("", new LibraryInfo(), new coreFrame(new Rect(), "m"), new coreFactor(), new TDMFrequency(), new supportedVoltages(), new testTime(), new stateRetention(), new testPower(), new testStaticPower(), 0, 0, 0, new testWrapper());
                            mergedRect.Frame.rect.x = t.Frame.rect.x;
                            mergedRect.Frame.rect.width = t.Frame.rect.width + p.Frame.rect.width;
                            if (t.Frame.rect.yMin > p.Frame.rect.yMin)
                            {
                                mergedRect.Frame.rect.y = t.Frame.rect.yMin;
                                resSrect.Frame.rect.x = p.Frame.rect.x;
                                resSrect.Frame.rect.y = p.Frame.rect.y;
                                resSrect.Frame.rect.width = p.Frame.rect.width;
                                resSrect.Frame.rect.height = (t.Frame.rect.yMin - p.Frame.rect.yMin);
                            }
                            else
                            {
                                mergedRect.Frame.rect.y = p.Frame.rect.yMin;
                                resSrect.Frame.rect.x = t.Frame.rect.x;
                                resSrect.Frame.rect.y = t.Frame.rect.y;
                                resSrect.Frame.rect.width = t.Frame.rect.width;
                                resSrect.Frame.rect.height = (p.Frame.rect.yMin - t.Frame.rect.yMin);
                            }
                            if (t.Frame.rect.yMax > p.Frame.rect.yMax)
                            {
                                mergedRect.Frame.rect.height = p.Frame.rect.yMax - mergedRect.Frame.rect.yMin;
                                resFrect.Frame.rect.x = t.Frame.rect.x;
                                resFrect.Frame.rect.y = p.Frame.rect.yMax;
                                resFrect.Frame.rect.width = t.Frame.rect.width;
                                resFrect.Frame.rect.height = (t.Frame.rect.yMax - p.Frame.rect.yMax);
                            }
                            else
                            {
                                mergedRect.Frame.rect.height = t.Frame.rect.yMax - mergedRect.Frame.rect.yMin;
                                resFrect.Frame.rect.x = p.Frame.rect.x;
                                resFrect.Frame.rect.y = t.Frame.rect.yMax;
                                resFrect.Frame.rect.width = p.Frame.rect.width;
                                resFrect.Frame.rect.height = (p.Frame.rect.yMax - t.Frame.rect.yMax);
                            }
                            // The loops walk copies of f, so removing the merged pair from f is
                            // safe.
                            f.Remove(p);
                            f.Remove(t);
                            newfreerects.Add(mergedRect);
                            // Slices are added only when the bottoms or tops differ, so no
                            // zero-height rectangle is created.
                            if (t.Frame.rect.yMin != p.Frame.rect.yMin)
                            {
                                newfreerects.Add(resSrect);
                            }
                            if (t.Frame.rect.yMax != p.Frame.rect.yMax)
                            {
                                newfreerects.Add(resFrect);
                            }

                        }
                    }
                });
            });
            newfreerects.ForEach(t =>
            {
                f.Add(t);
            });
        }


        //Decomposed and cleaned, fits to IPCORE type.
        private IPCORE FindPositionForNewNodeBottomLeftWFP(List<IPCORE> freeRectangles, List<IPCORE> usedRectangles, IPCORE newNode, ref float bestY, ref float bestX)
        {
            //reduced to maximal value of int32 = 2147483647
            IPCORE bestNode = new IPCORE("", new LibraryInfo(), new coreFrame(new Rect(), "m"), new coreFactor(), new TDMFrequency(), new supportedVoltages(), new testTime(), new stateRetention(), new testPower(), new testStaticPower(), 0, 0, 0, new testWrapper());
            // Scans every free rectangle large enough for the core and picks the one giving the
            // lowest top edge, y + height, preferring the smaller x on ties. The placed copy keeps
            // the core's data, takes the rectangle's lower-left corner and gets a default factor.
            // bestX is compared before it is first set here, so the caller must initialise it, as
            // ScoreRectWFP does. When nothing fits, an unnamed default node is returned and bestY
            // keeps its start value.
            bestY = 2147483647;
            for (int i = 0; i < freeRectangles.Count; ++i)
            {
                // Cores are never rotated; both width and height must fit as given.
                if (freeRectangles[i].Frame.rect.width >= newNode.Frame.rect.width && freeRectangles[i].Frame.rect.height >= newNode.Frame.rect.height)
                {
                    float topSideY = freeRectangles[i].Frame.rect.y + newNode.Frame.rect.height;
                    if (topSideY < bestY || (topSideY == bestY && freeRectangles[i].Frame.rect.x < bestX))
                    {
                        bestNode = new IPCORE(newNode.coreName, newNode.Lib, new coreFrame(new Rect(freeRectangles[i].Frame.rect.xMin,
                            freeRectangles[i].Frame.rect.yMin, newNode.Frame.rect.width,
                            newNode.Frame.rect.height), "m"), new coreFactor(), newNode.TDMFQ, newNode.VoltageLevels, newNode.coreTestTime, newNode.coreStateRetention, newNode.coreTestDynamicPower, newNode.coreTestStaticPower, newNode.index, newNode.island, newNode.layer, newNode.coreWrapper);
                        bestY = topSideY;
                        // x is truncated to an integer for the tie-break only; the placement
                        // itself uses the exact x.
                        bestX = (int)freeRectangles[i].Frame.rect.x;
                    }
                }
            }
            return bestNode;
        }

        //WF: checked, ok
        public void WritePtraceWFP(List<IPCORE> corelist, int corenumber, string socname)
        {
            // Writes the block name list for the trace file. Island-0 blocks get indices after
            // corenumber, and the whole list is sorted by index in place, which reorders the
            // caller's list. Real cores are named C plus their index, while island-0 blocks keep
            // their own names. Example: cores 1 and 2 plus two idle blocks, with corenumber 2,
            // give C1, C2, then the two idle names at indices 3 and 4.
            ReadWriteTextFile read = new ReadWriteTextFile();
            int cnumber = corenumber;
            List<string> strcorelist = new List<string>();
            List<IPCORE> IPCOREs = corelist.FindAll(p => p.island > 0);
            //WF: prior given to hotspot input file specifications...
            foreach (IPCORE core in corelist.FindAll(p => p.island == 0))
            {
                cnumber++;
                core.index = cnumber;
            }
            corelist.Sort((p1, p2) => p1.index.CompareTo(p2.index));
            foreach (IPCORE core in corelist)
            {
                if (core.island == 0)
                {
                    //WF: name as is for idle corees
                    strcorelist.Add(core.coreName);
                }
                else
                {
                    //WF: name as C+index islands
                    strcorelist.Add("C" + core.index.ToString());
                }
            }
            // The output path is socname without its last four characters, plus ".tempptrace".
            read.writeFileFromList(strcorelist, socname.Remove(socname.Length - 4) + ".tempptrace");
        }

        //WF: checked, ok
        public void WriteFlpandPtraceNormalWFP(List<IPCORE> corelist, int corenumber, string socname)
        {
            // Writes a floorplan and a name list in matching order. Blocks named idle… are renamed
            // idle_N, with N continuing after corenumber. Blocks whose names start with an
            // underscore get the following indices, and the list is then sorted by index. Each
            // floorplan line holds name, width, height, x and y.
            ReadWriteTextFile read = new ReadWriteTextFile();
            //WF: Hotspot uses unique index [0->N] regardless of regulation domain asignee
            int cnumber = corenumber;
            List<string> strcorelist = new List<string>();
            List<string> strflplist = new List<string>();
            List<IPCORE> IPCOREs = corelist.FindAll(p => p.island > 0);
            List<IPCORE> IPCOREi = corelist.FindAll(p => p.coreName.StartsWith("_"));
            //WF: prior given to hotspot input file specifications...
            foreach (IPCORE core in corelist.FindAll(p => p.coreName.StartsWith("idle")))
            {
                cnumber++;
                core.index = cnumber;
                // Renaming changes the caller's objects, so a second call would append another
                // suffix.
                core.coreName = core.coreName + "_" + cnumber.ToString();

            }
            foreach (IPCORE core in IPCOREi)
            {
                cnumber++;
                core.index = cnumber;

            }

            // After this sort, cores with their original indices 1..corenumber come first,
            // followed by the renumbered blocks.
            corelist.Sort((p1, p2) => p1.index.CompareTo(p2.index));

            foreach (IPCORE core in corelist)
            {
                //WF: refactored for proper naming in flpfile
                if (core.coreName.StartsWith("idle"))
                {
                    // Each size and position is multiplied by 0.000001 to go from micrometres to
                    // metres. Underscore blocks in the branch below also get their island number
                    // appended to the name.
                    strflplist.Add(core.coreName + "\t" + (0.000001 * core.Frame.rect.width).ToString(CultureInfo.InvariantCulture.NumberFormat) + "\t" + (0.000001 * core.Frame.rect.height).ToString(CultureInfo.InvariantCulture.NumberFormat) + "\t" + (0.000001 * core.Frame.rect.xMin).ToString(CultureInfo.InvariantCulture.NumberFormat) + "\t" + (0.000001 * core.Frame.rect.yMin).ToString(CultureInfo.InvariantCulture.NumberFormat));
                    strcorelist.Add(core.coreName);
                }
                else if (core.coreName.StartsWith("_"))
                {
                    strflplist.Add(core.coreName + core.island.ToString() + "\t" + (0.000001 * core.Frame.rect.width).ToString(CultureInfo.InvariantCulture.NumberFormat) + "\t" + (0.000001 * core.Frame.rect.height).ToString(CultureInfo.InvariantCulture.NumberFormat) + "\t" + (0.000001 * core.Frame.rect.xMin).ToString(CultureInfo.InvariantCulture.NumberFormat) + "\t" + (0.000001 * core.Frame.rect.yMin).ToString(CultureInfo.InvariantCulture.NumberFormat));
                    strcorelist.Add(core.coreName + core.island.ToString());
                }
                else
                {
                    //WF: width and height obtained in SI units of measurement for Hotspot app
                    strflplist.Add("C" + core.index.ToString() + "\t" + (0.000001 * core.Frame.rect.width).ToString(CultureInfo.InvariantCulture.NumberFormat) + "\t" + (0.000001 * core.Frame.rect.height).ToString(CultureInfo.InvariantCulture.NumberFormat) + "\t" + (0.000001 * core.Frame.rect.xMin).ToString(CultureInfo.InvariantCulture.NumberFormat) + "\t" + (0.000001 * core.Frame.rect.yMin).ToString(CultureInfo.InvariantCulture.NumberFormat));
                    //WF: name as C+index islands
                    strcorelist.Add("C" + core.index.ToString());
                }
            }
            //WF: first output floor plan in SI units of measurement for Hotspot app
            read.writeFileFromList(strflplist, socname.Remove(socname.Length - 4) + "_floorplan.flp");
            //WF: last output corelist in Hotspot input file specification format (System floorplan header format)
            read.writeFileFromList(strcorelist, socname.Remove(socname.Length - 4) + ".tempptrace");

        }

        //WF: checked, ok
        public void getDistanceWFP(List<IPCORE> coresList, string socname)
        {
            // Builds a square distance matrix between blocks and writes it as a tab-separated
            // table, with a CORES header row and one row per block, to socname without its last
            // four characters plus ".icd". Blocks whose name starts with an underscore and whose
            // TI_TIME holds exactly one value are left out.
            ReadWriteTextFile read = new ReadWriteTextFile();
            List<string> strICD = new List<string>();

            // A block is kept when its name lacks the leading underscore or when its TI_TIME
            // length is not 1.
            List<IPCORE> coresListX = coresList.FindAll(p => !p.coreName.StartsWith("_") || p.coreTestTime.TI_TIME.Length != 1);
            coresListX.Sort((p1, p2) => p1.index.CompareTo(p2.index));

            //WF: Datastructure for interconnections
            RTree.RTree<IPCORE> flpTree = createRTreeWFP(coresListX);

            // Cells are addressed by index - 1, so after filtering the indices must run 1..count
            // without gaps. The header and row labels make the same assumption, since they use
            // position + 1.
            box.interCoreDistance = new float[coresListX.Count, coresListX.Count];

            foreach (IPCORE core in coresListX)
            {
                // Both rectangles in each pair are given the first core's island as their last two
                // arguments.
                RTree.Rectangletree corerect = new RTree.Rectangletree(core.Frame.rect.xMin, core.Frame.rect.yMin, core.Frame.rect.xMax, core.Frame.rect.yMax, core.island, core.island);
                foreach (IPCORE adjcore in coresListX)
                {
                    RTree.Rectangletree adjrect = new RTree.Rectangletree(adjcore.Frame.rect.xMin, adjcore.Frame.rect.yMin, adjcore.Frame.rect.xMax, adjcore.Frame.rect.yMax, core.island, core.island);
                    // Each cell holds the value Rectangletree.distance returns for the two
                    // rectangles, so the matrix includes a block's distance to itself.
                    box.interCoreDistance[core.index - 1, adjcore.index - 1] = corerect.distance(adjrect);
                }
            }
            //WF: -1 for indexing within C# arrays (starts from [0])

            string cstrHeader = "CORES";
            for (int i = 0; i < coresListX.Count; i++)
            {
                // Header labels follow list position, for example "CORES\tC1\tC2".
                cstrHeader = cstrHeader + "\tC" + (i + 1).ToString();
            }
            strICD.Add(cstrHeader);

            cstrHeader = "";
            for (int i = 0; i < coresListX.Count; i++)
            {
                cstrHeader = "C" + (i + 1).ToString();
                for (int j = 0; j < coresListX.Count; j++)
                {
                    cstrHeader = cstrHeader + "\t" + box.interCoreDistance[i, j].ToString(CultureInfo.InvariantCulture.NumberFormat);
                }
                strICD.Add(cstrHeader);
            }
            // The output path is socname without its last four characters, plus ".icd".
            read.writeFileFromList(strICD, socname.Remove(socname.Length - 4) + ".icd");
        }

        public RTree.RTree<IPCORE> createRTreeWFP(List<IPCORE> allcores)
        {
            // Adds one rectangle per core, with 0 for both of the last two constructor arguments,
            // and stores the core as the entry's value.
            RTree.RTree<IPCORE> rtree = new RTree.RTree<IPCORE>();

            foreach (IPCORE core in allcores)
            {
                rtree.Add(new RTree.Rectangletree(core.Frame.rect.xMin, core.Frame.rect.yMin, core.Frame.rect.xMax, core.Frame.rect.yMax, 0, 0), core);
            }

            return rtree;
        }

        //WF: checked, ok
        public static List<int> RandomListByIncrementing(int digitMin, int digitMax, int targetSum, int numDigits)
        {
            // Returns numDigits integers between digitMin and digitMax that sum to targetSum. This
            // check throws ArgumentException when the target lies outside digitMin × numDigits to
            // digitMax × numDigits.
            if (targetSum < digitMin * numDigits || targetSum > digitMax * numDigits)
            {
                throw new ArgumentException("Impossible!", "targetSum");
            }
            // Every value starts at digitMin, and the loop adds one unit at a time to a random
            // index until the sum is reached. Example: min 1, max 3, target 7 with three digits
            // starts at (1, 1, 1) and takes four increments, giving for example (3, 2, 2).
            var list = new List<int>(Enumerable.Repeat(digitMin, numDigits));

            // Every index starts as a candidate, and Next's upper bound is exclusive, so any
            // remaining candidate can be picked.
            var indexesWeCanStillIncrement = new List<int>(Enumerable.Range(0, numDigits));

            var random = new Random();
            for (var i = numDigits * digitMin; i < targetSum; ++i)
            {
                var nextIndexWeveIncremented = random.Next(0, indexesWeCanStillIncrement.Count);
                var listIndexToIncrementFurther = indexesWeCanStillIncrement[nextIndexWeveIncremented];
                // An index that reaches digitMax stops being a candidate. Because the target is at
                // most digitMax × numDigits, a candidate remains for every increment the loop
                // still needs.
                if (++list[listIndexToIncrementFurther] == digitMax)
                {
                    indexesWeCanStillIncrement.RemoveAt(nextIndexWeveIncremented);
                }
            }
            return list;
        }

        //WF: checked, OK
        public void derive2DSoCFromConfWFP(int islandNum, List<IPCORE> islandcores, SoCVoltageLevels voltagelevels, List<List<int>> VoltagePerIsland, ATEF ATE_F, int numbusofsoc, int buslinesno, SoCPowerLimit PL, string FileName)
        {
            // Writes the SoC description (.soc) and the test access description (.tam), both named
            // from FileName minus its last four characters. Along the way it fills LoadPerCore and
            // PowerLoadPerCore, stores each core's load, updates the load statistics and splits
            // the cores onto numbusofsoc buses. Some sections label cores by their index field and
            // others by list position + 1; the two agree only when the list is ordered by index
            // from 1.
            ReadWriteTextFile write = new ReadWriteTextFile();
            ReadWriteTextFile write1 = new ReadWriteTextFile();
            Random rnd = new Random();
            List<string> socinfo = new List<string>();
            List<string> taminfo = new List<string>();
            List<int> maxbuses = new List<int>();
            // The number of SoC voltage levels, used as the inner loop bound for every per-voltage
            // section.
            int Vcount = voltagelevels.V_LEVEL.Length;
            string[] loactions = new string[2];

            //WF: gathering load of each ipcore
            LoadPerCore = new float[islandcores.Count];
            PowerLoadPerCore = new float[islandcores.Count];
            //WF: dynamic conditions gatherinng
            List<bool> extendedfuntionality = new List<bool>() { true, true, true, true, true };
            // Flags for the optional sections, in order: wrapper, state retention, dynamic power,
            // static power, island power limit. A section is written only if every core has that
            // part enabled. The power limit flag depends on PL alone, but it is only cleared
            // inside this loop, so with no cores it stays true.
            foreach (IPCORE core in islandcores)
            {
                if (!core.coreWrapper.Enable)
                {
                    extendedfuntionality[0] = false;
                }
                if (!core.coreStateRetention.Enable)
                {
                    extendedfuntionality[1] = false;
                }
                if (!core.coreTestDynamicPower.Enable)
                {
                    extendedfuntionality[2] = false;
                }
                if (!core.coreTestStaticPower.Enable)
                {
                    extendedfuntionality[3] = false;
                }
                if (!PL.Enable)
                {
                    extendedfuntionality[4] = false;
                }
            }

            //WF: here is the header of ip soc info file
            string strcore = "ISLAND:\t\t\t[ ";
            // Island labels run I1..In by count, not by the numbers read from the scenario's
            // Island lines.
            for (int i = 1; i <= islandNum; i++)
            {
                strcore = strcore + "I" + i.ToString() + " ";
            }
            strcore = strcore + "]";
            socinfo.Add(strcore);
            socinfo.Add("");
            //WF: cores stub
            strcore = "C:\t \t\t\t[ ";
            for (int i = 1; i <= islandcores.Count; i++)
            {
                strcore = strcore + "C" + i.ToString() + " ";
            }
            strcore = strcore + "]";
            socinfo.Add(strcore);
            socinfo.Add("");
            //WF: cores stub assignment
            strcore = "CORETYPE:\t [ ";
            for (int i = 1; i <= islandcores.Count; i++)
            {
                // Pairs each position label with the core's type name, for example "(C1) a".
                strcore = strcore + "(C" + i.ToString() + ") " + islandcores[i - 1].coreName + " ";
            }
            strcore = strcore + "]";
            socinfo.Add(strcore);
            socinfo.Add("");
            strcore = "ISLAND_ASSIGN:\t[ ";
            for (int i = 1; i <= islandcores.Count; i++)
            {
                // Here the label uses the core's index field and island number, for example "(C3)
                // I2".
                strcore = strcore + "(C" + (islandcores[i - 1].index) + ") I" + (islandcores[i - 1].island) + " ";
            }
            strcore = strcore + "]";
            socinfo.Add(strcore);
            socinfo.Add("");
            //WF: voltage levels: directly from SoC voltages spec --> if 0 (III) core is not supplied with such voltage
            strcore = "V_LEVEL:\t\t\t\t[ ";
            for (int i = 1; i <= voltagelevels.V_LEVEL.Length; i++)
            {
                strcore = strcore + "(V" + i.ToString() + ") " + voltagelevels.V_LEVEL[i - 1].ToString(CultureInfo.InvariantCulture.NumberFormat) + " ";
            }
            strcore = strcore + "]    :   " + baseunits[2];
            socinfo.Add(strcore);
            socinfo.Add("");
            //WF: all avilable frequencies of single core, for toe moment alike
            strcore = "TDM_FQ:\t\t\t\t[ ";
            // Frequency levels are taken from the first core only, so the list must not be empty.
            for (int i = 1; i <= islandcores[0].TDMFQ.FQ.Length; i++)
            {
                strcore = strcore + "(F" + i.ToString() + ") " + islandcores[0].TDMFQ.FQ[i - 1].ToString(CultureInfo.InvariantCulture.NumberFormat) + " ";
            }
            strcore = strcore + "]    :   " + baseunits[3];
            socinfo.Add(strcore);
            socinfo.Add("");
            //WF: ate fq
            taminfo.Add("MAX_ATE_F:\t" + Math.Round(ATE_F.F).ToString(CultureInfo.InvariantCulture.NumberFormat) + " :   " + baseunits[3]);
            // ATE frequency is rounded to a whole number and goes to the .tam file.
            taminfo.Add("");
            //WF: SoC relevant, profile of Fmax per island
            strcore = "F_ISLAND:\t[ ";
            //WF: refactored with ROUND method instead of CEILING
            for (int i = 1; i <= islandNum; i++)
            {
                // For each island and SoC voltage level, writes the rounded ATE frequency where
                // the island is supplied with that level, and 0 where it is not.
                for (int j = 1; j <= Vcount; j++)
                {
                    if (VoltagePerIsland[i - 1][j - 1] == 0)
                    {
                        strcore = strcore + "(I" + i.ToString() + ",V" + j.ToString() + ") " + 0.ToString(CultureInfo.InvariantCulture.NumberFormat) + " ";
                    }
                    else
                    {
                        strcore = strcore + "(I" + i.ToString() + ",V" + j.ToString() + ") " + Math.Round(ATE_F.F).ToString(CultureInfo.InvariantCulture.NumberFormat) + " ";
                    }
                }
            }
            strcore = strcore + "] :   " + baseunits[3];
            socinfo.Add(strcore);
            socinfo.Add("");
            //WF: cores in islands and associated preference
            strcore = "TI_TIME:\t[ ";
            // Entries run over cores, then frequency j, then SoC level k. A 0 is written when the
            // core's island lacks level k, or when the core's own levels do not contain that exact
            // voltage value. Otherwise the time is read at j - 1 + FQ.Length × indV, where indV is
            // the level's position in the core's own list; for example, 3 frequencies, indV 1 and
            // j 2 give slot 4. Each time read this way is also added to LoadPerCore.
            for (int i = 1; i <= islandcores.Count; i++)
            {
                for (int j = 1; j <= islandcores[i - 1].TDMFQ.FQ.Length; j++)
                {
                    for (int k = 1; k <= Vcount; k++)
                    {
                        // The island number is used 1-based to pick the island's row in
                        // VoltagePerIsland.
                        if (VoltagePerIsland[islandcores[i - 1].island - 1][k - 1] == 0)
                        {
                            strcore = strcore + "(C" + (islandcores[i - 1].index).ToString() + ",F" + j.ToString() + ",V" + k.ToString() + ") " + 0.ToString(CultureInfo.InvariantCulture.NumberFormat) + " ";
                        } else
                        {
                            //the voltage assigned to island is not supported by the core
                            if(!islandcores[i - 1].VoltageLevels.V_LEVEL.Contains(voltagelevels.V_LEVEL[k-1]))
                            {
                                strcore = strcore + "(C" + (islandcores[i - 1].index).ToString() + ",F" + j.ToString() + ",V" + k.ToString() + ") " + 0.ToString(CultureInfo.InvariantCulture.NumberFormat) + " ";
                            } else
                            {
                                int indV = Array.IndexOf(islandcores[i - 1].VoltageLevels.V_LEVEL, voltagelevels.V_LEVEL[k - 1]);
                                // Voltage matching uses exact float equality, so core and SoC
                                // levels must convert to identical values.
                                strcore = strcore + "(C" + (islandcores[i - 1].index).ToString() + ",F" + j.ToString() + ",V" + k.ToString() + ") " + islandcores[i - 1].coreTestTime.TI_TIME[(j - 1 + islandcores[i - 1].TDMFQ.FQ.Length * indV)].ToString(CultureInfo.InvariantCulture.NumberFormat) + " ";
                                LoadPerCore[i - 1] = LoadPerCore[i - 1] + islandcores[i - 1].coreTestTime.TI_TIME[(j - 1 + islandcores[i - 1].TDMFQ.FQ.Length * indV)];
                            }   
                        }
                    }
                }
            }
            strcore = strcore + "]   :   " + baseunits[4];
            socinfo.Add(strcore);
            socinfo.Add("");
            //WF: store loads
            for (int i = 1; i <= islandcores.Count; i++)
            {
                // Each core's summed time becomes its test load, in the unit of its test times.
                islandcores[i - 1].coreTestLoad = new testLoad(LoadPerCore[i - 1], islandcores[i - 1].coreTestTime.Unit);
            }


            //WF: load statistics over all cores
            Loadstats();

            //WF: bus specification in SoC input file
            //WF: and bus specification in TAM input file separately
            //WF: Geometry based partitioning for Hotspot method selected.
            if (hotspot.HotspotParameters[2] == "true")
            {
                //WF: bus partitioning by load and core reachability
                loactions = partitionFLPCoresInBusWFP_ipcores(islandcores, numbusofsoc);
            } else
            {
                //WF: floorplan less schematics
                loactions = partitionBusWFP_ipcores(islandcores, numbusofsoc);
            }

            // loactions[0] lists the bus names and loactions[1] the core-to-bus pairs, both
            // produced by PrintBusClusterWFP. When the Hotspot flag is "true", the partition also
            // applies the clusters' reachability test.
            strcore = "BUS:\t\t\t\t[ ";
            strcore = strcore + loactions[0];
            strcore = strcore + "]";
            taminfo.Add(strcore);
            taminfo.Add("");

            //WF: TAM file completed on integer index
            strcore = "BUS_ASSIGN:\t[ ";
            strcore = strcore + loactions[1];
            strcore = strcore + " ]";
            taminfo.Add(strcore);
            taminfo.Add("");
            strcore = "BUS_LINES:   ";
            // BUS_LINES is written as a plain number, not as a bracketed list.
            strcore = strcore + buslinesno.ToString();
            taminfo.Add(strcore);
            taminfo.Add("");

            //WF: if wrapper method is enabled, write it to TAM file
            if (extendedfuntionality[0])
            {
                // Each core's wrapper value follows a W, for example "(C3) W4".
                strcore = "WRAPPER:\t[ ";
                for (int i = 1; i <= islandcores.Count; i++)
                {
                    strcore = strcore + "(C" + (islandcores[i - 1].index) + ") W" + islandcores[i - 1].coreWrapper.PP + " ";
                }
                strcore = strcore + "]";
                taminfo.Add(strcore);
                taminfo.Add("");
            }
            //WF: state retention overhed filter out
            if (extendedfuntionality[1])
            {
                // Retention times depend on voltage only, with one entry per core and SoC level;
                // cores are labelled here by list position + 1. A 0 is written when the core lacks
                // the voltage value or its island is not supplied with it. This section goes into
                // the .soc file.
                strcore = "SR_TIME:\t[ ";
                for (int i = 1; i <= islandcores.Count; i++)
                {
                    for (int j = 1; j <= Vcount; j++)
                    {
                        //WF: SR takes voltage into account, not TDM
                        if (!islandcores[i - 1].VoltageLevels.V_LEVEL.Contains(voltagelevels.V_LEVEL[j - 1]))
                        {
                            strcore = strcore + "(C" + i.ToString() + ",V" + j.ToString() + ") " + 0.ToString(CultureInfo.InvariantCulture.NumberFormat) + " ";
                        }
                        else if (VoltagePerIsland[islandcores[i - 1].island - 1][j - 1] == 0)
                        {
                            strcore = strcore + "(C" + i.ToString() + ",V" + j.ToString() + ") " + 0.ToString(CultureInfo.InvariantCulture.NumberFormat) + " ";
                        }
                        else
                        {
                            int indV = Array.IndexOf(islandcores[i - 1].VoltageLevels.V_LEVEL, voltagelevels.V_LEVEL[j - 1]);
                            // The time is taken from the core's own retention list at the position
                            // of the matching voltage.
                            strcore = strcore + "(C" + i.ToString() + ",V" + j.ToString() + ") " + islandcores[i - 1].coreStateRetention.SR_TIME[indV].ToString(CultureInfo.InvariantCulture.NumberFormat) + " ";

                        }
                    }
                }
                strcore = strcore + "]   :   " + baseunits[4];
                socinfo.Add(strcore);
                socinfo.Add("");
            }
            //WF: power considerations
            if (extendedfuntionality[2])
            {
                //WF: cores in islands and associated preference
                strcore = "P_CORE:\t[ ";
                // Same layout and zero rules as TI_TIME, reading dynamic power instead; each value
                // read from P_CORE is also added to PowerLoadPerCore.
                for (int i = 1; i <= islandcores.Count; i++)
                {
                    for (int j = 1; j <= islandcores[i - 1].TDMFQ.FQ.Length; j++)
                    {
                        for (int k = 1; k <= Vcount; k++)
                        {
                            if (VoltagePerIsland[islandcores[i - 1].island - 1][k - 1] == 0)
                            {
                                strcore = strcore + "(C" + (islandcores[i - 1].index).ToString() + ",F" + j.ToString() + ",V" + k.ToString() + ") " + 0.ToString(CultureInfo.InvariantCulture.NumberFormat) + " ";
                            } else
                            {
                                //the voltage assigned to island is not supported by the core
                                if(!islandcores[i - 1].VoltageLevels.V_LEVEL.Contains(voltagelevels.V_LEVEL[k-1]))
                                {
                                    strcore = strcore + "(C" + (islandcores[i - 1].index).ToString() + ",F" + j.ToString() + ",V" + k.ToString() + ") " + 0.ToString(CultureInfo.InvariantCulture.NumberFormat) + " ";
                                } else
                                {
                                    // Same slot formula as TI_TIME: frequency j - 1 plus FQ.Length
                                    // times the core's voltage position.
                                    int indV = Array.IndexOf(islandcores[i - 1].VoltageLevels.V_LEVEL, voltagelevels.V_LEVEL[k - 1]);
                                    strcore = strcore + "(C" + (islandcores[i - 1].index).ToString() + ",F" + j.ToString() + ",V" + k.ToString() + ") " + islandcores[i - 1].coreTestDynamicPower.P_CORE[(j - 1 + islandcores[i - 1].TDMFQ.FQ.Length * indV)].ToString(CultureInfo.InvariantCulture.NumberFormat) + " ";
                                    PowerLoadPerCore[i - 1] = PowerLoadPerCore[i - 1] + islandcores[i - 1].coreTestDynamicPower.P_CORE[(j - 1 + islandcores[i - 1].TDMFQ.FQ.Length * indV)];
                                }
                            }
                        }
                    }
                }
                strcore = strcore + "]    :   " + baseunits[5];
                socinfo.Add(strcore);
                socinfo.Add("");
            }
            //WF: static power considerations
            if (extendedfuntionality[3])
            {
                //WF: cores in islands and associated preference
                strcore = "SP_CORE:\t[ ";
                // Static power is written for each frequency too, repeating the single value for
                // that voltage. Where dynamic power is enabled and the matching P_CORE slot is 0,
                // static power is written as 0. Each value read from SP_CORE is added to
                // PowerLoadPerCore, so it counts once per frequency.
                for (int i = 1; i <= islandcores.Count; i++)
                {
                    for (int j = 1; j <= islandcores[i - 1].TDMFQ.FQ.Length; j++)
                    {
                        for (int k = 1; k <= Vcount; k++)
                        {
                            if (VoltagePerIsland[islandcores[i - 1].island - 1][k - 1] == 0)
                            {
                                strcore = strcore + "(C" + islandcores[i - 1].index + ",F" + j.ToString() + ",V" + k.ToString() + ") " + 0.ToString(CultureInfo.InvariantCulture.NumberFormat) + " ";
                            } else
                            {
                                //the voltage assigned to island is not supported by the core
                                if(!islandcores[i - 1].VoltageLevels.V_LEVEL.Contains(voltagelevels.V_LEVEL[k-1]))
                                {
                                    strcore = strcore + "(C" + islandcores[i - 1].index + ",F" + j.ToString() + ",V" + k.ToString() + ") " + 0.ToString(CultureInfo.InvariantCulture.NumberFormat) + " ";
                                } else
                                {
                                    int indV = Array.IndexOf(islandcores[i - 1].VoltageLevels.V_LEVEL, voltagelevels.V_LEVEL[k - 1]);
                                    //WF: static power only where dynamic power is nonzero, or everywhere without dynamic power data
                                    if (islandcores[i - 1].coreTestDynamicPower.Enable && islandcores[i - 1].coreTestDynamicPower.P_CORE[(j - 1 + islandcores[i - 1].TDMFQ.FQ.Length * indV)] == 0)
                                    {
                                        // Without dynamic power data the condition fails, and
                                        // static power is written for every supplied and supported
                                        // pair.
                                        strcore = strcore + "(C" + islandcores[i - 1].index + ",F" + j.ToString() + ",V" + k.ToString() + ") " + 0.ToString(CultureInfo.InvariantCulture.NumberFormat) + " ";
                                    } else
                                    {
                                        strcore = strcore + "(C" + islandcores[i - 1].index + ",F" + j.ToString() + ",V" + k.ToString() + ") " + islandcores[i - 1].coreTestStaticPower.SP_CORE[indV].ToString(CultureInfo.InvariantCulture.NumberFormat) + " ";
                                        PowerLoadPerCore[i - 1] = PowerLoadPerCore[i - 1] + islandcores[i - 1].coreTestStaticPower.SP_CORE[indV];
                                    }
                                }
                            }
                        }
                    }
                }
                strcore = strcore + "]   :   " + baseunits[5];
                socinfo.Add(strcore);
                socinfo.Add("");
            }

            //WF: power limit per island
            if (extendedfuntionality[4])
            {
                strcore = "P_ISLAND:\t\t\t[ ";
                for (int i = 1; i <= islandNum; i++)
                {
                    // Needs at least islandNum entries in P_LIMIT, one per island in order.
                    strcore = strcore + "(I" + i.ToString() + ") " + PL.P_LIMIT[i - 1].ToString(CultureInfo.InvariantCulture.NumberFormat) + " ";
                }
                strcore = strcore + "]" + "  :      " + baseunits[5];
                socinfo.Add(strcore);
                socinfo.Add("");
            }

            write.writeFileFromList(socinfo, FileName.Remove(FileName.Length - 4) + ".soc");
            write1.writeFileFromList(taminfo, FileName.Remove(FileName.Length - 4) + ".tam");

        }

        //WF: checked, OK
        public double[] LoadPerCores()
        {
            // For each core k, sums MinTime over all voltage rows; these are the same sums findLB
            // compares, returned without taking the maximum, with one value per entry of C.
            double[] islLoadperCore = new double[C.Length];
            for (int k = 0; k < C.Length; k++)
            {
                for (int v_j = 0; v_j < V.Length; v_j++)
                {
                    islLoadperCore[k] = islLoadperCore[k] + MinTime[v_j, k];
                }
            }
            return islLoadperCore;
        }

        public void Loadstats()
        {
            // Copies LoadPerCore into a list and stores its maximum, minimum, mean, variance,
            // sample variance and standard deviation in ls. LINQ Max and Min throw on an empty
            // list, so at least one core is needed. It must run after derive2DSoCFromConfWFP has
            // filled LoadPerCore and before either partitioner reads ls.mean.
            List<double> dataset = new List<double>();
            for (int i = 0; i < LoadPerCore.Length; i++)
            {
                dataset.Add(LoadPerCore[i]);
            }
            ls.max = dataset.Max();
            ls.min = dataset.Min();
            ls.mean = dataset.Mean();
            ls.variance = dataset.Variance();
            ls.samplevariation = dataset.SampleVariance(ls.mean, 0, dataset.Count);
            ls.standarddeviation = dataset.StandardDeviation();
        }

        public string[] partitionFLPCoresInBusWFP_ipcores(List<IPCORE> allcores, double numbus)
        {
            // Groups cores into at most numbus clusters. The first limit sl is the mean load times
            // cores per bus, and l is box.gs.min rounded to six decimals. Each attempt rebuilds
            // the clusters from fresh copies of the cores, and the loop ends once there are
            // between 1 and numbus clusters.
            List<Cluster> buses = new List<Cluster>();

            double l = Math.Round(box.gs.min, 6);
            // numbus is a double, so this is a real division. For example, mean 100 with 8 cores
            // on 2 buses gives 400, and 5 cores on 2 buses give 2.5 times the mean.
            double sl = Math.Round(ls.mean * (allcores.Count / numbus), 6);

            int retryTimes = 0;

            //WF: Bus partitioning processing with check on number of cores and obviously, number of buses...
            while (buses.Count == 0 || buses.Count > numbus)
            {
                List<IPCORE> buff = new List<IPCORE>();
                for (int i = 0; i < allcores.Count; i++)
                {
                    // The copies share the original's frame, data and load objects but are new
                    // IPCORE instances, so cluster membership from an earlier attempt is not
                    // carried over.
                    IPCORE core = new IPCORE(allcores[i].coreName, allcores[i].Lib, allcores[i].Frame, new coreFactor(), allcores[i].TDMFQ, allcores[i].VoltageLevels, allcores[i].coreTestTime, allcores[i].coreStateRetention, allcores[i].coreTestDynamicPower, allcores[i].coreTestStaticPower, allcores[i].index, allcores[i].island, allcores[i].layer, allcores[i].coreWrapper, allcores[i].coreTestLoad);
                    buff.Add(core);
                }
                buses = new List<Cluster>();

                // The first copy seeds the first cluster, and the rest are added in list order.
                IPCORE newCore = buff[0];
                buff.Remove(newCore);

                Cluster newbus = new Cluster(l, sl, newCore);
                buses.Add(newbus);

                foreach (IPCORE cc in buff)
                {
                    List<Cluster> clustersFound = new List<Cluster>();

                    // Every cluster that passes both tests for cc is taken out and merged into a
                    // new cluster started from cc, so one core can join several clusters into one.
                    // If none pass, cc starts a cluster of its own.
                    clustersFound = buses.FindAll(x => x.IsCoreReachable(cc) && x.IsLoadBalanced(cc));
                    buses.RemoveAll(x => x.IsCoreReachable(cc) && x.IsLoadBalanced(cc));

                    Cluster cluster = new Cluster(l, sl, cc);
                    if (clustersFound.Count > 0)
                    {
                        // Aggregate folds the found clusters pairwise with IPCOREMergeClusters,
                        // and the single result is annexed to the new cluster.
                        cluster.IPCOREAnnexCluster(clustersFound.Aggregate((c, x) => c = Cluster.IPCOREMergeClusters(x, c)));
                    }
                    buses.Add(cluster);
                    clustersFound = null;
                    cluster = null;
                }
                if (buses.Count > numbus)
                {
                    // Raising the load limit by one mean load per attempt lets more cores share a
                    // cluster in the next attempt.
                    sl = Math.Round(sl + ls.mean, 6);
                }

                if (retryTimes > 50)
                {
                    // After more than 50 attempts, l switches from the minimum to the mean of
                    // box.gs, and it stays there for every later attempt.
                    l = Math.Round(box.gs.mean, 6);
                }
                retryTimes++;
            }
            // The final clusters are turned into the BUS and BUS_ASSIGN strings, and Bus is
            // updated.
            return PrintBusClusterWFP(buses);
        }

        public string[] partitionBusWFP_ipcores(List<IPCORE> allcores, double numbus)
        {
            // Same procedure as partitionFLPCoresInBusWFP_ipcores, but without the reachability
            // test and without l: clusters merge only on the load test, and sl grows by the mean
            // load after each attempt that gives more than numbus clusters.
            List<Cluster> buses = new List<Cluster>();

            //WF: sl=mean*(numcores/numbuses)
            double sl = Math.Round(ls.mean*(allcores.Count/numbus), 6);

            //WF: Bus partitioning processing with check on number of cores and obviously, number of buses...
            int retryTimes = 0;
            while (buses.Count == 0 || buses.Count > numbus)
            {
                // Fresh IPCORE copies are made each attempt. The first copy seeds the first
                // cluster and the rest are added in list order.
                List<IPCORE> buff = new List<IPCORE>();
                for (int i = 0; i < allcores.Count; i++)
                {
                    IPCORE core = new IPCORE(allcores[i].coreName, allcores[i].Lib, allcores[i].Frame, new coreFactor(), allcores[i].TDMFQ, allcores[i].VoltageLevels, allcores[i].coreTestTime, allcores[i].coreStateRetention, allcores[i].coreTestDynamicPower, allcores[i].coreTestStaticPower, allcores[i].index, allcores[i].island, allcores[i].layer, allcores[i].coreWrapper, allcores[i].coreTestLoad);
                    buff.Add(core);
                }
                buses = new List<Cluster>();

                IPCORE newCore = buff[0];
                buff.Remove(newCore);

                Cluster newbus = new Cluster(sl, newCore);
                buses.Add(newbus);

                foreach (IPCORE cc in buff)
                {
                    List<Cluster> clustersFound = new List<Cluster>();

                    //WF: rule-based clustering

                    clustersFound = buses.FindAll(x => x.IsLoadBalanced(cc));
                    // The clusters found are removed before the new cluster is added, so the
                    // cluster count can only fall or grow by one per core.
                    buses.RemoveAll(x => x.IsLoadBalanced(cc));

                    Cluster cluster = new Cluster(sl, cc);
                    if (clustersFound.Count > 0)
                    {
                        cluster.IPCOREAnnexCluster(clustersFound.Aggregate((c, x) => c = Cluster.IPCOREMergeClusters(x, c)));
                    }
                    buses.Add(cluster);
                    clustersFound = null;
                    cluster = null;
                }

                // Only an excess of clusters triggers a retry; after the first attempt the loop
                // condition rejects only a count above numbus.
                if (buses.Count > numbus)
                {
                    sl = Math.Round(sl + ls.mean, 6);
                }
                retryTimes++;
            }
            return PrintBusClusterWFP(buses);
        }

        public string[] PrintBusClusterWFP(List<Cluster> p_List)
        {
            // Turns clusters into the two BUS strings. locations[0] names buses B1..Bn in cluster
            // order, and locations[1] gives each core's bus as "(Ci) Bk". Both strings start null,
            // which string concatenation treats as empty. Example: clusters {C1, C3} and {C2} give
            // Bus (1, 2, 1), "B1 B2 " and "(C1) B1 (C2) B2 (C3) B1 ".
            string[] locations = new string[2];
            int outputSize = 0;
            foreach (Cluster cl in p_List)
            {
                outputSize = outputSize + cl.IPCOREList.Count;
            }
            Bus = new int[outputSize];
            int elements = p_List.Max(x => x.IPCOREList.Count);

            foreach (Cluster p in p_List)
            {
                locations[0] = locations[0] + "B" + (p_List.IndexOf(p) + 1).ToString() + " ";
                for (int i = 0; i < p.IPCOREList.Count; i++)
                {
                    // Bus is sized by the total core count and filled at index - 1, so core
                    // indices must run 1..N without gaps.
                    Bus[(p.IPCOREList[i].index - 1)] = p_List.IndexOf(p) + 1;
                }
            }
            for (int i = 0; i < Bus.Length; i++)
            {
                //WF: starts from C1 instead of C0
                locations[1] = locations[1] + "(C" + (i + 1).ToString() + ") B" + Bus[i].ToString() + " ";
            }

            return locations;
        }
    }
}
