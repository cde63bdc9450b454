/*
 * Validates the text of a TAM description and of bracketed, triple-indexed value lists, and
 * cross-checks per-core power trace files against per-core test times. checkTAMSyntax gets the
 * file's lines from OrderTAMSyntax, which puts the five known parameter lines into fixed slots. It
 * hands each value to a matching checker and gathers the failure texts into scr.TAMMESSAGES, also
 * switching entries of scr.FLAGENABLED and scr.FLAGCHECKED. checkSoCCTripleVectorWithValueSyntax
 * walks entries like (X1,Y1,Z1)4.5 with three nested counters. For the group TI_TIME, when
 * scr.CPTRACEFILESEXIST is set, it collects each core's values and passes them to
 * checkCPtraceSyntaxSimple. Both validators return three strings: a status, a message (the trace
 * check prefixes its problems with "Warning:") and a count.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;

namespace TDMSLibrary2DSoC
{
   public partial class SyntaxChecker
    {
        /// <summary>
        /// Validates a bracketed list of entries (X&lt;i&gt;,Y&lt;j&gt;,Z&lt;k&gt;)value, where X,
        /// Y and Z are symbol1[0], symbol2[0] and symbol3[0], and each symbol array's second
        /// element is its expected count as an integer string. Indices must advance like an
        /// odometer with Z fastest: for counts 2,2,2 the order is (X1,Y1,Z1), (X1,Y1,Z2),
        /// (X1,Y2,Z1), (X1,Y2,Z2), (X2,Y1,Z1) and so on. The checkVar flags choose which reached
        /// counts must equal the declared ones. On success element 2 holds the number of values.
        /// </summary>
        private string[] checkSoCCTripleVectorWithValueSyntax(string input, string[] symbol1, string[] symbol2, string[] symbol3,string group, bool checkVar1, bool checkVar2, bool checkVar3,  string SOCName)
        {
            // Starts as success; the first failing check overwrites elements 0 and 1 and stops
            // further checking, and element 2 stays "0" unless every check passes.
            string[] testresult = { "OK", "Proceed:OK","0"};
            List<string[]> coreresults = new List<string[]>();
            // Next expected index for each symbol, starting at 1; after a complete grid each ends
            // one past its declared count, which the checks after the loops rely on.
            int var1 = 1;
            int var2 = 1;
            int var3 = 1;
            List<string> values = new List<string>();
            List<string> valuescheck = new List<string>();
            List<string> testtime = new List<string>();
            // Whole-list pattern: an opening bracket, zero or more entries with no blanks between
            // them, then a closing bracket, so "[]" also matches. The group parameter becomes a
            // regex group name, and the symbol prefixes are inserted as regex text, so a prefix
            // holding regex metacharacters changes what is matched.
            string socregexp = @"^\[{1}(?<" + group + @">\(" + symbol1[0] + @"\d+," + symbol2[0] + @"\d+," + symbol3[0] + @"\d+\)\d+(\.\d+)?)*\]$";
            // Splits one entry into the named parts var1 like "(X3,", var2 like "Y1,", var3 like
            // "Z2)" and value; the counter comparisons below rebuild exactly these texts,
            // punctuation included.
            string coreregexp = @"(?<var1>\(" + symbol1[0] + @"\d+,)(?<var2>" + symbol2[0] + @"\d+,)(?<var3>" + symbol3[0] + @"\d+\))(?<value>\d+(\.\d+)?)";
            // Constructing the pattern throws ArgumentException before any matching if the group
            // name or symbols make it invalid; the instance itself is not kept.
            new Regex(socregexp);
            Regex CoreRexp = new Regex(coreregexp);
            // All spaces and tabs are removed and anything after the first '#' is dropped, so "[
            // (X1,Y1,Z1) 2.5 ] # note" becomes "[(X1,Y1,Z1)2.5]"; blank placement is checked
            // separately at the end against the untouched input.
            string input3 = input.Trim().Replace(" ", "").Replace("\t", "").Split('#')[0];
            // The entry scan runs on the text without brackets, while the bracket check is done on
            // input3.
            string input2 = input3.Replace("[", "").Replace("]", "");
            // Regex numbers the unnamed decimal-part group first and the named groups after it in
            // pattern order, so for each entry the loop below visits var1, var2, var3 and value in
            // that order; the counter resets depend on that order.
            int[] gn = CoreRexp.GetGroupNumbers();

            // With both anchors there can be at most one match, so this only asks whether the
            // whole bracketed text fits the pattern; anything else takes the failing else branch.
            if (Regex.Matches(input3, socregexp).Count == 1)
            {

                foreach (Match m in Regex.Matches(input3, socregexp))
                {

                    if (m.Success)
                    {
                        foreach (Match m2 in Regex.Matches(input2, coreregexp))
                        {
                            // A failed comparison breaks only this group loop; the status test
                            // after it then leaves the entry loop.
                            foreach (int i in gn)
                            {
                                string groupName = CoreRexp.GroupNameFromNumber(i);
                                // Checks the X index against var1; the fifth entry of a 2,2,2 grid
                                // must read "(X2," because var1 was raised to 2 when (X1,Y2,Z2)
                                // closed the first block.
                                if (groupName == "var1" && m2.Groups[i].Value != "")
                                {
                                    if (m2.Groups[i].Value != "(" + symbol1[0] + var1 + ",")
                                    {
                                        testresult[0] = "Fail";
                                        testresult[1] = @"Check syntax in " + group + ".";                                        
                                        break;
                                    }
                                    // Both inner counters past their counts means a new X block
                                    // has begun, so Y restarts at 1 here, before this entry's Y
                                    // index is compared.
                                    if (var3 > int.Parse(symbol3[1]) && var2 > int.Parse(symbol2[1]))
                                    {
                                        var2 = 1;
                                    }
                                }
                                // Expected Y text, for example "Y2," for the third entry of a
                                // 2,2,2 grid.
                                if (groupName == "var2" && m2.Groups[i].Value != "")
                                {
                                    if (m2.Groups[i].Value != symbol2[0] + var2 + ",")
                                    {
                                        testresult[0] = "Fail";
                                        testresult[1] = "Check syntax in " + group + ".";
                                        break;
                                    }
                                    // Z restarts at 1 when the previous entry closed a row: with Z
                                    // count 2, (X1,Y1,Z2) leaves var3 at 3, and (X1,Y2,Z1) gets
                                    // var3 reset to 1 after its Y check and before its Z check.
                                    if (var3 > int.Parse(symbol3[1]))
                                    {
                                        var3 = 1;
                                    }
                                }
                                // The Z index is compared with the counter as it stands; the
                                // counter then advances once per accepted entry.
                                if (groupName == "var3" && m2.Groups[i].Value != "")
                                {
                                    if (m2.Groups[i].Value != symbol3[0] + var3 + ")")
                                    {
                                        testresult[0] = "Fail";
                                        testresult[1] = "Check syntax in " + group + ".";
                                        break;
                                    }
                                    // After this increment var3 names the next expected Z; going
                                    // past the count marks the end of a row.
                                    var3 += 1;
                                    // The end of a row raises Y; Y itself is reset later, in the
                                    // next entry's X step.
                                    if (var3 > int.Parse(symbol3[1]))
                                    {
                                        var2 += 1;
                                    }
                                    // Both inner counters past their counts means this entry
                                    // closed an X block: (X1,Y2,Z2) with counts 2 and 2 leaves
                                    // var3 at 3 and var2 at 3, and raises var1 to 2.
                                    if (var3 > int.Parse(symbol3[1]) && var2 > int.Parse(symbol2[1]))
                                    {
                                        var1 += 1;
                                    }

                                }
                                // Every value is kept in entry order for the count check and the
                                // blank-placement check below.
                                if (groupName == "value" && m2.Groups[i].Value != "")
                                {
                                    values.Add(m2.Groups[i].Value);                                    
                                    // Power traces are checked only while still inside the
                                    // declared number of cores, or on the value that finishes the
                                    // last one.
                                    if (group == "TI_TIME" && scr.CPTRACEFILESEXIST && (var1 <= int.Parse(symbol1[1]) || var1 == int.Parse(symbol1[1]) + 1 && var3 > int.Parse(symbol3[1]) && var2 > int.Parse(symbol2[1])))
                                    {
                                        // True only on the value of the entry that just closed a
                                        // core's block; var1 has already advanced, so var1 - 2 is
                                        // the zero-based index of that core, e.g. closing core 1
                                        // gives var1 2 and file index 0.
                                        if (var3 > int.Parse(symbol3[1]) && var2 > int.Parse(symbol2[1]))
                                        {
                                            // Each trace file name is checked at most once; a name
                                            // already in valuescheck is skipped and its values are
                                            // not collected.
                                            if (!valuescheck.Contains(scr.DUTCOREFILES[var1 - 2]))
                                            {                                                
                                                testtime.Add(m2.Groups[i].Value);
                                                valuescheck.Add(scr.DUTCOREFILES[var1 - 2]);
                                                string[] value = new string[3];
                                                // The trace file is looked for in the SoC file's
                                                // folder, named after the core with a .cptrace
                                                // extension. The Y and Z counts are passed as the
                                                // expected header NoF and NoV, and testtime holds
                                                // this core's values in entry order, one per Y,Z
                                                // pair.
                                                value = checkCPtraceSyntaxSimple(Path.Combine(Path.GetDirectoryName(SOCName), scr.DUTCOREFILES[var1 - 2] + ".cptrace"), int.Parse(symbol2[1]), int.Parse(symbol3[1]), testtime);
                                                // Only warnings are adopted; the trace check returns
                                                // element 0 as "OK" in every case, so a warning
                                                // keeps the status OK but replaces the message. A
                                                // later core's warning replaces an earlier one, and
                                                // on success element 2 of the adopted array is
                                                // overwritten with the value count.
                                                if (value[1].Split(':')[0] == "Warning")
                                                {                                                    
                                                    coreresults.Add(value);
                                                    testresult = value;                                                                                                        
                                                }
                                                // Emptied so that the next core's values start a
                                                // fresh list.
                                                testtime.Clear();
                                                
                                            }
                                        }
                                        else
                                        {
                                            // Still inside a core, whose zero-based index is var1
                                            // - 1; its values collect until the entry that closes
                                            // it.
                                            if (!valuescheck.Contains(scr.DUTCOREFILES[var1 - 1]))
                                            {
                                                testtime.Add(m2.Groups[i].Value);                                            
                                            }
                                        }
                                    }
                                }
                            }
                            if (testresult[0] != "OK")
                            {
                                break;
                            }
                        }
                        if (testresult[0] == "OK")
                        {
                            // The three reached counts must multiply to the number of values,
                            // which catches a grid that stops part-way. With Y and Z counts 2, the
                            // entries (X1,Y1,Z1), (X1,Y1,Z2), (X1,Y2,Z1) leave var1 1, var2 2 and
                            // var3 2, and 0 × 1 × 1 = 0 differs from 3. The breaks here leave the
                            // single outer match loop.
                            if ((var1 - 1) * (var2 - 1) * (var3 - 1) != values.Count())
                            {
                                testresult[0] = "Fail";
                                testresult[1] = "Check syntax in " + group + ". Inconcistency in " + symbol1[0] + @".";
                                break; 
                            }
                            // After a complete grid var1 is one past the number of X blocks (3 for
                            // two blocks), so var1 - 1 must equal the declared count when
                            // checkVar1 is set.
                            if (checkVar1 && (var1 - 1) != int.Parse(symbol1[1]))
                            {
                                testresult[0] = "Fail";
                                testresult[1] = "Check syntax in " + group + ". Inconcistency in " + symbol1[0] + @".";
                                break;
                            }
                            if (checkVar2 && (var2 - 1) != int.Parse(symbol2[1]))
                            {
                                testresult[0] = "Fail";
                                testresult[1] = "Check syntax in " + group + ". Inconcistency in " + symbol2[0] + @".";
                                break;
                            }
                            if (checkVar3 && (var3 - 1) != int.Parse(symbol3[1]))
                            {
                                testresult[0] = "Fail";
                                testresult[1] = "Check syntax in " + group + ". Inconcistency in " + symbol3[0] + @".";
                                break;
                            }
                        }

                        // The value count is stored only on success; "[]" with no check flag set
                        // passes with count "0".
                        if (testresult[0] == "OK")
                        {
                            testresult[2] = values.Count().ToString();
                        }                                              
                                                                                                                    
                    }
                    else
                    {
                        testresult[0] = "Fail";
                        testresult[1] = "Check syntax in " + group + ".";
                        break;
                    }
                }
            }
            else
            {
                testresult[0] = "Fail";
                testresult[1] = "Check syntax in " + group + ".";
            }

            // Runs only when the blank-free text passed, to check where the blanks sit in the
            // original input.
            if (testresult[0] == "OK")
            {
                // The original text is split on blanks, dropping empty tokens. Each entry is
                // expected as exactly two tokens, "(…)" and the value, separated by whitespace. A
                // value glued to its triple, or split into pieces, changes the token count.
                string[] input4 = input.Split('[')[1].Split(']')[0].Trim().Replace("\t", " ").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                // Example: "[(X1,Y1,Z1) 2 (X1,Y1,Z2) 3]" gives four tokens for two values and
                // passes, while "[(X1,Y1,Z1)2 (X1,Y1,Z2) 3]" gives three and fails; blanks inside
                // a triple also change the count.
                if (input4.Length == 2 * values.Count())
                {
                    List<string> values2 = new List<string>();
                    for (int i = 0; i < input4.Length; i++)
                    {
                        // Tokens without the X prefix are taken as values.
                        if (!input4[i].Contains(symbol1[0]))
                        {
                            values2.Add(input4[i]);
                        }
                    }
                    // A token that is not among the values parsed earlier fails the check; only
                    // membership is compared, not order or repetition.
                    if (values2.Except(values).Count() > 0)
                    {
                        testresult[0] = "Fail";
                        testresult[1] = "Check spaces between values in " + group + ".";
                    }
                }
                else
                {
                    testresult[0] = "Fail";
                    testresult[1] = "Check spaces between values in " + group + ".";
                }
            }
            return testresult;
        }


        private string[] checkCPtraceSyntaxSimple(string file, int NoF, int NoV, List<string> testtime)
        {
            string[] testresult = { "OK", "Proceed:OK","0"};
            // File.ReadAllLines throws if the file is missing or unreadable; nothing in this
            // method catches it.
            string[] lines = File.ReadAllLines(file);
            int Timescale = 0;
            string units = "";
            List<int> TimescaleList = new List<int>();
            List<string> UnitsList = new List<string>();
            // Counts the numbers on the current data line; reset after each line that passes.
            int LNumberofValues = 0;
            bool wrongheader = false;
            // emptyfile stays true until a data line is seen. emptydutcore turns true once a
            // header is parsed, and data lines before that are not counted per column.
            bool emptyfile = true;
            bool emptydutcore = false;
            List<int> LNumberofValues_List = new List<int>();
            int linecounter = 0;
            // One entry per column: how many data lines after a header have a nonzero value there,
            // used below as that column's number of active power vectors.
            List<int> countnonzerovalues = new List<int>();
            List<string> values = new List<string>();
            // Anchored header pattern, applied to the rebuilt "timescale:N" text; the unanchored
            // copy below extracts N.
            string timescaleregexp = @"^(?<Timescale>\s*(timescale:)\s*\d+)$";
            string lcomscaleregexp = @"(?<Timescale>\s*(timescale:)\s*\d+)";
            // A data line must be numbers each followed by whitespace; a blank is appended to
            // every line before matching so the last number also qualifies.
            string valuesregexp = @"^\s*(?<values>\d+(\.\d+)?\s+)*$";
            // Every part of this pattern is optional, so it also yields empty matches between
            // numbers; empty captures are skipped when counting.
            string lvaluesregexp = @"(?<values>\d+(\.\d+)?)*";
            new Regex(timescaleregexp);
            Regex CoreRexp = new Regex(lcomscaleregexp);
            new Regex(valuesregexp);
            Regex CoreValueRexp = new Regex(lvaluesregexp);
            // linecounter counts every line, blank and comment lines included, so linecounter + 1
            // in the messages is the 1-based line number in the file.
            foreach (string line in lines)
            {
                if (wrongheader)
                {
                    break;
                }
                if (line.Trim() != "" && !line.Trim().StartsWith("#"))
                {
                    // The test uses the text before any '#', so a header followed by a comment
                    // still counts as a header.
                    if (line.Split('#')[0].Trim().StartsWith("timescale"))
                    {
                        
                        string[] headerparameters = line.Split('#')[0].Trim().Split(',');
                        // Exactly three comma-separated parts are required; any other number gives
                        // the header warning in the else branch.
                        if (headerparameters.Length == 3)
                        {
                            // The first part must split on ':' into exactly three pieces: the word
                            // timescale, the number and the unit.
                            if (headerparameters[0].Trim().Split(':').Length == 3)
                            {
                                string[] testresult2 = new string[3];
                                // The unit piece is passed to checkUnitsSyntax with "Timescale"
                                // and 4, and a Fail there ends reading with a header-and-units
                                // warning.
                                if (checkUnitsSyntax(headerparameters[0].Trim().Split(':')[2], "Timescale", 4)[0]=="Fail")
                                {
                                    wrongheader = true;
                                    testresult[0] = "OK";
                                    testresult[1] = "Warning:"+Path.GetFileName(file)+@":Check header and units in .cptrace file (Line " + (linecounter + 1) + @"). ";
                                    break;
                                }
                                units = headerparameters[0].Trim().Split(':')[2];
                                UnitsList.Add(units);
                                // Blanks around the colon are dropped, so "timescale : 10" becomes
                                // "timescale:10" before the anchored match.
                                string line2 = headerparameters[0].Trim().Split(':')[0].Trim() + ":" + headerparameters[0].Trim().Split(':')[1].Trim();
                                int[] gn = CoreRexp.GetGroupNumbers();
                                if (Regex.Matches(line2, timescaleregexp).Count == 1)
                                {
                                    foreach (Match m in Regex.Matches(line2, timescaleregexp))
                                    {
                                        if (m.Success)
                                        {
                                            foreach (Match m2 in Regex.Matches(line2, lcomscaleregexp))
                                            {
                                                foreach (int i in gn)
                                                {
                                                    string groupName = CoreRexp.GroupNameFromNumber(i);
                                                    if (groupName == "Timescale" && m2.Groups[i].Value != "")
                                                    {
                                                        if (!m2.Groups[i].Value.StartsWith("timescale"))
                                                        {
                                                            wrongheader = true;
                                                            testresult[0] = "OK";
                                                            testresult[1] = "Warning:" + Path.GetFileName(file) + @":Check header in .cptrace file (Line " + (linecounter + 1) + @"). ";
                                                            break;
                                                        }
                                                        // The part after the colon is parsed as an int. Each
                                                        // header adds to TimescaleList, so several headers
                                                        // in one file can be compared at the end, and
                                                        // Timescale keeps the last one.
                                                        Timescale = int.Parse(m2.Groups[i].Value.Split(':')[1].Trim(), CultureInfo.InvariantCulture.NumberFormat);
                                                        TimescaleList.Add(Timescale);
                                                        // From here on, data lines are counted per column.
                                                        emptydutcore = true;                                                        
                                                    }
                                                }
                                                if (testresult[1].Split(':')[0] != "Proceed")
                                                {
                                                    break;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            wrongheader = true;
                                            testresult[0] = "OK";
                                            testresult[1] = "Warning:" + Path.GetFileName(file) +@":Check header in .cptrace file" + " (Line " + (linecounter + 1) + @"). ";
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    wrongheader = true;
                                    testresult[0] = "OK";
                                    testresult[1] = "Warning:" + Path.GetFileName(file) +@":Check header in .cptrace file" + " (Line " + (linecounter + 1) + @"). ";
                                    break;
                                }

                                // Only the value after the colon of the second part is checked,
                                // not its label: it must be an integer equal to the NoF passed in.
                                if (headerparameters[1].Trim().Split(':').Length == 2)
                                {
                                    int headerNoF = 0;
                                    if (int.TryParse(headerparameters[1].Trim().Split(':')[1].Trim(), out headerNoF))
                                    {
                                        if (headerNoF != NoF)
                                        {
                                            wrongheader = true;
                                            testresult[0] = "OK";
                                            testresult[1] = "Warning:" + Path.GetFileName(file) +@":Check value of parameter NoF of header in .cptrace file" + " (Line " + (linecounter + 1) + @"). ";
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        wrongheader = true;
                                        testresult[0] = "OK";
                                        testresult[1] = "Warning:" + Path.GetFileName(file) +@":Check parameter NoF of header in .cptrace file" + " (Line " + (linecounter + 1) + @"). ";
                                        break;
                                    }
                                }
                                else
                                {
                                    wrongheader = true;
                                    testresult[0] = "OK";
                                    testresult[1] = "Warning:" + Path.GetFileName(file) +@":Check parameter NoF of header in .cptrace file" + " (Line " + (linecounter + 1) + @"). ";
                                    break;
                                }

                                // The third part follows the same rule against NoV.
                                if (headerparameters[2].Trim().Split(':').Length == 2)
                                {
                                    int headerNoV = 0;
                                    if (int.TryParse(headerparameters[2].Trim().Split(':')[1].Trim(), out headerNoV))
                                    {
                                        if (headerNoV != NoV)
                                        {
                                            wrongheader = true;
                                            testresult[0] = "OK";
                                            testresult[1] = "Warning:" + Path.GetFileName(file) +@":Check value of parameter NoV of header in .cptrace file"+ " (Line " + (linecounter + 1) + @"). ";
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        wrongheader = true;
                                        testresult[0] = "OK";
                                        testresult[1] = "Warning:" + Path.GetFileName(file) +@":Check parameter NoV of header in .cptrace file" + " (Line " + (linecounter + 1) + @"). ";
                                        break;
                                    }
                                }
                                else
                                {
                                    wrongheader = true;
                                    testresult[0] = "OK";
                                    testresult[1] = "Warning:" + Path.GetFileName(file) +@":Check parameter NoV of header in .cptrace file" + " (Line " + (linecounter + 1) + @"). ";
                                    break;
                                }
                            }
                            else
                            {
                                wrongheader = true;
                                testresult[0] = "OK";
                                testresult[1] = "Warning:" + Path.GetFileName(file) +@":Check header in .cptrace file" + " (Line " + (linecounter + 1) + @"). ";
                                break;
                            }                           
                        }                   
                        else
                        {
                            wrongheader = true;
                            testresult[0] = "OK";
                            testresult[1] = "Warning:" + Path.GetFileName(file) +@":Check header in .cptrace file" + " (Line " + (linecounter + 1) + @"). ";
                            break;
                        }
                    }
                    else
                    {
                        emptyfile = false;
                        // The comment is removed and one blank appended so that valuesregexp
                        // accepts the last number: "1 0 2.5" becomes "1 0 2.5 ".
                        string line1 = line.Trim().Split('#')[0].Trim() + " ";
                        int[] gn = CoreValueRexp.GetGroupNumbers();
                        if (Regex.Matches(line1, valuesregexp).Count == 1)
                        {
                            foreach (Match m in Regex.Matches(line1, valuesregexp))
                            {
                                if (m.Success)
                                {
                                    foreach (Match m2 in Regex.Matches(line1, lvaluesregexp))
                                    {
                                        foreach (int i in gn)
                                        {
                                            string groupName = CoreValueRexp.GroupNameFromNumber(i);
                                            if (groupName == "values" && m2.Groups[i].Value != "")
                                            {
                                                values.Add(m2.Groups[i].Value);
                                                LNumberofValues += 1;
                                            }
                                        }
                                    }
                                    LNumberofValues_List.Add(LNumberofValues);
                                    // Each data line must hold NoF × NoV numbers, e.g. 6 for NoF 2
                                    // and NoV 3; any other count ends reading with a syntax
                                    // warning.
                                    if (NoF * NoV != (LNumberofValues))
                                    {
                                        wrongheader = true;
                                        testresult[0] = "OK";
                                        testresult[1] = "Warning:" + Path.GetFileName(file) +@":Check syntax in .cptrace file" + " (Line " + (linecounter + 1) + @"). ";
                                        break;
                                    }
                                    LNumberofValues = 0;
                                }
                                else
                                {
                                    wrongheader = true;
                                    testresult[0] = "OK";
                                    testresult[1] = "Warning:" + Path.GetFileName(file) +@":Check syntax in .cptrace file" + " (Line " + (linecounter + 1) + @"). ";
                                    break;
                                }
                            }
                        }
                        else
                        {
                            wrongheader = true;
                            testresult[0] = "OK";
                            testresult[1] = "Warning:" + Path.GetFileName(file) +@":Check syntax in .cptrace file" + " (Line " + (linecounter + 1) + @"). ";
                            break;
                        }
                    }

                    // Column counting runs only after a header has been parsed and while no
                    // problem has been found; header lines arrive here with an empty values list
                    // and change nothing.
                    if (emptydutcore && !wrongheader)
                    {
                        // The first counted line sets each column to 1 or 0, and later lines add 1
                        // for each nonzero value: columns "0 3" followed by "2 4" end as 1 and 2.
                        if (countnonzerovalues.Count == 0)
                        {                                                                
                            if (values.Count>0)
                            {
                                foreach (var item in values)
                                {
                                    if (float.Parse(item, CultureInfo.InvariantCulture.NumberFormat) == 0)
                                    {
                                        countnonzerovalues.Add(0);
                                    }
                                    else
                                    {
                                        countnonzerovalues.Add(1);
                                    }
                                }
                            }
                        }
                        else
                        {   
                            if (values.Count > 0)
                            {
                                for (int i = 0; i < values.Count; i++)
                                {
                                    if (float.Parse(values[i], CultureInfo.InvariantCulture.NumberFormat) != 0)
                                    {
                                        countnonzerovalues[i] += 1;
                                    }
                                }                                    
                            }
                        }                            
                    }
                    // values holds the numbers of one line at a time.
                    values.Clear();
                    linecounter += 1;
                }
                else
                {
                    linecounter += 1;
                }
            }
            if (!wrongheader)
            {
                // More than one distinct timescale number or unit among this file's headers gives
                // a warning, and the time comparison is then skipped.
                if (TimescaleList.Distinct().Count() > 1 || UnitsList.Distinct().Count() > 1)
                {
                    testresult[0] = "OK";
                    testresult[1] = "Warning:timescale in .cptrace files:They should have the same timescale. ";
                }

                else
                {
                    // Compares each column's test time t with its active vectors n and the
                    // timescale T, warning when t - n × T - T exceeds T, that is when t exceeds n
                    // × T by more than 2T. With T 10 and n 3, t 55 gives 55 - 30 - 10 = 15 > 10
                    // and warns, while t 45 gives 5 and passes. A zero time, or a time shorter
                    // than the trace, is never flagged.
                    for (int i = 0; i < countnonzerovalues.Count; i++)
                    {
                        if (float.Parse(testtime[i], CultureInfo.InvariantCulture.NumberFormat) != 0 && (float.Parse(testtime[i], CultureInfo.InvariantCulture.NumberFormat) -(countnonzerovalues[i] * Timescale)) - Timescale > Timescale)
                        {
                            testresult[0] = "OK";
                            testresult[1] = "Warning:"+Path.GetFileName(file) + ":Check timescale and number of power vectors in .cptrace file." +
                                " The product timescale*NoPowerVectors does not seem to fit to core test time. ";
                        }
                    }
                }
            }
            // A file without any data line gets this warning last, so it replaces any header
            // warning found earlier.
            if (emptyfile)
            {
                testresult[0] = "OK";
                testresult[1] = "Warning:" + Path.GetFileName(file) + ":File hasn't values. ";
            }
            return testresult;
        }

        /// <summary>
        /// Checks the TAM file and writes the outcome into scr.TAMMESSAGES. A missing required
        /// parameter or a failed value check gives element 0 "FAIL" and an "Error:" text. When only
        /// BUS_LINES or WRAPPER is missing, element 1 gets a "Warning:" text; otherwise the
        /// messages are left as they were. Nothing is read unless scr.ICVF[0] and scr.ICVF[1] are
        /// both nonzero, and scr.ICVF[1] serves as the C count for BUS_ASSIGN and WRAPPER.
        /// </summary>
        public void checkTAMSyntax(string TAMFile, string SOCName)
        {   
            string[] testresult2 = new string[3];
            List<string> textresult = new List<string>();
            List<string> TAM_File = new List<string>();
            string[] CheckTAMUnitsResults = new string[3];
            // All five parameters the file may define; the two lists below split them into those
            // whose absence is an error (the first three) and those whose absence only gives a
            // warning.
            List<string> TAMparameters = new List<string>() { "MAX_ATE_F", "BUS","BUS_ASSIGN","BUS_LINES","WRAPPER"};
            List<string> TAMSOCparameter = new List<string>() { "MAX_ATE_F", "BUS", "BUS_ASSIGN" };
            List<string> TAMDUTparameter = new List<string>() { "BUS_LINES", "WRAPPER" };
            // Bus count taken from the BUS line; it stays 0 without a BUS line, and BUS_ASSIGN is
            // then checked against a B count of 0.
            int NBUS = 0;
            // Set on every call; only the warning path for a missing BUS_LINES or WRAPPER clears
            // it again.
            scr.FLAGENABLED[13] = true;

            List<string> missingparameter = new List<string>();
            List<string> missingparameterSoC = new List<string>();

            //if the TAM is checked, we test the info in the file
            if (scr.ICVF[1] != 0 && scr.ICVF[0] != 0)
            {
                // The fixed slot order puts BUS before BUS_ASSIGN, so NBUS is known when
                // BUS_ASSIGN is checked, whatever the order of lines in the file.
                string[] TAMFileOrdered = OrderTAMSyntax(TAMFile);
                for (int i = 0; i < TAMFileOrdered.Length; i++)
                {
                    // Empty slots are skipped, so absent parameters never reach TAM_File and show
                    // up in the missing-parameter lists.
                    if (TAMFileOrdered[i].Length != 0 && !TAMFileOrdered[i].StartsWith("#",StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Text after '#' is dropped and the rest split on ':', so
                        // "MAX_ATE_F:100:unit" gives the name, the value and the unit.
                        string[] TAMFileLine = TAMFileOrdered[i].Split('#')[0].Trim().Split(':');
                        if (TAMFileLine.Length >= 2)
                        {
                            //MAX_ATE_F
                            if (TAMFileLine[0] == "MAX_ATE_F")
                            {   
                                TAM_File.Add(TAMFileLine[0]);
                                // MAX_ATE_F needs exactly three parts, and a missing unit or an
                                // extra colon gives the unit error text. The value is checked
                                // either way, and its error is listed before the unit error.
                                if (TAMFileLine.Length == 3)
                                {
                                    CheckTAMUnitsResults = checkUnitsSyntax(TAMFileLine[2], "MAX_ATE_F",16);
                                }
                                else
                                {
                                    CheckTAMUnitsResults[0] = "Fail";
                                    CheckTAMUnitsResults[1] = "Check MAX_ATE_F unit dimension. Wrong syntax or it is missing.";
                                }
                                //We test the "value" of the parameter (simple.value--> only a value)
                                testresult2 = checkSoCSimpleValueSyntax(TAMFileLine[1], "MAX_ATE_F");
                                //we store the errors possibly printed
                                if (testresult2[0] != "OK")
                                {
                                    textresult.Add(testresult2[1]);
                                }
                                if (CheckTAMUnitsResults[0] != "OK")
                                {
                                    textresult.Add(CheckTAMUnitsResults[1]);
                                }
                            }
                            //BUS
                            if (TAMFileLine[0] == "BUS")
                            {
                                TAM_File.Add(TAMFileLine[0]);
                                // The BUS value is checked as a simple B vector. Element 2 of the
                                // result is parsed as the bus count, and int.Parse throws if it is
                                // not an integer.
                                testresult2 = checkSoCSimpleVectorSyntax(TAMFileLine[1], "B", "BUS");
                                NBUS = int.Parse(testresult2[2], CultureInfo.InvariantCulture.NumberFormat);
                                if (testresult2[0] != "OK")
                                {
                                    textresult.Add(testresult2[1]);
                                }
                            }
                            //BUS_ASSIGN
                            if (TAMFileLine[0] == "BUS_ASSIGN")
                            {
                                TAM_File.Add(TAMFileLine[0]);
                                // The C count is scr.ICVF[1] and the B count is the NBUS read from
                                // the BUS line; all three check flags are set.
                                string[] symbol2 = { "C", scr.ICVF[1].ToString(CultureInfo.InvariantCulture.NumberFormat) };
                                string[] symbol3f = { "B", NBUS.ToString(CultureInfo.InvariantCulture.NumberFormat) };
                                testresult2 = checkSoCSimpleVectorWithValueSyntax(TAMFileLine[1], symbol2, symbol3f, "BUS_ASSIGN",true,true,true,SOCName);
                                if(testresult2[0] != "OK")
                                {
                                    textresult.Add(testresult2[1]);
                                }
                            }
                            //BUS_LINES
                            if (TAMFileLine[0] == "BUS_LINES")
                            {
                                TAM_File.Add(TAMFileLine[0]);
                                testresult2 = checkSoCSimpleValueSyntax(TAMFileLine[1], "BUS_LINES");
                                if (testresult2[0] != "OK")
                                {
                                    textresult.Add(testresult2[1]);
                                }
                            }
                            //WRAPPER
                            if (TAMFileLine[0] == "WRAPPER")
                            {
                                TAM_File.Add(TAMFileLine[0]);
                                string[] symbol4 = { "C", scr.ICVF[1].ToString(CultureInfo.InvariantCulture.NumberFormat) };
                                // WRAPPER reuses the C count but passes "0" as the W count and
                                // turns off the second check flag.
                                string[] symbol5 = { "W", "0" };
                                testresult2 = checkSoCSimpleVectorWithValueSyntax(TAMFileLine[1], symbol4, symbol5, "WRAPPER", true,false, true,SOCName);
                                if(testresult2[0] != "OK")
                                {
                                    textresult.Add(testresult2[1]);
                                }
                            }
                        }
                        else
                        {
                            testresult2[0] = "Fail";
                            testresult2[1] = "Check Parameters. Wrong syntax or some value is missing.";
                        }
                    }
                }
                
                // we check which parameters are missing in the TAM compared to the mandatory

                List<string> missingpar2 = TAMparameters.Except(TAM_File).ToList();

                // Splits the absent names: missingparameter collects MAX_ATE_F, BUS or BUS_ASSIGN,
                // and missingparameterSoC collects BUS_LINES or WRAPPER.
                missingparameter = missingpar2.Intersect(TAMSOCparameter).ToList();
                missingparameterSoC = missingpar2.Intersect(TAMDUTparameter).ToList();

                // A missing required parameter or any collected value error takes the error path
                // and ends the method; a missing BUS_LINES or WRAPPER is reported only when
                // neither occurred.
                if (missingparameter.Count > 0 || textresult.Count > 0)
                {
                    // A new array: two fixed slots followed by one slot per collected error text,
                    // in the order the lines were checked.
                    scr.TAMMESSAGES = new string[textresult.Count + 2];
                    scr.TAMMESSAGES[0] = "FAIL";
                    scr.TAMMESSAGES[1] = "Error:";
                    
                    // Names are joined with ", " and the last one ends the sentence: missing BUS
                    // and BUS_ASSIGN give "Error:BUS, BUS_ASSIGN should incorporated in TAM
                    // description. Check file (.tam). ".
                    if (missingparameter.Count > 0)
                    {
                        for (int j = 0; j < missingparameter.Count; j++)
                        {
                            if ((missingparameter.Count - 1) == j)
                                scr.TAMMESSAGES[1] += missingparameter[j] + @" should incorporated in TAM description. Check file (.tam). ";
                            else
                                scr.TAMMESSAGES[1] += missingparameter[j] + @", ";
                        }
                    }
                    
                    if (textresult.Count > 0)
                    {
                        // Only a summary goes into element 1; the texts themselves fill the slots
                        // from index 2.
                        scr.TAMMESSAGES[1] += "There are Vector errors.";
                        for (int k = 0; k < textresult.Count; k++)
                        {
                            scr.TAMMESSAGES[2 + k] = textresult[k];
                        }                        
                    }
                    return;
                }
                else if (missingparameterSoC.Count > 0)
                {                    
                    // Writes into the existing scr.TAMMESSAGES without reallocating it, leaving
                    // element 0 as it was.
                    scr.TAMMESSAGES[1] = "Warning:";
                    for (int j = 0; j < missingparameterSoC.Count; j++)
                    {
                        if (missingparameterSoC[j] == "BUS_LINES" || missingparameterSoC[j] == "WRAPPER")
                        {
                            // Both names map to the same text and the same flags, so with both
                            // missing the message reads "Warning:Wrapper Impact switch, Wrapper
                            // Impact switch will be disabled. Check Configuration Tab."
                            missingparameterSoC[j] = "Wrapper Impact switch";
                            scr.FLAGCHECKED[7] = false;
                            scr.FLAGENABLED[13] = false;
                        }
                        if ((missingparameterSoC.Count - 1) == j)                        
                            scr.TAMMESSAGES[1] += missingparameterSoC[j] + @" will be disabled. Check Configuration Tab.";                        
                        else
                            scr.TAMMESSAGES[1] += missingparameterSoC[j] + @", ";                        
                    }  
                    return;

                }
            }
            else
            {
                // Also writes into the existing array, without reading the file.
                scr.TAMMESSAGES[0] = "FAIL";
                scr.TAMMESSAGES[1]="Error:Please select DUT for TAM" ;
            }
        }

        //this function orders the TAM input file.
        //It returns a vector with an empty string if there is no 
        //line with the input or the string line if it exists
        private string[] OrderTAMSyntax(string TAMFile)
        {
            // Five slots in the fixed order MAX_ATE_F, BUS, BUS_ASSIGN, BUS_LINES, WRAPPER; each
            // starts empty so that an absent parameter stays an empty string.
            string[] textresult = new string[5];
            for (int i = 0; i < textresult.Length; i++)
            {
                textresult[i] = "";
            }
            //this returns all the lines of the file  
            string[] TAMLines = File.ReadAllLines(TAMFile);
            for (int i = 0; i < TAMLines.Length; i++)
            {
                // Only lines that are exactly empty or start with '#' are skipped here; other
                // lines that match no name are simply ignored.
                if (TAMLines[i] != "" && !TAMLines[i].StartsWith("#"))
                {
                    // The name must equal the text before the first ':' exactly, so
                    // "BUS_ASSIGN:..." never fills the BUS slot and "BUS :..." fills none. A later
                    // line with the same name overwrites an earlier one.
                    string[] testresult2 = TAMLines[i].Split(':');
                    if (testresult2[0] == "MAX_ATE_F")
                    {
                        textresult[0] = TAMLines[i];
                    }
                    if (testresult2[0] == "BUS")
                    {
                        textresult[1] = TAMLines[i];
                    }
                    if (testresult2[0] == "BUS_ASSIGN")
                    {
                        textresult[2] = TAMLines[i];
                    }
                    if (testresult2[0] == "BUS_LINES")
                    {
                        textresult[3] = TAMLines[i];
                    }
                    if (testresult2[0] == "WRAPPER")
                    {
                        textresult[4] = TAMLines[i];
                    }
                    
                }
            }
            // Lines are returned whole, comments included; the caller strips them.
            return textresult;
        }        
    }    
}
