/*
 * Loads a two-dimensional SoC description and a test configuration from keyword-prefixed text
 * files into arrays of islands, cores, voltage levels, frequency quanta, test times, powers and
 * bus assignments, converting every value into a base unit. The constructor reads the SoC file,
 * then the configuration file, into flat lists. It then reshapes them into indexed arrays, picks a
 * readable frequency unit, rescales frequencies into it and computes per-core load statistics.
 * Other methods derive loads from these arrays, or turn a task solution into scheduled registers,
 * set their bits and write them to a file beside the SoC file.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using static TDMSLibrary2DSoC.GetMetricUnit;

namespace TDMSLibrary2DSoC {
    public class SoC2DConf {
        public string SOCfile;
        public string Conffile;
        /// <summary>
        /// Island numbers from ISLAND lines, each token with its first character dropped before
        /// parsing, sorted ascending.
        /// </summary>
        public int[] I;
        /// <summary>
        /// Core numbers from C lines, parsed and sorted the same way as I.
        /// </summary>
        public int[] C;
        public string[] Corename;
        /// <summary>
        /// One island number per core, from ISLAND_ASSIGN in file order, so entry c is the island
        /// of the core at position c.
        /// </summary>
        public int[] CoresPerIsland;
        /// <summary>
        /// Set by Loadstats from LoadPerCores; LoadPerBus indexes it in step with Bus.
        /// </summary>
        public float[] LoadPerCore;
        /// <summary>
        /// 1-based labels for the voltage levels, so V[v] names VL[v].
        /// </summary>
        public int[] V;
        /// <summary>
        /// Voltage levels in baseunits[2], sorted ascending, so index 0 is the lowest.
        /// </summary>
        public float[] VL;
        /// <summary>
        /// 1-based labels for the frequency quanta, one per FQ entry.
        /// </summary>
        public int[] F;
        /// <summary>
        /// [voltage, island] frequency limits from F_ISLAND, rescaled together with FQ into the
        /// chosen frequency unit.
        /// </summary>
        public float[,] Fmax;
        /// <summary>
        /// Frequency quanta sorted descending, so the last entry is the smallest; rescaled at the
        /// end of the constructor.
        /// </summary>
        public float[] FQ;
        /// <summary>
        /// [voltage, quantum, core] test times from TI_TIME, in baseunits[4].
        /// </summary>
        public float[,,] TperCperFperV;
        /// <summary>
        /// [voltage, core] state retention times; all zero unless state retention is enabled.
        /// </summary>
        public float[,] SR;
        /// <summary>
        /// [voltage, quantum, core] core power from P_CORE; stays null unless power traces are
        /// enabled and P_CORE yielded values.
        /// </summary>
        public float[,,] PperCperFperV;
        /// <summary>
        /// [voltage, quantum, core] static core power from SP_CORE, built under the same condition
        /// as PperCperFperV.
        /// </summary>
        public float[,,] SPperCperFperV;
        /// <summary>
        /// Bus number of each core from BUS_ASSIGN, in file order.
        /// </summary>
        public int[] Bus;
        /// <summary>
        /// Per-core numbers from WRAPPER, or 1 for every core when wrappers are disabled.
        /// </summary>
        public int[] Wrapper;
        /// <summary>
        /// Per-island power limits from P_ISLAND in baseunits[5]; null unless power is enabled and
        /// an SoC file was given.
        /// </summary>
        public float[] Plimit;
        /// <summary>
        /// ATE frequency from MAX_ATE_F, truncated to an integer after rescaling into the chosen
        /// frequency unit.
        /// </summary>
        public int ATEF;
        /// <summary>
        /// Number of buses, counted from the tokens of the BUS line.
        /// </summary>
        public int BusNum;
        /// <summary>
        /// Holds the last result of findLB.
        /// </summary>
        public float LB;
        /// <summary>
        /// From BUS_LINES when wrappers are enabled, else 1; assigned only when a configuration
        /// file is given.
        /// </summary>
        public int BusLines;
        public bool power_enable;
        public bool wrapper_enable;
        public string[] CoreDataFiles;
        /// <summary>
        /// Target units by position: the constructor uses entry 2 for voltage, 3 for frequency, 4
        /// for time and 5 for power. Entries may be overwritten from loadedunits, and entry 3 can
        /// be replaced by a better-fitting frequency unit.
        /// </summary>
        public string[] baseunits = { "nm", "um", "V", "MHz", "us", "uW", "um^2" };
        /// <summary>
        /// [island, voltage] static power summed over the island's cores; built only together with
        /// the power arrays.
        /// </summary>
        public float[,] spower;
        public hotspotConf2D hotspot;
        public IP2DSoCBox box;
        private LoadStatistics ls;
        private readonly GetMetricUnit mu = new GetMetricUnit();
        public SoC2DConf(){}
        /// <summary>
        /// Either file name may be null, which skips that file and leaves the arrays it feeds empty
        /// or null. Loadstats runs at the end, so at least one core must be read or Max on the
        /// empty load list throws.
        /// </summary>
        public SoC2DConf(string SOCName, string ConfName, string hotspotpath, string[] hotspotparameters, bool power_enable, bool wrapper_enable, bool PtraceEnable, bool EnableStateRetention, string[] loadedunits){
            // If either hotspotparameters[1] or [2] parses as true, the hotspot and box are built
            // from the SoC name and hotspot path; otherwise the box is built empty.
            bool um = bool.Parse(hotspotparameters[1]) || bool.Parse(hotspotparameters[2]);
            CoreDataFiles = new string[] { };
            if (um) {
                hotspot = new hotspotConf2D(SOCName, hotspotpath, hotspotparameters);
                box = new IP2DSoCBox(SOCName, hotspot);
            } else {
                hotspot = new hotspotConf2D(SOCName, hotspotparameters);
                box = new IP2DSoCBox();
            }
            string[] rsost = new string[] { };
            string[] rssoct = new string[] { };
            List<int> ctemp = new List<int>();
            List<int> ftemp = new List<int>();
            List<int> itemp = new List<int>();
            List<float> rfQt = new List<float>();
            List<float> rvlt = new List<float>();
            List<float> rftt = new List<float>();
            List<int> bust = new List<int>();
            List<int> wt = new List<int>();
            List<float> tilt = new List<float>();
            List<float> sft = new List<float>();
            List<float> pct = new List<float>();
            List<float> scpt = new List<float>();
            List<float> Plt = new List<float>();
            int tatef = 0;
            int uBus = 0;
            int tBusL = 1;
            this.power_enable = power_enable;
            this.wrapper_enable = wrapper_enable;
            SOCfile = SOCName;
            Conffile = ConfName;
            // loadedunits overrides baseunits position by position before any value is scaled, so
            // every conversion factor below targets the loaded units.
            for (int tu = 0; loadedunits != null && tu < loadedunits.Length; tu++) {
                baseunits[tu] = loadedunits[tu];
            }
            if (SOCName != null) {
                // Each line is keyed by the text before its first colon; where a unit is needed it
                // is taken from the third colon field, up to any '#'. Lists are cut between the
                // first '[' and the next ']', tabs become spaces and empty tokens are skipped.
                rssoct = File.ReadAllLines(SOCfile);
                for (int t = 0; t < rssoct.Length; t++) {
                    string[] thing1 = rssoct[t].Split(':');
                    // The list is re-sorted after each ISLAND line, so several such lines merge
                    // into one sorted set.
                    if (thing1[0] == "ISLAND") {
                        string[] i;
                        i = rssoct[t].Split('[')[1].Split(']')[0].Trim().Replace("\t", " ").Split(' ');
                        for (int j = 0; j < i.Length; j++) {
                            if (i[j] != "") {
                                // A token like "I3" yields 3; a one-character token leaves an
                                // empty string and int.Parse throws.
                                ctemp.Add(int.Parse(i[j].Substring(1, i[j].Length - 1)));
                            }
                        }
                        ctemp.Sort();
                    }
                    // Core numbers are parsed and sorted like island numbers; the count of C sizes
                    // every per-core array built after both files are read.
                    if (thing1[0] == "C") {
                        string[] i;
                        i = rssoct[t].Split('[')[1].Split(']')[0].Trim().Replace("\t", " ").Split(' ');
                        for (int j = 0; j < i.Length; j++) {
                            if (i[j] != "") {
                                ftemp.Add(int.Parse(i[j].Substring(1, i[j].Length - 1)));
                            }
                        }
                        ftemp.Sort();
                    }
                    if (thing1[0] == "CORETYPE") {
                        string[] i;
                        i = rssoct[t].Split('[')[1].Split(']')[0].Trim().Replace("\t", " ").Split(' ');
                        // The array has room for half the tokens, which assumes the names
                        // alternate with "(C..)" labels. Any token containing "(C" is skipped as
                        // a label.
                        Corename = new string[i.Length / 2];
                        int p = 0;
                        for (int j = 0; j < i.Length; j++) {
                            if (!i[j].Contains("(C") && i[j] != "") {
                                Corename[p] = i[j];
                                p++;
                            }
                        }
                    }
                    // Tokens without "(C" are taken as one island label per core, and the number
                    // after each label's first character goes to itemp. The counting loop reads g
                    // for each entry of ftemp, so the C line must come earlier and the list must
                    // hold a label for every core.
                    if (thing1[0] == "ISLAND_ASSIGN") {
                        string[] i, g;
                        i = rssoct[t].Split('[')[1].Split(']')[0].Trim().Replace("\t", " ").Split(' ');
                        g = new string[i.Length / 2];
                        int p = 0;
                        for (int j = 0; j < i.Length; j++) {
                            if (!i[j].Contains("(C") && i[j] != "") {
                                g[p] = i[j];
                                itemp.Add(int.Parse(g[p].Substring(1, g[p].Length - 1)));
                                p++;
                            }
                        }
                        int[] k = new int[ctemp.Count];
                        for (int j = 0; j < ctemp.Count; j++) {
                            int temp = 0;
                            for (int l = 0; l < ftemp.Count; l++) {
                                if (int.Parse(g[l].Substring(1, g[l].Length - 1)) == j + 1) {
                                    k[j] = (temp += 1);
                                }
                            }
                        }
                    }
                    if (thing1[0] == "V_LEVEL") {
                        #region Declare and Initialize Variables
                        // The factor is the c of the line's unit divided by the c of baseunits[2];
                        // a source c a thousandth of the target's turns 900 into 0.9.
                        string stemp = thing1[2].Trim().Split('#')[0];
                        float Vfactor = Convert.ToSingle(mu.unitsByAbrev[stemp].c / mu.unitsByAbrev[baseunits[2]].c);
                        #endregion
                        #region Filling in the voltage level arrays
                        // Tokens containing "(V" are labels and skipped; sorting afterwards makes
                        // voltage index 0 the lowest level whatever the file order.
                        string[] treads = rssoct[t].Split('[')[1].Split(']')[0].Trim().Replace("\t", " ").Split(' ');
                        for (int i = 0; i < treads.Length; i++) {
                            if (!treads[i].Contains("(V") && treads[i] != "") {
                                rvlt.Add(float.Parse(treads[i], CultureInfo.InvariantCulture.NumberFormat) * Vfactor);
                            }
                        }
                        rvlt.Sort();
                        #endregion
                    }
                    if (thing1[0] == "TDM_FQ") {
                        #region Declare and Initialize Variables
                        // Quanta are converted into baseunits[3]; the sort followed by the reverse
                        // leaves FQ running from largest to smallest.
                        string tstring = thing1[2].Trim().Split('#')[0];
                        float fQfactor = Convert.ToSingle(mu.unitsByAbrev[tstring].c / mu.unitsByAbrev[baseunits[3]].c);
                        #endregion
                        #region Filling in the frequency quantum
                        string[] treads = rssoct[t].Split('[')[1].Split(']')[0].Trim().Replace("\t", " ").Split(' ');
                        for (int i = 0; i < treads.Length; i++) {
                            if (!treads[i].Contains("(F") && treads[i] != "") {
                                rfQt.Add(float.Parse(treads[i], CultureInfo.InvariantCulture.NumberFormat) * fQfactor);
                            }
                        }
                        rfQt.Sort();
                        rfQt.Reverse();
                        #endregion
                    }
                    // Limits are listed per island and per voltage, island-major. Both the
                    // single-line and multi-line forms skip the first token of each token list and
                    // any token containing "(I".
                    if (thing1[0] == "F_ISLAND") {
                        #region Declare and Initialize Variables
                        string tstring = thing1[2].Trim().Split('#')[0];
                        float fQfactor = Convert.ToSingle(mu.unitsByAbrev[tstring].c / mu.unitsByAbrev[baseunits[3]].c);
                        #endregion
                        if (rssoct[t].Contains("[") && rssoct[t].Contains("]")) {
                            #region Filling in the frequency IM
                            string[] treads = rssoct[t].Split('[')[1].Split(']')[0].Trim().Replace("\t", " ").Split(' ');
                            for (int i = 1; i < treads.Length; i++) {
                                if (!treads[i].Contains("(I") && treads[i] != "") {
                                    rftt.Add(float.Parse(treads[i], CultureInfo.InvariantCulture.NumberFormat) * fQfactor);
                                }
                            }
                            #endregion
                        } else {
                            #region Filling in the frequency IM over several lines
                            // Lines are consumed until one holds ']'. That line is not tokenized
                            // here, and the outer loop's increment then steps past it. Only the
                            // opening line is cut at '['.
                            string[] treads;
                            while (!rssoct[t].Contains("]")) {
                                if (rssoct[t].Contains("[")) {
                                    treads = rssoct[t].Split('[')[1].Trim().Replace("\t", " ").Split(' ');
                                } else {
                                    treads = rssoct[t].Trim().Replace("\t", " ").Split(' ');
                                }
                                for (int i = 1; i < treads.Length; i++) {
                                    if (!treads[i].Contains("(I") && treads[i] != "") {
                                        rftt.Add(float.Parse(treads[i], CultureInfo.InvariantCulture.NumberFormat) * fQfactor);
                                    }
                                }
                                t += 1;
                            }
                            #endregion
                        }
                    }
                    // Test times use the same single- or multi-line list form as F_ISLAND,
                    // skipping the first token of each list and tokens with "(C", converted into
                    // baseunits[4].
                    if (thing1[0] == "TI_TIME") {
                        #region Declare and Initialize Variables
                        string stemp = thing1[2].Trim().Split('#')[0];
                        float Tifactor = Convert.ToSingle(mu.unitsByAbrev[stemp].c / mu.unitsByAbrev[baseunits[4]].c);
                        #endregion
                        if (rssoct[t].Contains("[") && rssoct[t].Contains("]")) {
                            #region Filling in the times
                            string[] treads = rssoct[t].Split('[')[1].Split(']')[0].Trim().Replace("\t", " ").Split(' ');
                            for (int i = 1; i < treads.Length; i++) {
                                if (!treads[i].Contains("(C") && treads[i] != "") {
                                    tilt.Add(float.Parse(treads[i], CultureInfo.InvariantCulture.NumberFormat) * Tifactor);
                                }
                            }
                            #endregion
                        } else {
                            #region Filling in the times over several lines
                            string[] treads;
                            while (!rssoct[t].Contains("]")) {
                                if (rssoct[t].Contains("[")) {
                                    treads = rssoct[t].Split('[')[1].Trim().Replace("\t", " ").Split(' ');
                                } else {
                                    treads = rssoct[t].Trim().Replace("\t", " ").Split(' ');
                                }
                                for (int i = 1; i < treads.Length; i++) {
                                    if (!treads[i].Contains("(C") && treads[i] != "") {
                                        tilt.Add(float.Parse(treads[i], CultureInfo.InvariantCulture.NumberFormat) * Tifactor);
                                    }
                                }
                                t += 1;
                            }
                            #endregion
                        }
                    }
                    // Retention times are read only when enabled; otherwise sft stays empty and SR
                    // is filled with zeros later.
                    if ((EnableStateRetention) && (thing1[0] == "SR_TIME")) {
                        #region Declare and Initialize Variables
                        string stemp = thing1[2].Trim().Split('#')[0];
                        float Tifactor = Convert.ToSingle(mu.unitsByAbrev[stemp].c / mu.unitsByAbrev[baseunits[4]].c);
                        #endregion
                        if (rssoct[t].Contains("[") && rssoct[t].Contains("]")) {
                            #region Filling in the state retention times
                            string[] treads = rssoct[t].Split('[')[1].Split(']')[0].Trim().Replace("\t", " ").Split(' ');
                            for (int i = 1; i < treads.Length; i++) {
                                if (!treads[i].Contains("(C") && treads[i] != "") {
                                    sft.Add(float.Parse(treads[i], CultureInfo.InvariantCulture.NumberFormat) * Tifactor);
                                }
                            }
                            #endregion
                        } else {
                            #region Filling in the state retention times over several lines
                            string[] treads;
                            while (!rssoct[t].Contains("]")) {
                                if (rssoct[t].Contains("[")) {
                                    treads = rssoct[t].Split('[')[1].Trim().Replace("\t", " ").Split(' ');
                                } else {
                                    treads = rssoct[t].Trim().Replace("\t", " ").Split(' ');
                                }
                                for (int i = 1; i < treads.Length; i++) {
                                    if (!treads[i].Contains("(C") && treads[i] != "") {
                                        sft.Add(float.Parse(treads[i], CultureInfo.InvariantCulture.NumberFormat) * Tifactor);
                                    }
                                }
                                t += 1;
                            }
                            #endregion
                        }
                    }
                    // Core power (P_CORE) and static core power (SP_CORE) are read only with power
                    // traces enabled, both converted into baseunits[5] and laid out like the test
                    // times.
                    if (PtraceEnable == true) {
                        if (thing1[0] == "P_CORE") {
                            #region Declare and Initialize Variables
                            string stemp = thing1[2].Trim().Split('#')[0];
                            float PCorefactor = Convert.ToSingle(mu.unitsByAbrev[stemp].c / mu.unitsByAbrev[baseunits[5]].c);
                            #endregion
                            if (rssoct[t].Contains("[") && rssoct[t].Contains("]")) {
                                #region Filling in core power
                                string[] treads = rssoct[t].Split('[')[1].Split(']')[0].Trim().Replace("\t", " ").Split(' ');
                                for (int i = 1; i < treads.Length; i++) {
                                    if (!treads[i].Contains("(C") && treads[i] != "") {
                                        pct.Add(float.Parse(treads[i], CultureInfo.InvariantCulture.NumberFormat) * PCorefactor);
                                    }
                                }
                                #endregion
                            } else {
                                #region Filling in core power over several lines
                                string[] treads;
                                while (!rssoct[t].Contains("]")) {
                                    if (rssoct[t].Contains("[")) {
                                        treads = rssoct[t].Split('[')[1].Trim().Replace("\t", " ").Split(' ');
                                    } else {
                                        treads = rssoct[t].Trim().Replace("\t", " ").Split(' ');
                                    }
                                    for (int i = 1; i < treads.Length; i++) {
                                        if (!treads[i].Contains("(C") && treads[i] != "") {
                                            pct.Add(float.Parse(treads[i], CultureInfo.InvariantCulture.NumberFormat) * PCorefactor);
                                        }
                                    }
                                    t += 1;
                                }
                                #endregion
                            }
                        }
                        if (thing1[0] == "SP_CORE") {
                            #region Declare and Initialize Variables
                            string stemp = thing1[2].Trim().Split('#')[0];
                            float PCorefactor = Convert.ToSingle(mu.unitsByAbrev[stemp].c / mu.unitsByAbrev[baseunits[5]].c);
                            #endregion
                            if (rssoct[t].Contains("[") && rssoct[t].Contains("]")) {
                                #region Filling in the static core power
                                string[] treads = rssoct[t].Split('[')[1].Split(']')[0].Trim().Replace("\t", " ").Split(' ');
                                for (int i = 1; i < treads.Length; i++) {
                                    if (!treads[i].Contains("(C") && treads[i] != "") {
                                        scpt.Add(float.Parse(treads[i], CultureInfo.InvariantCulture.NumberFormat) * PCorefactor);
                                    }
                                }
                                #endregion
                            } else {
                                #region Filling in the static core power over several lines
                                string[] treads;
                                while (!rssoct[t].Contains("]")) {
                                    if (rssoct[t].Contains("[")) {
                                        treads = rssoct[t].Split('[')[1].Trim().Replace("\t", " ").Split(' ');
                                    } else {
                                        treads = rssoct[t].Trim().Replace("\t", " ").Split(' ');
                                    }
                                    for (int i = 1; i < treads.Length; i++) {
                                        if (!treads[i].Contains("(C") && treads[i] != "") {
                                            scpt.Add(float.Parse(treads[i], CultureInfo.InvariantCulture.NumberFormat) * PCorefactor);
                                        }
                                    }
                                    t += 1;
                                }
                                #endregion
                            }
                        }
                    }
                    // Island power limits come from one bracketed line, starting at the first
                    // token and skipping tokens with "(I".
                    if ((power_enable == true) && (thing1[0] == "P_ISLAND")) {
                        #region Declare and Initialize Variables
                        string stemp = thing1[2].Trim().Split('#')[0];
                        float Plimitfactor = Convert.ToSingle(mu.unitsByAbrev[stemp].c / mu.unitsByAbrev[baseunits[5]].c);
                        #endregion
                        string[] treads = rssoct[t].Split('[')[1].Split(']')[0].Trim().Replace("\t", " ").Split(' ');
                        for (int i = 0; i < treads.Length; i++) {
                            if (!treads[i].Contains("(I") && treads[i] != "") {
                                Plt.Add(float.Parse(treads[i], CultureInfo.InvariantCulture.NumberFormat) * Plimitfactor);
                            }
                        }
                    }
                }
            }
            if (Conffile != null) {
                rsost = File.ReadAllLines(Conffile);
                for (int t = 0; t < rsost.Length; t++) {
                    string[] thing1 = rsost[t].Split(':');
                    if (thing1[0] == "MAX_ATE_F") {
                        #region Declare and Initialize Variables
                        string stemp = thing1[2].Trim().Split('#')[0];
                        float Fmaxatefactor = Convert.ToSingle(mu.unitsByAbrev[stemp].c / mu.unitsByAbrev[baseunits[3]].c);
                        #endregion
                        // The ATE frequency is parsed as an integer and scaled to the base unit.
                        tatef = (int)(int.Parse(thing1[1].Replace("\t", "")) * Fmaxatefactor);
                    }
                    if (thing1[0] == "BUS") {
                        // The bus count is the number of space- or tab-separated tokens inside
                        // the brackets.
                        uBus = rsost[t].Split('[')[1].Split(']')[0].Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries).Length;
                    }
                    // Bus numbers per core: the first token is skipped, and each remaining token
                    // without "(C" loses its first character before parsing.
                    if (thing1[0] == "BUS_ASSIGN") {
                        string[] i;
                        i = rsost[t].Split('[')[1].Split(']')[0].Trim().Replace("\t", " ").Split(' ');
                        for (int j = 1; j < i.Length; j++) {
                            if (!i[j].Contains("(C") && i[j] != "") {
                                bust.Add(int.Parse(i[j].Substring(1, i[j].Length - 1)));
                            }
                        }
                    }
                    // BUS_LINES and WRAPPER are read only with wrappers enabled; otherwise
                    // BusLines falls back to 1 and every Wrapper entry to 1.
                    if (wrapper_enable == true) {
                        if (thing1[0] == "BUS_LINES") {
                            // The whole second colon field, with tabs removed, must parse as an
                            // integer.
                            tBusL = int.Parse(thing1[1].Replace("\t", ""));
                        }
                        // As with ISLAND_ASSIGN, tokens without "(C" are kept, up to half the
                        // token count, and their numbers after the first character go to wt in
                        // file order.
                        if (thing1[0] == "WRAPPER") {
                            string[] i, g;
                            i = rsost[t].Split('[')[1].Split(']')[0].Trim().Replace("\t", " ").Split(' ');
                            g = new string[i.Length / 2];
                            int p = 0;
                            for (int j = 0; j < i.Length; j++) {
                                if (!i[j].Contains("(C") && i[j] != "") {
                                    g[p] = i[j];
                                    p++;
                                }
                            }
                            for (int j = 0; j < g.Length; j++) {
                                if (g[j] != "") {
                                    wt.Add(int.Parse(g[j].Substring(1, g[j].Length - 1)));
                                }
                            }
                        }
                    }
                }
            }
            #region Sets
            // The lists become public arrays only after both files are read, so within a file the
            // order of keyword lines does not change the sizes used here.
            I = new int[ctemp.Count];
            for (int i = 0; i < ctemp.Count; i++) {
                I[i] = ctemp[i];
            }
            C = new int[ftemp.Count];
            for (int i = 0; i < ftemp.Count; i++) {
                C[i] = ftemp[i];
            }
            CoresPerIsland = new int[itemp.Count];
            for (int i = 0; i < itemp.Count; i++) {
                CoresPerIsland[i] = itemp[i];
            }
            VL = new float[rvlt.Count];
            for (int i = 0; i < rvlt.Count; i++) {
                VL[i] = rvlt[i];
            }
            // V and F are 1-based labels only; the arrays themselves are still indexed from 0.
            V = new int[rvlt.Count];
            for (int i = 0; i < rvlt.Count; i++) {
                V[i] = i + 1;
            }
            F = new int[rfQt.Count];
            for (int i = 0; i < rfQt.Count; i++) {
                F[i] = i + 1;
            }
            FQ = new float[rfQt.Count];
            for (int i = 0; i < rfQt.Count; i++) {
                FQ[i] = rfQt[i];
            }
            // F_ISLAND values are island-major: rftt[j * voltages + i]. With 2 voltages, Fmax[1,
            // 2] is rftt[5]. Values keep file order even though VL was sorted.
            Fmax = new float[rvlt.Count, ctemp.Count];
            for (int i = 0; i < rvlt.Count; i++) {
                for (int j = 0; j < ctemp.Count; j++) {
                    Fmax[i, j] = rftt[(j * rvlt.Count) + i];
                }
            }
            // Test times are core-major, then quantum, with voltage varying fastest: index k*(V*Q)
            // + j*V + i. With 2 voltages and 3 quanta, core position 1, quantum 2, voltage 0 reads
            // tilt[6 + 4 + 0] = tilt[10].
            TperCperFperV = new float[rvlt.Count, rfQt.Count, ftemp.Count];
            for (int i = 0; i < rvlt.Count; i++) {
                for (int j = 0; j < rfQt.Count; j++) {
                    for (int k = 0; k < ftemp.Count; k++) {
                        TperCperFperV[i, j, k] = tilt[(k * (rvlt.Count * rfQt.Count)) + (j * rvlt.Count) + i];
                    }
                }
            }
            // Retention times are core-major with voltage fastest: sft[j * voltages + i].
            SR = new float[rvlt.Count, ftemp.Count];
            for (int i = 0; i < rvlt.Count; i++) {
                for (int j = 0; j < ftemp.Count; j++) {
                    if (EnableStateRetention) {
                        SR[i, j] = sft[(j * rvlt.Count) + i];
                    } else {
                        SR[i, j] = 0;
                    }
                }
            }
            // With wrappers enabled, wt needs one entry per core.
            Wrapper = new int[ftemp.Count];
            for (int i = 0; i < ftemp.Count; i++) {
                if (wrapper_enable == true) {
                    Wrapper[i] = wt[i];
                } else {
                    Wrapper[i] = 1;
                }
            }
            if (Conffile != null) {
                BusLines = tBusL;
            }
            // Power arrays are built only when P_CORE produced values; scpt is then indexed
            // exactly like pct, so SP_CORE must supply the same number of values.
            if (pct.Count != 0 && PtraceEnable == true) {
                PperCperFperV = new float[rvlt.Count, rfQt.Count, ftemp.Count];
                for (int i = 0; i < rvlt.Count; i++) {
                    for (int j = 0; j < rfQt.Count; j++) {
                        for (int k = 0; k < ftemp.Count; k++) {
                            PperCperFperV[i, j, k] = pct[(k * (rvlt.Count * rfQt.Count)) + (j * rvlt.Count) + i];
                        }
                    }
                }
                SPperCperFperV = new float[rvlt.Count, rfQt.Count, ftemp.Count];
                for (int i = 0; i < rvlt.Count; i++) {
                    for (int j = 0; j < rfQt.Count; j++) {
                        for (int k = 0; k < ftemp.Count; k++) {
                            SPperCperFperV[i, j, k] = scpt[(k * (rvlt.Count * rfQt.Count)) + (j * rvlt.Count) + i];
                        }
                    }
                }
                // For each island and voltage, every core on that island adds its static power at
                // the first quantum with a non-zero value, or at the last quantum if all are zero.
                // Example: two cores with [0, 3, 4] and [5, 6, 7] across quanta add 3 + 5 = 8.
                spower = new float[I.Length, VL.Length];
                for (int current_I = 0; current_I < I.Length; current_I++) {
                    for (int current_V = 0; current_V < VL.Length; current_V++) {
                        for (int current_C = 0; current_C < C.Length; current_C++) {
                            // CoresPerIsland holds the island of each core position, so this
                            // selects the island's cores.
                            if (CoresPerIsland[current_C] == I[current_I]) {
                                int j = 0;
                                while ((SPperCperFperV[current_V, j, current_C] == 0) && (j < (rfQt.Count - 1))) {
                                    j++;
                                }
                                if (j == rfQt.Count) {
                                    spower[current_I, current_V] += SPperCperFperV[current_V, j - 1, current_C];
                                } else {
                                    spower[current_I, current_V] += SPperCperFperV[current_V, j, current_C];
                                }
                            }
                        }
                        // A zero sum means no core of the island had static power at that level,
                        // which is reported as not supported.
                        if (spower[current_I, current_V] == 0) {
                            Console.WriteLine("Static Power of Island " + I[current_I] + " in voltage level V" + V[current_V] + " = " + VL[current_V] + baseunits[2] + ": Not supported");
                        } else {
                            Console.WriteLine("Static Power of Island " + I[current_I] + " in voltage level V" + V[current_V] + " = " + VL[current_V] + baseunits[2] + ": " + spower[current_I, current_V] + baseunits[5]);
                        }
                    }
                }
            }
            if (power_enable == true && SOCfile != null) {
                Plimit = new float[Plt.Count];
                for (int i = 0; i < Plt.Count; i++) {
                    Plimit[i] = Plt[i];
                }
            }
            // Bus and BusNum are set only when a configuration file is given.
            if (Conffile != null) {
                Bus = new int[bust.Count];
                for (int i = 0; i < bust.Count; i++) {
                    Bus[i] = bust[i];
                }
                BusNum = uBus;
            }
            #endregion
            // The first frequency unit, in muArray order, for which every quantum is at least 1
            // and at least one is below 1000 replaces baseunits[3]. Example: quanta 2500 and 400
            // qualify in their own unit but not in one 1000 times larger, where 400 becomes 0.4.
            // If none qualifies, including when FQ is empty, the unit stays and the rescale factor
            // is 1.
            string loadedFrequencyUnit = baseunits[3];
            foreach (MetricUnit mUnit in mu.muArray.ToList().FindAll(x => x.FREQUENCY == 1)) {
                #region Converter to metric greater units
                // Converts a value in the current base frequency unit into mUnit.
                float F2baseunit = Convert.ToSingle(mu.unitsByAbrev[baseunits[3]].c / mUnit.c);
                bool switcher = true;
                int counter = 0;
                for (int g = 0; g < FQ.Length; g++) {
                    if(FQ[g]*F2baseunit < 1) {
                        switcher = false;
                    } else if (FQ[g] * F2baseunit < 1000) {
                        counter += 1;
                    }
                }
                if(switcher == true && counter > 0) {
                    baseunits[3] = mUnit.abbrev;
                    break;
                }
                #endregion
            }
            // FQ and tatef are in the loaded frequency unit. The factor is its scale over the chosen
            // unit's scale.
            float rescale = Convert.ToSingle(mu.unitsByAbrev[loadedFrequencyUnit].c / mu.unitsByAbrev[baseunits[3]].c);
            for (int g = 0; g < FQ.Length; g++) {
                FQ[g] = FQ[g] * rescale;
            }
            // Fmax is compared with FQ, so it moves into the same unit.
            for (int v = 0; v < Fmax.GetLength(0); v++) {
                for (int g = 0; g < Fmax.GetLength(1); g++) {
                    Fmax[v, g] = Fmax[v, g] * rescale;
                }
            }
            // tatef is scaled by the same factor as FQ, then truncated to an integer.
            ATEF = (int)(tatef * rescale);
            // Loadstats needs the rescaled FQ and the test times, so it must come after the
            // rescaling.
            Loadstats();
        }
        /// <summary>
        /// Returns the largest, over cores, of the sum of test times at voltage index 0 (the lowest
        /// level) over all quanta.
        /// </summary>
        public float findLB () {
            // LB is reset first, so repeated calls don't accumulate; with no cores the result is
            // 0.
            LB = 0;
            for (int i = 0; i < C.Count(); i++) {
                float temp = 0;
                for (int j = 0; j < F.Count(); j++) {
                    temp += TperCperFperV[0, j, i];
                }
                if(temp > LB) {
                    LB = temp;
                }
            }
            return LB;
        }
        /// <summary>
        /// For each core, sums over all voltage levels the test time at the last quantum, times the
        /// last FQ entry, which is the smallest quantum because FQ is sorted descending. Example:
        /// times 10 and 12 at two voltages with smallest quantum 50 give (10 + 12) * 50 = 1100.
        /// </summary>
        public float[] LoadPerCores() {
            float[] SchedLoadpercore = new float[C.Length];
            for(int i = 0; i < C.Length; i++) {
                for(int j = 0; j < V.Length; j++) {
                    SchedLoadpercore[i] += TperCperFperV[j, F.Length - 1, i] * FQ[F.Length-1];
                }
            }
            return SchedLoadpercore;
        }
        /// <summary>
        /// Bus numbers are 1-based, so bus i + 1 is summed into entry i.
        /// </summary>
        public float[] LoadPerBus() {
            // Bus numbers outside 1..BusNum add nothing. Bus and LoadPerCore share core positions,
            // so Bus must be set, which needs a configuration file, and hold one entry per core.
            float[] loadPerBus = new float[BusNum];
            for(int i = 0; i < BusNum; i++) {
                for(int j = 0; j < Bus.Length; j++) {
                    if (Bus[j] == i + 1) {
                        loadPerBus[i] += LoadPerCore[j];
                    }
                }
            }
            return loadPerBus;
        }
        /// <summary>
        /// Writes one block per schedule slot: a "T:" line with the first register's EndofConf, the
        /// slot's task names each followed by a comma, and a vector of C.Length blocks of register
        /// bits, highest-numbered core first. reg must end with its largest ScheduleIndex, as
        /// ScheduleRegisters builds it, and every register is taken to be as long as reg[0].
        /// </summary>
        public void RegisterVector(List<Register> reg) {
            #region Initialization
            ReadWriteTextFile rwTF = new ReadWriteTextFile();
            int[] RegisterVector = new int[reg[0].Length * C.Length];
            List<string> SoCcores = new List<string>();
            SoCcores.Add("# From core C_N to C_1, sequence of (bits per cyclic register) per core in SoC ");
            #endregion
            int maxScheduleIndex = reg[reg.Count - 1].ScheduleIndex;
            // Every slot up to maxScheduleIndex must have at least one register or tempreg[0]
            // throws.
            for (int i = 0; i <= maxScheduleIndex; i++) {
                #region Initialize RegisterVector
                for (int q = 0; q < RegisterVector.Length; q++) {
                    RegisterVector[q] = 0;
                }
                List<Register> tempreg = reg.FindAll(p => p.ScheduleIndex == i);
                #region Add core,VL and end of test
                SoCcores.Add(string.Format("{0} {1}", "T:", tempreg[0].EndofConf));
                string tasks = "";
                tempreg.ForEach(t => {
                    // The core number is the first word of targetedtask without its first
                    // character, so "C3 V2" gives 3; it must lie in 1..C.Length to stay inside the
                    // vector.
                    int targetedcore = int.Parse(t.targetedtask.Split(' ')[0].Substring(1, t.targetedtask.Split(' ')[0].Length - 1));
                    // Core N lands in the first block and core 1 in the last. With 4 cores and
                    // length 16, core 3 starts at (4 - 3) * 16 = 16 and fills 16..31; the copy
                    // runs in reverse, so index 31 gets Bits[0] and index 16 gets Bits[15].
                    int startingpointforcore = ((C.Length - targetedcore) * t.Length);
                    for (int index = startingpointforcore + (t.Length - 1); index >= startingpointforcore; index--) {
                        RegisterVector[index] = t.Bits[(startingpointforcore + t.Length - 1) - index];
                    }
                    tasks = tasks + t.targetedtask + ",";
                });
                SoCcores.Add(tasks);
                #endregion
                string tempCoreVectors = "";
                for (int j = 0; j < RegisterVector.Length; j++) {
                    tempCoreVectors += string.Format("{0} ", RegisterVector[j]);
                }
                SoCcores.Add(string.Format("{0} {1}: {2}", "Vector ", i, tempCoreVectors));
                #endregion
            }
            // The name drops the last four characters of SOCfile, which removes a dot and a
            // three-letter extension, then appends _RegSched_, the configuration file's base name
            // and .v2d.
            rwTF.writeFileFromList(SoCcores, SOCfile.Remove(SOCfile.Length - 4) + "_RegSched_" + Path.GetFileNameWithoutExtension(Conffile) + ".v2d");
        }
        /// <summary>
        /// For each bus and each schedule slot, orders that slot's registers by Clock, highest
        /// first, renumbers their Index from 0 and marks bits so each repeats every ATEF / Clock
        /// positions. Registers on the same bus and slot share one occupancy map. It returns the
        /// list it was given, and reg must end with its largest ScheduleIndex.
        /// </summary>
        public List<Register> FillRegisters(List<Register> reg) {
            #region Initialization
            int[] bitsperregister = new int[reg[0].Length];
            bool fixer = false;
            List<string> line = new List<string>();
            int i = 0;
            #endregion
            int maxScheduleIndex = reg[reg.Count - 1].ScheduleIndex;
            for (int j = 1; j <= BusNum; j++) {
                int z = 0;
                while (z <= maxScheduleIndex) {
                    for(int ct = 0; ct < bitsperregister.Length; ct++){
                        bitsperregister[ct] = 0;
                    }
                    List<Register> tempreg = reg.FindAll(p => p.ScheduleIndex == z && p.Bus == j);
                    if (tempreg.Count > 0) {
                        tempreg.Sort((p1, p2) => p1.Clock.CompareTo(p2.Clock));
                        tempreg.Reverse();
                        int reindex = 0;
                        tempreg.ForEach(t => { t.setIndex(reindex); reindex++; });
                        #region Header
                        line.Add(string.Format("{0} {1}", "T", tempreg[0].EndofConf));
                        #endregion
                        tempreg.ForEach(t => {
                            #region Multiplier
                            // The multiplier is truncated to an int when used as a step, so it
                            // must be at least 1, that is Clock no larger than ATEF; a step of 0
                            // would never advance i.
                            float Multiplier = ATEF / t.Clock;
                            #endregion
                            // From the register's index, free positions are claimed every
                            // Multiplier steps; a taken position moves the start oi one place on
                            // and restarts there, and positions already claimed stay marked.
                            // Example: length 16, ATEF 100, clock 25 at index 0 takes 0, 4, 8, 12;
                            // the next, clock 20 at index 1, takes 1, 6, 11.
                            int oi = t.Index;
                            i = t.Index;
                            while (i < bitsperregister.Length) {
                                if (bitsperregister[i] == 1) {
                                    fixer = false;
                                    oi += 1;
                                    i = oi;
                                } else {
                                    bitsperregister[i] = 1;
                                    i += (int)Multiplier;
                                    fixer = true;
                                }
                            }
                            // The register's own Bits are set from the final start oi with the
                            // same step.
                            while(oi < t.Length) {
                                t.Bits[oi] = 1;
                                oi += (int)Multiplier;
                            }
                            string temp = "";
                            for (int ab = 0; ab < t.Length; ab++) {
                                temp += string.Format("{0} ", t.Bits[ab]);
                            }
                            line.Add(string.Format("{0} {1}", t.targetedtask, temp));
                        });
                    }
                    z += 1;
                }
            }
            return reg;
        }
        /// <summary>
        /// Cuts the timeline into slots at task start times and makes one 16-bit register per task
        /// active in each slot, labelled "C&lt;core&gt; V&lt;voltage&gt;", with the task's
        /// frequency at its selected quantum, its bus, the slot index and the slot's start. Tasks
        /// are visited by end time, and one ending at the same time as the last visited task adds
        /// no slots.
        /// </summary>
        public List<Register> ScheduleRegisters(List<Task> solution) {
            #region Initialization
            float downlevel = 0;
            float uplevel = 0;
            int ScheduleIndex = 0;
            int RegIndex = 0;
            int[] RegIndexPerBus = new int[BusNum];
            for(int i=0;i<BusNum;i++) {
                RegIndexPerBus[i] = 0;
            }
            int RegLength = 16;
            float currentTasklevel = 0;
            List<Register> reg = new List<Register>();
            #endregion
            // Sorting is in place, so the caller's list is reordered by end time.
            solution.Sort((p1, p2) => p1.ET.CompareTo(p2.ET));
            solution.ForEach(t => {
                if (currentTasklevel != t.ET) {//if the task is not referred with the current max level
                    // Collects the tasks overlapping [t.ST, t.ET): those starting inside it, and
                    // those starting at or before t.ST and ending after it.
                    List<Task> tempTasks = solution.FindAll(p => p.ST >= t.ST && p.ST< (t.ST+(t.ET-t.ST)) || (p.ST <= t.ST && (p.ST+(p.ET-p.ST)) > t.ST));
                    List<float> tempAllLevels = new List<float>();
                    List<float> templevels = new List<float>();
                    tempTasks.Sort((p1, p2) => p1.ST.CompareTo(p2.ST));
                    // Only start times at or after uplevel, the end of the last slot made, become
                    // slot boundaries, so slots never move back in time; with none, a single slot
                    // starts at uplevel.
                    tempTasks.ForEach(p => {
                        if (p.ST >= uplevel) {
                            templevels.Add(p.ST);
                        }
                    });
                    tempAllLevels = templevels.Distinct().ToList();
                    if(tempAllLevels.Count == 0) {
                        tempAllLevels.Add(uplevel);
                    }
                    // Each boundary opens a slot that ends at the next boundary or at t.ET.
                    // Example: A [0,10) and B [5,15): for A, slots [0,5) hold A and [5,10) hold A
                    // and B; for B no start is at or after 10, so slot [10,15) holds only B.
                    for(int p = 0; p < tempAllLevels.Count; p++) {
                        downlevel = tempAllLevels[p];
                        if (p + 1 == tempAllLevels.Count) {
                            uplevel = t.ET;
                        } else {
                            uplevel = tempAllLevels[p + 1];
                        }
                        for (int j = 0; j < tempTasks.Count; j++) {
                            // A task joins the slot if it starts inside it or is already running
                            // at its start.
                            if ((tempTasks[j].ST >= downlevel && tempTasks[j].ST < uplevel) || (tempTasks[j].ST <= downlevel && tempTasks[j].ET > downlevel)) {
                                // RegIndex stays 0 here; FillRegisters assigns the indices later.
                                Register temp = new Register("C" + tempTasks[j].core.ToString() + " V" + tempTasks[j].selectedV.ToString(), RegIndex, RegLength, tempTasks[j].Fk[tempTasks[j].selectedFQ], tempTasks[j].bus, ScheduleIndex, downlevel);
                                reg.Add(temp);
                                RegIndexPerBus[tempTasks[j].bus - 1] += 1;
                            }
                        }
                        for (int j = 0; j < BusNum; j++) {
                            RegIndexPerBus[j] = 0;
                        }
                        ScheduleIndex++;
                    }
                    currentTasklevel = t.ET;
                }
            });
            return reg;
        }
        /// <summary>
        /// Refreshes LoadPerCore, so later LoadPerBus calls see current loads, then stores max,
        /// min, mean, variance, sample variance and standard deviation of the per-core loads in ls.
        /// </summary>
        public void Loadstats() {
            #region Initialization
            LoadPerCore = LoadPerCores();
            List<double> Data = new List<double>();
            #endregion
            #region Filling in the Load of each core
            for (int i = 0; i < LoadPerCore.Length; i++) {
                Data.Add(LoadPerCore[i]);
            }
            #endregion
            #region Statistics
            ls.max = Data.Max();
            ls.min = Data.Min();
            ls.mean = Data.Mean();
            ls.variance = Data.Variance();
            ls.samplevariation = Data.SampleVariance(ls.mean, 0, Data.Count);
            ls.standarddeviation = Data.StandardDeviation();
            #endregion
        }
    }
}
