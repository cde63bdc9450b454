/*
 * Parses and syntax-checks the program's plain-text inputs: a key=value configuration file, a
 * timescale file, whitespace-separated decimal power and temperature traces, and schedule
 * descriptions made of keyword lines and test-vector lines. Most checkers return a two-element
 * array of a status word and a message; CheckTestsFromFile returns a longer array with one extra
 * slot per vector error. The trace checkers append parsed columns to lists the caller passes in,
 * so the caller keeps whatever rows were parsed before a failure. The vector format checked by
 * checkScheduleVectorSyntax is the one checkScheduleLinesSyntax turns into a cRectangle.
 * checkTimeScale and getTimeScale both look for timescale.txt in the same folder as the file they
 * are given.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Globalization;

namespace TDMSLibrary2DSoC
{
    public partial class SyntaxChecker
    {
        /// <summary>
        /// foreach line in config file
        /// </summary>
        private string[] OrderConfigSyntax(string configFile)
        {
            // Each recognised key has a fixed slot (soc is 0, tam is 1, through Units at 25), so
            // callers read a setting by index; a key absent from the file leaves its slot as the
            // empty string.
            string[] result = new string[26]; // save configuration strings
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = "";
            }

            // File.ReadAllLines throws if the file is missing; this method does not catch that.
            string[] lines = File.ReadAllLines(configFile); // all lines of config file

            for (int i = 0; i < lines.Length; i++)
            {
                // The comment test runs on the untrimmed line, so only lines whose very first
                // character is '#' are skipped, and an indented comment is treated as a key line.
                if (lines[i] != "" && !lines[i].StartsWith("#"))
                {
                    // The slot stores the whole raw line, not just the value after '='; a line
                    // with no '=' yields the whole line as words[0] and is kept only if that
                    // equals a key name.
                    string[] words = lines[i].Split('=');
                    // Keys are matched exactly and case-sensitively after trimming; unknown keys
                    // are ignored, and if a key appears twice the later line overwrites the
                    // earlier one.
                    if (words[0].Trim() == "soc")
                        result[0] = lines[i];
                    if (words[0].Trim() == "tam")
                        result[1] = lines[i];
                    if (words[0].Trim() == "Method")
                        result[2] = lines[i];
                    if (words[0].Trim() == "GRDImpl")
                        result[3] = lines[i];
                    if (words[0].Trim() == "SAImpl")
                        result[4] = lines[i];
                    if (words[0].Trim() == "ChangedTasks")
                        result[5] = lines[i];
                    if (words[0].Trim() == "NoReruns")
                        result[6] = lines[i];
                    if (words[0].Trim() == "Step")
                        result[7] = lines[i];
                    if (words[0].Trim() == "InitTemp")
                        result[8] = lines[i];
                    if (words[0].Trim() == "SAMidResults")
                        result[9] = lines[i];
                    if (words[0].Trim() == "Binheight")
                        result[10] = lines[i];
                    if (words[0].Trim() == "RPImpl")
                        result[11] = lines[i];
                    if (words[0].Trim() == "PtraceEnable")
                        result[12] = lines[i];
                    if (words[0].Trim() == "PtracePeriod")
                        result[13] = lines[i];
                    if (words[0].Trim() == "UseIntervals")
                        result[14] = lines[i];
                    if (words[0].Trim() == "EnableStateRetention")
                        result[15] = lines[i];
                    if (words[0].Trim() == "WrapperImpact")
                        result[16] = lines[i];
                    if (words[0].Trim() == "ThermalEnable")
                        result[17] = lines[i];
                    if (words[0].Trim() == "RegisterOutput")
                        result[18] = lines[i];
                    if (words[0].Trim() == "PowerEnable")
                        result[19] = lines[i];
                    if (words[0].Trim() == "PowerConstraint")
                        result[20] = lines[i];
                    if (words[0].Trim() == "InitFreq")
                        result[21] = lines[i];
                    if (words[0].Trim() == "hotspotParam")
                        result[22] = lines[i];
                    if (words[0].Trim() == "SchedulerPath")
                        result[23] = lines[i];
                    if (words[0].Trim() == "HotSpotPath")
                        result[24] = lines[i];
                    if (words[0].Trim() == "Units")
                        result[25] = lines[i];
                }
            }

            return result;
        }

        /// <summary>
        /// Check timescale syntax
        /// </summary>
        /// <param name="f">file in the directory of the timescale file</param>
        public string[] checkTimeScale(string f)
        {
            // Stays at this OK pair unless a line reports an error or the file cannot be found.
            string[] result = new string[] { "OK", "Proceed:Syntax OK. " }; // show line with text
            string[] errors = new string[3]; // [Fail|OK] 
            List<string> reportErrors = new List<string>();
            string[] cT = new string[3]; // [OK|Fail], Error
            string timescalename = "";
            TimeScale timescale = new TimeScale();
            // If the path cannot be split into a folder, the exception is swallowed, timescalename
            // stays empty, File.Exists returns false and the missing-file message is returned.
            try
            {
                timescalename = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(f), "timescale.txt");
            }
            catch { }
            if (File.Exists(timescalename))
            {
                string[] lines = File.ReadAllLines(timescalename);
                for (int i = 0; i < lines.Length; i++)
                {
                    if (lines[i] != "" && !lines[i].StartsWith("#"))
                    {
                        // Text after '#' is dropped, then the line is split as value:unit; for
                        // example "10:ns" gives words ["10", "ns"].
                        string[] words = lines[i].Split('#')[0].Trim().Split(':');
                        if (words.Length >= 1)
                        {
                            // Exactly two parts are needed for the unit to be checked; "10" alone
                            // or "10:ns:x" is reported as a missing or wrong unit.
                            if (words.Length == 2)
                            {
                                cT = checkUnitsSyntax(words[1], "Timescale", 4);
                            }
                            else
                            {
                                cT[0] = "Fail";
                                cT[1] = "Check timescale unit dimension. Wrong syntax or it is missing. ";
                            }

                            // The value is checked on every non-comment line, so each such line is
                            // treated as a timescale entry and all of their errors are collected.
                            errors = checkSoCSimpleValueSyntax(words[0], "Timescale");
                            if (errors[0] != "OK")
                            {
                                reportErrors.Add(errors[1]);
                            }

                            if (cT[0] != "OK")
                            {
                                reportErrors.Add(cT[1]);
                            }

                        }
                        else
                        {
                            errors[0] = "Fail";
                            errors[1] = "Check Parameters. Wrong syntax or some value is missing. ";
                        }
                    }

                }
                // All collected messages are concatenated into result[1] after the lead text, so
                // the caller gets one string rather than one slot per error.
                if (reportErrors.Count() > 0)
                {
                    result[0] = "FAIL";
                    if (reportErrors.Count > 0)
                    {
                        result[1] = "There are Vector errors. ";
                        for (int i = 0; i < reportErrors.Count; i++)
                        {
                            result[1] += reportErrors[i];
                        }
                    }
                }
            }
            else
            {
                // The missing-file status is "Fail" while a syntax failure above is "FAIL", so
                // callers comparing the status should compare against "OK".
                result[0] = "Fail";
                result[1] = "Timescale file is missing.";
            }
            return result;
        }

        /// <summary>
        /// Pname
        /// </summary>
        public string[] checkPtotalSyntax(string SoCPowerName, double powerfactor, List<List<double>> totalpower)
        {
            // The file is read into totalpower column by column: the n-th number on each data line
            // is appended to totalpower[n-1], and each value is multiplied by powerfactor first.
            string[] result = new string[] { "OK", "Proceed:OK" };
            bool eof_lines = true;

            // A data line must consist only of decimals written with a dot, each followed by
            // whitespace; an integer such as "5" or a value like ".5" does not match.
            string pattern = @"^(?<values>\d+\.\d+\s+)*$";
            // Because of the trailing '*' this pattern also matches the empty string at positions
            // between numbers, which is why empty group values are skipped below.
            string patternvalues = @"(?<values>\d+\.\d+)*";
            Regex r = new Regex(pattern);
            Regex rvalues = new Regex(patternvalues);

            int countLines = 0;

            string[] lines = File.ReadAllLines(SoCPowerName);
            foreach (string line in lines)
            {
                // countLines advances on skipped lines as well, so the numbers in error messages
                // are 1-based line numbers in the file.
                if (line == "" || line.StartsWith("#")) // if it is white space or comment on line
                {
                    countLines++;
                    continue;
                }
                else
                {
                    eof_lines = false;
                    // A line holding only spaces, or starting with a space before '#', is not
                    // skipped above; it reaches the pattern as a single space, which does not
                    // match, so it is reported as an unknown format.
                    string templine = line.Trim().Split('#')[0].Trim();
                    // The added space gives the last number the trailing whitespace the pattern
                    // demands, e.g. "1.5 2.25" becomes "1.5 2.25 ".
                    string tmp2 = templine + " ";
                    int[] groupNumbers = rvalues.GetGroupNumbers();
                    // The pattern is anchored at both ends, so it matches the whole line once or
                    // not at all.
                    if (Regex.Matches(tmp2, pattern).Count == 1)
                    {
                        foreach (var m in Regex.Matches(tmp2, pattern))
                        {
                            if (((Match)m).Success)
                            {
                                int j = 0;
                                // Each match here yields one number (or an empty match); j counts
                                // the numbers seen on this line and so selects the column.
                                foreach (Match match in Regex.Matches(tmp2, patternvalues))
                                {
                                    foreach (int i in groupNumbers)
                                    {
                                        string groupName = rvalues.GroupNameFromNumber(i);
                                        // Group 0 is named "0", so only the named group
                                        // contributes values.
                                        if (groupName == "values" && match.Groups[i].Value != "")
                                        {
                                            double res = 0f;
                                            // On a parse failure the inner loops stop, but reading
                                            // continues with the next line, and res is zero at
                                            // this point, so the message shows 0.
                                            if (!Double.TryParse(match.Groups[i].Value, NumberStyles.Number, CultureInfo.InvariantCulture.NumberFormat, out res))
                                            {
                                                result[0] = "Fail";
                                                result[1] = "Error:Unknown format in line " + (countLines + 1);
                                                result[1] += ". Content of line: " + res;
                                                break;
                                            }
                                            // Example: with powerfactor 2, the line "1.5 2.0" adds
                                            // 3.0 to totalpower[0] and 4.0 to totalpower[1].
                                            res = res * powerfactor;
                                            // A new column list is created the first time a line
                                            // has this many numbers, so lines with different
                                            // counts leave the columns with different lengths.
                                            if (totalpower.Count < j + 1)
                                            {
                                                List<double> temp = new List<double>();
                                                temp.Add(res);
                                                totalpower.Add(temp);
                                            }
                                            else
                                            {
                                                totalpower[j].Add(res);
                                            }
                                            j++;
                                        }
                                    }
                                    if (result[0] != "OK")
                                        break;
                                }
                            }
                            else
                            {
                                result[0] = "Fail";
                                result[1] = "Error:Check syntax in .ptrace file. ";
                                result[1] += "Unknown format in line " + (countLines + 1) + ".";
                                break;
                            }
                        }
                    }
                    else
                    {
                        // A line that does not fit the pattern stops reading altogether; earlier
                        // rows stay in totalpower.
                        result[0] = "Fail";
                        result[1] = "Error:Check syntax in .ptrace file. ";
                        result[1] += "Unknown format in line " + (countLines + 1) + ".";
                        break;
                    }
                }
                countLines++;
            }
            // Set when the file has no data lines at all, including when it is empty; this
            // overrides the OK status.
            if (eof_lines)
            {
                result[0] = "Fail";
                result[1] = "Error:File hasn't values. ";
            }
            return result;
        }
        /// <summary>
        /// Ptotal2D
        /// </summary>
        public string[] checkPtotalSyntax(string[] lines, TimeScale timescale, List<pMeasurementSet> pm)
        {
            // Values are gathered per column (one inner list per column) exactly as in the
            // file-based overload, but as floats and without a scale factor.
            List<List<float>> power = new List<List<float>>();
            string[] result = new string[] { "OK", "Proceed:OK" };
            bool eof_lines = true;
            string pattern = @"^(?<values>\d+\.\d+\s+)*$";
            string patternvalues = @"(?<values>\d+\.\d+)*";
            Regex r = new Regex(pattern);
            Regex rvalues = new Regex(patternvalues);

            int countLines = 0;
            int i = 0;
            // The lines are already in memory; blank and '#' lines count toward the reported line
            // number just as in the file-based version.
            foreach (string line in lines)
            {
                if (line == "" || line.StartsWith("#")) // if it is white space or comment on line
                {
                    countLines++;
                    continue;
                }
                else
                {
                    eof_lines = false;

                    string templine = line.Trim().Split('#')[0].Trim();
                    string tmp2 = templine + " ";
                    int[] groupNumbers = rvalues.GetGroupNumbers();
                    if (Regex.Matches(tmp2, pattern).Count == 1)
                    {
                        foreach (var m in Regex.Matches(tmp2, pattern))
                        {
                            if (((Match)m).Success)
                            {
                                int j = 0;
                                foreach (Match match in Regex.Matches(tmp2, patternvalues))
                                {
                                    foreach (int k in groupNumbers)
                                    {
                                        string groupName = rvalues.GroupNameFromNumber(k);
                                        if (groupName == "values" && match.Groups[k].Value != "")
                                        {
                                            float res = 0f;
                                            if (!Single.TryParse(match.Groups[k].Value, NumberStyles.Number, CultureInfo.InvariantCulture.NumberFormat, out res))
                                            {
                                                result[0] = "Fail";
                                                result[1] = "Error:Unknown format in line " + (countLines + 1);
                                                result[1] += ". Content of line: " + res;
                                                break;
                                            }

                                            // The n-th number on a line goes to power[n-1],
                                            // creating that column list on first use.
                                            if (power.Count < j + 1)
                                            {
                                                List<float> temp = new List<float>();
                                                temp.Add(res);
                                                power.Add(temp);
                                            }
                                            else
                                            {
                                                power[j].Add(res);
                                            }
                                            j++;
                                        }
                                    }
                                    if (result[0] != "OK")
                                        break;
                                }
                            }
                            else
                            {
                                result[0] = "Fail";
                                result[1] = "Error:Check syntax in .ptotal2D file. ";
                                result[1] += "Unknown format in line " + (countLines + 1) + ".";
                                break;
                            }
                        }
                    }
                    else
                    {
                        result[0] = "Fail";
                        result[1] = "Error:Check syntax in .ptotal2D file. ";
                        result[1] += "Unknown format in line " + (countLines + 1) + ".";
                        break;
                    }
                }
                countLines++;
            }

            // Series are built only when every line parsed; on any failure pm is left untouched.
            if (result[0] == "OK" && power.Count > 0)
            {
                // The "TP" set holds the per-row sum across all columns and is appended after all
                // column sets.
                pMeasurementSet round = new pMeasurementSet();
                round.powerSerie = new List<cPoint>();
                round.coreId = "TP";
                // The sum array is sized by the first column's length and starts at zero.
                float[] powersum = new float[power[0].Count];
                for (int k = 0; k < power[0].Count; k++)
                {
                    powersum[k] = 0.0f;
                }
                // Each column becomes its own set named I1, I2, ... in column order.
                for (i = 0; i < power.Count; i++)
                {
                    pMeasurementSet core = new pMeasurementSet();
                    core.powerSerie = new List<cPoint>();
                    core.coreId = "I" + (i + 1);
                    for (int j = 0; j < power[i].Count; j++)
                    {
                        cPoint p;
                        // The x value of row j is (j+1) periods, so the first sample sits at one
                        // period rather than at zero.
                        p.x = (j + 1) * timescale.period;
                        p.y = power[i][j];
                        // Running sums are updated before the last column is read, so by the time
                        // the last column's row j is handled powersum[j] already holds every
                        // column's value for that row.
                        powersum[j] += power[i][j];
                        core.powerSerie.Add(p);
                        // Example: columns [1.0, 2.0] and [3.0, 4.0] with period 10 give I1 =
                        // (10,1),(20,2), I2 = (10,3),(20,4) and TP = (10,4),(20,6).
                        if (i == power.Count - 1)
                        {
                            cPoint pr;
                            pr.x = (j + 1) * timescale.period;
                            pr.y = powersum[j];
                            round.powerSerie.Add(pr);
                        }
                    }
                    // pm ends up as I1 to In followed by TP.
                    pm.Add(core);
                }
                pm.Add(round);
            }
            // No data lines means power is empty, so no sets were added and this sets the failure.
            if (eof_lines)
            {
                result[0] = "Fail";
                result[1] = "Error:File hasn't values. ";
            }
            return result;
        }

        /// <summary>
        /// Tavg
        /// </summary>
        public string[] checkTtotalSyntax(string SoCThermalName, List<List<double>> totaltemperature)
        {
            // Temperatures are gathered column by column into totaltemperature: the n-th number on
            // each data line is appended to totaltemperature[n-1], without any scaling.
            string[] result = new string[] { "OK", "Proceed:OK" };
            bool eof_lines = true;

            string pattern = @"^(?<values>\d+\.\d+\s+)*$";
            string patternvalues = @"(?<values>\d+\.\d+)*";
            Regex r = new Regex(pattern);
            Regex rvalues = new Regex(patternvalues);

            int countLines = 0;

            string[] lines = File.ReadAllLines(SoCThermalName);
            foreach (string line in lines)
            {
                if (line == "" || line.StartsWith("#")) // if it is white space or comment on line
                {
                    countLines++;
                    continue;
                }
                else
                {
                    eof_lines = false;
                    string templine = line.Trim().Split('#')[0].Trim();
                    string tmp2 = templine + " ";
                    int[] groupNumbers = rvalues.GetGroupNumbers();
                    if (Regex.Matches(tmp2, pattern).Count == 1)
                    {
                        foreach (var m in Regex.Matches(tmp2, pattern))
                        {
                            if (((Match)m).Success)
                            {
                                int j = 0;
                                foreach (Match match in Regex.Matches(tmp2, patternvalues))
                                {
                                    foreach (int i in groupNumbers)
                                    {
                                        string groupName = rvalues.GroupNameFromNumber(i);
                                        if (groupName == "values" && match.Groups[i].Value != "")
                                        {
                                            double res = 0f;
                                            // The TryParse result is not checked; instead a parsed
                                            // value of zero is treated as a failure.
                                            Double.TryParse(match.Groups[i].Value, NumberStyles.Number, CultureInfo.InvariantCulture.NumberFormat, out res);
                                            // This rejects a genuine reading of 0.0 along with
                                            // unparsable text; after the break, later lines are
                                            // still read.
                                            if (res == 0)
                                            {
                                                result[0] = "Fail";
                                                result[1] = "Error:Unknown format in line " + (countLines + 1);
                                                result[1] += ". Content of line: " + res;
                                                break;
                                            }

                                            // Columns are created on first use, so lines with more
                                            // numbers than earlier ones start new columns.
                                            if (totaltemperature.Count < j + 1)
                                            {
                                                List<double> temp = new List<double>();
                                                temp.Add(res);
                                                totaltemperature.Add(temp);
                                            }
                                            else
                                            {
                                                totaltemperature[j].Add(res);
                                            }
                                            j++;
                                        }
                                    }
                                    if (result[0] != "OK")
                                        break;
                                }
                            }
                            else
                            {
                                result[0] = "Fail";
                                result[1] = "Error:Check syntax in .ttrace file. ";
                                result[1] += "Unknown format in line " + (countLines + 1) + ".";
                                break;
                            }
                        }
                    }
                    else
                    {
                        // A line not fitting the decimals-only pattern stops reading; columns
                        // already filled stay in the caller's list.
                        result[0] = "Fail";
                        result[1] = "Error:Check syntax in .ttrace file. ";
                        result[1] += "Unknown format in line " + (countLines + 1) + ".";
                        break;
                    }
                }
                countLines++;
            }
            if (eof_lines)
            {
                result[0] = "Fail";
                result[1] = "Error:File hasn't values. ";
            }
            return result;
        }

        /// <summary>
        /// Turns one schedule vector line such as "I2,C5,V1 10 2.5 0 1.25" into a cRectangle:
        /// island 2, core "C5", voltage "V1", width 10, height 2.5, p.x 0, p.y 1.25.
        /// </summary>
        public cRectangle checkScheduleLinesSyntax(string s)
        {
            string pattern = @"^((?<test>I\d+,C\d+,V\d+)(?<value>\s+\d+(\.\d+)?)*)$";
            // The first branch takes the whole I,C,V token, so its digits are not read as numbers;
            // the second branch yields one number per match (or an empty match).
            string patternvalues = @"(?<test>I\d+,C\d+,V\d+)|(?<value>\d+(\.\d+)?)*";

            // Text after '#' is dropped; no format check is done here, so fields the line does not
            // supply keep the values the new cRectangle started with.
            string templine = s.Trim().Split('#')[0].Trim();
            Regex rpattern = new Regex(pattern);
            Regex r = new Regex(patternvalues);
            string tmp2 = templine;
            int[] groupNumbers = r.GetGroupNumbers();
            int count = 0;
            string valuetest = "";
            cRectangle nrect = new cRectangle();

            {
                // Matches come in line order, which is what lets count map the n-th number to a
                // field.
                foreach (Match m in Regex.Matches(tmp2, patternvalues))
                {
                    foreach (int i in groupNumbers)
                    {
                        string groupName = r.GroupNameFromNumber(i);
                        if (groupName == "test" && m.Groups[i].Value != "")
                        {
                            valuetest = m.Groups[i].Value;
                            string[] vals = valuetest.Split(',');
                            // Island is the integer after the leading 'I'; core and voltage keep
                            // their 'C' and 'V' prefixes as strings.
                            nrect.island = int.Parse(vals[0].Substring(1));
                            nrect.core = vals[1];
                            nrect.voltage = vals[2];
                        }

                        // Group 1 is the unnamed decimal part, so only the whole number in the
                        // named group is used.
                        if (groupName == "value" && m.Groups[i].Value != "")
                        {
                            valuetest = m.Groups[i].Value;
                            // Numbers map by position: width, height, x, then y; a fifth or later
                            // number still advances count but is ignored.
                            switch (count)
                            {
                                case 0:
                                    nrect.width = float.Parse(valuetest.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture.NumberFormat);
                                    break;
                                case 1:
                                    // Height and y are rounded to three decimals, while width and
                                    // x are kept as parsed.
                                    nrect.height = (float)Math.Round(float.Parse(valuetest.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture.NumberFormat),3);
                                    break;
                                case 2:
                                    nrect.p.x = float.Parse(valuetest.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture.NumberFormat);
                                    break;
                                case 3:
                                    nrect.p.y = (float)Math.Round(float.Parse(valuetest.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture.NumberFormat),3);
                                    break;
                            }
                            count++;

                        }
                    }
                }
            }
            return nrect;
        }


        /// <summary>
        /// Checks a schedule description (.r2d) file line by line: keyword lines are checked as
        /// value:unit or value, every other data line as a test vector, and keywords that never
        /// appear are reported as missing.
        /// </summary>
        public string[] CheckTestsFromFile(string SoCName)
        {
            // The OK pair is kept only if no keyword is missing and no line reported an error.
            string[] cV = new string[] { "OK", "Proceed:Syntax OK." }; // show "line with text into checkRadioButton"
            string[] eV = new string[3]; // [Fail|OK] , Error
            string[] cT = new string[3]; // [OK|Fail], Error
            List<string> vectorerrors = new List<string>(); // save "Vector errors"
            List<string> variables = new List<string>(); // variables read on .r2d
            // Missing mandatory keywords are reported by name; both lists hold the same five
            // names, so every missing one is reported.
            List<string> mandatory = new List<string>() { "Runtime", "Schedule_Time", "Lower_Bound", "Bus", "ATE_F" };
            List<string> warninglistTests = new List<string>() { "Runtime", "Schedule_Time", "Lower_Bound", "Bus", "ATE_F" };
            List<string> obsoleteTestNames = new List<string>();
            List<string> warnings = new List<string>();
            List<string> obsolete = new List<string>();

            // File.ReadAllLines throws if the file does not exist.
            string[] lines = File.ReadAllLines(SoCName);
            for (int k = 0; k < lines.Length; ++k)
            {
                if (lines[k] != "" && !lines[k].StartsWith("#"))
                {
                    // The part before '#' is trimmed and split on ':', so "Runtime:100:ns" gives
                    // ["Runtime", "100", "ns"].
                    string[] words = lines[k].Split('#')[0].Trim().Split(':');
                    // Keywords are matched exactly, so a space before the ':' or a different
                    // letter case makes the line fall through to the vector check.
                    if (words[0] == "Runtime")
                    {
                        if (words.Length >= 2)
                        {
                            variables.Add(words[0]);
                            // Runtime, Schedule_Time, Lower_Bound and ATE_F need a unit as a third
                            // part; with only two parts the value is still checked but a unit
                            // error is also recorded.
                            if (words.Length == 3)
                            {
                                cT = checkUnitsSyntax(words[2], "Runtime", 4);
                            }
                            else
                            {
                                cT[0] = "Fail";
                                cT[1] = "Check Runtime unit dimension. Wrong syntax or it is missing.";

                            }
                            // Value and unit errors are added as separate entries, so one bad line
                            // can add two messages.
                            eV = checkSoCSimpleValueSyntax(words[1], "Runtime");
                            if (eV[0] != "OK")
                            {
                                vectorerrors.Add(eV[1]);
                            }
                            if (cT[0] != "OK")
                            {
                                vectorerrors.Add(cT[1]);
                            }

                        }
                        else
                        {
                            // With fewer than two parts the message is not added to vectorerrors
                            // and the keyword is not recorded, so the line only shows up later as
                            // a missing keyword.
                            eV[0] = "Fail";
                            eV[1] = "Check Runtime Parameter. Wrong syntax or some value is missing.";
                        }
                    }
                    else if (words[0] == "Schedule_Time")
                    {
                        if (words.Length >= 2)
                        {
                            variables.Add(words[0]);
                            if (words.Length == 3)
                            {
                                cT = checkUnitsSyntax(words[2], "Schedule_Time", 4);
                            }
                            else
                            {
                                cT[0] = "Fail";
                                cT[1] = "Check Schedule_Time unit dimension. Wrong syntax or it is missing.";
                            }
                            eV = checkSoCSimpleValueSyntax(words[1], "Schedule_Time");
                            if (eV[0] != "OK")
                            {
                                vectorerrors.Add(eV[1]);
                            }
                            if (cT[0] != "OK")
                            {
                                vectorerrors.Add(cT[1]);
                            }

                        }
                        else
                        {
                            eV[0] = "Fail";
                            eV[1] = "Check Schedule_Time Parameter. Wrong syntax or some value is missing.";
                        }
                    }
                    else if (words[0] == "Lower_Bound")
                    {
                        if (words.Length >= 2)
                        {
                            variables.Add(words[0]);
                            if (words.Length == 3)
                            {
                                cT = checkUnitsSyntax(words[2], "Lower_Bound", 4);
                            }
                            else
                            {
                                cT[0] = "Fail";
                                cT[1] = "Check Lower_Bound unit dimension. Wrong syntax or it is missing.";
                            }
                            eV = checkSoCSimpleValueSyntax(words[1], "Lower_Bound");
                            if (eV[0] != "OK")
                            {
                                vectorerrors.Add(eV[1]);
                            }
                            if (cT[0] != "OK")
                            {
                                vectorerrors.Add(cT[1]);
                            }
                        }
                        else
                        {
                            eV[0] = "Fail";
                            eV[1] = "Check Lower_Bound Parameter. Wrong syntax or some value is missing.";
                        }
                    }
                    else if (words[0] == "Bus")
                    {
                        // Bus takes a value only; no unit is checked for it.
                        if (words.Length >= 2)
                        {
                            variables.Add(words[0]);
                            eV = checkSoCSimpleValueSyntax(words[1], "Bus");
                            if (eV[0] != "OK")
                            {
                                vectorerrors.Add(eV[1]);
                            }
                        }
                        else
                        {
                            eV[0] = "Fail";
                            eV[1] = "Check Bus Parameter. Wrong syntax or some value is missing.";
                        }

                    }
                    else if (words[0] == "ATE_F")
                    {
                        if (words.Length >= 2)
                        {
                            variables.Add(words[0]);
                            if (words.Length == 3)
                            {
                                // ATE_F passes 16 as the third argument where the other keywords
                                // pass 4.
                                cT = checkUnitsSyntax(words[2], "ATE_F", 16);
                            }
                            else
                            {
                                cT[0] = "Fail";
                                cT[1] = "Check ATE_F unit dimension. Wrong syntax or it is missing.";
                            }
                            eV = checkSoCSimpleValueSyntax(words[1], "ATE_F");
                            if (eV[0] != "OK")
                            {
                                vectorerrors.Add(eV[1]);
                            }
                            if (cT[0] != "OK")
                            {
                                vectorerrors.Add(cT[1]);
                            }
                        }
                        else
                        {
                            eV[0] = "Fail";
                            eV[1] = "Check ATE_F Parameter. Wrong syntax or some value is missing.";
                        }
                    }
                    else
                    {
                        // Any other data line must be a test vector; k is the 0-based array index,
                        // which the vector check turns into a 1-based line number.
                        eV = checkScheduleVectorSyntax(lines[k].Split('#')[0].Trim(), k);
                        if (eV[0] != "OK")
                        {
                            vectorerrors.Add(eV[1]);
                        }
                    }
                }
            }
            // Except keeps the order of the mandatory list and returns each missing name once.
            List<string> varexcess = mandatory.Except(variables).ToList();
            warnings = varexcess.Intersect(warninglistTests).ToList();
            obsolete = varexcess.Intersect(obsoleteTestNames).ToList();


            // Any missing keyword or any line error makes the result fail.
            if (warnings.Count > 0 || vectorerrors.Count() > 0)
            {
                // The array grows to two slots plus one per line error, so callers must read every
                // slot from index 2 on.
                cV = new string[vectorerrors.Count() + 2];
                cV[0] = "FAIL";
                cV[1] = "Error:";
                if (warnings.Count > 0)
                {
                    for (int i = 0; i < warnings.Count; i++)
                    {
                        // Missing names are joined with ", " and the last one closes the sentence,
                        // e.g. "Error:Bus, ATE_F should incorporated ...".
                        if (warnings.Count - 1 == i)
                            cV[1] += warnings[i] + " should incorporated in schedule description. Check file (.r2d). ";
                        else
                            cV[1] += warnings[i] + ", ";
                    }
                }
                if (vectorerrors.Count > 0)
                {
                    // Unlike checkTimeScale, the individual messages are not added to cV[1]; each
                    // goes into its own slot.
                    cV[1] += "There are Vector errors.";
                    for (int i = 0; i < vectorerrors.Count; i++)
                    {
                        cV[2 + i] = vectorerrors[i];
                    }
                }

            }
            else if (obsolete.Count > 0)
            {
                cV[1] = "Warning:";
            }
            return cV;
        }

        /// <summary>
        /// Accepts a vector line only if it is the I,C,V token followed by exactly four numbers,
        /// e.g. "I1,C3,V2 12 4.5 0 0"; three or five numbers fail.
        /// </summary>
        private string[] checkScheduleVectorSyntax(string s, int countLines)
        {
            // countLines is the 0-based line index; messages report countLines + 1.
            string[] result = new string[] { "OK", "Proceed:OK" };
            // Numbers may be integers or decimals with a dot and must be separated from the token
            // and each other by whitespace.
            string pattern = @"^((?<test>I\d+,C\d+,V\d+)(?<values>\s+\d+(\.\d+)?)*)$";
            string patternvalues = @"(?<test>I\d+,C\d+,V\d+)|(?<values>\d+(\.\d+)?)*";

            string templine = s.Trim().Split('#')[0].Trim();
            Regex rpattern = new Regex(pattern);
            Regex r = new Regex(patternvalues);
            string tmp2 = templine;
            int[] groupNumbers = r.GetGroupNumbers();

            // The anchored pattern matches the whole line once or not at all, so a non-match means
            // a wrong token or stray text.
            if (Regex.Matches(tmp2, pattern).Count == 1)
            {
                foreach (var m in Regex.Matches(tmp2, pattern))
                {
                    if (((Match)m).Success)
                    {
                        List<string> valuetest = new List<string>();
                        List<string> valueexpected = new List<string>();

                        // The pattern alone allows any count of numbers, so tokens and numbers are
                        // collected here to enforce the exact counts.
                        foreach (Match match in Regex.Matches(tmp2, patternvalues))
                        {
                            foreach (int i in groupNumbers)
                            {
                                string groupName = r.GroupNameFromNumber(i);
                                if (groupName == "test" && match.Groups[i].Value != "")
                                {
                                    valuetest.Add(match.Groups[i].Value);
                                }
                                if (groupName == "values" && match.Groups[i].Value != "")
                                {
                                    valueexpected.Add(match.Groups[i].Value);
                                }

                            }
                        }
                        // Exactly one token and exactly four numbers are required; any other count
                        // fails with the same message as a pattern mismatch.
                        if (valuetest.Count() != 1 || valueexpected.Count() != 4)
                        {
                            result[0] = "Fail";
                            result[1] = "Check syntax in .r2d file. ";
                            result[1] += "Unknown format in line " + (countLines + 1) + ".";
                        }
                    }
                    else
                    {
                        result[0] = "Fail";
                        result[1] = "Check syntax in .r2d file. ";
                        result[1] += "Unknown format in line " + (countLines + 1) + ".";
                    }
                }
            }
            else
            {
                result[0] = "Fail";
                result[1] = "Check syntax in .r2d file. ";
                result[1] += "Unknown format in line " + (countLines + 1) + ".";
            }
            return result;

        }

        /// <summary>
        /// Reads the timescale used by the 2D power series; with no timescale.txt next to f it
        /// returns a TimeScale built with no arguments.
        /// </summary>
        public TimeScale getTimeScale(string f)
        {
            string timescalename = "";
            TimeScale timescale = new TimeScale();

            try
            {
                // An unusable path is swallowed here, leaving the name empty so File.Exists below
                // is false.
                timescalename = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(f), "timescale.txt");
            }
            catch { }
            if (File.Exists(timescalename))
            {
                // Blank lines and comments are skipped, as the checker skips them.
                string[] lines = File.ReadAllLines(timescalename).Select(l => l.Split('#')[0].Trim()).Where(l => l != "").ToArray();
                // Only the first remaining line is used, split as value:unit; int.Parse throws on
                // a non-integer value, and a line without ':' or a file with no data lines throws
                // an index error.
                timescale = new TimeScale(int.Parse(lines[0].Split(':')[0].Trim(), CultureInfo.InvariantCulture.NumberFormat), lines[0].Split(':')[1].Trim());
            }
            // Callers should run checkTimeScale first, since this method does not report errors
            // itself.
            return timescale;
        }

    }// end class 
}// end namespace
