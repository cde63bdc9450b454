using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using RTree;
using System.Linq;

/// <summary>
/// Class SyntaxChecker.
/// </summary>
namespace TDMSLibrary2DSoC
{
    /// <summary>
    /// The SyntaxChecker class includes all the necessary methods for checking the syntax in the HTM format files.
    /// </summary>
    public partial class SyntaxChecker
    {
        /// <summary>
        /// The CTtraceFile is checked using this method.
        /// </summary>
        /// <param name="file">Is the path of the trace file.</param>
        /// <param name="tm">Is the class tMeasurementSet, where all the necessary are stored.</param>
        /// <returns>It returns an array with the messages.</returns>
        public string[] checkCTtraceSyntaxSimple(string file, List<tMeasurementSet> tm)
        {
            //Initialize the messages and the grid that are being used.
            string[] messages = { "OK", "Proceed:OK", "0" };
            // messages[0] turns to "Fail" on any error and messages[1] then holds the error text;
            // messages[2] stays "0" throughout this method. curUnit keeps the unit text from the
            // header's third colon field.
            string curUnit = "";
            // Replaced once the header is parsed; until then the default TimeScale supplies the
            // period for any row, but such rows fail the column count because the grid size is
            // still zero.
            TimeScale trace_info = new TimeScale();
            // Column index within the current data row; it selects the matching set in tm and is
            // reset to 0 after each complete row.
            int temps = 0;
            int cNumOfFunBlocks = 0;//ColumnsNF
            int cNumOfLayers = 0;//ColumnsNV
            int rowCounter = 0;
            // Stays true until a line that is neither skipped nor a header is seen; the check at
            // the end then overrides any earlier message with the no-values error.
            bool max = true;
            // Once set, the !retu test below makes the loop ignore every remaining line, which
            // also covers failures whose break only leaves an inner loop.
            bool retu = false;
            // Set only after a valid timescale number has been read; it gates the per-column zero
            // count so rows seen before a header are not counted.
            bool Hcheck = false;
            List<int> rowpts = new List<int>();
            int lineCounter = 0;
            // One entry per column, holding the number of rows in which that column had a non-zero
            // value.
            List<int> checkForZero = new List<int>();
            List<string> ptrValues = new List<string>();
            // Header patterns: the keyword "timescale:" (case-sensitive) followed by digits only,
            // so the period must be a whole number.
            string patternTimeScaleHead = "^(?<Timescale>\\s*(timescale:)\\s*\\d+)$";
            string patternHead = "(?<Timescale>\\s*(timescale:)\\s*\\d+)";
            // A data row is zero or more unsigned decimal numbers, each followed by whitespace;
            // signs, exponents and commas do not match. The trailing space added to each row lets
            // the last number meet the \s+ requirement.
            string patternTValues = "^\\s*(?<values>\\d+(\\.\\d+)?\\s+)*$";
            // Because the whole pattern is optional, Matches also returns empty matches between
            // numbers; those give empty group values, which the loop skips.
            string patternTHValues = "(?<values>\\d+(\\.\\d+)?)*";

            Regex regex_timescalehead = new Regex(patternTimeScaleHead);
            Regex regex_head = new Regex(patternHead);
            Regex regex_tvalues = new Regex(patternTValues);
            Regex regex_thvalues = new Regex(patternTHValues);
            //Read the file which is provided.
            foreach (string readline in File.ReadAllLines(@file))
            {
                // After a failure every further line falls through here without being parsed or
                // counted.
                if (!retu)
                {
                    // Only a truly empty line or one with '#' in the first column is skipped; a
                    // whitespace-only or indented comment line reaches the data branch as a row
                    // with no values and fails the column count once the header has set a non-zero
                    // grid size.
                    if (readline == "" || readline.StartsWith("#"))
                    {
                        lineCounter++;
                        continue;
                    }
                    //Checking the first line of the file that needs to be equal to "timescale:..., NoF:..., NoV:...
                    if (readline.Split('#')[0].Trim().StartsWith("timescale"))
                    {
                        string[] splits = readline.Split('#')[0].Trim().Split(',');
                        if (splits.Length == 3)
                        {
                            // The first piece must have exactly three colon fields: the keyword,
                            // the period digits and the unit, so "timescale:10:ns" passes and
                            // "timescale:10" fails.
                            if (splits[0].Trim().Split(':').Length == 3)
                            {
                                string[] units = new string[3];
                                // The unit text goes to checkUnitsSyntax; if its first result is
                                // "Fail" the break leaves the line loop directly, because no inner
                                // loop encloses it.
                                if (checkUnitsSyntax(splits[0].Trim().Split(':')[2], "Timescale", 4)[0] == "Fail")
                                {
                                    retu = true;
                                    messages[0] = "Fail";
                                    messages[1] = "Error:Check header and units in .cttrace file (Line " + (lineCounter + 1) + "). ";
                                    break;
                                }
                                curUnit = splits[0].Trim().Split(':')[2];
                                // Rebuilds "timescale:10" from the first two fields, trimmed and
                                // without the unit, so the anchored pattern tests only the keyword
                                // and the number.
                                string modString = splits[0].Trim().Split(':')[0].Trim() + ":" + splits[0].Trim().Split(':')[1].Trim();
                                int[] numbers = regex_head.GetGroupNumbers();
                                if (Regex.Matches(modString, patternTimeScaleHead).Count == 1)
                                {
                                    foreach (Match match1 in Regex.Matches(modString, patternTimeScaleHead))
                                    {
                                        if (match1.Success)
                                        {
                                            foreach (Match groups0 in Regex.Matches(modString, patternHead))
                                            {
                                                foreach (int number in numbers)
                                                {
                                                    string groupname = regex_head.GroupNameFromNumber(number);
                                                    if (groupname == "Timescale" && groups0.Groups[number].Value != "")
                                                    {
                                                        // Reached only if the captured text does not begin
                                                        // with the keyword; the break leaves just the
                                                        // group-number loop, and the check at the end of
                                                        // that loop then leaves the match loop.
                                                        if (!groups0.Groups[number].Value.StartsWith("timescale"))
                                                        {
                                                            retu = true;
                                                            messages[0] = "Fail";
                                                            messages[1] = "Error:Check header in .cttrace file (Line " + (lineCounter + 1) + "). ";
                                                            break;
                                                        }
                                                        else
                                                        {
                                                            // The pattern guarantees the text after the colon is
                                                            // a digit run, so int.Parse sees only digits; the
                                                            // unit is stored as it appears after the second
                                                            // colon.
                                                            trace_info = new TimeScale(int.Parse(groups0.Groups[number].Value.Split(':')[1].Trim(), CultureInfo.InvariantCulture.NumberFormat), curUnit);
                                                            Hcheck = true;
                                                        }
                                                    }

                                                }
                                                // Any error text starts with "Error", so this stops
                                                // scanning further matches once a message has been
                                                // set.
                                                if (messages[1].Split(':')[0] != "Proceed")
                                                    break;
                                            }
                                            // This continue only advances the single-match loop,
                                            // so control still reaches the NoF and NoV parsing
                                            // below on both success and failure.
                                            continue;
                                        }
                                        else
                                        {
                                            retu = true;
                                            messages[0] = "Fail";
                                            messages[1] = "Fail:Check header in .cttrace file (Line " + (lineCounter + 1) + "). ";
                                            break;
                                        }
                                    }
                                    //parse the header to levels NoF and NoV
                                    if (splits[1].Trim().Split(':').Length == 2)
                                    {
                                        // Only the number after the colon is parsed; the text
                                        // before the colon is not examined, so the meaning of the
                                        // three pieces comes from their order.
                                        if (int.TryParse(splits[1].Trim().Split(':')[1].Trim(), out cNumOfFunBlocks) == false)
                                        {
                                            retu = true;
                                            messages[0] = "Fail";
                                            messages[1] = "Error:Check parameter NoF of header in .cttrace file (Line " + (lineCounter + 1) + "). ";
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        retu = true;
                                        messages[0] = "Fail";
                                        messages[1] = "Error:Check parameter NoF of header in .cttrace file (Line " + (lineCounter + 1) + "). ";
                                        break;
                                    }
                                    if (splits[2].Trim().Split(':').Length == 2)
                                    {
                                        if (int.TryParse(splits[2].Trim().Split(':')[1].Trim(), out cNumOfLayers) == false)
                                        {
                                            retu = true;
                                            messages[0] = "Fail";
                                            messages[1] = "Error:Check parameter NoV of header in .cttrace file (Line " + (lineCounter + 1) + "). ";
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        retu = true;
                                        messages[0] = "Fail";
                                        messages[1] = "Error:Check parameter NoV of header in .cttrace file (Line " + (lineCounter + 1) + "). ";
                                        break;
                                    }
                                    // After a header failure retu is already set, so no
                                    // measurement sets are created for a bad header.
                                    if (!retu)
                                    {
                                        //Initialize the Grid
                                        for (int i = 1; i <= cNumOfFunBlocks; i++)
                                        {
                                            for (int j = 1; j <= cNumOfLayers; j++)
                                            {
                                                tMeasurementSet t = new tMeasurementSet();
                                                t.thermalSerie = new List<cPoint>();
                                                t.coreId = "T(F" + i.ToString() + ",V" + j.ToString() + ")";
                                                tm.Add(t);
                                            }

                                        }
                                    }
                                }
                                else
                                {
                                    retu = true;
                                    messages[0] = "Fail";
                                    messages[1] = "Error:Check header in .cttrace file (Line " + (lineCounter + 1) + "). ";
                                    break;
                                }
                            }
                            else
                            {
                                retu = true;
                                messages[0] = "Fail";
                                messages[1] = "Error:Check header in .cttrace file (Line " + (lineCounter + 1) + "). ";
                                break;
                            }
                        }
                        else
                        {
                            retu = true;
                            messages[0] = "Fail";
                            messages[1] = "Error:Check header in .cttrace file (Line " + (lineCounter + 1) + "). ";
                            break;
                        }
                    }
                    else
                    {
                        // Any non-header line, including one that then fails, counts as content
                        // for the final no-values check.
                        max = false;
                        // Text after '#' is dropped and a space is appended so the last number can
                        // satisfy the \s+ at the end of the row pattern.
                        string modReadline = readline.Trim().Split('#')[0].Trim() + " ";
                        //Full check of the line for syntax.
                        int[] thnumbers = regex_thvalues.GetGroupNumbers();
                        // The row pattern is anchored at both ends, so a valid row yields exactly
                        // one match and anything else fails the line.
                        if (Regex.Matches(modReadline, patternTValues).Count == 1)
                        {
                            foreach (Match match2 in Regex.Matches(modReadline, patternTValues))
                            {
                                if (match2.Success)
                                {
                                    //parse the line
                                    foreach (Match match1 in Regex.Matches(modReadline, patternTHValues))
                                    {
                                        foreach (int number in thnumbers)
                                        {
                                            string groupname = regex_thvalues.GroupNameFromNumber(number);
                                            if (groupname == "values" && match1.Groups[number].Value != "")
                                            {
                                                //Break the line in pieces
                                                //Break the pieses in cores and fill the grid with thermal and power values
                                                ptrValues.Add(match1.Groups[number].Value);
                                                cPoint thpoint = new cPoint();
                                                // The time of a row is its index times the period:
                                                // with period 10, the third data row (rowCounter 2)
                                                // gets x = 20 and the first gets x = 0.
                                                thpoint.x = rowCounter * trace_info.period;
                                                // The value is rounded to six decimal places; the
                                                // pattern guarantees it is an unsigned decimal, so
                                                // float.Parse sees only digits and an optional
                                                // fraction.
                                                thpoint.y = (float)Math.Round(float.Parse(match1.Groups[number].Value, CultureInfo.InvariantCulture.NumberFormat), 6);
                                                // temps is the column index within the current row
                                                // and selects the matching set created for the
                                                // header. Values past those sets, or before the
                                                // header, are not stored, and the row fails below.
                                                if (temps < cNumOfFunBlocks * cNumOfLayers)
                                                    tm[temps].thermalSerie.Add(thpoint);
                                                temps++;
                                            }
                                        }
                                    }
                                    //Increase the row counter by 1
                                    rowCounter++;
                                    // rowpts records the value count of each completed row, even
                                    // one that then fails.
                                    rowpts.Add(temps);
                                    // Every row must hold exactly NoF times NoV values; with NoF 2
                                    // and NoV 3 a row of five or seven values fails. The break
                                    // leaves only the match loop and retu stops the rest of the
                                    // file.
                                    if ((cNumOfFunBlocks * cNumOfLayers) != temps)
                                    {
                                        retu = true;
                                        messages[0] = "Fail";
                                        messages[1] = "Error:Check syntax in .cttrace file (Line " + (lineCounter + 1) + "). ";
                                        break;
                                    }
                                    temps = 0;
                                    // This continue ends the single-match loop, so the zero count
                                    // below still runs for the row just read.
                                    continue;
                                }
                                else
                                {
                                    retu = true;
                                    messages[0] = "Fail";
                                    messages[1] = "Error:Check syntax in .cttrace file (Line " + (lineCounter + 1) + "). ";
                                    break;
                                }
                            }
                        }
                        else
                        {
                            retu = true;
                            messages[0] = "Fail";
                            messages[1] = "Error:Check syntax in .cttrace file (Line " + (lineCounter + 1) + "). ";
                            break;
                        }
                    }
                    //Check if all rows parsed have atleast one non-zero value
                    if (Hcheck && !retu)
                    {
                        // The first counted row creates one entry per column, 1 for a non-zero
                        // value and 0 for zero.
                        if (checkForZero.Count == 0)
                        {
                            if (ptrValues.Count > 0)
                            {
                                foreach (string temp in ptrValues)
                                {

                                    if (float.Parse(temp, CultureInfo.InvariantCulture.NumberFormat) == 0)
                                        checkForZero.Add(0);
                                    else
                                        checkForZero.Add(1);
                                }
                            }
                        }
                        else
                        {
                            if (ptrValues.Count > 0)
                            {
                                // Rows reaching this point all passed the column count, so each
                                // has as many values as checkForZero has entries and index i stays
                                // in range.
                                for (int i = 0; i < ptrValues.Count; i++)
                                {
                                    if (float.Parse(ptrValues[i], CultureInfo.InvariantCulture.NumberFormat) != 0)
                                        checkForZero[i]++;
                                }
                            }
                        }
                    }
                    // Cleared after every line so the next row's count starts from its own values
                    // only.
                    ptrValues.Clear();
                    lineCounter++;
                }
            }
            // Set when the file held only blank lines, comments and header lines; this replaces
            // any message set earlier.
            if (max == true)
            {
                messages[0] = "Fail";
                messages[1] = "Error:File hasn't values. ";
            }
            return messages;
        }

        /// <summary>
        /// Checks the FLP file for syntax errors.
        /// </summary>
        /// <param name="file">The file.</param>
        /// <param name="benchsolution">List of the floorplan info.</param>
        /// <returns>System.String[].</returns>
        public string[] checkFLPSyntax(string file, List<cRectangle> benchsolution)
        {
            // Counts every line, skipped ones included, so error texts give the 1-based line
            // number in the file.
            int lineCounter = 0;
            // helperCore counts core names found and check counts lines that passed the line
            // pattern; the two must be equal at the end, which catches a line whose name was not
            // extracted.
            int helperCore = 0;
            int check = 0;
            // Number of values read from the current line; it is reset to 0 only after a line with
            // exactly four values.
            int counter = 0;
            bool max = true;

            //Initialize the returning messages
            string[] messages = { "OK", "Proceed:OK" };

            // The line pattern accepts the name as a bare C or as _ followed by digits, while the
            // extracting pattern reads C or _ followed by digits as the name; so for "C1 2 3 4 5"
            // the name is C1 and the values are 2, 3, 4 and 5.
            string patternHead = "^(?<core>C|_{1}\\d+)\\s*(?<values>\\d+(\\.\\d+)?\\s+)*$";
            string patternHHead = "((?<core>(C|_)\\d+)|(?<values>\\d+(\\.\\d+)?))*";

            Regex regex_head = new Regex(patternHead);
            Regex regex_Hhead = new Regex(patternHHead);

            //Read the lines of the file
            foreach (string readline in File.ReadAllLines(@file))
            {
                // Only a truly empty line or one with '#' in the first column is skipped; an
                // indented comment becomes an empty text that fails the line pattern.
                if (readline == "" || readline.StartsWith("#"))
                { lineCounter++; continue; }
                max = false;
                //find first the original Core name
                cRectangle tmp = new cRectangle();
                // voltage is always stored as an empty string for rectangles read from this file.
                tmp.voltage = "";
                // Text after '#' is dropped and a space is appended so the last number can satisfy
                // the \s+ in the line pattern.
                string modReadline = readline.Trim().Split('#')[0].Trim() + " ";
                int[] numbers = regex_Hhead.GetGroupNumbers();
                // The line pattern is anchored at both ends, so any line not made of a name and
                // unsigned decimal numbers fails and stops the file.
                if (Regex.Matches(modReadline, patternHead).Count == 1)
                {
                    foreach (Match match1 in Regex.Matches(modReadline, patternHHead))
                    {
                        foreach (int number in numbers)
                        {
                            string groupname = regex_Hhead.GroupNameFromNumber(number);
                            // Values are assigned by position within the line; the empty matches
                            // produced by the optional pattern have empty values and are skipped.
                            if (groupname == "values" && match1.Groups[number].Value != "")
                            {
                                double a;
                                // The extracting pattern admits only digits with an optional
                                // fraction; on failure a is left at 0, and the break leaves only
                                // the group loop before the check below leaves the match loop.
                                if (!double.TryParse(match1.Groups[number].Value, NumberStyles.Number, CultureInfo.InvariantCulture.NumberFormat, out a))
                                {
                                    messages[0] = "Fail";
                                    messages[1] = "Error:Unknown format in line " + (lineCounter + 1);
                                    messages[1] += ". Content of line: " + a;
                                    break;
                                }
                                // For "C1 2.5 1.0 0.0 3.0" the values map to width 2.5, height
                                // 1.0, p.x 0.0 and p.y 3.0.
                                if (counter == 0)
                                {
                                    tmp.width = float.Parse(match1.Groups[number].Value, CultureInfo.InvariantCulture.NumberFormat);
                                }
                                if (counter == 1)
                                {
                                    tmp.height = float.Parse(match1.Groups[number].Value, CultureInfo.InvariantCulture.NumberFormat);
                                }
                                if (counter == 2)
                                {
                                    tmp.p.x = float.Parse(match1.Groups[number].Value, CultureInfo.InvariantCulture.NumberFormat);
                                }
                                if (counter == 3)
                                {
                                    tmp.p.y = float.Parse(match1.Groups[number].Value, CultureInfo.InvariantCulture.NumberFormat);
                                }
                                counter++;

                            }
                            else if (groupname == "core" && match1.Groups[number].Value != "")
                            {
                                // A name of C or _ followed by digits, such as C1 or _7; each one
                                // found raises helperCore.
                                tmp.core = match1.Groups[number].Value;
                                helperCore++;
                            }
                        }
                        if (messages[0] != "OK")
                            break;
                    }
                    if (messages[0] == "OK")
                    {
                        // Exactly four values are required; a line with three or five fails and
                        // the break ends reading the file.
                        if (counter != 4)
                        {
                            messages[0] = "Fail";
                            messages[1] = "Error:Check syntax in .flp file (Line " + (lineCounter + 1) + "). ";
                            break;
                        }
                        else
                        {
                            // findPartition reads the .csv beside the floorplan once for every
                            // accepted rectangle.
                            tmp.partition = findPartition(tmp, file);
                            // Rectangles from earlier lines stay in benchsolution when a later
                            // line fails.
                            benchsolution.Add(tmp);
                            counter = 0;
                        }
                    }
                    // Counted for every line that passed the line pattern, whether or not its
                    // values were accepted.
                    check++;
                }
                else
                {
                    messages[0] = "Fail";
                    messages[1] = "Error:Check syntax in .flp file (Line " + (lineCounter + 1) + "). ";
                    break;
                }
                lineCounter++;
            }
            // A line that passed the pattern without yielding a name, such as one starting with a
            // bare C followed by a space, leaves helperCore below check and fails here.
            if (messages[0] == "OK" && check != helperCore)
            {
                messages[0] = "Fail";
                messages[1] = "Error:Check syntax in .flp file.";
            }
            // A file with only blank or comment lines fails here, replacing any earlier message.
            if (max == true)
            {
                messages[0] = "Fail";
                messages[1] = "Error:File hasn't values. ";
            }
            return messages;
        }
        /// <summary>
        /// This method sets a partition number to the rectangles
        ///	if a file with the same name as .flp file given but with extension .csv
        /// </summary>
        /// <param name="n">The rectangle whose partition is looked up.</param>
        /// <param name="SoCName">The path of the .flp file.</param>
        /// <returns>The partition number of the rectangle.</returns>
        private int findPartition(cRectangle n, string SoCName)
        {
            //--PARTITION-- SHARED or NOT Create the functional blocks that share the same floorplan.
            string checkfiledev = SoCName.Remove(SoCName.Length - 4) + ".csv";
            // The .csv path is the floorplan path with its last four characters removed, so
            // "chip.flp" becomes "chip.csv"; without that file the partition is 0.
            if (File.Exists(checkfiledev))
            {
                string[] lines = File.ReadAllLines(checkfiledev);
                // Every non-empty line not starting with '#' is compared, so when several lines
                // match the same core the last one wins.
                for (int e = 0; e < lines.Length; e++)
                {
                    if (lines[e].Length != 0 && !lines[e].StartsWith("#"))
                    {
                        string[] splits = lines[e].Split(',');
                        // Leading C characters are trimmed from the core name before comparing
                        // with the first field: core C3 matches a line "3,1" and gets partition 1,
                        // while a name like _3 is compared unchanged. With no matching line the
                        // rectangle keeps the partition it already had.
                        if (n.core.TrimStart('C') == splits[0])
                        {
                            n.partition = int.Parse(splits[1]);
                        }
                    }
                }
            }
            else
                n.partition = 0;
            // The partition is written into the rectangle and also returned, and the caller
            // assigns the returned value again.
            return n.partition;
        }

        /// <summary>
        /// The PtraceFile is checked using this method with respect to the cell.
        /// </summary>
        /// <param name="file">Is the path of the file that is checked.</param>
        /// <param name="timescale">Str_times is the struct that have the frequency and the unit of time.</param>
        /// <param name="pm">Pm is the struct class where all the power values are going to be saved.</param>
        /// <returns>This method returns an array with the syntax messages.</returns>
        public string[] checkPtraceSyntaxFP(string file, TimeScale timescale, List<pMeasurementSet> pm)
        {
            // One list per column: cellPwr[k] gathers the k-th value of every data row in order.
            List<List<float>> cellPwr = new List<List<float>>();
            // Names from every header line are appended in order, so names may be spread over
            // several lines and column k is paired with the k-th name.
            List<string> cores = new List<string>();

            //Initialize the returning messages
            string[] messages = { "OK", "Proceed:OK" };
            // Stays true until a line that is neither skipped nor a header is seen.
            bool max = true;
            // Once set, the !found test makes the loop ignore every remaining line.
            bool found = false;
            int numberOfCores = 0;
            int totalPowerPoints = 0;
            int lineCounter = 0;

            // The character class [C|_] also matches '|', so the patterns alone would accept a
            // name such as |3; the explicit prefix test below rejects it.
            string patternHead = "^(?<Cores>\\s*[C|_]{1}\\d+\\s*)*$";
            string patternHHead = "(?<Cores>[C|_]{1}\\d+)*";
            // Data rows are unsigned decimal numbers, each followed by whitespace; no sign or
            // exponent matches.
            string patternPValues = "^\\s*(?<values>\\d+(\\.\\d+)?\\s+)*$";
            string patternPHValues = "(?<values>\\d+(\\.\\d+)?)*";
            Regex regex_head = new Regex(patternHead);
            Regex regex_Hhead = new Regex(patternHHead);
            Regex regex_pvalues = new Regex(patternPValues);
            Regex regex_phvalues = new Regex(patternPHValues);


            //Start the examination of the file.
            foreach (string readline in File.ReadAllLines(@file))
            {
                if (!found)
                {
                    if (readline == "" || readline.StartsWith("#"))
                    {
                        lineCounter++;
                        continue;
                    }
                    //Examine the header lines that declare the core names inside the .trace file.
                    if (readline.Split('#')[0].Trim().StartsWith("C") || readline.Split('#')[0].Trim().StartsWith("_"))
                    {
                        // No space is appended here because the header pattern allows optional
                        // whitespace around each name.
                        string modReadline = readline.Split('#')[0].Trim();
                        int[] numbers = regex_Hhead.GetGroupNumbers();
                        // The header pattern is anchored at both ends, so text between or after
                        // names other than whitespace fails the line.
                        if (Regex.Matches(modReadline, patternHead).Count == 1)
                        {
                            foreach (Match match1 in Regex.Matches(modReadline, patternHead))
                            {
                                if (match1.Success)
                                {
                                    foreach (Match groups0 in Regex.Matches(modReadline, patternHHead))
                                    {
                                        foreach (int number in numbers)
                                        {
                                            string groupname = regex_Hhead.GroupNameFromNumber(number);
                                            if (groupname == "Cores" && groups0.Groups[number].Value != "")
                                            {
                                                // Catches names beginning with '|', which the
                                                // character class admits; the break leaves the group
                                                // loop and the check below leaves the match loop.
                                                if (!groups0.Groups[number].Value.StartsWith("C") && !groups0.Groups[number].Value.StartsWith("_"))
                                                {
                                                    found = true;
                                                    messages[0] = "Fail";
                                                    messages[1] = "Error:Check syntax in .ptrace file (Line " + (lineCounter + 1) + "). ";
                                                    break;
                                                }
                                                cores.Add(groups0.Groups[number].Value);
                                                numberOfCores++;
                                            }
                                        }
                                        if (messages[0] != "OK")
                                            break;
                                    }
                                    // This continue only ends the single-match loop; the line
                                    // counter below still advances.
                                    continue;
                                }
                                else
                                {
                                    found = true;
                                    messages[0] = "Fail";
                                    messages[1] = "Error:Check syntax in .ptrace file (Line " + (lineCounter + 1) + "). ";
                                    break;
                                }
                            }
                        }
                        else
                        {
                            found = true;
                            messages[0] = "Fail";
                            messages[1] = "Error:Check syntax in .ptrace file (Line " + (lineCounter + 1) + "). ";
                            break;
                        }
                    }
                    else
                    {
                        // Any non-header line, including one that then fails, counts as content
                        // for the final no-values check.
                        max = false;
                        //Checking if the line includes only floating point numbers.
                        string modReadline = readline.Trim().Split('#')[0].Trim() + " ";
                        int[] numbers = regex_phvalues.GetGroupNumbers();
                        if (Regex.Matches(modReadline, patternPValues).Count == 1)
                        {
                            foreach (Match match2 in Regex.Matches(modReadline, patternPValues))
                            {
                                if (match2.Success)
                                {
                                    //parse the line
                                    int k = 0;
                                    // k counts the values in this row and selects the column list
                                    // they go to.
                                    foreach (Match match1 in Regex.Matches(modReadline, patternPHValues))
                                    {
                                        foreach (int number in numbers)
                                        {
                                            string groupname = regex_phvalues.GroupNameFromNumber(number);
                                            if (groupname == "values" && match1.Groups[number].Value != "")
                                            {
                                                float tmp = 0;
                                                // Text that does not parse is rejected; a 0 value is
                                                // kept.
                                                if (!float.TryParse(match1.Groups[number].Value, NumberStyles.Number, CultureInfo.InvariantCulture.NumberFormat, out tmp))
                                                {
                                                    found = true;
                                                    messages[0] = "Fail";
                                                    messages[1] = "Error:Unknown format in line " + (lineCounter + 1);
                                                    messages[1] += ". Content of line: " + tmp;
                                                    break;
                                                }

                                                //Count the total power points in the line.
                                                totalPowerPoints++;
                                                // A row wider than every earlier row adds a new
                                                // column list, so rows of unequal width are
                                                // accepted: rows of 3 and then 2 values leave the
                                                // third column one value shorter.
                                                if (cellPwr.Count < k + 1)
                                                {
                                                    List<float> tmp2 = new List<float>();
                                                    tmp2.Add(tmp);
                                                    cellPwr.Add(tmp2);
                                                }
                                                else
                                                    cellPwr[k].Add(tmp);
                                                k++;
                                            }
                                        }
                                        if (messages[0] != "OK")
                                            break;
                                    }
                                    continue;
                                }
                                else
                                {
                                    found = true;
                                    messages[0] = "Fail";
                                    messages[1] = "Error:Check syntax in .ptrace file. ";
                                    messages[1] += "Unknown format in line " + (lineCounter + 1) + ".";
                                    break;
                                }
                            }
                        }
                        else
                        {
                            found = true;
                            messages[0] = "Fail";
                            messages[1] = "Error:Check syntax in .ptrace file. ";
                            messages[1] += "Unknown format in line " + (lineCounter + 1) + ".";
                            break;
                        }
                    }
                    lineCounter++;
                }
            }
            // Each column needs a header name, so values without a header, or rows wider than it,
            // fail.
            if (messages[0] == "OK" && cellPwr.Count > cores.Count)
            {
                messages[0] = "Fail";
                messages[1] = "Error:Check syntax in .ptrace file. There are more values than core names.";
            }
            // Sets are built only when the whole file passed, so pm receives nothing on failure.
            if (messages[0] == "OK")
            {
                //cellPower!!!
                for (int i = 0; i < cellPwr.Count; i++)
                {
                    pMeasurementSet t = new pMeasurementSet();
                    t.powerSerie = new List<cPoint>();
                    t.coreId = cores[i];
                    cPoint tmp2 = new cPoint();
                    // Each power series starts with a point at time 0 with value 0, before the
                    // values read from the file.
                    tmp2.x = 0; tmp2.y = 0;
                    t.powerSerie.Add(tmp2);
                    for (int j = 0; j < cellPwr[i].Count; j++)
                    {
                        cPoint thpoint = new cPoint();
                        // The j-th value is placed one period later than its index: with period 2
                        // and values 5 and 7 the series is (0,0), (2,5), (4,7).
                        thpoint.x = (j + 1) * timescale.period;
                        thpoint.y = cellPwr[i][j];
                        t.powerSerie.Add(thpoint);
                    }
                    pm.Add(t);
                }
            }
            // A file with only blank, comment or header lines fails here, replacing any earlier
            // message.
            if (max == true)
            {
                messages[0] = "Fail";
                messages[1] = "Error:File hasn't values. ";
            }
            return messages;
        }

        /// <summary>
        /// The TtraceFile is checked using this method.
        /// </summary>
        /// <param name="file">Is the path of the file that is checked.</param>
        /// <param name="timescale">Str_times is the struct that have the frequency and the unit of time.</param>
        /// <param name="tm">Tm is the list where all the temperature values are going to be saved.</param>
        /// <returns>This method returns an array with the syntax messages.</returns>
        public string[] checkTtraceSyntaxFP(string file, TimeScale timescale, List<tMeasurementSet> tm)
        {
            // One list per column of temperature values, filled the same way as in the power
            // checker.
            List<List<float>> cellPwr = new List<List<float>>();
            // Names from every header line, in order; column k is paired with the k-th name.
            List<string> cores = new List<string>();

            //Initialize the returning messages
            string[] messages = { "OK", "Proceed:OK" };
            bool max = true;
            bool found = false;
            // Count of names seen so far; each data row must have exactly this many values, so the
            // header lines must come before the rows.
            int numberOfCores = 0;
            // Count of values in the current row, reset after each row that passes.
            int totalPowerPoints = 0;
            int lineCounter = 0;

            // The character class [C|_] also matches '|'; the explicit prefix test below rejects
            // such names.
            string patternHead = "^(?<Cores>\\s*[C|_]{1}\\d+\\s*)*$";
            string patternHHead = "(?<Cores>[C|_]{1}\\d+)*";
            string patternPValues = "^\\s*(?<values>\\d+(\\.\\d+)?\\s+)*$";
            string patternPHValues = "(?<values>\\d+(\\.\\d+)?)*";
            Regex regex_head = new Regex(patternHead);
            Regex regex_Hhead = new Regex(patternHHead);
            Regex regex_pvalues = new Regex(patternPValues);
            Regex regex_phvalues = new Regex(patternPHValues);


            //Start the examination of the file.
            foreach (string readline in File.ReadAllLines(@file))
            {
                // Once found is set, every remaining line is ignored.
                if (!found)
                {
                    if (readline == "" || readline.StartsWith("#"))
                    {
                        lineCounter++;
                        continue;
                    }
                    //Examine the header lines that declare the core names inside the .trace file.
                    if (readline.Split('#')[0].Trim().StartsWith("C") || readline.Split('#')[0].Trim().StartsWith("_"))
                    {
                        string modReadline = readline.Split('#')[0].Trim();
                        int[] numbers = regex_Hhead.GetGroupNumbers();
                        if (Regex.Matches(modReadline, patternHead).Count == 1)
                        {
                            foreach (Match match1 in Regex.Matches(modReadline, patternHead))
                            {
                                if (match1.Success)
                                {
                                    foreach (Match groups0 in Regex.Matches(modReadline, patternHHead))
                                    {
                                        foreach (int number in numbers)
                                        {
                                            string groupname = regex_Hhead.GroupNameFromNumber(number);
                                            if (groupname == "Cores" && groups0.Groups[number].Value != "")
                                            {
                                                // Catches names beginning with '|', which the
                                                // character class admits but which do not start with
                                                // C or _.
                                                if (!groups0.Groups[number].Value.StartsWith("C") && !groups0.Groups[number].Value.StartsWith("_"))
                                                {
                                                    found = true;
                                                    messages[0] = "Fail";
                                                    messages[1] = "Error:Check syntax in .ttrace file (Line " + (lineCounter + 1) + "). ";
                                                    break;
                                                }
                                                cores.Add(groups0.Groups[number].Value);
                                                numberOfCores++;
                                            }
                                        }
                                        if (messages[0] != "OK")
                                            break;
                                    }
                                    continue;
                                }
                                else
                                {
                                    found = true;
                                    messages[0] = "Fail";
                                    messages[1] = "Error:Check syntax in .ttrace file (Line " + (lineCounter + 1) + "). ";
                                    break;
                                }
                            }
                        }
                        else
                        {
                            found = true;
                            messages[0] = "Fail";
                            messages[1] = "Error:Check syntax in .ttrace file (Line " + (lineCounter + 1) + "). ";
                            break;
                        }
                    }
                    else
                    {
                        // Any non-header line, including one that then fails, counts as content
                        // for the final no-values check.
                        max = false;
                        //Checking if the line includes only floating point numbers.
                        string modReadline = readline.Trim().Split('#')[0].Trim() + " ";
                        int[] numbers = regex_phvalues.GetGroupNumbers();
                        if (Regex.Matches(modReadline, patternPValues).Count == 1)
                        {
                            foreach (Match match2 in Regex.Matches(modReadline, patternPValues))
                            {
                                if (match2.Success)
                                {
                                    //parse the line
                                    int k = 0;
                                    // k selects the column list for each value of the row; each
                                    // row passing the count check has numberOfCores values.
                                    foreach (Match match1 in Regex.Matches(modReadline, patternPHValues))
                                    {
                                        foreach (int number in numbers)
                                        {
                                            string groupname = regex_phvalues.GroupNameFromNumber(number);
                                            if (groupname == "values" && match1.Groups[number].Value != "")
                                            {
                                                float tmp = 0;
                                                // The result of TryParse is not used; a text that
                                                // fails to parse leaves tmp at 0 and is caught by
                                                // the zero test below.
                                                float.TryParse(match1.Groups[number].Value, NumberStyles.Number, CultureInfo.InvariantCulture.NumberFormat, out tmp);
                                                // A temperature of exactly 0 fails the file as well
                                                // as an unparsable value, so "300 0" with two names
                                                // is rejected.
                                                if (tmp == 0)
                                                {
                                                    found = true;
                                                    messages[0] = "Fail";
                                                    messages[1] = "Error:Unknown format in line " + (lineCounter + 1);
                                                    messages[1] += ". Content of line: " + tmp;
                                                    break;
                                                }

                                                //Count the total power points in the line to make sure that the correct number of cores is being represented there.
                                                totalPowerPoints++;
                                                if (cellPwr.Count < k + 1)
                                                {
                                                    List<float> tmp2 = new List<float>();
                                                    tmp2.Add(tmp);
                                                    cellPwr.Add(tmp2);
                                                }
                                                else
                                                    cellPwr[k].Add(tmp);
                                                k++;
                                            }
                                        }
                                        if (messages[0] != "OK")
                                            break;
                                    }
                                    //Check if the number of cores is different than the number of power points in the line.
                                    if (numberOfCores != totalPowerPoints)
                                    {
                                        found = true;
                                        messages[0] = "Fail";
                                        messages[1] = "Error:Check syntax in .ttrace file (Line " + (lineCounter + 1) + "). ";
                                        break;
                                    }
                                    // Reset only after a row passes, so each row is counted on its
                                    // own.
                                    totalPowerPoints = 0;
                                    continue;
                                }
                                else
                                {
                                    found = true;
                                    messages[0] = "Fail";
                                    messages[1] = "Error:Check syntax in .ttrace file. ";
                                    messages[1] += "Unknown format in line " + (lineCounter + 1) + ".";
                                    break;
                                }
                            }
                        }
                        else
                        {
                            found = true;
                            messages[0] = "Fail";
                            messages[1] = "Error:Check syntax in .ttrace file. ";
                            messages[1] += "Unknown format in line " + (lineCounter + 1) + ".";
                            break;
                        }
                    }
                    lineCounter++;
                }

            }
            // Sets are built only when the whole file passed; since every row had numberOfCores
            // values, cores[i] is in range.
            if (messages[0] == "OK")
            {
                //cellPower!!!
                for (int i = 0; i < cellPwr.Count; i++)
                {
                    tMeasurementSet t = new tMeasurementSet();
                    t.thermalSerie = new List<cPoint>();
                    t.coreId = cores[i];
                    for (int j = 0; j < cellPwr[i].Count; j++)
                    {
                        cPoint thpoint = new cPoint();
                        // Unlike the power series there is no leading zero point: the j-th value
                        // sits at j times the period, so with period 2 the values 300 and 301 give
                        // (0,300) and (2,301).
                        thpoint.x = j * timescale.period;
                        thpoint.y = cellPwr[i][j];
                        t.thermalSerie.Add(thpoint);
                    }
                    tm.Add(t);
                }
            }
            // A file with only blank, comment or header lines fails here, replacing any earlier
            // message.
            if (max == true)
            {
                messages[0] = "Fail";
                messages[1] = "Error:File hasn't values. ";
            }
            return messages;
        }

        /// <summary>
        /// The FsteadyFile is checked using this method.
        /// </summary>
        /// <param name="file">Is the path the file is that is checked.</param>
        /// <param name="CoreTempByName">CoreTempByName is a dictionary that holds the names of the cores and their temperature values.</param>
        /// <returns>This method returns an array with the syntax messages.</returns>
        public string[] checkGridSteadyTSyntax(string file, Dictionary<string, float> CoreTempByName)
        {
            // Holds the grid number of the current line; it is set on every accepted line before
            // the entry is added.
            string gridNum = "";
            //Initialize the returning messages
            string[] messages = { "OK", "Proceed:OK" };
            bool max = true;
            // A line must be exactly an integer, whitespace and a number with a fractional part:
            // "12 310.50" passes, while "12 310" and a line with a third field fail.
            string patternGTempValues = "^(?<values>\\d+\\s+\\d+\\.\\d+)$";
            string PatternGTempHValues = "(?<gridnum>\\d+)\\s+(?<value>\\d+\\.\\d+)";
            Regex regex_tvalues = new Regex(patternGTempValues);
            int lineCounter = 0;
            foreach (string readline in File.ReadAllLines(@file))
            {
                // Only a truly empty line or one with '#' in the first column is skipped; a
                // whitespace-only or indented comment line trims to an empty text and fails the
                // pattern.
                if (readline == "" || readline.StartsWith("#"))
                {
                    lineCounter++;
                    continue;
                }
                max = false;
                Regex regex_temp = new Regex(PatternGTempHValues);
                // Text after '#' is dropped, so "12 310.50 # note" is read as "12 310.50".
                string modReadline = readline.Trim().Split('#')[0].Trim();
                int[] numbers = regex_temp.GetGroupNumbers();
                // The line pattern is anchored, so a passing line contains exactly one number pair
                // and the loop below adds one entry per line.
                if (Regex.Matches(modReadline, patternGTempValues).Count == 1)
                {
                    // Reset for each line so a value never carries over from the previous line.
                    float Tdouble = 0;
                    foreach (Match match1 in Regex.Matches(modReadline, PatternGTempHValues))
                    {
                        foreach (int number in numbers)
                        {
                            string groupname = regex_temp.GroupNameFromNumber(number);
                            if (groupname == "value" && match1.Groups[number].Value != "")
                            {
                                Tdouble = float.Parse(match1.Groups[number].Value, NumberStyles.Number, CultureInfo.InvariantCulture.NumberFormat);
                            }
                            else if (groupname == "gridnum" && match1.Groups[number].Value != "")
                            {
                                gridNum = match1.Groups[number].Value;
                            }
                        }
                        // The value is stored 273.15 lower than read: "12 310.50" adds key "12"
                        // with 37.35. Dictionary.Add throws ArgumentException for a key already
                        // present, whether repeated in the file or already in the caller's
                        // dictionary.
                        CoreTempByName.Add(gridNum, Tdouble - 273.15f);
                    }
                }
                else
                {
                    // The first line that fails the pattern stops reading; entries added for
                    // earlier lines stay in the dictionary.
                    messages[0] = "Fail";
                    messages[1] = "Error:Check syntax in .fsteady file. ";
                    messages[1] += "Unknown format in line " + (lineCounter + 1) + ".";
                    break;
                }
                lineCounter++;
            }
            // A file with only blank or comment lines fails here, replacing any earlier message.
            if (max == true)
            {
                messages[0] = "Fail";
                messages[1] = "Error:File hasn't values. ";
            }
            return messages;
        }
    }
}
