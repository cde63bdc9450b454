/*
 * Checks the syntax of four kinds of text trace files and, when a file passes, turns its numeric
 * columns into measurement series that are appended to a list the caller passes in. Each reader
 * takes the file one line at a time, strips text after '#', checks the line against an anchored
 * regex, then pulls out tokens with an unanchored one. It stores readings as (x, y) points whose x
 * is a sample index times the timescale period. Every method returns a string array: the first
 * element is "OK" or "Fail", and the second is "Proceed:OK" or an error naming the 1-based file
 * line. The .ptrace and .ttrace readers share one layout, with header lines of core names and
 * value rows, and they drop cores whose names start with '_'. The .cptrace reader takes its grid
 * of series from a timescale header, and the .ttotal2D reader names its columns by position.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace TDMSLibrary2DSoC
{
    public partial class SyntaxChecker
    {

        /// <summary>
        /// Reads a power trace in which header lines list core names and each value row holds one
        /// reading per core. Readings go into per-column lists, and the header names label the
        /// columns by position. The method adds nothing to pm unless the whole file passes.
        /// Readings may be zero, and rows need not all have the same width.
        /// </summary>
        public string[] checkPtraceSyntax(string file, TimeScale timescale, List<pMeasurementSet> pm)
        {
            // Stored column by column: pValues[c] holds every reading of column c in row order,
            // and the list for column c is created when a row first reaches that column.
            List<List<float>> pValues = new List<List<float>>();
            // Collects header names in reading order across all header lines, so the name at
            // position i labels column i.
            List<string> cores = new List<string>();
            // Stays "OK" / "Proceed:OK" until a check fails. Any failure sets both elements, and
            // the last one written is what the caller sees.
            string[] returnVal = new string[] { "OK", "Proceed:OK" };
            // Once set, the guard at the top of the loop skips every remaining line. Several of
            // the breaks below leave only an inner loop, so this flag is what stops further
            // parsing.
            bool ret = false;
            // Only a value row clears this. A file holding only comments, blank lines or headers
            // still counts as empty.
            bool emptyFile = true;
            int noOfValuesr = 0;
            int noOfValuesc = 0;
            // Counts every line, skipped ones included, so lineRead + 1 is the 1-based file line
            // quoted in messages.
            int lineRead = 0;
            // The whole header must be a run of tokens, each a character from the class [C|_]
            // followed by digits, with optional whitespace between them. "C1C2" therefore passes
            // as two names. The class also admits '|'.
            string patternCores = @"^(?<Cores>\s*[C|_]{1}\d+\s*)*$";
            // Unanchored, so Matches yields each token plus empty matches at the positions between
            // tokens and at the end.
            string patternCoresValue = @"(?<Cores>[C|_]{1}\d+)*";
            // Each value is digits with an optional fraction and must be followed by whitespace.
            // Signs and exponents do not match.
            string patternValues = @"^\s*(?<values>\d+(\.\d+)?\s+)*$";
            // The unnamed fraction group takes number 1 and "values" takes number 2, so the loops
            // below look the group up by name, not by position.
            string patternValuesValue = @"(?<values>\d+(\.\d+)?)*";

            Regex regCores = new Regex(patternCores);
            Regex regCoresValue = new Regex(patternCoresValue);
            Regex regValues = new Regex(patternValues);
            Regex regValuesValue = new Regex(patternValuesValue);

            // Reads the whole file at once. The loop still walks the lines that follow a failure,
            // and the ret guard turns each of them into a no-op.
            foreach (string line in File.ReadAllLines(file))
            {
                if (!ret)
                {
                    // Only lines that are exactly empty, or whose first character is '#', are
                    // skipped. A line of spaces or an indented comment goes on to the checks
                    // below.
                    if (line.Equals("") || line.StartsWith("#") )
                    {
                        lineRead++;
                        continue;
                    }

                    // The text before any '#' decides the line kind: "C" or an inactive "_" marks
                    // the core header, and anything else is taken as a value row.
                    if (line.Split(new[] { '#' })[0].Trim().StartsWith("C") || line.Split(new[] { '#' })[0].Trim().StartsWith("_"))
                    {
                        // Header text with any trailing '#' comment removed. No space is appended
                        // here, because the core pattern only needs optional whitespace.
                        string validCores = line.Split(new[] { '#' })[0].Trim();

                        // Group numbers of the token regex, scanned below to find the one named
                        // "Cores".
                        int[] groupnumberforCores = regCoresValue.GetGroupNumbers();
                        //Determine if the file has empty lines.
                        if (Regex.Matches(validCores, patternCores).Count == 1)
                        {
                            foreach (Match nvalid in Regex.Matches(validCores, patternCores))
                            {
                                if (nvalid.Success)
                                {
                                    // For "C1 _2" this yields "C1", "", "_2", "". The empty
                                    // matches have an empty named group and are passed over.
                                    foreach (Match ncore in Regex.Matches(validCores, patternCoresValue))
                                    {
                                        foreach (int groupnumforCores in groupnumberforCores)
                                        {
                                            if (regCoresValue.GroupNameFromNumber(groupnumforCores) == "Cores")
                                            {
                                                // Skips the empty matches that the unanchored token
                                                // pattern produces between tokens.
                                                if (!ncore.Groups[groupnumforCores].Value.Equals(""))
                                                {
                                                    // Catches tokens that start with '|': "C1 |2" passes
                                                    // both patterns, but "|2" is rejected here.
                                                    if (!ncore.Groups[groupnumforCores].Value.StartsWith("C") && !ncore.Groups[groupnumforCores].Value.StartsWith("_"))
                                                    {
                                                        ret = true;
                                                        returnVal[0] = "Fail";
                                                        returnVal[1] = "Error:Check syntax in .ptrace file (Line " + (lineRead + 1).ToString() + "). ";
                                                        break;
                                                    }
                                                    // Header lines accumulate. After "C1 C2" and then
                                                    // "C3", the name C3 labels the third column.
                                                    cores.Add(ncore.Groups[groupnumforCores].Value);
                                                    noOfValuesc++;
                                                }

                                            }
                                        }
                                        // The break above leaves only the group-number loop; this
                                        // test carries the failure out of the token loop as well.
                                        if (returnVal[0] != "OK")
                                        {
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    ret = true;
                                    returnVal[0] = "Fail";
                                    returnVal[1] = "Error:Check syntax in .ptrace file (Line " + (lineRead + 1).ToString() + "). ";
                                    break;
                                }

                            }

                        }
                        else
                        {
                             // The header text holds something other than core tokens, such as "C1
                             // X".
                             ret = true;
                             returnVal[0] = "Fail";
                             returnVal[1] = "Error:Check syntax in .ptrace file (Line " + (lineRead + 1).ToString() + "). ";
                            // This break leaves the line loop itself, so no later line is read.
                            break;
                        }
                    }
                    else
                    {
                        // Every line that does not start with C or _ is treated as data, malformed
                        // or not.
                        emptyFile = false;
                        // The appended space gives the last value the whitespace that
                        // patternValues needs. "0.5 1.2" becomes "0.5 1.2 " and matches. A line of
                        // only spaces becomes " ", which matches with zero values, so it passes as
                        // an empty row.
                        string validValues = line.Trim().Split(new[] { '#' })[0].Trim() + " ";
                        int[] groupnumberValues = regValuesValue.GetGroupNumbers();
                        //Determine if the file has empty lines.
                        if (Regex.Matches(validValues, patternValues).Count == 1)
                        {
                            //Determine if each line contains empty spaces.
                            foreach (Match nvalid in Regex.Matches(validValues, patternValues))
                            {
                                if (nvalid.Success)
                                {
                                    // Column index within the current row. It restarts at 0 for
                                    // each row, so the k-th value of every row goes to column k.
                                    int intVal = 0;
                                    foreach (Match n in Regex.Matches(validValues, patternValuesValue))
                                    {
                                        foreach (int groupnum in groupnumberValues)
                                        {
                                            if (regValuesValue.GroupNameFromNumber(groupnum) == "values")
                                            {
                                                if (!n.Groups[groupnum].Value.Equals(""))
                                                {
                                                    float f = 0;
                                                    // A value that does not parse is a format error. A
                                                    // reading of 0, such as an idle core's, is kept.
                                                    if (!float.TryParse(n.Groups[groupnum].Value, NumberStyles.Number, CultureInfo.InvariantCulture.NumberFormat, out f))
                                                    {
                                                        // Flags the row as failed; the break leaves the
                                                        // group loop, and the check after it leaves the
                                                        // match loop.
                                                        ret = true;
                                                        returnVal[0] = "Fail";
                                                        returnVal[1] = "Error:Unknown format in line " + (lineRead + 1).ToString();
                                                        returnVal[1] += ". Content of line: " + f.ToString();
                                                        break;
                                                    }

                                                    // Counts every reading in the file; in this method
                                                    // it is never reset per row.
                                                    noOfValuesr++;
                                                    // Rows may differ in width. A wider row opens new
                                                    // columns, and a shorter row leaves later columns
                                                    // short: rows "1 2 3" then "4 5" give columns of 2,
                                                    // 2 and 1 readings.
                                                    if (pValues.Count < intVal + 1)
                                                    {
                                                        List<float> tmp = new List<float>();
                                                        tmp.Add(f);
                                                        pValues.Add(tmp);
                                                    }
                                                    else
                                                    {
                                                        pValues[intVal].Add(f);
                                                    }
                                                    intVal++;
                                                }
                                            }
                                        }
                                        // Carries a parse failure out of the match loop after the
                                        // break above left the group loop.
                                        if (returnVal[0] != "OK")
                                        {
                                            break;
                                        }
                                    }


                                }
                                else
                                {
                                    // Reached only if a match from the anchored pattern reports no
                                    // success.
                                    ret = true;
                                    returnVal[0] = "Fail";
                                    returnVal[1] = "Error:Check syntax in .ptrace file. ";
                                    returnVal[1] += "Unknown format in line " + (lineRead + 1).ToString() + ".";
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // For example "1.5 abc" or "1,5" fails the row pattern; this break
                            // ends the line loop.
                            ret = true;
                            returnVal[0] = "Fail";
                            returnVal[1] = "Error:Check syntax in .ptrace file. ";
                            returnVal[1] += "Unknown format in line " + (lineRead + 1).ToString() + ".";
                            break;
                        }
                    }
                    lineRead++;
                }
            }
            // Each column needs a header name, so values without a header, or rows wider than
            // it, fail.
            if (returnVal[0] == "OK" && pValues.Count > cores.Count)
            {
                // A failure here leaves pm untouched, because the series are built only on
                // success.
                returnVal[0] = "Fail";
                returnVal[1] = "Error:Check syntax in .ptrace file. There are more values than core names.";
            }
            // On success pm gains one series per column, in column order. After that, every entry
            // of pm whose coreId starts with '_' is removed, including entries already there
            // before the call.
            if (returnVal[0] == "OK")
            {
                // With no value rows pValues is empty and no series is added. Extra header names
                // beyond the widest row get no series.
                for (int i = 0; i < pValues.Count; i++)
                {
                    pMeasurementSet pmt = new pMeasurementSet();
                    pmt.powerSerie = new List<cPoint>();
                    // Column i takes the i-th header name.
                    pmt.coreId = cores[i];
                    for (int j = 0; j < pValues[i].Count; j++)
                    {
                        cPoint p;
                        // The first reading sits at one period, not at zero. With period 10,
                        // readings 0, 1 and 2 get x = 10, 20 and 30.
                        p.x = (j + 1) * timescale.period;
                        p.y = pValues[i][j];
                        pmt.powerSerie.Add(p);
                    }
                    pm.Add(pmt);
                }
                //Remove inactive cores.
                pm.RemoveAll(x => x.coreId.StartsWith("_"));
            }
            // Runs last and overrides any earlier message. A file whose only non-comment line is a
            // bad header reports "File hasn't values" instead of the header error.
            if (emptyFile)
            {
                returnVal[0] = "Fail";
                returnVal[1] = "Error:File hasn't values. ";
            }
            return returnVal;
        }

        /// <summary>
        /// Reads a .cptrace file whose header sets the period, unit and an NoF × NoV grid, creating
        /// one empty series per grid cell in pm. Each following row must hold exactly NoF × NoV
        /// values, and its k-th value is appended to pm[k]. Rows are written into pm as they are
        /// read, so a failure leaves the series and earlier values in place.
        /// </summary>
        public string[] checkCPtraceSyntaxSimple(string file, List<pMeasurementSet> pm)
        {
            // Carries a third element, "0", which this method leaves as it is.
            string[] returnVal = new string[] { "OK", "Proceed:OK" , "0"};
            string unit = "";
            // Default timescale, replaced when the header is parsed. A value row before the header
            // fails the width check unless it holds no values.
            TimeScale timescale = new TimeScale();
            // Index of the next value within the current row, and also the index into pm of the
            // series that receives it.
            int puCounter = 0;
            // NoF and NoV stay 0 until the header sets them, so the expected row width before the
            // header is 0.
            int NoF = 0;
            int NoV = 0;
            int counter = 0;//For P-U cptrace files.
            bool ret = false;
            bool emptyFile = true;
            bool headerflag = false;
            // Records each accepted row's value count.
            List<int> puValuesPerLine= new List<int>();
            int lineRead = 0;
            // For each column, the number of tallied rows in which that column's reading was
            // nonzero.
            List<int> pUvalue = new List<int>();
            // Raw value strings of the current row, kept for the tally and cleared after every
            // line.
            List<string> tmpPower = new List<string>();

            // Anchored: after rebuilding, the header must be exactly "timescale:" and an integer.
            // "timescale:10" passes and "timescale:2.5" fails.
            string patternOnlyHeader = @"^(?<Timescale>\s*(timescale:)\s*\d+)$";
            // The unnamed (timescale:) group takes number 1, so the named Timescale group is found
            // by name in the loop below.
            string patternTimescaleHeader = @"(?<Timescale>\s*(timescale:)\s*\d+)";
            string patternValues = @"^\s*(?<values>\d+(\.\d+)?\s+)*$";
            string patternValuesValue = @"(?<values>\d+(\.\d+)?)*";

            Regex regOnlyHeader = new Regex(patternOnlyHeader);
            Regex regTimescaleHeader = new Regex(patternTimescaleHeader);
            Regex regValues = new Regex(patternValues);
            Regex regValuesValue = new Regex(patternValuesValue);

            foreach (string line in File.ReadAllLines(file))
            {
                if (!ret)
                {
                    if (line.Equals("") || line.StartsWith("#"))
                    {
                        lineRead++;
                        continue;
                    }

                    // A line is a header only if its text before '#' starts with "timescale".
                    if (line.Split(new[] { '#' })[0].Trim().StartsWith("timescale"))
                    {
                        // The header must have three comma-separated parts:
                        // "timescale:<period>:<unit>", then two "<name>:<integer>" parts for NoF
                        // and NoV. The names in the last two parts are not compared with anything;
                        // only the single ':' and an integer value are checked.
                        string[] pheaders = line.Split(new[] { '#' })[0].Trim().Split(new[] { ',' });

                        //If the header of the cptrace files is timescale:x 
                        if ( pheaders.Length == 3 ) 
                        {
                            // Splitting on ':' must give exactly three pieces: keyword, period and
                            // unit. "timescale:10" gives two and fails with the header error.
                            string[] tmp = pheaders[0].Trim().Split(new[] { ':' });

                            //if the header has an unit
                            if (tmp.Length == 3)
                            {
                                string[] tmp2 = new string[3];
                                // The unit is validated before anything else; checkUnitsSyntax
                                // signals a rejected unit with "Fail" in its first element.
                                tmp2 = checkUnitsSyntax(tmp[2], "Timescale",4);
                                if (tmp2[0] == "Fail")
                                {
                                    ret = true;
                                    returnVal[0] = "Fail";
                                    returnVal[1] = "Error:Check header and units in .cptrace file (Line " + (lineRead + 1).ToString() + "). ";
                                    break;
                                }
                                unit = tmp[2];
                                // Rebuilt without spaces around the colon, so "timescale : 10 : u"
                                // is checked as "timescale:10".
                                string validValuesHeaders = tmp[0].Trim() + ":" + tmp[1].Trim();
                                // Group numbers of the extraction regex, scanned below for the one
                                // named "Timescale".
                                int[] pgroupnumber = regTimescaleHeader.GetGroupNumbers();

                                //in case file has empty lines with spaces
                                if (Regex.Matches(validValuesHeaders, patternOnlyHeader).Count == 1)
                                {
                                    foreach (Match nvalid in Regex.Matches(validValuesHeaders, patternOnlyHeader))
                                    {
                                        if (nvalid.Success)
                                        {
                                            foreach (Match n in Regex.Matches(validValuesHeaders, patternTimescaleHeader))
                                            {
                                                foreach (int groupnum in pgroupnumber)
                                                {
                                                    if (regTimescaleHeader.GroupNameFromNumber(groupnum) == "Timescale")
                                                    {
                                                        // Skips empty captures from the unanchored
                                                        // extraction pattern.
                                                        if (!n.Groups[groupnum].Value.Equals(""))
                                                        {
                                                            if (!n.Groups[groupnum].Value.StartsWith("timescale"))
                                                            {
                                                                ret = true;
                                                                returnVal[0] = "Fail";
                                                                returnVal[1] = "Error:Check header in .cptrace file (Line " + (lineRead + 1).ToString() + "). ";
                                                                break;
                                                            }

                                                            // The text after the colon is all digits, because
                                                            // the anchored pattern has already matched. The
                                                            // TimeScale is built from that period and the
                                                            // validated unit.
                                                            timescale = new TimeScale(int.Parse(n.Groups[groupnum].Value.Split(new[] { ':' })[1].Trim(), NumberStyles.Number, CultureInfo.InvariantCulture.NumberFormat), unit);
                                                            // Enables the nonzero tally for rows read after this
                                                            // header.
                                                            headerflag = true;
                                                        }

                                                    }
                                                }
                                                // The break above leaves only the group loop. A
                                                // status text that no longer starts with "Proceed"
                                                // carries it out of the match loop.
                                                if (returnVal[1].Split(new[] { ':' })[0] != "Proceed")
                                                {
                                                    break;
                                                }
                                            }

                                        }
                                        else
                                        {
                                            ret = true;
                                            returnVal[0] = "Fail";
                                            returnVal[1] = "Fail:Check header in .cptrace file (Line " + (lineRead + 1).ToString() + "). ";
                                            break;
                                        }

                                    }

                                }
                                else
                                {
                                    ret = true;
                                    returnVal[0] = "Fail";
                                    returnVal[1] = "Error:Check header in .cptrace file (Line " + (lineRead + 1).ToString() + "). ";
                                    break;
                                }

                                //Check the NoF part of the header
                                if (tmp.Length == 3 && pheaders[1].Trim().Split(new[] { ':' }).Length == 2) {
                                    // For "NoF: 2" the split gives "NoF" and " 2", and the trimmed
                                    // "2" is parsed into NoF.
                                    if (int.TryParse(pheaders[1].Trim().Split(new[] { ':' })[1].Trim(), out NoF))
                                    {
                                        //Correct value of the cptrace file
                                    }
                                    else {
                                        ret = true;
                                        returnVal[0] = "Fail";
                                        returnVal[1] = "Error:Check parameter NoF of header in .cptrace file (Line " + (lineRead + 1).ToString() + "). ";
                                        break;
                                    }

                                }
                                else {
                                    ret = true;
                                    returnVal[0] = "Fail";
                                    returnVal[1] = "Error:Check parameter NoF of header in .cptrace file (Line " + (lineRead + 1).ToString() + "). ";
                                    break;
                                }

                                //Check the NoV part of the header
                                if (tmp.Length == 3 && pheaders[2].Trim().Split(new[] { ':' }).Length == 2) {
                                    // Parses NoV in the same way as NoF from the third header
                                    // part.
                                    if (int.TryParse(pheaders[2].Trim().Split(new[] { ':' })[1].Trim(), out NoV))
                                    {
                                        //Correct value of the cptrace file

                                    }
                                    else {
                                        ret = true;
                                        returnVal[0] = "Fail";
                                        returnVal[1] = "Error:Check parameter NoV of header in .cptrace file (Line " + (lineRead + 1).ToString() + "). ";
                                        break;
                                    }

                                }
                                else {
                                    ret = true;
                                    returnVal[0] = "Fail";
                                    returnVal[1] = "Error:Check parameter NoV of header in .cptrace file (Line " + (lineRead + 1).ToString() + "). ";
                                    break;
                                }

                                //Create the number of PU names
                                if (!ret)
                                {
                                    // Series are created F-major: the series for Fi,Vj lands at
                                    // index (i−1)·NoV + (j−1). With NoF 2 and NoV 3, index 4 is
                                    // P(F2,V2). Row values are written from pm[0], so the series
                                    // line up only when pm was empty before the header. A second
                                    // header line appends another grid while rows keep writing
                                    // from pm[0].
                                    for (int i = 1; i <= NoF; i++)
                                    {
                                        for (int j = 1; j <= NoV; j++)
                                        {
                                            pMeasurementSet pmt = new pMeasurementSet();
                                            pmt.powerSerie = new List<cPoint>();
                                            pmt.coreId = "P(F" + i.ToString() + ",V" + j.ToString() + ")";
                                            pm.Add(pmt);
                                        }
                                    }
                                }
                                
                            }
                            else
                            {
                                ret = true;
                                returnVal[0] = "Fail";
                                returnVal[1] = "Error:Check header in .cptrace file (Line " + (lineRead + 1).ToString() + "). ";
                                break;
                            }
                        }
                        else
                        { 
                            ret = true;
                            returnVal[0] = "Fail";
                            returnVal[1] = "Error:Check header in .cptrace file (Line " + (lineRead + 1).ToString() + "). ";
                            break;
                        }
                        
                    }
                    else
                    {
                        emptyFile = false;
                        // The same trailing space as in the other readers, so the last value meets
                        // the whitespace the row pattern requires.
                        string validValues = line.Trim().Split(new[] { '#' })[0].Trim() + " ";
                        int[] groupnumberValues = regValuesValue.GetGroupNumbers();

                        //Determine if the file has empty lines.
                        if (Regex.Matches(validValues, patternValues).Count == 1)
                        {
                            //Determine if each line contains empty spaces.
                            foreach (Match nvalid in Regex.Matches(validValues, patternValues))
                            {
                                if (nvalid.Success)
                                {
                                    foreach (Match n in Regex.Matches(validValues, patternValuesValue))
                                    {
                                        foreach (int groupnum in groupnumberValues)
                                        {
                                            if (regValuesValue.GroupNameFromNumber(groupnum) == "values")
                                            {
                                                if (!n.Groups[groupnum].Value.Equals(""))
                                                {
                                                    // The raw text is kept so that the nonzero tally can
                                                    // test it after the row is accepted.
                                                    tmpPower.Add(n.Groups[groupnum].Value);
                                                    cPoint p;
                                                    // counter is the row index, starting at 0, so the
                                                    // first row sits at x = 0. With period 5, rows 0, 1
                                                    // and 2 get x = 0, 5 and 10.
                                                    p.x = counter * timescale.period;
                                                    // The value is rounded to 6 decimals. Parse runs
                                                    // without TryParse because the row pattern has
                                                    // already limited the text to digits with an
                                                    // optional fraction.
                                                    p.y = (float)Math.Round(float.Parse(n.Groups[groupnum].Value, NumberStyles.Number, CultureInfo.InvariantCulture.NumberFormat), 6);
                                                    // Values are written into pm before the row count is
                                                    // checked. Values past the created series are not
                                                    // stored, and a row of the wrong width fails below;
                                                    // either way the earlier values stay in pm.
                                                    if (puCounter < NoF * NoV)
                                                        pm[puCounter].powerSerie.Add(p);
                                                    puCounter++;
                                                }
                                            }
                                        }

                                    }
                                    // counter advances before the width check, so it counts
                                    // rejected rows too.
                                    counter++;
                                    puValuesPerLine.Add(puCounter);
                                    // Each row must hold exactly NoF × NoV values; with NoF 2 and
                                    // NoV 3 that is 6. A row of only spaces has 0 values and
                                    // passes only while the grid size is 0.
                                    if (NoF * NoV != puCounter)
                                    {
                                        ret = true;
                                        returnVal[0] = "Fail";
                                        returnVal[1] = "Error:Check syntax in .cptrace file (Line " + (lineRead + 1).ToString() + "). ";
                                        break;
                                    }
                                    else {
                                        // Reset so the next row's values start again at pm[0].
                                        puCounter = 0;
                                    }

                                }
                                else
                                {
                                    ret = true;
                                    returnVal[0] = "Fail";
                                    returnVal[1] = "Error:Check syntax in .cptrace file (Line " + (lineRead + 1).ToString() + "). ";
                                    break;
                                }
                            }
                        }
                        else
                        {
                            ret = true;
                            returnVal[0] = "Fail";
                            returnVal[1] = "Error:Check syntax in .cptrace file (Line " + (lineRead + 1).ToString() + "). ";
                            break;
                        }
                    }
                    // The tally runs only after a header has been parsed and only for rows that
                    // were accepted.
                    if (headerflag && !ret)
                    {
                        // The first tallied row seeds each column with 0 or 1, and later rows add
                        // 1 per nonzero value. Rows "0 1.5", "2 0" and "3 4" give [0,1], then
                        // [1,1], then [2,2]. The indexes line up because every accepted row has
                        // the same width.
                        if (pUvalue.Count == 0)
                        {
                            // The header line itself leaves tmpPower empty, so it never seeds the
                            // tally.
                            if (tmpPower.Count>0) { 
                                foreach (string str in tmpPower)
                                {
                                    if (float.Parse(str, NumberStyles.Number, CultureInfo.InvariantCulture.NumberFormat) == 0)
                                    {
                                        pUvalue.Add(0);
                                    }
                                    else
                                    {
                                        pUvalue.Add(1);

                                    }
                                }
                            }
                        }
                        else {
                            if (tmpPower.Count > 0)
                            {
                                for (int i = 0; i < tmpPower.Count; i++)
                                {
                                    if (float.Parse(tmpPower[i], NumberStyles.Number, CultureInfo.InvariantCulture.NumberFormat) != 0)
                                    {
                                        pUvalue[i]++;
                                    }
                                }
                            }
                        }
                    }
                    // Cleared on every processed line, so each tally step sees only its own row.
                    tmpPower.Clear();
                    lineRead++;
                }
            }
            // Overrides any earlier message when no value row was seen, even after a header error.
            if (emptyFile)
            {
                returnVal[0] = "Fail";
                returnVal[1] = "Error:File hasn't values. ";
            }
            return returnVal;
        }

        /// <summary>
        /// Reads a headerless thermal table in which each column becomes a series. Every value must
        /// carry a decimal point and be nonzero. Columns are named by position, and the last one is
        /// "SoC". tm is appended to only when the whole file passes.
        /// </summary>
        public string[] checkTtotalSyntax(string file, TimeScale timescale, List<tMeasurementSet> tm)
        {
            List<List<float>> tValues = new List<List<float>>();
            string[] returnVal = new string[] { "OK", "Proceed:OK" };
            bool emptyFile = true;
            // A fractional part is required: "25.0" passes and "25" fails. The text is trimmed
            // before matching, so no leading \s* is needed.
            string patternValues = @"^(?<values>\d+\.\d+\s+)*$";
            string patternValuesValue = @"(?<values>\d+\.\d+)*";

            Regex regValues = new Regex(patternValues);
            
            int lineRead = 0;
            // There is no ret flag here. Lines after a zero value or an unsuccessful match are
            // still parsed into tValues, and a later failure overwrites the message; only a row
            // that fails the anchored pattern ends the loop.
            foreach (string line in File.ReadAllLines(file))
            {
                if (line.Equals("") || line.StartsWith("#"))
                {
                    lineRead++;
                    continue;
                }
                // Any line that is neither empty nor a comment counts as data.
                emptyFile = false;
                Regex regValuesValue = new Regex(patternValuesValue);
                // A line of only spaces becomes " ". That fails this pattern, because zero
                // repetitions leave the space unmatched before $.
                string validValues = line.Trim().Split(new[] { '#' })[0].Trim() + " ";
                int[] groupnumberValues = regValuesValue.GetGroupNumbers();
                //Determine if the file has empty lines.
                if (Regex.Matches(validValues, patternValues).Count == 1)
                {
                    //Determine if each line contains empty spaces.
                    foreach (Match nvalid in Regex.Matches(validValues, patternValues))
                    {
                        if (nvalid.Success)
                        {
                            // Column index within the row, restarted for each row as in the other
                            // readers.
                            int intVal = 0;
                            foreach (Match n in Regex.Matches(validValues, patternValuesValue))
                            {
                                foreach (int groupnum in groupnumberValues)
                                {
                                    if (regValuesValue.GroupNameFromNumber(groupnum) == "values")
                                    {
                                        if (!n.Groups[groupnum].Value.Equals(""))
                                        {
                                            float f = 0;
                                            float.TryParse(n.Groups[groupnum].Value, NumberStyles.Number, CultureInfo.InvariantCulture.NumberFormat, out f);
                                            // TryParse leaves f at 0 when it fails, so unparsable
                                            // text and a real reading of 0.0 are rejected alike.
                                            if (f == 0)
                                            {
                                                returnVal[0] = "Fail";
                                                returnVal[1] = "Error:Unknown format in line " + (lineRead + 1).ToString();
                                                returnVal[1] += ". Content of line: " + f.ToString();
                                                break;
                                            }
                                            // Column-major storage: the k-th value of each row
                                            // goes to column k, and the list for a column is
                                            // created when a row first reaches it.
                                            if (tValues.Count < intVal + 1)
                                            {
                                                List<float> tmp = new List<float>();
                                                tmp.Add(f);
                                                tValues.Add(tmp);
                                            }
                                            else
                                            {
                                                tValues[intVal].Add(f);
                                            }
                                            intVal++;
                                        }
                                    }
                                }
                                // Ends this row's match loop after a zero value. The outer line
                                // loop still continues to the next line.
                                if (returnVal[0] != "OK")
                                {
                                    break;
                                }
                            }

                        }
                        else
                        {
                            returnVal[0] = "Fail";
                            returnVal[1] = "Error:Check syntax in .ttotal2D file. ";
                            returnVal[1] += "Unknown format in line " + (lineRead + 1).ToString() + ".";
                            // This break leaves only the match loop, so the next line is still
                            // read.
                            break;
                        }
                    }
                }
                else
                {
                    returnVal[0] = "Fail";
                    returnVal[1] = "Error:Check syntax in .ttotal2D file. ";
                    returnVal[1] += "Unknown format in line " + (lineRead + 1).ToString() + ".";
                    // This break leaves the line loop, so the file stops being read here.
                    break;
                }

                lineRead++;
            }
            // Column widths are not compared, so columns may hold different numbers of readings.
            if (returnVal[0] == "OK")
            {
                for (int i = 0; i < tValues.Count; i++)
                {
                    tMeasurementSet tmt = new tMeasurementSet();
                    tmt.thermalSerie = new List<cPoint>();
                    // Three columns give I1, I2 and SoC; a single column gives only SoC. With rows
                    // of different widths, the widest row's last column is the one named SoC.
                    if (i == (tValues.Count - 1))
                    {
                        tmt.coreId = "SoC";
                    }
                    else {
                        tmt.coreId = "I" + (i + 1).ToString();
                    }
                    for (int j = 0; j < tValues[i].Count; j++)
                    {
                        cPoint p;
                        // x starts at 0, unlike the .ptrace and .ttrace readers: period 10 gives
                        // 0, 10, 20.
                        p.x = j * timescale.period;
                        p.y = tValues[i][j];
                        tmt.thermalSerie.Add(p);
                    }
                    tm.Add(tmt);
                }
            }
            // Runs last and overrides any earlier failure message when no data line was seen.
            if (emptyFile)
            {
                returnVal[0] = "Fail";
                returnVal[1] = "Error:File hasn't values. ";
            }
            return returnVal;
        }

        /// <summary>
        /// Reads a thermal trace with the same header and row layout as checkPtraceSyntax, with two
        /// extra rules. A reading that fails to parse or equals zero fails the file. Every row must
        /// hold exactly as many values as header names read so far. tm is appended to only on
        /// success, and cores named with '_' are then removed from tm.
        /// </summary>
        public string[] checkTtraceSyntax(string file, TimeScale timescale, List<tMeasurementSet> tm)
        {
            List<List<float>> tValues = new List<List<float>>();
            List<string> cores = new List<string>();
            string[] returnVal = new string[] { "OK", "Proceed:OK" };
            bool ret = false;
            bool emptyFile = true;
            
            // noOfValuesr counts the readings of the current row and is reset after each row.
            // noOfValuesc counts header names across all header lines.
            int noOfValuesr = 0;
            int noOfValuesc = 0;
            int lineRead = 0;
            // The same header and value patterns as checkPtraceSyntax, including the '|' that the
            // [C|_] class admits.
            string patternCores = @"^(?<Cores>\s*[C|_]{1}\d+\s*)*$";
            string patternCoresValue = @"(?<Cores>[C|_]{1}\d+)*";
            string patternValues = @"^\s*(?<values>\d+(\.\d+)?\s+)*$";
            string patternValuesValue = @"(?<values>\d+(\.\d+)?)*";

            Regex regCores = new Regex(patternCores);
            Regex regCoresValue = new Regex(patternCoresValue);
            Regex regValues = new Regex(patternValues);
            Regex regValuesValue = new Regex(patternValuesValue);

            foreach (string line in File.ReadAllLines(file))
            {
                if (!ret)
                {
                    if (line.Equals("") || line.StartsWith("#"))
                    {
                        lineRead++;
                        continue;
                    }

                    if (line.Split(new[] { '#' })[0].Trim().StartsWith("C") || line.Split(new[] { '#' })[0].Trim().StartsWith("_"))
                    {
                        // Header text without its trailing comment, checked as a whole and then
                        // split into tokens.
                        string validCores = line.Split(new[] { '#' })[0].Trim();

                        int[] groupnumberforCores = regCoresValue.GetGroupNumbers();
                        //Determine if the file has empty lines.
                        if (Regex.Matches(validCores, patternCores).Count == 1)
                        {
                            foreach (Match nvalid in Regex.Matches(validCores, patternCores))
                            {
                                if (nvalid.Success)
                                {
                                    foreach (Match ncore in Regex.Matches(validCores, patternCoresValue))
                                    {
                                        foreach (int groupnumforCores in groupnumberforCores)
                                        {
                                            if (regCoresValue.GroupNameFromNumber(groupnumforCores) == "Cores")
                                            {
                                                if (!ncore.Groups[groupnumforCores].Value.Equals(""))
                                                {
                                                    // Rejects tokens that start with '|', which both
                                                    // core patterns accept.
                                                    if (!ncore.Groups[groupnumforCores].Value.StartsWith("C") && !ncore.Groups[groupnumforCores].Value.StartsWith("_"))
                                                    {
                                                        ret = true;
                                                        returnVal[0] = "Fail";
                                                        returnVal[1] = "Error:Check syntax in .ttrace file (Line " + (lineRead + 1).ToString() + "). ";
                                                        break;
                                                    }
                                                    // Names accumulate across header lines and raise the
                                                    // row width that later rows must match.
                                                    cores.Add(ncore.Groups[groupnumforCores].Value);
                                                    noOfValuesc++;
                                                }

                                            }
                                        }
                                        // Carries a header failure out of the token loop after the
                                        // break left the group loop.
                                        if (returnVal[0] != "OK")
                                        {
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    ret = true;
                                    returnVal[0] = "Fail";
                                    returnVal[1] = "Error:Check syntax in .ttrace file (Line " + (lineRead + 1).ToString() + "). ";
                                    break;
                                }

                            }

                        }
                        else
                        {
                            // This break ends the line loop.
                            ret = true;
                            returnVal[0] = "Fail";
                            returnVal[1] = "Error:Check syntax in .ttrace file (Line " + (lineRead + 1).ToString() + "). ";
                            break;
                        }
                    }
                    else
                    {
                        emptyFile = false;
                        // The trailing space lets the last value meet the whitespace that the row
                        // pattern requires.
                        string validValues = line.Trim().Split(new[] { '#' })[0].Trim() + " ";
                        int[] groupnumberValues = regValuesValue.GetGroupNumbers();
                        //Determine if the file has empty lines.
                        if (Regex.Matches(validValues, patternValues).Count == 1)
                        {
                            //Determine if each line contains empty spaces.
                            foreach (Match nvalid in Regex.Matches(validValues, patternValues))
                            {
                                if (nvalid.Success)
                                {
                                    // Column index within the row, restarted at 0 for each row.
                                    int intVal = 0;
                                    foreach (Match n in Regex.Matches(validValues, patternValuesValue))
                                    {
                                        foreach (int groupnum in groupnumberValues)
                                        {
                                            if (regValuesValue.GroupNameFromNumber(groupnum) == "values")
                                            {
                                                if (!n.Groups[groupnum].Value.Equals(""))
                                                {
                                                    float f = 0;
                                                    float.TryParse(n.Groups[groupnum].Value, NumberStyles.Number, CultureInfo.InvariantCulture.NumberFormat, out f);
                                                    // A failed parse leaves f at 0, so this test rejects
                                                    // unparsable text and zero readings together.
                                                    if (f == 0)
                                                    {
                                                        ret = true;
                                                        returnVal[0] = "Fail";
                                                        returnVal[1] = "Error:Unknown format in line " + (lineRead + 1).ToString();
                                                        returnVal[1] += ". Content of line: " + f.ToString();
                                                        break;
                                                    }

                                                    // Counts this row's readings for the width check
                                                    // that follows.
                                                    noOfValuesr++;
                                                    // Column-major storage as in checkPtraceSyntax.
                                                    if (tValues.Count < intVal + 1)
                                                    {
                                                        List<float> tmp = new List<float>();
                                                        tmp.Add(f);
                                                        tValues.Add(tmp);
                                                    }
                                                    else
                                                    {
                                                        tValues[intVal].Add(f);
                                                    }
                                                    intVal++;
                                                }
                                            }
                                        }
                                        if (returnVal[0] != "OK")
                                        {
                                            break;
                                        }
                                    }
                                    // Header "C1 C2 C3" requires 3 values per row, and a value row
                                    // before any header must be empty. This check also runs after
                                    // a zero value, so its message replaces the zero-value one
                                    // unless the values before the zero already equal the header
                                    // count.
                                    if (noOfValuesc != noOfValuesr)
                                    {
                                        ret = true;
                                        returnVal[0] = "Fail";
                                        returnVal[1] = "Error:Check syntax in .ttrace file (Line " + (lineRead + 1).ToString() + "). ";
                                        break;
                                    }
                                    // Reset so the next row is counted from zero.
                                    noOfValuesr = 0;
                                }
                                else
                                {
                                    ret = true;
                                    returnVal[0] = "Fail";
                                    returnVal[1] = "Error:Check syntax in .ttrace file. ";
                                    returnVal[1] += "Unknown format in line " + (lineRead + 1).ToString() + ".";
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // This break ends the line loop.
                            ret = true;
                            returnVal[0] = "Fail";
                            returnVal[1] = "Error:Check syntax in .ttrace file. ";
                            returnVal[1] += "Unknown format in line " + (lineRead + 1).ToString() + ".";
                            break;
                        }
                    }
                    lineRead++;
                }
            }
            if (returnVal[0] == "OK")
            {
                // Because every row matched the header count at its time, tValues never has more
                // columns than cores, so cores[i] stays in range.
                for (int i = 0; i < tValues.Count; i++)
                {
                    tMeasurementSet tmt = new tMeasurementSet();
                    tmt.thermalSerie = new List<cPoint>();
                    tmt.coreId = cores[i];
                    for (int j = 0; j < tValues[i].Count; j++)
                    {
                        cPoint p;
                        // The first reading sits at one period, as in the .ptrace reader: period
                        // 10 gives 10, 20, 30.
                        p.x = (j+1)*timescale.period;
                        p.y = tValues[i][j];
                        tmt.thermalSerie.Add(p);
                    }
                    // The removal that follows works on all of tm, so entries the caller added
                    // earlier whose coreId starts with '_' are removed too.
                    tm.Add(tmt);
                }
                //Remove inactive cores.
                tm.RemoveAll(x => x.coreId.StartsWith("_"));
            }
            // Runs last and overrides any earlier message when no value row was seen.
            if (emptyFile)
            {
                returnVal[0] = "Fail";
                returnVal[1] = "Error:File hasn't values. ";
            }
            return returnVal;
        }
    }
}
