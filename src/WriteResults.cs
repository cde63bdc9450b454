using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace TDMSLibrary2DSoC
{
	/// <summary>
	/// Writes the final schedule as result, LaTeX and log files next to the SoC file, and
	/// optionally a power trace and HotSpot run.
	/// </summary>
	class WriteResults
	{
		/// <summary>
		/// Store geometric information (.tex) of placement related to the schedule
		/// </summary>
		/// <param name="soc">SoC model</param>
		/// <param name="sched">Schedule</param>
		/// <param name="current">Tasks</param>
		private void storeTex(SoC2DConf soc, Schedule sched, List<Task> current)
		{
			ReadWriteTextFile rwf = new ReadWriteTextFile();
			// Seventeen fixed header lines, one line per task, then five closing lines.
			string[] outarray = new string[current.Count + 22];
			// Indexed by island number, so islands must stay within 0 to 9.
			string[] colores = { "black", "blue", "cyan", "green", "magenta", "orange", "pink", "purple", "red", "yellow" };

			// Sorting by end time puts the latest-finishing task last, and that task sets the
			// figure height. This reorders the caller's list.
			current.Sort(delegate (Task p1, Task p2)
			{
				return p1.ET.CompareTo(p2.ET);
			});
			// Scale factors fit the width of all buses, plus 1% margin, into 19 units and the
			// schedule length into 28000 units.
			double adf = 19.0 / (1.01 * soc.ATEF * soc.BusNum);
			double adt = 28000.0 / (1.01 * current[current.Count - 1].ET);
			outarray[0] = @"\documentclass{article}";
			outarray[1] = @"\usepackage{tikz}";
			outarray[2] = @"\begin{document}";
			outarray[3] = @"\clearpage";
			outarray[4] = @"\begin{figure}[H]";
			outarray[5] = @"\begin{center}";
			outarray[6] = @"\resizebox{\textwidth}{\textheight}{";
			outarray[7] = @"\begin{tikzpicture} [y=" + adt.ToString("F4", CultureInfo.InvariantCulture) + "cm, x=" + adf.ToString("F4", CultureInfo.InvariantCulture)
				+ "cm, font=\\small]";
			outarray[8] = @"\draw[very thin,color=gray] (-0.1,0) grid (" + (1.01 * soc.ATEF * soc.BusNum).ToString("G", CultureInfo.InvariantCulture) + ","
				+ (1.01 * current[current.Count - 1].ET / 1000.0).ToString("G", CultureInfo.InvariantCulture) + ");";
			outarray[9] = @"\draw[->] (-0.2,0) -- (" + (1.01 * soc.ATEF * soc.BusNum).ToString("G", CultureInfo.InvariantCulture) + ",0) node[right] {$F$};";
			outarray[10] = @"\draw[->] (0,-0.2) -- (0," + (1.01 * current[current.Count - 1].ET / 1000.0).ToString("G", CultureInfo.InvariantCulture) + ") node[above] {$T$};";
			outarray[11] = @"\foreach \x in {0,50,...," + (1.01 * soc.ATEF * soc.BusNum).ToString("G", CultureInfo.InvariantCulture) + "}";
			outarray[12] = @"\draw (\x,1pt) -- (\x,-3pt)";
			outarray[13] = "node[anchor=north] {\\x};";
			outarray[14] = "\\foreach \\y in {0,1,...," + (1.01 * current[current.Count - 1].ET / 1000.0).ToString("G", CultureInfo.InvariantCulture) + "}";
			outarray[15] = "\\draw (1pt,\\y) -- (-3pt,\\y)";
			outarray[16] = "node[anchor=east] {\\y K};";
			for (int i = 0; i < current.Count; i++)
			{
				// Each task is a rectangle from bus offset f and end time to f plus its bandwidth
				// and start time, in thousands of time units.
				outarray[i + 17] = @"\draw[color=black," + "fill=" + colores[current[i].island] + "]"
					+ " (" + current[i].f.ToString("G", CultureInfo.InvariantCulture) + "," + (current[i].ET / 1000F).ToString("G", CultureInfo.InvariantCulture) + ")"
					+ " rectangle " + "(" + ((current[i].Fk[current[i].selectedFQ] / ((float)current[i].core_wrapper_size / (float)soc.BusLines) + (float)current[i].f)).ToString("G", CultureInfo.InvariantCulture)
					+ "," + (current[i].ST / 1000F).ToString("G", CultureInfo.InvariantCulture) + ")" + " node[color=white,fill=gray] [midway] {C" + current[i].core.ToString() + ",V" + current[i].Vk[current[i].selectedV - 1].ToString() + "};";
			}
			outarray[current.Count + 17] = @"\end{tikzpicture}";
			outarray[current.Count + 18] = @"}";
			outarray[current.Count + 19] = @"\end{center}";
			outarray[current.Count + 20] = @"\end{figure}";
			outarray[current.Count + 21] = @"\end{document}";
			// Output names replace the last four characters of the SoC file name, which assumes a
			// three-letter extension.
			string filename = sched.soc.SOCfile.Remove((sched.soc.SOCfile.Length - 4)) + "_Grd2D.tex";
			rwf.writeFile(outarray, filename);
		}

		/// <summary>
		/// Store schedule in a resultant file (.r2d), composed by Core, Voltage Level, F level, Test time, Bandwidth
		/// </summary>
		/// <param name="soc">SoC model</param>
		/// <param name="sched">Schedule</param>
		/// <param name="current">Tasks</param>
		/// <param name="bestTime">Best test time</param>
		/// <param name="timerecord">Simulation time</param>
		/// <param name="LB">Lower Bound value</param>
		/// <returns></returns>
		private string storeResultFile(SoC2DConf soc, Schedule sched, List<Task> current, double bestTime, string timerecord, float LB, string[] baseunits)
		{
			ReadWriteTextFile rwf = new ReadWriteTextFile();
			string[] outarray = new string[current.Count + 5];
			outarray[0] = "Runtime: " + timerecord;
			outarray[1] = "Schedule_Time: " + bestTime.ToString() + ":" + baseunits[4];
			outarray[2] = "Lower_Bound: " + LB.ToString() + ":" + baseunits[4];
			outarray[3] = "Bus:" + soc.BusNum.ToString();
			outarray[4] = "ATE_F:" + soc.ATEF.ToString() + ":" + baseunits[3];
			// Result lines are written in task ID order, reordering the caller's list.
			current.Sort(delegate (Task p1, Task p2)
			{
				return p1.taskID.CompareTo(p2.taskID);
			});
			for (int i = 0; i < current.Count; i++)
			{
				// Bandwidth is the selected frequency divided by the wrapper size over the bus
				// line count, e.g. 100 over 32/16 gives 50.
				outarray[i + 5] = string.Format("{0} {1} {2} {3} {4} ", "I" + current[i].island.ToString() + ",C" + current[i].core.ToString() + ",V" + current[i].Vk[current[i].selectedV - 1].ToString(),
				   current[i].Fk[current[i].selectedFQ] / ((float)current[i].core_wrapper_size / (float)soc.BusLines), (current[i].ET - current[i].ST), current[i].f, current[i].ET);
			}
			string filename = sched.soc.SOCfile.Remove((sched.soc.SOCfile.Length - 4)) + "_Grd.r2d";
			rwf.writeFile(outarray, filename);
			return filename;
		}

		/// <summary>
		/// Store log information about final schedule (.log)
		/// </summary>
		/// <param name="soc">SoC model</param>
		/// <param name="sched">Schedule</param>
		/// <param name="current">Tasks</param>
		/// <param name="concurrent">Information about tasks constraints</param>
		private void storeLogFile(SoC2DConf soc, Schedule sched, List<Task> current, int[,] concurrent,string[] baseunits)
		{
			ReadWriteTextFile rwf = new ReadWriteTextFile();
			List<string> log = new List<string>();

			current.Sort(delegate (Task p1, Task p2)
			{
				return p1.taskID.CompareTo(p2.taskID);
			});

			// Constraint and bus checks run on the ID-sorted list before the log is written.
			int errors = sched.checkConstraints(current, concurrent);
			bool noErrors = sched.checkBuses(current);

			log.Add(string.Format("{0}", DateTime.Now));
			log.Add("----------------------------------------------------------------------------------------------");
			log.Add(string.Format("Number of constraint-oriented errors: {0}", errors));
			log.Add("----------------------------------------------------------------------------------------------");
			log.Add(string.Format("No Errors: {0}", noErrors));
			log.Add("----------------------------------------------------------------------------------------------");
			log.Add(string.Format("{0} {1} {2} {3} ",
				"TaskID", "CoreID", "Voltage Setting", "bus"));
			for (int i = 0; i < current.Count; i++)
			{
				log.Add(string.Format("{0} {1} {2} {3} ",
					current[i].taskID,
					current[i].core,
					current[i].Vk[current[i].selectedV - 1],
					current[i].bus));
			}
			log.Add("----------------------------------------------------------------------------------------------");
			log.Add($"Schedule (Bandwidth in {baseunits[3]}, Test Time in {baseunits[4]})");
			for (int i = 0; i < current.Count; i++)
			{
				log.Add(string.Format("{0}\t{1}\t{2}\t{3}\t{4} ",
					"(T" + current[i].taskID.ToString() + ",I" + current[i].island.ToString() + ",C" + current[i].core.ToString() + ",V" + current[i].Vk[current[i].selectedV - 1].ToString() + ",F" + (current[i].selectedFQ + 1) + ")",
				   current[i].Fk[current[i].selectedFQ] / ((float)current[i].core_wrapper_size / (float)soc.BusLines),
					(current[i].ET - current[i].ST), current[i].f, current[i].ST));
			}
			log.Add("----------------------------------------------------------------------------------------------");
			// The log is appended to when it already exists, so several schedules can share one
			// file.
			string fname = sched.soc.SOCfile.Remove((sched.soc.SOCfile.Length - 4)) + "_Grd2D.log";
			//Escribo sino existe o apendo cuando quiero guardar varios schedule en el mismo log
			if (!File.Exists(fname))
				rwf.writeFileFromList(log, fname);
			else
				rwf.AppendToFileFromList(log, fname);
		}

		/// <summary>
		/// Store time scale information (.txt) related to skews between clocks of the modules
		/// This information can be used for Simulation purposes of the whole SoC
		/// </summary>
		/// <param name="soc">SoC model</param>
		/// <param name="timescale">Time scale</param>
		private void storeTimeScaleFile(SoC2DConf soc, TimeScale timescale, GetMetricUnit mu, string[] baseunits)
		{
			ReadWriteTextFile rwf = new ReadWriteTextFile();
			List<string> a = new List<string>();
			// Ratio of the timescale unit to the base time unit, so the period is written in base
			// units and rounded to a whole number.
			float scale = Convert.ToSingle(mu.unitsByAbrev[timescale.unit].c / mu.unitsByAbrev[baseunits[4]].c);
			a.Add(String.Format("{0:0}", (Convert.ToSingle(timescale.period) * scale)) + ":" + baseunits[4]);
			string fname = Path.Combine(Path.GetDirectoryName(soc.SOCfile), "timescale.txt");
			rwf.writeFileFromList(a, fname);
		}

		/// <summary>
		/// Creates a Temporal .ptrace file that contains rows with the power dissipated by the cores (C* where C stands for cores)
		/// This file is filled with values from the .p2d file during the computation of the average power for each block (core or tam)
		/// </summary>
		/// <param name="soc">SoC model</param>
		private void createTempPtrace(SoC2DConf soc)
		{
			// Header row naming cores C1 to Cn, with one power column per core.
			string[] header = new string[soc.C.Length];
			for (int i = 0; i < soc.C.Length; i++)
				header[i] = "C" + (i + 1).ToString(CultureInfo.InvariantCulture.NumberFormat);
			File.WriteAllLines(soc.SOCfile.Remove((soc.SOCfile.Length - 4)) + ".tempptrace",
				header);
		}

		public WriteResults() { }

		/// <summary>
		/// A set of functions to store geometric information, schedule and temperature
		/// </summary>
		/// <param name="soc">SoC model</param>
		/// <param name="sched">Schedule</param>
		/// <param name="current">Tasks</param>
		/// <param name="solution">Information about resultant time schedule</param>
		/// <param name="concurrent">Information about tasks constraints</param>
		/// <param name="bestTime">Best test time</param>
		/// <param name="timerecord">Simulation time</param>
		/// <param name="LB">Lower Bound value</param>
		/// <param name="timescale">Time scale</param>
		public void store_results(SoC2DConf soc, Schedule sched, List<Task> current, TaskPacking solution,
			int[,] concurrent, double bestTime, string timerecord, float LB, TimeScale timescale, GetMetricUnit mu
			,string[] baseunits,bool use_power_intervals, bool producePtrace, float[] power_limit, bool power_enable)
		{
			// Order matters: reform builds the task positions every writer below uses, and
			// storeResultFile returns the name passed to the interval power writer.
			string filename = soc.SOCfile;
			sched.reform(current, solution);
			string fname = storeResultFile(soc, sched, current, bestTime, timerecord, LB, baseunits);
			storeTex(soc, sched, current);
			storeLogFile(soc, sched, current, concurrent,baseunits);
			// The timescale file is only written for the timescale power path, not for power
			// intervals.
			if (!use_power_intervals)
				storeTimeScaleFile(soc, timescale, mu,baseunits);
			if (producePtrace)
			{
				if(use_power_intervals)
				{
					// A temporary trace header is only created if none exists, so an existing file
					// is kept.
					if (!File.Exists(filename.Remove(filename.Length - 4) + ".tempptrace"))
						createTempPtrace(soc);
					// Interval settings are read from the first task, so current must not be
					// empty.
					soc.hotspot.InstantPowerUsingIntervalWFP(current, soc.I.Length, current[0].P_INTERVAL, bestTime,
						power_limit, power_enable, fname );
				}
				else
				{
					if (!File.Exists(filename.Remove(filename.Length - 4) + ".tempptrace")) 
						createTempPtrace(soc);					
					soc.hotspot.InstantPowerWFP(current, soc.I.Length, timescale, bestTime,power_limit,power_enable);
				}				
			}
			if (!File.Exists(filename.Remove(filename.Length - 4) + ".flp"))
				Console.WriteLine("There are no available data to run hotspot");
			// HotSpot runs only with all six parameters set, index 1 equal to "true" and index 0
			// choosing WIN or WSL.
			if (soc.hotspot.HotspotParameters.Length == 6)
			{
				if (soc.hotspot.HotspotParameters[1] == "true")
				{
					if (soc.hotspot.HotspotParameters[0] == "WIN")
					{
						soc.hotspot.CreateHotSpotCommandWFP();
					}
					else if (soc.hotspot.HotspotParameters[0] == "WSL")
					{
						soc.hotspot.CreateHotSpotCommandWSL();
					}
					else
						Console.WriteLine("Missing info. Cannot run hotspot. ");
				}
			}
		}
	}
}
