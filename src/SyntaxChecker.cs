/*
 * Checks the syntax of an .init2D SoC description and writes a pass, warning or error summary into
 * the shared SyntaxCheckerResults object. OrderInit2DSyntax first rearranges the file into fixed
 * slots: every Island line first, then one slot each for V_LEVEL, V_ASSIGN, MAX_ATE_F, TDM_FQ,
 * BUS_LINES_No, MAX_TAM_BUS_No and P_ISLAND. checkInit2DSyntax then splits each line on ':' and
 * sends the value and unit parts to regex checkers. Each checker returns a three-element array of
 * status, message and value count. Some checkers also store parsed frequencies, ATE frequency,
 * core names or their units on scr, and later checks read values produced by earlier ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.IO;
using System.Globalization;

namespace TDMSLibrary2DSoC
{
    public partial class SyntaxChecker
    {
        /// <summary>
        /// Holds all results, both the messages and the parsed values (CHECKFQ, CHECKATEF,
        /// DUTCOREFILES, CPTRACEFILESEXIST), so they build up across calls on the same instance.
        /// </summary>
        SyntaxCheckerResults scr = new SyntaxCheckerResults();
        /// <summary>
        /// Supplies the abbreviation-to-unit table that checkUnitsSyntax uses to compare a unit's
        /// hashCode with the code the caller expects.
        /// </summary>
        GetMetricUnit mu = new GetMetricUnit();
        public SyntaxChecker()
        {
            // Replaces the instance made by the field initializer, so each new checker starts from
            // a freshly built results object.
            SCResults = new SyntaxCheckerResults();
        }
        /// <summary>
        /// Exposes the same object as scr, so setting this property redirects where every later
        /// check writes.
        /// </summary>
        public SyntaxCheckerResults SCResults
        {
            get
            {
                    return scr;
            }
            set
            {
                scr = value;
            }
        }
        /// <summary>
        /// Check the syntax of an .init2D file.
        /// </summary>
        /// <param name="Init2DFile">The full path of the .init2D file.</param>
        public void checkInit2DSyntax(string Init2DFile, string SOCName)
        {
            /*Initialize messages object*/
            scr.INITMESSAGES = new string[] { Path.GetFileNameWithoutExtension(Init2DFile) + ":OK", "Proceed:Syntax OK." };
            string[] results = new string[3];
            string[] results2 = new string[3];

            /*Initialize syntaxErrorMessages*/
            List<string> syntaxErrorMessages = new List<string>();
            List<string> infos = new List<string>();

            /*Initialize parameterList*/
            List<string> parameterList = new List<string>
            {
                "Island", "V_LEVEL", "V_ASSIGN", "MAX_ATE_F", "TDM_FQ", "BUS_LINES_No", "MAX_TAM_BUS_No", "P_ISLAND"
            };

            /*Initialize Mandatory Parameter List*/
            List<string> mainParameterList = new List<string>
            {
                "Island", "V_LEVEL", "V_ASSIGN", "MAX_ATE_F", "TDM_FQ", "BUS_LINES_No", "MAX_TAM_BUS_No"
            };

            /*Initialize Optional Parameter List*/
            List<string> optParameterList = new List<string>
            {
                "P_ISLAND"
            };

            // Island count comes from the slot layout, and priFQnum carries the number of V_LEVEL
            // values forward to the V_ASSIGN check.
            int numIslands = 0;
            int priFQnum = 0;
            List<string> fileParameterList = new List<string>();
            List<string> missingParameterList = new List<string>();
            List<string> missingOptParameterList = new List<string>();
            // Ensures "Island" goes into fileParameterList once, however many island lines there
            // are.
            bool topProccessed = false;


            /*Change order of input file content for synchronization*/
            string[] input = OrderInit2DSyntax(Init2DFile);
            // OrderInit2DSyntax always returns the island lines plus exactly seven parameter
            // slots, so the remainder is the island count. For example, 3 islands give an array of
            // 10 and numIslands = 3.
            numIslands = input.Length - 7;

            // Slots for parameters absent from the file hold "", so the test below skips them and
            // they show up later as missing.
            for (int i = 0; i < input.Length; i++)
            {
                /*Trim white spaces at the beginning and at the end of the string and remove any comments*/
                if (input[i] != "" && !input[i].StartsWith("#"))
                {
                    // Drops a trailing '#' comment, trims, and splits on ':'. For example,
                    // "V_LEVEL: [(V1) 1.2] : V # core" gives name, vector and unit parts, with the
                    // unit in parsing[2].
                    string[] parsing = input[i].Split('#')[0].Trim().Split(':');
                    // A non-empty line without ':' cannot be split into name and value, so it gets
                    // a generic parameter error instead of a parameter-specific check.
                    if (parsing.Length >= 2)
                    {
                        /*Check: Islands*/
                        if (parsing[0].StartsWith("Island"))
                        {
                            if (!topProccessed)
                            {
                                fileParameterList.Add("Island");
                                topProccessed = true;
                            }
                            // Island lines are matched by prefix, so "Island1", "Island2" and so
                            // on all reach the island value check.
                            results = checkIslandDefinitionSyntax(parsing[1], "Island");
                            if (results[0] != "OK")
                            {
                                syntaxErrorMessages.Add(results[1]);
                            }
                        }

                        /*Check: V_LEVEL*/
                        if (parsing[0] == "V_LEVEL")
                        {
                            fileParameterList.Add(parsing[0]);
                            // A unit is needed only when the line has exactly three parts. If
                            // there are two or four parts, the unit error is recorded, but the
                            // vector is still checked.
                            if (parsing.Length == 3)
                            {
                                results2 = checkUnitsSyntax(parsing[2], "V_LEVEL", 64);
                            }
                            else
                            {
                                results2[0] = "Fail";
                                results2[1] = "Check V_LEVEL unit dimension. Wrong syntax or it is missing.";
                            }
                            // V_LEVEL values are checked in a sequence: the variables must be
                            // (V1), (V2), ... in order, and each needs a plain number. The number
                            // of variables must equal the number of values, but there is no fixed
                            // count for either.
                            results = checkSoCSimpleVectorWithValueSyntax(parsing[1], new string[] { "V", "0" }, new string[] { "", "0" }, "V_LEVEL", false, false, true, SOCName);
                            // The ordering puts V_LEVEL before V_ASSIGN, so V_ASSIGN is later
                            // checked against this count of voltage levels. For example, "[(V1)
                            // 1.2 (V2) 0.9]" makes priFQnum 2.
                            priFQnum = int.Parse(results[2]);
                            if (results[0] != "OK")
                            {
                                syntaxErrorMessages.Add(results[1]);
                            }
                            if (results2[0] != "OK")
                            {
                                syntaxErrorMessages.Add(results2[1]);
                            }
                        }

                        /*Check: V_ASSIGN*/
                        if (parsing[0] == "V_ASSIGN")
                        {
                            fileParameterList.Add(parsing[0]);
                            // V_ASSIGN maps islands to voltage labels, such as "[(I1)V2 (I2)V1]".
                            // It needs exactly numIslands distinct island tags and exactly
                            // priFQnum distinct V labels.
                            results = checkSoCFreeSimpleVectorWithValueSyntax(parsing[1], new string[] { "I", numIslands.ToString() }, new string[] { "V", priFQnum.ToString() }, "V_ASSIGN", true, true, true);
                            if (results[0] != "OK")
                            {
                                syntaxErrorMessages.Add(results[1]);
                            }
                        }

                        /*Check: MAX_ATE_F*/
                        if (parsing[0] == "MAX_ATE_F")
                        {
                            fileParameterList.Add(parsing[0]);
                            if (parsing.Length == 3)
                            {
                                // The unit check runs before the value check. checkUnitsSyntax
                                // stores the unit on CHECKATEF, and checkSoCSimpleValueSyntax then
                                // keeps that unit when it stores the number.
                                results2 = checkUnitsSyntax(parsing[2], "MAX_ATE_F", 16);
                            }
                            else
                            {
                                results2[0] = "Fail";
                                results2[1] = "Check MAX_ATE_F unit dimension. Wrong syntax or it is missing.";
                            }
                            // MAX_ATE_F must be one non-negative number with no sign or exponent,
                            // for example "100" or "2.5".
                            results = checkSoCSimpleValueSyntax(parsing[1], "MAX_ATE_F");
                            if (results[0] != "OK")
                            {
                                syntaxErrorMessages.Add(results[1]);
                            }
                            if (results2[0] != "OK")
                            {
                                syntaxErrorMessages.Add(results2[1]);
                            }
                        }

                        /*Check: TDM_FQ*/
                        if (parsing[0] == "TDM_FQ")
                        {
                            fileParameterList.Add(parsing[0]);
                            if (parsing.Length == 3)
                            {
                                // As with MAX_ATE_F, the unit is checked and stored on CHECKFQ
                                // first, so the vector check that follows copies this unit into
                                // the new SoCFQLevels.
                                results2 = checkUnitsSyntax(parsing[2], "TDM_FQ", 16);
                            }
                            else
                            {
                                results2[0] = "Fail";
                                results2[1] = "Check TDM_FQ unit dimension. Wrong syntax or it is missing.";
                            }
                            // TDM_FQ uses the same consecutive-variable rule with prefix F. On
                            // success, its values are parsed into the float array on scr.CHECKFQ.
                            results = checkSoCSimpleVectorWithValueSyntax(parsing[1], new string[] { "F", "0" }, new string[] { "", "0" }, "TDM_FQ", false, false, true, SOCName);
                            // This overwrites the V_LEVEL count, but V_ASSIGN has already been
                            // checked by then because its slot comes earlier.
                            priFQnum = int.Parse(results[2]);
                            if (results[0] != "OK")
                            {
                                syntaxErrorMessages.Add(results[1]);
                            }
                            if (results2[0] != "OK")
                            {
                                syntaxErrorMessages.Add(results2[1]);
                            }
                        }

                        /*Check: BUS_LINES_No*/
                        if (parsing[0] == "BUS_LINES_No")
                        {
                            fileParameterList.Add(parsing[0]);
                            // The bus line and bus count values only need to be a single plain
                            // number each, and they carry no unit.
                            results = checkSoCSimpleValueSyntax(parsing[1], "BUS_LINES_No");
                            if (results[0] != "OK")
                            {
                                syntaxErrorMessages.Add(results[1]);
                            }
                        }

                        /*Check: MAX_TAM_BUS_No*/
                        if (parsing[0] == "MAX_TAM_BUS_No")
                        {
                            fileParameterList.Add(parsing[0]);
                            results = checkSoCSimpleValueSyntax(parsing[1], "MAX_TAM_BUS_No");
                            if (results[0] != "OK")
                            {
                                syntaxErrorMessages.Add(results[1]);
                            }
                        }

                        /*Check: P_ISLAND*/
                        if (parsing[0] == "P_ISLAND")
                        {
                            fileParameterList.Add(parsing[0]);
                            if (parsing.Length == 3)
                            {
                                // The unit passed here must have hashCode 1, which is different
                                // from the code required for the voltage and frequency units.
                                results2 = checkUnitsSyntax(parsing[2], "P_ISLAND", 1);
                            }
                            else
                            {
                                results2[0] = "Fail";
                                results2[1] = "Check P_ISLAND unit dimension. Wrong syntax or it is missing.";
                            }
                            // With checkVar set, P_ISLAND must list exactly one consecutive
                            // (I1)..(In) entry per island defined in the file.
                            results = checkSoCSimpleVectorWithValueSyntax(parsing[1], new string[] { "I", numIslands.ToString() }, new string[] { "", "0" }, "P_ISLAND", true, false, true, SOCName);
                            if (results[0] != "OK")
                            {
                                syntaxErrorMessages.Add(results[1]);
                            }
                            if (results2[0] != "OK")
                            {
                                syntaxErrorMessages.Add(results2[1]);
                            }
                        }
                    }
                    else
                    {
                        // Message for a line that has content but no ':' separator.
                        results[0] = "Fail";
                        results[1] = "Check Parameters. Wrong syntax or some value is missing.";
                        syntaxErrorMessages.Add(results[1]);
                    }
                }
            }

            //*Check if all parameters are there.
            missingParameterList = (parameterList.Except(fileParameterList)).ToList();
            // Missing mandatory parameters turn the result into a failure; missing optional ones
            // lead to a warning further down.
            missingParameterList = missingParameterList.Intersect(mainParameterList).ToList();//Warning
            missingOptParameterList = (parameterList.Except(fileParameterList)).ToList();
            missingOptParameterList = missingOptParameterList.Intersect(optParameterList).ToList();//Info

            /*If Warnings or Errors occur then generate messages*/
            if (missingParameterList.Count > 0 || syntaxErrorMessages.Count() > 0)
            {
                // The array is sized for the file name line, one summary line, and one line per
                // syntax error message.
                scr.INITMESSAGES = new string[syntaxErrorMessages.Count() + 2];
                scr.INITMESSAGES[0] = Path.GetFileNameWithoutExtension(Init2DFile) + ":FAIL";
                scr.INITMESSAGES[1] = "Error:";
                // Missing names are joined with ", ", and only the last one gets the closing
                // sentence. For example, missing V_ASSIGN and TDM_FQ gives "Error:V_ASSIGN, TDM_FQ
                // should incorporated in SoC description. Check file (.init2D). ".
                if (missingParameterList.Count > 0)
                {
                    for (int i = 0; i < missingParameterList.Count; i++)
                    {
                        if (missingParameterList.Count - 1 == i)
                        {
                            scr.INITMESSAGES[1] += missingParameterList[i] + " should incorporated in SoC description. Check file (.init2D). ";
                        }
                        else
                        {
                            scr.INITMESSAGES[1] += missingParameterList[i] + ", ";
                        }
                    }
                }
                if (syntaxErrorMessages.Count > 0)
                {
                    scr.INITMESSAGES[1] += "There are Vector errors.";
                    for (int i = 0; i < syntaxErrorMessages.Count; i++)
                    {
                        // Syntax errors follow the summary from index 2 on, in the order the
                        // ordered lines were checked.
                        scr.INITMESSAGES[2 + i] = syntaxErrorMessages[i];
                    }
                }
            }
            else if (missingOptParameterList.Count > 0)
            {
                scr.INITMESSAGES[1] = "Warning:";
                for (int i = 0; i < missingOptParameterList.Count; i++)
                {
                    // The optional parameter's raw name is swapped for a readable label in place,
                    // before it is appended to the warning text.
                    if (missingOptParameterList[i] == "P_ISLAND")
                    {
                        missingOptParameterList.RemoveAt(i);
                        missingOptParameterList.Insert(i, "Power limit per island ");
                    }
                    if (missingOptParameterList.Count - 1 == i)
                    {
                        scr.INITMESSAGES[1] += missingOptParameterList[i] + " will not be included in SoC definition file (.soc).";
                    }
                    else
                    {
                        scr.INITMESSAGES[1] += missingOptParameterList[i] + ", ";
                    }
                }
            }
        }
        //*Re-arrange lines in .init2D file
        private string[] OrderInit2DSyntax(string Init2DFile)
        {
            // Rearranges the file's lines into the fixed layout described above. It returns the
            // original line text, so checkInit2DSyntax still strips the comments and splits each
            // line itself.
            int numIslands = 0;
            int pos = 0;
            string[] lines = File.ReadAllLines(Init2DFile);

            //*Find Number of ISlands
            for (int i = 0; i < lines.Length; i++)
            {
                // First pass: counts island lines to size the array. A line that is only a
                // comment, or empty after trimming, does not count.
                if (lines[i].Split('#')[0].Trim().Split(':')[0].StartsWith("Island"))
                {
                    numIslands++;
                }
            }

            // Seven slots follow the islands, and each slot has a fixed offset from numIslands
            // that must stay the same in both the fill loop and the caller.
            string[] temp = new string[numIslands + 7];
            for (int i = 0; i < temp.Length; i++)
            {
                // Unused slots stay empty strings, so a missing parameter never becomes a null
                // entry for the caller.
                temp[i] = "";
            }
            for (int i = 0; i < lines.Length; i++)
            {   //Filter Out Comments
                if (lines[i] != "" && !lines[i].StartsWith("#"))
                {
                    string[] parsing = lines[i].Split('#')[0].Trim().Split(':');

                    if (parsing[0].StartsWith("Island"))
                    {
                        // Islands keep their file order at indices 0..numIslands-1.
                        temp[pos] = lines[i];
                        pos++;
                    }
                    if (parsing[0] == "V_LEVEL")
                    {
                        // If a parameter appears more than once, the later line overwrites its
                        // slot, so only the last occurrence is checked.
                        temp[numIslands] = lines[i];
                    }
                    if (parsing[0] == "V_ASSIGN")
                    {
                        temp[numIslands + 1] = lines[i];
                    }
                    if (parsing[0] == "MAX_ATE_F")
                    {
                        temp[numIslands + 2] = lines[i];
                    }
                    if (parsing[0] == "TDM_FQ")
                    {
                        temp[numIslands + 3] = lines[i];
                    }
                    if (parsing[0] == "BUS_LINES_No")
                    {
                        temp[numIslands + 4] = lines[i];
                    }
                    if (parsing[0] == "MAX_TAM_BUS_No")
                    {
                        temp[numIslands + 5] = lines[i];
                    }
                    if (parsing[0] == "P_ISLAND")
                    {
                        temp[numIslands + 6] = lines[i];
                    }
                }
            }
            return temp;
        }
        /// <summary>
        ///   [Island variable - value pairs]  
        /// </summary>
        private string[] checkIslandDefinitionSyntax(string input, string group)
        {
            // Checks an island's bracketed "name number" pairs, such as "[A 1 B 2]". result[2]
            // stays "0" because no count is reported.
            string[] result = new string[3] { "OK", "Proceed:OK", "0" };
            List<string> variables = new List<string>();
            List<string> values = new List<string>();
            // Applied to the text with all spaces and tabs removed, the anchors require the whole
            // value to be brackets around repeated word-and-digits tokens. For example, "[A 1 B
            // 2]" becomes "[A1B2]".
            string regPattern1 = @"^\[(?<" + group + @">\w+\d+)*\]$";
            // Applied to the unstripped text, each pair needs whitespace between name and number.
            // "A 1 B 2" yields the pairs "A "/"1" and "B "/"2".
            string regPattern2 = @"(?<variable>\w+\s)(?<value>\d+)";
            string checkPattern = input.Trim().Replace(" ", "").Replace("\t", "").Split('#')[0];
            // Brackets are removed and tabs become spaces here, but spaces are kept, because the
            // pair pattern depends on them.
            string valuePattern = input.Replace("[", "").Replace("]", "").Replace("\t", " ").Split('#')[0];

            Regex rgx = new Regex(regPattern1);
            Regex rgx2 = new Regex(regPattern2);
            // The group numbers include group 0 (the whole match), so the loops below pick groups
            // by name, not by position.
            int[] groupNums2 = rgx2.GetGroupNumbers();

            if (Regex.Matches(checkPattern, regPattern1).Count == 1)
            { //Ensure No Input Duplication
                foreach (Match m in Regex.Matches(checkPattern, regPattern1))
                {
                    if (m.Success)
                    {
                        foreach (Match m2 in Regex.Matches(valuePattern, regPattern2))
                        {
                            foreach (int groupNum in groupNums2)
                            {
                                string str = rgx2.GroupNameFromNumber(groupNum);

                                if (str == "variable")
                                {
                                    if (m2.Groups[groupNum].Value != "")
                                    {
                                        variables.Add(m2.Groups[groupNum].Value);
                                    }
                                }
                                if (str == "value")
                                {
                                    if (m2.Groups[groupNum].Value != "")
                                    {
                                        values.Add(m2.Groups[groupNum].Value);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        result[0] = "Fail";
                        result[1] = "Check syntax in " + group + ".";
                    }
                }
                // Every name must have a number: two names with one number fails the line.
                if (variables.Count() != values.Count())
                {
                    result[0] = "Fail";
                    result[1] = "Check syntax in " + group + ".";
                }
            }
            else
            {
                result[0] = "Fail";
                result[1] = "Check syntax in " + group + ".";
            }
            return result;
        }
        /// <summary>
        /// Checks that the unit text is one of the listed abbreviations and that its hashCode
        /// equals uhashcode. For TDM_FQ and MAX_ATE_F, it also stores the unit on scr.
        /// </summary>
        private string[] checkUnitsSyntax(string input, string group, int uhashcode)
        {
            string[] result = new string[3] { "OK", "Proceed:OK", "0" };

            // Each alternative has its own anchors, so after whitespace removal the input must be
            // exactly one abbreviation. For example, "MHz" passes, but "MHz2" or "mhz" fails.
            string regPattern = @"(?<" + group + @">^m$|^cm$|^mm$|^um$|^nm$|^V$|^mV$|^uV$|^GHz$|^MHz$|^KHz$|^Hz$|^s$|^ms$|^us$|^ns$|^ps$|^KW$|^W$|^mW$|^uW$|^nW$)";
            Regex rgx = new Regex(regPattern);
            input = input.Trim().Replace(" ", "").Replace("\t", "").Split('#')[0];

            int[] groupNum = rgx.GetGroupNumbers();
            if (Regex.Matches(input, regPattern).Count != 1)
            {
                result[0] = "Fail";
                result[1] = "Check " + group + " unit definition.";
            }
            else
            {
                foreach (Match m in Regex.Matches(input, regPattern))
                {
                    foreach (int num in groupNum)
                    {
                        string str = rgx.GroupNameFromNumber(num);

                        if (str == group)
                        {
                            if (m.Groups[num].Value != "")
                            {
                                // The matched abbreviation is used directly as the key for the
                                // unit table.
                                MetricUnit mu1 = mu.unitsByAbrev[m.Groups[num].Value];
                                if (mu1.hashCode() != uhashcode)
                                {
                                    result[0] = "Fail";
                                    result[1] = "Check " + group + " unit dimension (" + m.Groups[num].Value + "?).";
                                }
                                else
                                {
                                    if (group == "TDM_FQ")
                                    {
                                        // Rebuilds the frequency levels with the new unit but the
                                        // existing frequency values. The vector check later does
                                        // the reverse and keeps this unit.
                                        scr.CHECKFQ = new SoCFQLevels(scr.CHECKFQ.SoCTDMFQ, mu1.abbrev);
                                    }
                                    if (group == "MAX_ATE_F")
                                    {
                                        scr.CHECKATEF = new ATEF(scr.CHECKATEF.F, mu1.abbrev);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Validates a single unsigned decimal. For MAX_ATE_F, it also stores the parsed number on
        /// scr.CHECKATEF, keeping the unit already there.
        /// </summary>
        private string[] checkSoCSimpleValueSyntax(string input, string group)
        {
            string[] result = new string[3] { "OK", "Proceed:OK", "0" };

            // Needs digits before any decimal point and after it: "12" and "12.5" pass, but ".5",
            // "12." and "-3" fail.
            string regPattern = @"^(?<" + group + @">\d+(\.\d+)?)$";
            Regex rgx = new Regex(regPattern);
            input = input.Trim().Replace(" ", "").Replace("\t", "").Split('#')[0];
            MatchCollection matches = Regex.Matches(input, regPattern);
            if (matches.Count != 1)
            {
                result[0] = "Fail";
                result[1] = "Check syntax in " + group + ".";
            }
            if (group == "MAX_ATE_F")
            {
                if (result[0] != "Fail")
                {
                    // Invariant culture makes '.' the decimal separator whatever the machine's
                    // locale is.
                    scr.CHECKATEF = new ATEF(double.Parse(matches[0].Value, (CultureInfo.InvariantCulture.NumberFormat)), scr.CHECKATEF.Unit);
                }
            }
            return result;
        }
        /// <summary>
        /// Validates "[(X1)v1 (X2)v2 ...]" vectors whose variables must be numbered 1, 2, 3... in
        /// order. symbol1 holds the variable prefix and expected count, symbol2 holds the value
        /// prefix and expected distinct count, and the three flags choose which counts are
        /// enforced. On success, result[2] is the number of values.
        /// </summary>
        private string[] checkSoCSimpleVectorWithValueSyntax(string input, string[] symbol1, string[] symbol2, string group, bool checkVar, bool checkVal, bool checkEquality, string SOCName)
        {
            string[] result = new string[3] { "OK", "Proceed:OK", "0" };
            // relVar is the next expected variable index, so after the loop relVar - 1 is the
            // number of variables seen.
            int relVar = 1;
            string regPattern1 = "";
            string regPattern2 = "";
            List<string> relVal = new List<string>();
            if (group == "CORETYPE")
            {
                // For CORETYPE, the values are word names (core file names); every other group
                // needs numeric values.
                regPattern1 = @"^(\[){1}(?<" + group + @">\(" + symbol1[0] + @"\d+\)" + symbol2[0] + @"\w+)*(\]){1}$";
                regPattern2 = @"(?<variable>\(" + symbol1[0] + @"\d+\))(?<value>" + symbol2[0] + @"\w+)";
            }
            else
            {
                // The * allows zero pairs, so "[]" passes this step and is rejected only later by
                // the spacing check.
                regPattern1 = @"^(\[){1}(?<" + group + @">\(" + symbol1[0] + @"\d+\)" + symbol2[0] + @"\d+(\.\d+)?)*(\]){1}$";
                regPattern2 = @"(?<variable>\(" + symbol1[0] + @"\d+\))(?<value>" + symbol2[0] + @"\d+(\.\d+)?)";
            }
            string checkPattern = input.Trim().Replace(" ", "").Replace("\t", "").Split('#')[0];
            string valuePattern = checkPattern.Replace("[", "").Replace("]", "");

            Regex rgx = new Regex(regPattern1);
            Regex rgx2 = new Regex(regPattern2);
            int[] groupNums2 = rgx2.GetGroupNumbers();

            if (Regex.Matches(checkPattern, regPattern1).Count == 1)
            { //Ensure No Input Duplication
                foreach (Match m in Regex.Matches(checkPattern, regPattern1))
                {
                    if (m.Success)
                    {
                        foreach (Match m2 in Regex.Matches(valuePattern, regPattern2))
                        {
                            foreach (int groupNum in groupNums2)
                            {
                                string str = rgx2.GroupNameFromNumber(groupNum);

                                if (str == "variable")
                                {
                                    if (m2.Groups[groupNum].Value != "")
                                    {
                                        // Variables must count up from 1. For example,
                                        // "(V1)..(V3)" passes, but "(V1)(V3)" fails at the second
                                        // one.
                                        if (m2.Groups[groupNum].Value != "(" + symbol1[0] + relVar + ")")
                                        {
                                            result[0] = "Fail";
                                            result[1] = "Check syntax in " + group + ".";
                                            // This break only leaves the group loop; the check
                                            // just after it also ends the loop over pairs.
                                            break;
                                        }
                                        relVar++;
                                    }
                                }
                                if (str == "value")
                                {
                                    if (m2.Groups[groupNum].Value != "")
                                    {
                                        relVal.Add(m2.Groups[groupNum].Value);
                                    }
                                }
                            }
                            if (result[0] != "OK")
                            {
                                break;
                            }
                        }
                        if (result[0] == "OK")
                        {
                            // These breaks leave the outer match loop, so only the first failing
                            // count check sets the message.
                            if (checkEquality && (relVar - 1) != relVal.Count())
                            {
                                result[0] = "Fail";
                                result[1] = "Check syntax in " + group + ". Inconcistency in " + symbol1[0] + ".";
                                break;
                            }
                            // For P_ISLAND, symbol1[1] is the island count, so 3 islands need
                            // exactly (I1), (I2), (I3).
                            if (checkVar && (relVar - 1) != int.Parse(symbol1[1]))
                            {
                                result[0] = "Fail";
                                result[1] = "Check syntax in " + group + ". Inconcistency in " + symbol1[0] + ".";
                                break;
                            }
                            // Counts distinct values, so repeated values count once.
                            if (checkVal && relVal.Distinct().Count() != int.Parse(symbol2[1]))
                            {
                                result[0] = "Fail";
                                result[1] = "Check syntax in " + group + ". Inconcistency in " + symbol2[0] + ".";
                                break;
                            }
                        }
                        if (result[0] == "OK")
                        {
                            result[2] = relVal.Count().ToString();
                            if (group == "CORETYPE")
                            {
                                String miss = "";
                                // Stores every core name, repeats included, but the file check
                                // below tests each distinct name only once.
                                scr.DUTCOREFILES = relVal;
                                foreach (String file in relVal.Distinct().ToList())
                                {
                                    // Each core needs "<name>.cptrace" in the same folder as the
                                    // SOCName file.
                                    if (!File.Exists(Path.Combine(Path.GetDirectoryName(SOCName), file + ".cptrace")))
                                    {
                                        scr.CPTRACEFILESEXIST = false;
                                        if (miss == "")
                                        {
                                            miss = file;
                                        }
                                        else
                                        {
                                            miss = miss + ", " + file;
                                        }
                                    }
                                }
                                // Missing trace files do not fail the check: the status stays OK
                                // and the message lists the missing names after "Warning:".
                                if (!scr.CPTRACEFILESEXIST)
                                {
                                    result[0] = "OK";
                                    result[1] = "Warning:" + miss;
                                }
                            }
                            else if (group == "TDM_FQ")
                            {
                                float[] TMDFQ = new float[relVal.Count()];
                                for (int i = 0; i < TMDFQ.Length; i++)
                                {
                                    TMDFQ[i] = float.Parse(relVal[i], CultureInfo.InvariantCulture.NumberFormat);
                                }
                                // The frequency values replace the old ones, and the unit already
                                // stored by checkUnitsSyntax is kept.
                                scr.CHECKFQ = new SoCFQLevels(TMDFQ, SCResults.CHECKFQ.Unit);
                            }
                        }
                    }
                    else
                    {
                        result[0] = "Fail";
                        result[1] = "Check syntax in " + group + ".";
                        break;
                    }
                }
            }
            else
            {
                result[0] = "Fail";
                result[1] = "Check syntax in " + group + ".";
            }
            // Runs on the original unstripped input. Tabs become spaces and the text is split on
            // single spaces, so each variable and its value must be separated by exactly one
            // space.
            if (result[0] == "OK") // Check spaces between values
            {
                string verticalValues = input.Split('[')[1].Split(']')[0].Trim().Replace("\t", " ");
                string[] checkspace = verticalValues.Split(' ');
                // Each pair must give exactly two tokens. "[(V1) 1.2 (V2) 0.9]" gives 4 tokens for
                // 2 values and passes; "[(V1)1.2 (V2)0.9]" gives 2 and fails; "[]" gives 1 token
                // against 0 values and fails.
                if (checkspace.Length == 2 * relVal.Count())
                {
                    List<string> vars = new List<string>();
                    for (int i = 0; i < checkspace.Length; i++)
                    {
                        // Tokens without the variable prefix are treated as values, and each must
                        // be one of the values parsed by the regex.
                        if (!checkspace[i].Contains(symbol1[0]) && checkspace[i] != "")
                        {
                            vars.Add(checkspace[i]);
                        }
                    }
                    if (vars.Except(relVal).Count() > 0)
                    {
                        result[0] = "Fail";
                        result[1] = "Check spaces between values in " + group + ".";
                    }
                }
                else
                {
                    result[0] = "Fail";
                    result[1] = "Check spaces between values in " + group + ".";
                }
            }
            return result;
        }
        /// <summary>
        /// Like the consecutive-vector check, but the variables may be in any order and may repeat.
        /// Counts use distinct variables and distinct values, and there is no check of the spacing
        /// between tokens.
        /// </summary>
        private string[] checkSoCFreeSimpleVectorWithValueSyntax(string input, string[] symbol1, string[] symbol2, string group, bool checkVar, bool checkVal, bool checkEquality)
        {
            string[] result = new string[3] { "OK", "Proceed:OK", "0" };
            List<string> relVar = new List<string>();
            List<string> relVal = new List<string>();
            // A value prefix such as "V" turns the values into labels like "V1" or "V2.5" instead
            // of bare numbers.
            string regPattern1 = @"^(\[){1}(?<" + group + @">\(" + symbol1[0] + @"\d+\)" + symbol2[0] + @"\d+(\.\d+)?)*(\]){1}$";
            string regPattern2 = @"(?<variable>\(" + symbol1[0] + @"\d+\))(?<value>" + symbol2[0] + @"\d+(\.\d+)?)";
            string checkPattern = input.Trim().Replace(" ", "").Replace("\t", "").Split('#')[0];
            string valuePattern = checkPattern.Replace("[", "").Replace("]", "");

            Regex rgx = new Regex(regPattern1);
            Regex rgx2 = new Regex(regPattern2);
            int[] groupNums2 = rgx2.GetGroupNumbers();

            if (Regex.Matches(checkPattern, regPattern1).Count == 1)
            {//Ensure No Input Duplication
                foreach (Match m in Regex.Matches(checkPattern, regPattern1))
                {
                    if (m.Success)
                    {
                        foreach (Match m2 in Regex.Matches(valuePattern, regPattern2))
                        {
                            foreach (int groupNum in groupNums2)
                            {
                                string str = rgx2.GroupNameFromNumber(groupNum);

                                if (str == "variable")
                                {
                                    if (m2.Groups[groupNum].Value != "")
                                    {
                                        relVar.Add(m2.Groups[groupNum].Value);
                                    }
                                }
                                if (str == "value")
                                {
                                    if (m2.Groups[groupNum].Value != "")
                                    {
                                        relVal.Add(m2.Groups[groupNum].Value);
                                    }
                                }
                            }
                            if (result[0] != "OK")
                            {
                                break;
                            }
                        }
                        if (result[0] == "OK")
                        {
                            // With checkEquality, every variable needs its own value. Because each
                            // regex match captures one variable and one value, the two counts move
                            // together.
                            if (checkEquality && (relVar.Count()) != relVal.Count())
                            {
                                result[0] = "Fail";
                                result[1] = "Check syntax in " + group + ". Inconcistency in " + symbol1[0] + ".";
                                break;
                            }
                            // Distinct counting allows repeats. For example, with 2 islands,
                            // "[(I1)V1 (I2)V2 (I1)V1]" still counts 2 islands.
                            if (checkVar && relVar.Distinct().Count() != int.Parse(symbol1[1]))
                            {
                                result[0] = "Fail";
                                result[1] = "Check syntax in " + group + ". Inconcistency in " + symbol1[0] + ".";
                                break;
                            }
                            // For V_ASSIGN, the number of distinct labels must equal the V_LEVEL
                            // count. For example, with 2 levels, using only V1 fails.
                            if (checkVal && relVal.Distinct().Count() != int.Parse(symbol2[1]))
                            {
                                result[0] = "Fail";
                                result[1] = "Check syntax in " + group + ". Inconcistency in " + symbol2[0] + ".";
                                break;
                            }
                        }
                        if (result[0] == "OK")
                        {
                            // Reports the total number of values, repeats included.
                            result[2] = relVal.Count().ToString();
                        }
                    }
                    else
                    {
                        result[0] = "Fail";
                        result[1] = "Check syntax in " + group + ".";
                        break;
                    }
                }
            }
            else
            {
                result[0] = "Fail";
                result[1] = "Check syntax in " + group + ".";
            }
            return result;
        }
    }
}
