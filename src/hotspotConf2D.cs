/*
 * Turns a task schedule for an SoC into input files for the HotSpot thermal simulator, then
 * reduces HotSpot's temperature output to per-island maxima. The constructors read a timescale
 * from timescale.txt beside the SoC file, resolve tool and config paths for a Windows ("WIN") or
 * WSL setup, and rewrite the sampling interval in hotspot.config to match. The power methods step
 * through the schedule and write a per-core .ptrace and a per-island .ptotal2D. The floorplan
 * method writes a block description, and the run methods return ProcessStartInfo objects that
 * callers must start in order. WriteSoCTtotalFile then reads the .ttrace they produce.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

namespace TDMSLibrary2DSoC
{
    /// <summary>
    /// Every output file name is derived from socname by stripping its last four characters, so
    /// socname is expected to end in a three-letter extension such as ".xyz".
    /// </summary>
    public class hotspotConf2D
    {
        /// <summary>
        /// Read from the "-grid_rows" line of hotspot.config in the path-taking constructor, and
        /// stays 0 if that line is absent.
        /// </summary>
        public int rows; //rows of the grid
        public int cols; //cols of the grid
        /// <summary>
        /// Multiplies every power value written by InstantPowerWFP and
        /// InstantPowerUsingIntervalWFP. It starts at 1 and is changed only through setPowerFactor.
        /// </summary>
        public float powerfactor; //scaling factor applied to power values
        public string socname;
        public string hotspotfile; //path of hotspot file location
        public string hotfloorplanfile; //path of hotfloorplan file location
        public string HotspotPath; //directory of hotspot file location
        /// <summary>
        /// Positions read by this class: [0] is "WSL" or "WIN" and picks the launch style, [1] must
        /// equal "true" for any temperature run, [4] is "1" or "2" and picks one or two HotSpot
        /// runs, and [5] is parsed with bool.Parse to add the grid model arguments.
        /// </summary>
        public string[] HotspotParameters;  //hotspot parameters used
        public string hotspotconfigfile; //path of hotspot configuration file
        /// <summary>
        /// Set only when HotspotParameters[0] is "WSL". Values from getwslpath end in '/', so file
        /// names are appended to them directly with no separator.
        /// </summary>
        public string WSLHOTSPOTPATH = "";
        public string WSLSOCPATH = "";
        /// <summary>
        /// Supplies the conversion factors (the c member) that turn the timescale unit into seconds
        /// for the sampling interval.
        /// </summary>
        private GetMetricUnit mu = new GetMetricUnit();
        private string[] baseunits = { "nm", "um", "V", "MHz", "s", "uW", "um^2" };
        /// <summary>
        /// Replaced in both constructors by the value getTimeScale reads from disk.
        /// </summary>
        public TimeScale timescale = new TimeScale();

        /// <summary>
        /// Sets no tool or config paths: the WSL paths stay empty strings and the Windows paths
        /// stay null. Objects built this way can write power traces, but the run and launch methods
        /// would get no executable or config path.
        /// </summary>
        public hotspotConf2D(string socname, string[] hotspotparam)
        {
            powerfactor = 1f;
            HotspotParameters = hotspotparam;
            this.socname = socname;
            this.timescale = getTimeScale(socname);
        }

        /// <summary>
        /// The order of steps matters: the timescale must be loaded before mv is computed, and the
        /// path fields must be set before the config file is rewritten.
        /// </summary>
        public hotspotConf2D(string socname, string hotspotpath, string[] hotspotparam)
        {
            this.powerfactor = 1f;
            this.socname = socname;
            this.HotspotPath = hotspotpath;
            this.HotspotParameters = hotspotparam;
            ReadWriteTextFile rw = new ReadWriteTextFile();
            string[] text = null;
            this.timescale = getTimeScale(socname);
            // mv is the ratio of the timescale unit's factor to the second's factor, so period *
            // mv is the sampling period in seconds. For example, a unit worth 1e-3 of a second
            // with period 10 gives 0.01.
            float mv = System.Convert.ToSingle(mu.unitsByAbrev[timescale.unit].c/mu.unitsByAbrev["s"].c);
            // WSL mode needs no local executables, because the run commands call "wsl" with the
            // tool name. Only the config path is converted to a /mnt/... form.
            if (hotspotparam[0] == "WSL")
            {
                this.WSLSOCPATH = getwslpath(Path.GetDirectoryName(socname));
                this.WSLHOTSPOTPATH = getwslpath(HotspotPath);
                hotspotconfigfile = WSLHOTSPOTPATH + "hotspot.config";
            }
            // If [0] is neither "WSL" nor "WIN", none of these paths are set.
            if (hotspotparam[0]== "WIN")
            {
                hotspotfile = Path.Combine(HotspotPath, "hotspot.exe");
                hotfloorplanfile = Path.Combine(HotspotPath, "hotfloorplan.exe");
                hotspotconfigfile = Path.Combine(HotspotPath, "hotspot.config");
            }
            // The config file is read through the Windows HotspotPath in both modes, so
            // HotspotPath must be a Windows path even when WSL is used.
            if (File.Exists(Path.Combine(HotspotPath, "hotspot.config")))
            {
                text = rw.readtxtfile(Path.Combine(HotspotPath, "hotspot.config"));
            }
            if (text != null && text.Length != 0)
            {
                for (int i = 0; i < text.Length; i++)
                {
                    if (text[i].Contains("-grid_rows"))
                    {
                        // Tabs become spaces and the last token is taken as the value, so
                        // "-grid_rows\t64" yields 64. Any extra spaces in between only create
                        // empty tokens before that last one.
                        string[] te = text[i].Trim().Replace("\t", " ").Split(' ');
                        rows = int.Parse(te[te.Length - 1]);
                    }
                    if (text[i].Contains("-grid_cols"))
                    {
                        string[] te = text[i].Trim().Replace("\t", " ").Split(' ');
                        cols = int.Parse(te[te.Length - 1]);
                    }
                    if (text[i].Contains("-sampling_intvl"))
                    {
                        // The whole line is replaced, and InvariantCulture is used so the decimal
                        // separator is always '.' whatever the machine locale.
                        text[i] = "\t\t-sampling_intvl \t" + (timescale.period * mv).ToString(CultureInfo.InvariantCulture.NumberFormat);
                    }
                }
                // The file is written back only when it existed and was non-empty, so a missing
                // config is never created here.
                rw.writeFile(text, Path.Combine(HotspotPath, "hotspot.config"));
            }
        }

        /// <summary>
        /// Call this before the power-trace methods. It has no effect on traces that were already
        /// written.
        /// </summary>
        public void setPowerFactor(float powerfactor)
        {
            this.powerfactor = powerfactor;
        }

        /// <summary>
        /// Samples the schedule at instants period, 2·period, … while they stay below bestTime.
        /// Each instant adds one row to the .ptrace (per core) and one row to the .ptotal2D (per
        /// island). For example, period 10 and bestTime 35 give rows for 10, 20 and 30. The header
        /// row of the .ptrace is built from .tempptrace, one core name per line.
        /// </summary>
        public void InstantPowerWFP(List<Task> solution, int numIsland, TimeScale timescale, double bestTime, float[] power_limit, bool power_enable)
        {
            ReadWriteTextFile rw = new ReadWriteTextFile();
            string proctrace = "";
            List<string> lines2000 = new List<string>();
            List<string> ptraceArr = new List<string>();
            string[] processors;
            // The number of lines in .tempptrace fixes the number of columns. Task.core values are
            // 1-based indexes into that list.
            processors = rw.readtxtfile(socname.Remove(socname.Length - 4) + ".tempptrace");
            for (int i = 0; i < processors.Length; i++)
            {
                proctrace = proctrace + processors[i] + "\t";
            }
            ptraceArr.Add(proctrace);
            float scheduletime = System.Convert.ToSingle(timescale.period);
            while (scheduletime < (float)bestTime)
            {
                double[] total = new double[numIsland];
                double soc_total = 0; //check if power exceed for overall soc similar to island
                // A task counts as running only when the instant falls strictly between its start
                // and end, so a task whose start or end equals the instant counts as idle.
                List<Task> TaskSet = solution.FindAll(p => p.ST < scheduletime && p.ET > scheduletime);
                List<Task> nTaskSet = solution.Except(TaskSet).ToList();
                string[] ptraces = new string[processors.Length];
                for (int i = 0; i < processors.Length; i++)
                {
                    // Cores with no task at all keep this small placeholder value rather than
                    // zero.
                    ptraces[i] = "0.000001";
                }
                // Marks cores that have already received static power, so several idle tasks
                // mapped to the same core add it only once.
                int[] pcore = new int[processors.Length];
                nTaskSet.ForEach(t => {
                    // The default operating point is the last frequency index with voltage index
                    // 0. It is overridden by the selection of a running task on the same island,
                    // and the last such task found wins.
                    int spfindex = t.Fk.Length-1; int spvindex=0;
                    bool unusedcore = true;
                    if (pcore[t.core - 1] == 0)
                    {
                        // A core counts as busy if any running task uses it. In that case the
                        // running task's power is written later and no static power is added for
                        // the idle task.
                        TaskSet.ForEach(p => { if (t.core == p.core) { unusedcore = false; } if (p.island == t.island) { spfindex = p.selectedFQ; spvindex = p.selectedV - 1; } });
                        if (unusedcore)
                        {
                            // When the chosen static power is zero, the code takes the first
                            // non-zero voltage column at that frequency, then the first non-zero
                            // frequency row at that voltage. With SPk[2,0]=0 and SPk[2,1]=5,
                            // spvindex becomes 1, and spfindex becomes the first row whose column
                            // 1 is non-zero.
                            if (t.SPk[spfindex,spvindex] == 0)
                            {
                                for (int m = 0; m < t.Vk.Length; m++)
                                {
                                    if (t.SPk[spfindex, m] != 0)
                                    {
                                        spvindex=m;
                                        break;
                                    }
                                }
                                for (int k = 0; k < t.Fk.Length; k++)
                                {
                                    if(t.SPk[k,spvindex]!=0)
                                    {
                                        spfindex = k;
                                        break;
                                    }
                                }
                            }
                            // The string is formatted first and then parsed back, so the island
                            // and SoC totals add the same six-decimal rounded values that are
                            // written to the trace.
                            ptraces[t.core - 1] = string.Format(CultureInfo.InvariantCulture, "{0:0.000000}", t.SPk[spfindex,spvindex] * 0.000001 * powerfactor);
                            total[t.island - 1] += float.Parse(ptraces[t.core - 1], CultureInfo.InvariantCulture.NumberFormat);
                            soc_total += float.Parse(ptraces[t.core - 1], CultureInfo.InvariantCulture.NumberFormat);
                            pcore[t.core - 1] = t.core;
                        }
                    }
                });
                // Running tasks are processed after idle ones, and for each core they overwrite
                // the value with dynamic plus static power. selectedV is 1-based and selectedFQ is
                // used as-is.
                TaskSet.ForEach(t => { ptraces[t.core - 1] = ((string.Format(CultureInfo.InvariantCulture, "{0:0.000000}", (t.Pk[t.selectedFQ,t.selectedV-1] * 0.000001 * powerfactor) + (t.SPk[t.selectedFQ, t.selectedV - 1] * 0.000001 * powerfactor)))); total[t.island - 1] += float.Parse(ptraces[t.core - 1], CultureInfo.InvariantCulture.NumberFormat); soc_total += float.Parse(ptraces[t.core - 1], CultureInfo.InvariantCulture.NumberFormat); });
                string practrace = "";
                for (int i = 0; i < ptraces.Length; i++)
                {
                    practrace = practrace + ptraces[i] + "\t";
                }
                ptraceArr.Add(practrace);
                string totaltrace = "";
                for (int i = 0; i < total.Length; i++)
                {
                    // Each column of .ptotal2D is one island, with island numbers (1-based)
                    // mapping to columns 0..numIsland-1.
                    totaltrace = totaltrace + string.Format(CultureInfo.InvariantCulture, "{0:0.00000#}", total[i]) + "\t";
                    // Per-island limits apply only when there is exactly one limit per island.
                    // Totals are multiplied by 1e6 to undo the 1e-6 scaling before the comparison.
                    // A violation only prints a message and does not stop the loop.
                    if (power_enable && power_limit.Length == total.Length && total[i] * 1000000 > power_limit[i])
                    { System.Console.WriteLine("Power consumption violation (if static power is also considered)"); }
                }
                // A single limit is treated as a limit for the whole SoC and compared with the sum
                // over all islands.
                if (power_enable && power_limit.Length == 1 && soc_total * 1000000 > power_limit[0])
                { System.Console.WriteLine("Power consumption violation (if static power is also considered)"); }
                lines2000.Add(totaltrace.TrimEnd('\t'));
                scheduletime = scheduletime + System.Convert.ToSingle(timescale.period);
            }
            rw.writeFileFromList(lines2000, socname.Remove(socname.Length - 4) + ".ptotal2D");
            rw.writeFileFromList(ptraceArr, socname.Remove(socname.Length - 4) + ".ptrace");
        }


        /// <summary>
        /// Returns an empty list unless HotspotParameters[1] is "true" and [4] is "1" or "2". The
        /// caller is responsible for starting the returned processes.
        /// </summary>
        public List<ProcessStartInfo> InstantTemperatureWFP()
        {
            List<ProcessStartInfo> psinfo = new List<ProcessStartInfo>();
            if (HotspotParameters[1] == "true")
            {
                if (HotspotParameters[4] == "1") { psinfo = RunHotSpotOneRunWFP(); }
                if (HotspotParameters[4] == "2") { psinfo = RunHotSpotTwoRunWFP(); }
            }
            return psinfo;
        }
        public List<ProcessStartInfo> InstantTemperatureWSL()
        {
            List<ProcessStartInfo> psinfo = new List<ProcessStartInfo>();
            if (HotspotParameters[1] == "true")
            {
                if (HotspotParameters[4] == "1") { psinfo = RunHotSpotOneRunWSL(); }
                if (HotspotParameters[4] == "2") { psinfo = RunHotSpotTwoRunWSL(); }
            }
            return psinfo;
        }

        /// <summary>
        /// The first process computes a steady-state temperature file from the power trace. The
        /// second uses that file as -init_file and writes the transient _tworuns.ttrace plus a
        /// final .fsteady. The second must therefore be started only after the first has finished.
        /// </summary>
        public List<ProcessStartInfo> RunHotSpotTwoRunWFP()
        {
            string[] args1 = null;
            string[] args2 = null;
            List<ProcessStartInfo> psinfo = new List<ProcessStartInfo>();
            string filename = Path.GetFileNameWithoutExtension(socname);
            string workingdirectory = Path.GetDirectoryName(socname);
            string hotspotFile = hotspotfile;
            string hotspotconfigFile = hotspotconfigfile;
            string flpfile = Path.Combine(workingdirectory, filename + ".flp");
            string ptracefile = Path.Combine(workingdirectory, filename + ".ptrace");
            string steadyfile = Path.Combine(workingdirectory, filename + ".steady");
            string ttracefile = Path.Combine(workingdirectory, filename + "_tworuns.ttrace");
            string fsteady = Path.Combine(workingdirectory, filename + ".fsteady");
            string gsteady = Path.Combine(workingdirectory, filename + ".grid.steady");
            string gfsteady = Path.Combine(workingdirectory, filename + ".grid.fsteady");

            // bool.Parse accepts only "true" or "false", ignoring case. When true, both runs use
            // the grid model and also write grid steady-state files.
            if (bool.Parse(HotspotParameters[5]))
            {
                args1 = new[] { "-c", hotspotconfigFile, "-f", flpfile, "-p", ptracefile, "-steady_file", steadyfile, "-model_type", "grid", "-grid_steady_file", gsteady };

                args2 = new[] { "-c", hotspotconfigFile, "-init_file", steadyfile, "-f", flpfile, "-p", ptracefile, "-o", ttracefile, "-steady_file", fsteady, "-model_type", "grid", "-grid_steady_file", gfsteady };
            }
            else
            {
                args1 = new[] { "-c", hotspotconfigFile, "-f", flpfile, "-p", ptracefile, "-steady_file", steadyfile };

                args2 = new[] { "-c", hotspotconfigFile, "-init_file", steadyfile, "-f", flpfile, "-p", ptracefile, "-o", ttracefile, "-steady_file", fsteady };
            }

            ProcessStartInfo hotspot1 = new ProcessStartInfo();
            hotspot1.CreateNoWindow = false;
            hotspot1.UseShellExecute = false;
            // hotspotfile is set only by the constructor in "WIN" mode.
            hotspot1.FileName = hotspotFile;
            hotspot1.WorkingDirectory = Path.GetDirectoryName(socname);
            hotspot1.WindowStyle = ProcessWindowStyle.Hidden;
            // ArgumentList passes each path as a separate argument, so paths that contain spaces
            // are quoted for the child process.
            foreach (string arg in args1)
                hotspot1.ArgumentList.Add(arg);
            psinfo.Add(hotspot1);

            ProcessStartInfo hotspot2 = new ProcessStartInfo();
            hotspot2.CreateNoWindow = false;
            hotspot2.UseShellExecute = false;
            hotspot2.FileName = hotspotFile;
            hotspot2.WorkingDirectory = Path.GetDirectoryName(socname);
            hotspot2.WindowStyle = ProcessWindowStyle.Hidden;
            foreach (string arg in args2)
                hotspot2.ArgumentList.Add(arg);
            psinfo.Add(hotspot2);

            return psinfo;
        }
        /// <summary>
        /// Builds the same two runs as RunHotSpotTwoRunWFP, but the executable is "wsl" with
        /// "hotspot" as its first argument. All file arguments are /mnt/... paths built from
        /// WSLSOCPATH, while the working directory stays the Windows directory.
        /// </summary>
        public List<ProcessStartInfo> RunHotSpotTwoRunWSL()
        {
            string[] args1 = null;
            string[] args2 = null;
            List<ProcessStartInfo> psinfo = new List<ProcessStartInfo>();
            string filename = Path.GetFileNameWithoutExtension(socname);
            string hotspotFile = "wsl";
            string hotspotconfigFile = WSLHOTSPOTPATH + "hotspot.config";
            string flpfile = WSLSOCPATH + filename + ".flp";
            string ptracefile = WSLSOCPATH + filename + ".ptrace";
            string steadyfile = WSLSOCPATH + filename + ".steady";
            string ttracefile = WSLSOCPATH + filename + "_tworuns.ttrace";
            string fsteady = WSLSOCPATH + filename + ".fsteady";
            string gsteady = WSLSOCPATH + filename + ".grid.steady";
            string gfsteady = WSLSOCPATH + filename + ".grid.fsteady";

            if (bool.Parse(HotspotParameters[5]))
            {
                args1 = new[] { "hotspot", "-c", hotspotconfigFile, "-f", flpfile, "-p", ptracefile, "-steady_file", steadyfile, "-model_type", "grid", "-grid_steady_file", gsteady };
                args2 = new[] { "hotspot", "-c", hotspotconfigFile, "-init_file", steadyfile, "-f", flpfile, "-p", ptracefile, "-o", ttracefile, "-steady_file", fsteady, "-model_type", "grid", "-grid_steady_file", gfsteady };

            }
            else
            {
                args1 = new[] { "hotspot", "-c", hotspotconfigFile, "-f", flpfile, "-p", ptracefile, "-steady_file", steadyfile };

                args2 = new[] { "hotspot", "-c", hotspotconfigFile, "-init_file", steadyfile, "-f", flpfile, "-p", ptracefile, "-o", ttracefile, "-steady_file", fsteady };
            }

            ProcessStartInfo hotspot1 = new ProcessStartInfo();
            hotspot1.CreateNoWindow = false;
            hotspot1.UseShellExecute = false;
            hotspot1.FileName = hotspotFile;
            hotspot1.WorkingDirectory = Path.GetDirectoryName(socname);
            hotspot1.WindowStyle = ProcessWindowStyle.Hidden;
            foreach (string arg in args1)
                hotspot1.ArgumentList.Add(arg);
            psinfo.Add(hotspot1);

            ProcessStartInfo hotspot2 = new ProcessStartInfo();
            hotspot2.CreateNoWindow = false;
            hotspot2.UseShellExecute = false;
            hotspot2.FileName = hotspotFile;
            hotspot2.WorkingDirectory = Path.GetDirectoryName(socname);
            hotspot2.WindowStyle = ProcessWindowStyle.Hidden;
            foreach (string arg in args2)
                hotspot2.ArgumentList.Add(arg);
            psinfo.Add(hotspot2);

            return psinfo;
        }
        /// <summary>
        /// A single transient run with no init file. It writes _onerun.ttrace and .fsteady
        /// directly, so WriteSoCTtotalFile falls back to _onerun.ttrace when no _tworuns.ttrace
        /// exists.
        /// </summary>
        public List<ProcessStartInfo> RunHotSpotOneRunWFP()
        {
            string[] args1 = null;
            List<ProcessStartInfo> psinfo = new List<ProcessStartInfo>();
            string filename = Path.GetFileNameWithoutExtension(socname);
            string workingdirectory = Path.GetDirectoryName(socname);
            string hotspotFile = hotspotfile;
            string hotspotconfigFile = hotspotconfigfile;
            string flpfile = Path.Combine(workingdirectory, filename + ".flp");
            string ptracefile = Path.Combine(workingdirectory, filename + ".ptrace");
            string ttracefile = Path.Combine(workingdirectory, filename + "_onerun.ttrace");
            string steadyfile = Path.Combine(workingdirectory, filename + ".fsteady");
            string gsteadyfile = Path.Combine(workingdirectory, filename + ".grid.fsteady");
            if (bool.Parse(HotspotParameters[5]))
            {
                args1 = new[] { "-c", hotspotconfigFile, "-f", flpfile, "-p", ptracefile, "-o", ttracefile, "-steady_file", steadyfile, "-model_type", "grid", "-grid_steady_file", gsteadyfile };
            }
            else
            {
                args1 = new[] { "-c", hotspotconfigFile, "-f", flpfile, "-p", ptracefile, "-o", ttracefile, "-steady_file", steadyfile };
            }
            ProcessStartInfo hotspot1 = new ProcessStartInfo();
            hotspot1.CreateNoWindow = false;
            hotspot1.UseShellExecute = false;
            hotspot1.FileName = hotspotFile;
            hotspot1.WorkingDirectory = Path.GetDirectoryName(socname);
            hotspot1.WindowStyle = ProcessWindowStyle.Hidden;
            foreach (string arg in args1)
                hotspot1.ArgumentList.Add(arg);
            psinfo.Add(hotspot1);

            return psinfo;
        }
        /// <summary>
        /// File names are built by stripping the last four characters of socname and keeping only
        /// the file-name part. This gives the same names as the other run methods when socname has
        /// a three-letter extension.
        /// </summary>
        public List<ProcessStartInfo> RunHotSpotOneRunWSL()
        {
            string[] args1 = null;
            List<ProcessStartInfo> psinfo = new List<ProcessStartInfo>();
            string hotspotFile = "wsl";
            string hotspotconfigFile = WSLHOTSPOTPATH + "hotspot.config";
            string flpfile = WSLSOCPATH + Path.GetFileName(socname.Remove(socname.Length - 4) + ".flp");
            string ptracefile = WSLSOCPATH + Path.GetFileName(socname.Remove(socname.Length - 4) + ".ptrace");
            string ttracefile = WSLSOCPATH + Path.GetFileName(socname.Remove(socname.Length - 4) + "_onerun.ttrace");
            string steadyfile = WSLSOCPATH + Path.GetFileName(socname.Remove(socname.Length - 4) + ".fsteady");
            string gsteadyfile = WSLSOCPATH + Path.GetFileName(socname.Remove(socname.Length - 4) + ".grid.fsteady");

            if (bool.Parse(HotspotParameters[5]))
            {
                args1 = new[] { "hotspot", "-c", hotspotconfigFile, "-f", flpfile, "-p", ptracefile, "-o", ttracefile, "-steady_file", steadyfile, "-model_type", "grid", "-grid_steady_file", gsteadyfile };
            }
            else
            {
                args1 = new[] { "hotspot", "-c", hotspotconfigFile, "-f", flpfile, "-p", ptracefile, "-o", ttracefile, "-steady_file", steadyfile };
            }
            ProcessStartInfo hotspot1 = new ProcessStartInfo();
            hotspot1.CreateNoWindow = false;
            hotspot1.UseShellExecute = false;
            hotspot1.FileName = hotspotFile;
            hotspot1.WorkingDirectory = Path.GetDirectoryName(socname);
            hotspot1.WindowStyle = ProcessWindowStyle.Hidden;
            foreach (string arg in args1)
                hotspot1.ArgumentList.Add(arg);
            psinfo.Add(hotspot1);

            return psinfo;
        }

        /// <summary>
        /// Writes the two non-grid command lines of the two-run sequence to a .commands file
        /// instead of returning processes. Arguments are joined with single spaces.
        /// </summary>
        public void CreateHotSpotCommandWFP()
        {
            ReadWriteTextFile rw = new ReadWriteTextFile();
            List<string> hotspotcommands = new List<string>();
            string filename = Path.GetFileNameWithoutExtension(socname);
            string workingdirectory = Path.GetDirectoryName(socname);
            string hotspotFile = hotspotfile;
            string hotspotconfigFile = hotspotconfigfile;
            string flpfile = Path.Combine(workingdirectory, filename + ".flp");
            string ptracefile = Path.Combine(workingdirectory, filename + ".ptrace");
            string steadyfile = Path.Combine(workingdirectory, filename + ".steady");
            string ttracefile = Path.Combine(workingdirectory, filename + "_tworuns.ttrace");
            string fsteady = Path.Combine(workingdirectory, filename + ".fsteady");

            string args1 = hotspotFile + " -c " + hotspotconfigFile + " -f " + flpfile + " -p " + ptracefile + " -steady_file " + steadyfile;
            string args2 = hotspotFile + " -c " + hotspotconfigFile + " -init_file " + steadyfile + " -f " + flpfile + " -p "
                  + ptracefile + " -o " + ttracefile + " -steady_file " + fsteady;

            hotspotcommands.Add(args1);
            hotspotcommands.Add(args2);

            rw.writeFileFromList(hotspotcommands, socname.Remove(socname.Length - 4) + ".commands");
        }
        /// <summary>
        /// Same as CreateHotSpotCommandWFP, but each line starts with "wsl hotspot" and uses
        /// /mnt/... paths.
        /// </summary>
        public void CreateHotSpotCommandWSL()
        {
            ReadWriteTextFile rw = new ReadWriteTextFile();
            List<string> hotspotcommands = new List<string>();
            string filename = Path.GetFileNameWithoutExtension(socname);
            string hotspotFile = "wsl hotspot";
            string hotspotconfigFile = WSLHOTSPOTPATH + "hotspot.config";
            string flpfile = WSLSOCPATH + filename + ".flp";
            string ptracefile = WSLSOCPATH + filename + ".ptrace";
            string steadyfile = WSLSOCPATH + filename + ".steady";
            string ttracefile = WSLSOCPATH + filename + "_tworuns.ttrace";
            string fsteady = WSLSOCPATH + filename + ".fsteady";

            string args1 = hotspotFile + " -c " + hotspotconfigFile + " -f " + flpfile + " -p " + ptracefile + " -steady_file " + steadyfile;
            string args2 = hotspotFile + " -c " + hotspotconfigFile + " -init_file " + steadyfile + " -f " + flpfile + " -p "
                  + ptracefile + " -o " + ttracefile + " -steady_file " + fsteady;

            hotspotcommands.Add(args1);
            hotspotcommands.Add(args2);

            rw.writeFileFromList(hotspotcommands, socname.Remove(socname.Length - 4) + ".commands");
        }

        //WFP
        public ProcessStartInfo IPCOREHotfloorplannerWFP(List<IPCORE> allcores, string socname)
        {
            ReadWriteTextFile rw = new ReadWriteTextFile();
            List<string> lines = new List<string>();
            List<string> ptraceArr = new List<string>();
            lines.Add("# comment lines begin with a '#'");
            lines.Add("# comments and empty lines are ignored");
            lines.Add(" ");
            lines.Add("# Area and aspect ratios of blocks");
            lines.Add("# Line Format: <unit-name>\t<area-in-m2>\t<min-aspect-ratio>\t<max-aspect-ratio>\t<rotable>");
            lines.Add(" ");
            foreach (IPCORE ip in allcores)
            {
                //scaling the values to match the area si base unit, considering input in um
                lines.Add("C" + ip.index + "\t" + Math.Round(( Convert.ToDouble(ip.Frame.rect.width * ip.Frame.rect.height))*0.000000000001,9).ToString(CultureInfo.InvariantCulture.NumberFormat) + "\t" + "1" + "\t" + "3" + "\t" + "1");
            }
            lines.Add("# Connectivity information");
            lines.Add("# Line format <unit1-name>\t<unit2-name>\t<wire_density>");
            lines.Add(" ");
            ptraceArr.Add("#Dynamic Power during Test at maximum frequency in core data file");
            foreach (IPCORE ip in allcores)
            {
                int index = 0;
                // Uses the first non-zero entry of P_CORE. For example, [0, 0, 350] gives index 2
                // and writes 350 × 1e-6 = 0.00035. The loop has no upper bound, so every core
                // needs at least one non-zero entry.
                while (ip.coreTestDynamicPower.P_CORE[index] == 0f){index++;}
                ptraceArr.Add("C"+ip.index+"\t"+(ip.coreTestDynamicPower.P_CORE[index]*0.000001).ToString(CultureInfo.InvariantCulture.NumberFormat));
                foreach (IPCORE ip2 in allcores)
                {
                    // Each pair of cores on the same island is written once, lower index first,
                    // with wire density 1. This is how cores of one island are drawn together on
                    // the floorplan.
                    if (ip.island == ip2.island && ip.index < ip2.index)
                    {
                        lines.Add("C" + ip.index + "\t" + "C" + ip2.index + "\t1");
                    }
                }
            }
            rw.writeFileFromList(lines, socname.Remove(socname.Length - 4) + "_floorplan.desc");
            rw.writeFileFromList(ptraceArr, socname.Remove(socname.Length - 4) + "_floorplan.p");
            // Any value of [0] other than "WSL", including unknown ones, takes the Windows
            // launcher.
            if (HotspotParameters[0] == "WSL")
                return LaunchHotFloorPlanWSL();
            else if (HotspotParameters[0] == "WIN")
                return LaunchHotFloorPlanWFP();
            else
                return LaunchHotFloorPlanWFP();
        }
        /// <summary>
        /// Despite its name, hotspotFile holds the config path passed with -c. The executable is
        /// hotfloorplanfile, which is set only in "WIN" mode. The output .flp is the floorplan that
        /// the HotSpot run methods read.
        /// </summary>
        public ProcessStartInfo LaunchHotFloorPlanWFP()
        {
            string filename = Path.GetFileNameWithoutExtension(socname);
            string workingdirectory = Path.GetDirectoryName(socname);
            string hotspotFile = hotspotconfigfile;
            string descfile = Path.Combine(workingdirectory, filename + "_floorplan.desc");
            string ptracefile = Path.Combine(workingdirectory, filename + "_floorplan.p");
            string flpfile = Path.Combine(workingdirectory, filename + ".flp");
            ProcessStartInfo hotloor = new ProcessStartInfo();
            hotloor.CreateNoWindow = false;
            hotloor.UseShellExecute = false;
            hotloor.FileName = hotfloorplanfile;
            hotloor.WorkingDirectory = Path.GetDirectoryName(socname);
            hotloor.WindowStyle = ProcessWindowStyle.Hidden;
            foreach (string arg in new[] { "-c", hotspotFile, "-f", descfile, "-p", ptracefile, "-o", flpfile })
                hotloor.ArgumentList.Add(arg);
            return hotloor;
        }
        /// <summary>
        /// Runs hotfloorplan through "wsl" with /mnt/... paths. It must be started before any
        /// HotSpot run, because those runs read the .flp it writes.
        /// </summary>
        public ProcessStartInfo LaunchHotFloorPlanWSL()
        {
            string hotspotFile = WSLHOTSPOTPATH + "hotspot.config";
            string descfile = WSLSOCPATH + Path.GetFileName(socname.Remove(socname.Length - 4) + "_floorplan.desc");
            string ptracefile = WSLSOCPATH + Path.GetFileName(socname.Remove(socname.Length - 4) + "_floorplan.p");
            string flpfile = WSLSOCPATH + Path.GetFileName(socname.Remove(socname.Length - 4) + ".flp");
            ProcessStartInfo hotloor = new ProcessStartInfo();
            hotloor.CreateNoWindow = false;
            hotloor.UseShellExecute = false;
            hotloor.FileName = "wsl";
            hotloor.WorkingDirectory = Path.GetDirectoryName(socname);
            hotloor.WindowStyle = ProcessWindowStyle.Hidden;
            foreach (string arg in new[] { "hotfloorplan", "-c", hotspotFile, "-f", descfile, "-p", ptracefile, "-o", flpfile })
                hotloor.ArgumentList.Add(arg);
            return hotloor;
        }
        /// <summary>
        /// An interval-indexed version of InstantPowerWFP. Time is cut into round(bestTime/Period)
        /// intervals, and running tasks use their per-interval dynamic power profile Pik instead of
        /// a single value. For example, bestTime 94 and Period 10 give 9 rows. Output names come
        /// from the file argument with its last eight characters removed, not from socname.
        /// </summary>
        public void InstantPowerUsingIntervalWFP(List<Task> solution, int numIsland, float Period, double bestTime, float[] power_limit, bool power_enable, string file)
        {
            ReadWriteTextFile rw = new ReadWriteTextFile();
            string proctrace = "";
            List<string> lines2000 = new List<string>();
            List<string> ptraceArr = new List<string>();
            string[] processors;
            processors = rw.readtxtfile(socname.Remove(socname.Length - 4) + ".tempptrace");
            for (int i = 0; i < processors.Length; i++)
            {
                proctrace = proctrace + processors[i] + "\t";
            }
            ptraceArr.Add(proctrace);
            int schedulecounter;
            schedulecounter = (int)Math.Round(bestTime / Period);
            for (int i = 0; i < schedulecounter; i++)
            {
                float[] total = new float[numIsland];
                float soc_total = 0; //check if power exceed for overall soc similar to island
                // A task is active in interval i when trunc(ST/Period) ≤ i < trunc(ET/Period). For
                // example, ST 15, ET 42 and Period 10 make it active in intervals 1, 2 and 3.
                List<Task> TaskSet = solution.FindAll(p => Math.Truncate(p.ST / Period) <= i && Math.Truncate(p.ET / Period) > i);
                List<Task> nTaskSet = solution.Except(TaskSet).ToList();
                string[] ptraces = new string[processors.Length];
                for (int j = 0; j < processors.Length; j++)
                {
                    ptraces[j] = "0.000001";
                }
                int[] pcore = new int[processors.Length];
                nTaskSet.ForEach(t => { 
                int spfindex = t.Fk.Length-1; int spvindex=0;
                    bool unusedcore = true;
                    if (pcore[t.core - 1] == 0)
                    {
                        // Idle-core handling matches InstantPowerWFP: the island's running
                        // operating point is reused when there is one, and otherwise the code
                        // falls back to the first non-zero static power.
                        TaskSet.ForEach(p => { if (t.core == p.core) { unusedcore = false; } if(p.island==t.island) { spfindex=p.selectedFQ; spvindex = p.selectedV - 1; } });
                        if (unusedcore)
                        {
                            if (t.SPk[spfindex,spvindex] == 0)
                            {
                                for(int m=0;m<t.Vk.Length;m++)
                                {
                                    if(t.SPk[spfindex,m]!=0)
                                    {
                                        spvindex = m;
                                        break;
                                    }
                                }
                                for(int k=0;k<t.Fk.Length;k++)
                                {
                                    if(t.SPk[k,spvindex]!=0)
                                    {
                                        spfindex = k;
                                        break;
                                    }
                                }
                            }
                            ptraces[t.core - 1] = string.Format(CultureInfo.InvariantCulture, "{0:0.000000}", t.SPk[spfindex,spvindex] * 0.000001 * powerfactor); total[t.island - 1] += float.Parse(ptraces[t.core - 1], CultureInfo.InvariantCulture.NumberFormat); soc_total += float.Parse(ptraces[t.core - 1], CultureInfo.InvariantCulture.NumberFormat); pcore[t.core - 1] = t.core;
                        }
                    }
                });
                TaskSet.ForEach(t =>
                {   int numelements = 0;
                    // Counts the leading non-zero entries of the profile at the selected operating
                    // point. A zero ends the profile.
                    for (int n = 0; n < t.Pik.GetLength(2); n++)
                    {
                        if (t.Pik[t.selectedFQ,t.selectedV-1, n] == 0)
                        {
                            break;
                        }
                        numelements++;

                    }
                    // The offset into the profile is the number of intervals since the task's
                    // start interval. When that offset reaches the profile length, only static
                    // power is written, so the interval after the last profile entry does not read
                    // past the data.
                    if (i - (int)Math.Truncate((double)t.ST / Period) == numelements)
                    {
                        ptraces[t.core - 1] = string.Format(CultureInfo.InvariantCulture, "{0:0.000000}", t.SPk[t.selectedFQ,t.selectedV-1] * 0.000001 * powerfactor);
                    }
                    else
                        ptraces[t.core - 1] = string.Format(CultureInfo.InvariantCulture, "{0:0.000000}", (t.Pik[t.selectedFQ,t.selectedV-1,i - (int)Math.Truncate(t.ST / Period)]  * powerfactor) + (t.SPk[t.selectedFQ,t.selectedV-1] * 0.000001 * powerfactor) );
                    total[t.island - 1] += float.Parse(ptraces[t.core - 1], CultureInfo.InvariantCulture.NumberFormat); soc_total += float.Parse(ptraces[t.core - 1], CultureInfo.InvariantCulture.NumberFormat);
                });

                string practrace = "";
                for (int j = 0; j < ptraces.Length; j++)
                {
                    practrace = practrace + ptraces[j] + "\t";
                }
                ptraceArr.Add(practrace);
                string totaltrace = "";
                for (int j = 0; j < total.Length; j++)
                {
                    totaltrace = totaltrace + string.Format(CultureInfo.InvariantCulture, "{0:0.000000#}", total[j]) + "\t";
                    // Here the island limit is scaled down by 1e-6 before comparing, while the
                    // SoC-wide check below scales the total up by 1e6. Either check only prints a
                    // message.
                    if (power_enable && power_limit.Length == total.Length && total[j] > (float)(power_limit[j] * 0.000001))
                    { Console.WriteLine("Power consumption violation (if static power is also considered)"); }
                }
                if (power_enable && power_limit.Length == 1 && soc_total * 1000000 > power_limit[0])
                { Console.WriteLine("Power consumption violation (if static power is also considered)"); }
                lines2000.Add(totaltrace.TrimEnd('\t'));
            }
            rw.writeFileFromList(lines2000, file.Remove(file.Length-8)+ ".ptotal2D");
            rw.writeFileFromList(ptraceArr, file.Remove(file.Length-8)+ ".ptrace");

        }

        /// <summary>
        /// Expects the first line of timescale.txt to read "&lt;integer&gt;:&lt;unit&gt;". For
        /// example, "10:ns" gives TimeScale(10, "ns"). If the file is missing, or if building the
        /// path throws, the default TimeScale is returned.
        /// </summary>
        private TimeScale getTimeScale(string f)
        {
            string timescalepath = "";
            TimeScale ti = new TimeScale();
            try
            {
                 timescalepath = Path.Combine(Path.GetDirectoryName(f), "timescale.txt");
            }
            catch
            { }
            if (File.Exists(timescalepath))
            {
                string[] ts = File.ReadAllLines(timescalepath);
                // int.Parse throws on a non-integer period. This exception is not caught.
                ti = new TimeScale(int.Parse(ts[0].Split(':')[0].Trim(), CultureInfo.InvariantCulture.NumberFormat), ts[0].Split(':')[1].Trim());
            }
            return ti;
        }

        /// <summary>
        /// Converts a drive-letter Windows path to its WSL mount form. For example,
        /// "C:\Users\a\sim" becomes "/mnt/c/Users/a/sim/". Empty segments from doubled or trailing
        /// backslashes are skipped, and the result always ends with '/'. The path must contain a
        /// ':' after the drive letter.
        /// </summary>
        private string getwslpath(string path)
        {
            string tstring = "/mnt/";
            char c = Path.AltDirectorySeparatorChar;
            tstring = tstring + path.Split(':')[0].ToLower() + string.Format("{0}", c);
            foreach (string str in path.Split(':')[1].Split('\\'))
            {
                if (str != "")
                {
                    tstring = tstring + str + string.Format("{0}", c);
                }
            }
            return tstring;
        }

        /// <summary>
        /// Adds an initial-temperature row to the HotSpot .ttrace and writes a .ttotal2D. Each row
        /// of that file holds the hottest block of every island plus the overall maximum. The
        /// two-run trace is preferred over the one-run trace. Nothing happens if neither exists.
        /// </summary>
        public void WriteSoCTtotalFile(string socfile, string HinitTemp)
        {
            string ttotalfile = "";
            int[] islandMax = new int[1];
            string initemtemperature = "";
            List<string> list = new List<string>();
            List<string> dataentry = new List<string>();
            ReadWriteTextFile rw = new ReadWriteTextFile();
            string[] islandpercore = getislandspercore(socfile);
            int indexoffiles = 0;
            if (File.Exists(socfile.Remove(socfile.Length - 4) + "_tworuns.ttrace"))
                ttotalfile = socfile.Remove(socfile.Length - 4) + "_tworuns.ttrace";
            else if (File.Exists(socfile.Remove(socfile.Length - 4) + "_onerun.ttrace"))
                ttotalfile = socfile.Remove(socfile.Length - 4) + "_onerun.ttrace";
            else
                ttotalfile = "";

            if (ttotalfile != "")
            {
                try
                {
                    string[] processor = rw.readtxtfile(socfile.Remove(socfile.Length - 4) + ".tempptrace");
                    // HinitTemp is in kelvin and is written in °C with two decimals, one value per
                    // core. For example, "318.15" becomes "45.00".
                    for (int i = 0; i < processor.Length; i++)
                    {   if(i<processor.Length-1)
                        { initemtemperature = initemtemperature + string.Format(CultureInfo.InvariantCulture, "{0:0.00}", (double.Parse(HinitTemp, CultureInfo.InvariantCulture.NumberFormat) - 273.15)) + "\t"; }
                         else { initemtemperature = initemtemperature+string.Format(CultureInfo.InvariantCulture, "{0:0.00}", (double.Parse(HinitTemp, CultureInfo.InvariantCulture.NumberFormat) - 273.15)); }
                    }
                    list = File.ReadAllLines(ttotalfile).ToList();
                    int index = 1;
                    // The row is inserted right after the trace's header line, and the trace file
                    // is rewritten with it. Calling this method twice on the same trace therefore
                    // inserts a second row.
                    list.Insert(index, initemtemperature);
                    for (int line = 0; line < list.Count; line++)
                    {
                        if (list[line] != "" && !list[line].StartsWith("#"))
                        {
                            string[] tt = list[line].Split('\t');
                            int numZeroIslands = 0;
                            numZeroIslands = (List<string>.Equals(list[line].Split('\t').ToList().FindAll(x => x.StartsWith("C")), null)) ? 0 : list[line].Split('\t').ToList().FindAll(x => x.StartsWith("C")).Count;
                            // The header is the first data line whose count of "C…" fields equals
                            // the number of cores in ISLAND_ASSIGN. Its columns are mapped to
                            // island numbers.
                            if (numZeroIslands == islandpercore.Length)
                            {
                                // islandMax is sized from the first line of the file, so that line
                                // is expected to be the header. Island names are turned into
                                // numbers by dropping their first character, so "I2" maps to 2.
                                islandMax = new int[list[0].Split('\t').Length];
                                for (int i = 0; i < tt.Length; i++)
                                {
                                    if (tt[i].Contains("C"))
                                    {
                                        int core = int.Parse(tt[i].Substring(1));
                                        string islandname = islandpercore[core - 1];
                                        // Core names are parsed the same way: "C3" gives core 3,
                                        // looked up at index 2.
                                        islandMax[i] = int.Parse(islandname.Substring(1));
                                    }
                                    else
                                    {
                                        islandMax[i] = 0;
                                    }
                                }
                                indexoffiles = line;
                                break;
                            }
                        }
                    }

                    for (int i = indexoffiles + 1; i < list.Count; i++)
                    {
                        // Islands are assumed to be numbered 1..n, where n is the number of
                        // distinct island names. Columns mapped to 0 belong to no island.
                        string[] islandTemp = new string[islandpercore.Distinct().Count()];
                        if (list[i] != "" && !list[i].StartsWith("#"))
                        {
                            string[] tt = list[i].Split('\t');
                            for (int k = 0; k < islandTemp.Length; k++)
                            {
                                List<string> islandSet = new List<string>();
                                islandTemp[k] = "";
                                for (int j = 0; j < tt.Length; j++)
                                {
                                    if (islandMax[j] == k + 1)
                                    {
                                        islandSet.Add(tt[j]);
                                    }
                                }
                                // The maximum starts at 0, so an island whose readings are all at
                                // or below 0 °C is reported as 0.00.
                                double MaximumFL = 0;
                                foreach (string temp in islandSet)
                                {
                                    if (double.Parse(temp, CultureInfo.InvariantCulture.NumberFormat) > MaximumFL)
                                    {
                                        MaximumFL = double.Parse(temp, CultureInfo.InvariantCulture.NumberFormat);
                                    }
                                }
                                islandTemp[k] = string.Format(CultureInfo.InvariantCulture, "{0:0.00}", MaximumFL);
                            }
                            string totaltrace = "";
                            double MaximumTL = 0;
                            foreach (string island in islandTemp)
                            {

                                if (double.Parse(island, CultureInfo.InvariantCulture.NumberFormat) > MaximumTL)
                                {
                                    MaximumTL = double.Parse(island, CultureInfo.InvariantCulture.NumberFormat);
                                }
                                totaltrace = totaltrace + island + "\t";
                            }
                            dataentry.Add(totaltrace + string.Format(CultureInfo.InvariantCulture, "{0:0.00}", MaximumTL));
                        }
                    }
                   
                    rw.writeFileFromList(dataentry, socfile.Remove(socfile.Length - 4) + ".ttotal2D");
                    rw.writeFileFromList(list, ttotalfile);
                   
                }
                catch(IOException)
                { }
            }
        }

        /// <summary>
        /// Returns island names indexed by core number minus 1. Tokens between the first '[' and
        /// the next ']' are split on spaces, and any token containing "(C" is dropped. For example,
        /// tokens "(C1" "I1" "(C2" "I2" give {"I1","I2"}.
        /// </summary>
        private string[] getislandspercore(string SoCfile)
        {
            string[] islandpercore= new string[0];
            string[] ospec = new string[1];

            // The whole SoC file is scanned and the last ISLAND_ASSIGN line wins. With no such
            // line, the result is a one-element array holding null.
            islandpercore = File.ReadAllLines(SoCfile);
            for (int i = 0; i < islandpercore.Length; i++)
            {
                if (islandpercore[i].Split(':')[0] == "ISLAND_ASSIGN")
                {
                    string[] cores = islandpercore[i].Split('[')[1].Split(']')[0].Trim().Replace("\t", " ").Split(' ');
                    // The array holds half the token count, which assumes one core token and one
                    // island token per core.
                    ospec = new string[cores.Length / 2];
                    int j = 0;
                    for (int k = 0; k < cores.Length; k++)
                    {
                        if (!cores[k].Contains("(C") && cores[k] != "")
                        {
                            ospec[j] = cores[k];
                            j++;
                        }
                    }
                }
            }
            return ospec;
        }
    }
}
