/*
 * Validates a core data (.cdf) file group by group and reports the outcome in
 * scr.COREDATAMESSAGES. OrderCoreDataFileSyntax first reads the file into ten fixed slots, one per
 * known group. checkCoreDataFileSyntax then splits each line into name, value text and unit text,
 * and sends the value to a per-group checker. Each checker returns an array holding a status of OK
 * or Fail, a message and a count. The counts from FQ and V_LEVEL become the expected index limits
 * for the tables that follow, so the fixed slot order matters. handlecptrace is separate: it reads
 * a space-separated numeric text file, rescales its values and writes a tab-separated copy beside
 * it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace TDMSLibrary2DSoC
{
    public partial class SyntaxChecker
    {
        /// <summary>
        /// Index 0 of the result is the file name plus :OK or :FAIL, and index 1 starts with
        /// Proceed:, Error: or Warning:. On failure, indices 2 onward hold one message per failed
        /// check. Any check error or missing mandatory group gives FAIL. When only optional groups
        /// are missing, the result stays OK with a warning. SOCName is only passed through to the
        /// simple-vector checker.
        /// </summary>
        public void checkCoreDataFileSyntax(string CDFFile, string SOCName)
        {
            // This default verdict stays unless something is found, and the warning branch edits
            // this same array in place.
            scr.COREDATAMESSAGES = new string[] { Path.GetFileNameWithoutExtension(CDFFile) + ":OK", "Proceed:Syntax OK." };
            // EFL holds a group's value result and EFL1 its unit result. Both are reused from
            // group to group, so a missing unit writes Fail into whatever array EFL1 currently
            // refers to.
            string[] EFL = new string[3];
            string[] EFL1 = new string[3];
            List<string> error_list = new List<string>();
            List<string> subgroups_list = new List<string>();
            List<string> all_requested_groups = new List<string> {
                "REF_TECH", "GEOMETRY", "FQ", "V_LEVEL", "TI_TIME", "SR_TIME", "P_CORE", "SP_CORE", "CORE_WRAPPER_PP", "FACTOR" };
            // Only a missing mandatory group turns the verdict into FAIL. A missing optional group
            // only adds to the warning.
            List<string> mandatory_groups = new List<string> { "GEOMETRY", "FQ", "V_LEVEL", "TI_TIME" };
            List<string> optional_groups = new List<string> { "REF_TECH", "SR_TIME", "P_CORE", "SP_CORE", "CORE_WRAPPER_PP", "FACTOR" };
            // FQMax and VMax stay 0 when FQ or V_LEVEL is absent. The later table groups use them
            // as the expected number of F and V indices.
            int FQMax = 0;
            int VMax = 0;
            List<string> Missing_Mandatory_Groups = new List<string>();
            List<string> Missing_Optional_Groups = new List<string>();
            // The lines arrive in the fixed order REF_TECH, GEOMETRY, FQ, V_LEVEL, TI_TIME,
            // SR_TIME, P_CORE, SP_CORE, CORE_WRAPPER_PP, FACTOR, with an empty string for each
            // absent group. FQMax and VMax are therefore set before TI_TIME and later groups read
            // them, whatever order the file uses.
            string[] LinesInFile = OrderCoreDataFileSyntax(CDFFile);
            for (int i = 0; i < LinesInFile.Length; i++)
            {
                // Skips the empty slots left for absent groups.
                if (LinesInFile[i].Length > 0 && !LinesInFile[i].StartsWith("#", StringComparison.InvariantCultureIgnoreCase))
                {
                    // A trailing # comment is cut off before the split, so FQ:[...]:unit # note
                    // gives name, value and unit. Extra colons give more than three parts, and the
                    // unit check then fails because the length is not 3.
                    string[] ParameterValue = LinesInFile[i].Split('#')[0].Trim().Split(':');
                    if (ParameterValue.Length >= 2)
                    {
                        // REF_TECH is matched by prefix and ignoring case, unlike the other
                        // groups. OrderCoreDataFileSyntax, however, only keeps lines whose name is
                        // exactly REF_TECH.
                        if (ParameterValue[0].StartsWith("REF_TECH", StringComparison.InvariantCultureIgnoreCase))
                        {
                            subgroups_list.Add(ParameterValue[0]);
                            EFL = checkIslandDefinitionSyntax(ParameterValue[1], "REF_TECH");
                            // A unit part is required. With only a name and a value, the unit
                            // result is forced to Fail with a group-specific message.
                            if (ParameterValue.Length == 3)
                            {
                                EFL1 = checkUnitsSyntax(ParameterValue[2], "REF_TECH", 0b100000000);
                            }
                            else
                            {
                                EFL1[0] = "Fail";
                                EFL1[1] = "Check REF_TECH unit dimension. Wrong syntax or it is missing.";
                            }
                            if (EFL[0] != "OK")
                            {
                                error_list.Add(EFL[1]);
                            }
                            if (EFL1[0] != "OK")
                            {
                                error_list.Add(EFL1[1]);
                            }
                        }
                        if (ParameterValue[0] == "GEOMETRY")
                        {
                            subgroups_list.Add(ParameterValue[0]);
                            // GEOMETRY must hold exactly four numbers, for example [1 2 3 4].
                            EFL = checkVectorOfValuesSyntax(ParameterValue[1], "GEOMETRY", 4, true);
                            if (ParameterValue.Length == 3)
                            {
                                EFL1 = checkUnitsSyntax(ParameterValue[2], "GEOMETRY", 0b100000000);
                            }
                            else
                            {
                                EFL1[0] = "Fail";
                                EFL1[1] = "Check GEOMETRY unit dimension. Wrong syntax or it is missing.";
                            }
                            if (EFL[0] != "OK")
                            {
                                error_list.Add(EFL[1]);
                            }
                            if (EFL1[0] != "OK")
                            {
                                error_list.Add(EFL1[1]);
                            }
                        }
                        if (ParameterValue[0] == "FQ")
                        {
                            subgroups_list.Add(ParameterValue[0]);
                            if (ParameterValue.Length == 3)
                            {
                                EFL1 = checkUnitsSyntax(ParameterValue[2], "FQ", 0b000010000);
                            }
                            else
                            {
                                EFL1[0] = "Fail";
                                EFL1[1] = "Check FQ unit dimension. Wrong syntax or it is missing.";
                            }
                            // The F symbol is given an empty limit and the second symbol no
                            // letter. l2[1] takes VMax, which is still 0 here because FQ is
                            // ordered before V_LEVEL.
                            string[] l1 = new string[2];
                            string[] l2 = new string[2];
                            l1[0] = "F";
                            l1[1] = "";
                            l2[0] = "";
                            l2[1] = VMax.ToString(System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
                            EFL = checkSoCSimpleVectorWithValueSyntax(ParameterValue[1], l1, l2, "FQ", false, false, true, SOCName);
                            // int.Parse throws FormatException if EFL[2] is not an integer. The
                            // parsed count becomes the expected number of F indices in TI_TIME and
                            // P_CORE.
                            FQMax = int.Parse(EFL[2], System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
                            if (EFL[0] != "OK")
                            {
                                error_list.Add(EFL[1]);
                            }
                            if (EFL1[0] != "OK")
                            {
                                error_list.Add(EFL1[1]);
                            }
                        }
                        if (ParameterValue[0] == "V_LEVEL")
                        {
                            subgroups_list.Add(ParameterValue[0]);
                            if (ParameterValue.Length == 3)
                            {
                                EFL1 = checkUnitsSyntax(ParameterValue[2], "V_LEVEL", 0b001000000);
                            }
                            else
                            {
                                EFL1[0] = "Fail";
                                EFL1[1] = "Check V_LEVEL unit dimension. Wrong syntax or it is missing.";
                            }
                            string[] v1 = new string[2];
                            string[] v2 = new string[2];
                            // V_LEVEL uses the letter V, and both limits are 0.
                            v1[0] = "V";
                            v1[1] = "0";
                            v2[0] = "";
                            v2[1] = "0";
                            EFL = checkSoCSimpleVectorWithValueSyntax(ParameterValue[1], v1, v2, "V_LEVEL", false, false, true, SOCName);
                            // VMax becomes the expected number of V indices for TI_TIME, SR_TIME,
                            // P_CORE and SP_CORE.
                            VMax = int.Parse(EFL[2], System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
                            if (EFL[0] != "OK")
                            {
                                error_list.Add(EFL[1]);
                            }
                            if (EFL1[0] != "OK")
                            {
                                error_list.Add(EFL1[1]);
                            }
                        }
                        if (ParameterValue[0] == "TI_TIME")
                        {
                            subgroups_list.Add(ParameterValue[0]);
                            if (ParameterValue.Length == 3)
                            {
                                EFL1 = checkUnitsSyntax(ParameterValue[2], "TI_TIME", 0b000000100);
                            }
                            else
                            {
                                EFL1[0] = "Fail";
                                EFL1[1] = "Check TI_TIME unit dimension. Wrong syntax or it is missing.";
                            }
                            string[] t1 = new string[2];
                            string[] t2 = new string[2];
                            // TI_TIME is a table keyed by (F,V) pairs. With both check flags set,
                            // it must have exactly FQMax F indices for each of VMax V indices.
                            // With FQMax 2 and VMax 2 it expects [(F1,V1) a (F2,V1) b (F1,V2) c
                            // (F2,V2) d].
                            t1[0] = "F";
                            t1[1] = FQMax.ToString(System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
                            t2[0] = "V";
                            t2[1] = VMax.ToString(System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
                            EFL = checkSoCCDoubleVectorWithValueSyntaxInverted(ParameterValue[1], t1, t2, "TI_TIME", true, true);
                            if (EFL[0] != "OK")
                            {
                                error_list.Add(EFL[1]);
                            }
                            if (EFL1[0] != "OK")
                            {
                                error_list.Add(EFL1[1]);
                            }
                        }
                        if (ParameterValue[0] == "SR_TIME")
                        {
                            subgroups_list.Add(ParameterValue[0]);
                            if (ParameterValue.Length == 3)
                            {
                                EFL1 = checkUnitsSyntax(ParameterValue[2], "SR_TIME", 0b000000100);
                            }
                            else
                            {
                                EFL1[0] = "Fail";
                                EFL1[1] = "Check SR_TIME unit dimension. Wrong syntax or it is missing.";
                            }
                            string[] sr1 = new string[2];
                            string[] sr2 = new string[2];
                            // SR_TIME is a simple vector over V indices, limited by VMax. Like
                            // SP_CORE, it is called with the first flag set, unlike FQ and
                            // V_LEVEL.
                            sr1[0] = "V";
                            sr1[1] = VMax.ToString(System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
                            sr2[0] = "";
                            sr2[1] = "0";
                            EFL = checkSoCSimpleVectorWithValueSyntax(ParameterValue[1], sr1, sr2, "SR_TIME", true, false, true, SOCName);
                            if (EFL[0] != "OK")
                            {
                                error_list.Add(EFL[1]);
                            }
                            if (EFL1[0] != "OK")
                            {
                                error_list.Add(EFL1[1]);
                            }
                        }
                        if (ParameterValue[0] == "P_CORE")
                        {
                            subgroups_list.Add(ParameterValue[0]);
                            if (ParameterValue.Length == 3)
                            {
                                EFL1 = checkUnitsSyntax(ParameterValue[2], "P_CORE", 0b000000001);
                            }
                            else
                            {
                                EFL1[0] = "Fail";
                                EFL1[1] = "Check P_CORE unit dimension. Wrong syntax or it is missing.";
                            }
                            string[] p1 = new string[2];
                            string[] p2 = new string[2];
                            p1[0] = "F";
                            // P_CORE uses the same (F,V) table check as TI_TIME. Here the two
                            // counts are formatted without an explicit culture.
                            p1[1] = FQMax.ToString();
                            p2[0] = "V";
                            p2[1] = VMax.ToString();
                            EFL = checkSoCCDoubleVectorWithValueSyntaxInverted(ParameterValue[1], p1, p2, "P_CORE", true, true);
                            if (EFL[0] != "OK")
                            {
                                error_list.Add(EFL[1]);
                            }
                            if (EFL1[0] != "OK")
                            {
                                error_list.Add(EFL1[1]);
                            }
                        }
                        if (ParameterValue[0] == "SP_CORE")
                        {
                            subgroups_list.Add(ParameterValue[0]);
                            if (ParameterValue.Length == 3)
                            {
                                EFL1 = checkUnitsSyntax(ParameterValue[2], "SP_CORE", 0b000000001);
                            }
                            else
                            {
                                EFL1[0] = "Fail";
                                EFL1[1] = "Check SP_CORE unit dimension. Wrong syntax or it is missing.";
                            }
                            string[] s1 = new string[2];
                            string[] s2 = new string[2];
                            s1[0] = "V";
                            s1[1] = VMax.ToString();
                            s2[0] = "";
                            s2[1] = "0";
                            // SP_CORE adds its value error, then its unit result.
                            EFL = checkSoCSimpleVectorWithValueSyntax(ParameterValue[1], s1, s2, "SP_CORE", true, false, true, SOCName);
                            if (EFL[0] != "OK")
                            {
                                error_list.Add(EFL[1]);
                            }
                            if (EFL1[0] != "OK")
                            {
                                error_list.Add(EFL1[1]);
                            }
                        }
                        if (ParameterValue[0] == "CORE_WRAPPER_PP")
                        {
                            subgroups_list.Add(ParameterValue[0]);
                            // The group has no unit, so no earlier group's unit result is reported.
                            EFL1 = new string[] { "OK", "" };
                            EFL = checkSoCSimpleValueSyntax(ParameterValue[1], "CORE_WRAPPER_PP");
                            if (EFL[0] != "OK")
                            {
                                error_list.Add(EFL[1]);
                            }
                            if (EFL1[0] != "OK")
                            {
                                error_list.Add(EFL1[1]);
                            }
                        }
                        // FACTOR has no unit part, so its unit result is neither set nor reported.
                        if (ParameterValue[0] == "FACTOR")
                        {
                            subgroups_list.Add(ParameterValue[0]);
                            EFL = checkCoreFactorSyntax(ParameterValue[1], "FACTOR");
                            if (EFL[0] != "OK")
                            {
                                error_list.Add(EFL[1]);
                            }
                        }
                    }
                    else
                    {
                        // Reached when a group line has no colon, for example a line that is just
                        // FQ. The same generic message is added for each such line.
                        EFL[0] = "Fail";
                        EFL[1] = "Check Parameters. Wrong syntax or some value is missing.";
                        error_list.Add(EFL[1]);
                    }
                }
            }
            // Except and Intersect keep the order of all_requested_groups, so missing groups are
            // listed in that order. A group counts as present even if its line failed its checks.
            IEnumerable<string> l5 = all_requested_groups.Except(subgroups_list);
            Missing_Mandatory_Groups = l5.Intersect(mandatory_groups).ToList();
            Missing_Optional_Groups = l5.Intersect(optional_groups).ToList();
            if ((Missing_Mandatory_Groups.Count > 0) || error_list.Count > 0)
            {
                // The array is rebuilt with room for the verdict, the summary and one slot per
                // error. A missing mandatory group with no check errors therefore gives a
                // two-entry array.
                scr.COREDATAMESSAGES = new string[error_list.Count() + 2];
                scr.COREDATAMESSAGES[0] = Path.GetFileNameWithoutExtension(CDFFile) + ":FAIL";
                scr.COREDATAMESSAGES[1] = "Error:";
                if (Missing_Mandatory_Groups.Count > 0)
                {
                    // Names are joined with commas, and the last one closes the sentence. For
                    // example, missing FQ and TI_TIME gives Error:FQ, TI_TIME should incorporated
                    // in core data file. Check file (.cdf).
                    for (int i = 0; i < Missing_Mandatory_Groups.Count; i++)
                    {
                        if (Missing_Mandatory_Groups.Count - 1 == i)
                        {
                            scr.COREDATAMESSAGES[1] += Missing_Mandatory_Groups[i] + " should incorporated in core data file. Check file (.cdf). ";
                        }
                        else
                        {
                            scr.COREDATAMESSAGES[1] += Missing_Mandatory_Groups[i] + ", ";
                        }
                    }
                }
                if (error_list.Count > 0)
                {
                    // Errors go into indices 2 onward in the order they were found, which follows
                    // the fixed group order.
                    scr.COREDATAMESSAGES[1] += "There are Vector errors.";
                    for (int i = 0; i < error_list.Count; i++)
                    {
                        scr.COREDATAMESSAGES[2 + i] = error_list[i];
                    }
                    // With no check errors, the Error: array built above is already complete when
                    // the method ends.
                    return;
                }
            }
            else if (Missing_Optional_Groups.Count > 0)
            {
                // Reached only when there are no errors and no missing mandatory group, so index 0
                // keeps :OK from the default.
                scr.COREDATAMESSAGES[1] = "Warning:";
                // Some names are swapped in place for the feature that will be disabled, while
                // SR_TIME and FACTOR keep their names. P_CORE and SP_CORE map to the same text, so
                // that phrase can appear twice. Missing REF_TECH and SR_TIME gives Warning:Unknown
                // core technology. , SR_TIME will be disabled in the new SoC.
                for (int i = 0; i < Missing_Optional_Groups.Count; i++)
                {
                    if (Missing_Optional_Groups[i] == "REF_TECH")
                    {
                        Missing_Optional_Groups.RemoveAt(i);
                        Missing_Optional_Groups.Insert(i, "Unknown core technology. ");
                    }
                    if (Missing_Optional_Groups[i] == "P_CORE")
                    {
                        Missing_Optional_Groups.RemoveAt(i);
                        Missing_Optional_Groups.Insert(i, "Power- and themal- related calculations");
                    }
                    if (Missing_Optional_Groups[i] == "SP_CORE")
                    {
                        Missing_Optional_Groups.RemoveAt(i);
                        Missing_Optional_Groups.Insert(i, "Power- and themal- related calculations");
                    }
                    if (Missing_Optional_Groups[i] == "CORE_WRAPPER_PP")
                    {
                        Missing_Optional_Groups.RemoveAt(i);
                        Missing_Optional_Groups.Insert(i, "Wrapper - related calculations");
                    }
                    if (Missing_Optional_Groups.Count - 1 == i)
                    {
                        scr.COREDATAMESSAGES[1] += Missing_Optional_Groups[i] + " will be disabled in the new SoC.";
                    }
                    else
                    {
                        scr.COREDATAMESSAGES[1] += Missing_Optional_Groups[i] + ", ";
                    }
                }
            }
        }

        /// <summary>
        /// Reads every line of the file and keeps at most one line per known group, each in a fixed
        /// slot. A later line with the same name replaces an earlier one. Lines with unknown names,
        /// leading spaces, different letter case or a leading # are dropped, so the caller never
        /// sees them.
        /// </summary>
        private string[] OrderCoreDataFileSyntax(string CDFFile)
        {
            string[] sortedLines = new string[10];

            for (int i = 0; i < sortedLines.Length; i++)
            {
                sortedLines[i] = "";
            }
            string[] FileLines = File.ReadAllLines(CDFFile);
            for (int j = 0; j < FileLines.Length; j++)
            {
                if (FileLines[j] != "" && !FileLines[j].StartsWith("#"))
                {
                    // Only the text before the first colon is compared, so a name must be written
                    // exactly, with no spaces around it.
                    string[] testLine = FileLines[j].Split(':');
                    if (testLine[0] == "REF_TECH")
                        sortedLines[0] = FileLines[j];
                    if (testLine[0] == "GEOMETRY")
                        sortedLines[1] = FileLines[j];
                    if (testLine[0] == "FQ")
                        sortedLines[2] = FileLines[j];
                    if (testLine[0] == "V_LEVEL")
                        sortedLines[3] = FileLines[j];
                    if (testLine[0] == "TI_TIME")
                        sortedLines[4] = FileLines[j];
                    if (testLine[0] == "SR_TIME")
                        sortedLines[5] = FileLines[j];
                    if (testLine[0] == "P_CORE")
                        sortedLines[6] = FileLines[j];
                    if (testLine[0] == "SP_CORE")
                        sortedLines[7] = FileLines[j];
                    if (testLine[0] == "CORE_WRAPPER_PP")
                        sortedLines[8] = FileLines[j];
                    if (testLine[0] == "FACTOR")
                        sortedLines[9] = FileLines[j];
                }
            }
            return sortedLines;
        }
        /// <summary>
        /// Checks a bracketed list of unsigned numbers and, when check is set, that there are
        /// exactly No of them. The result has the same layout as the other checkers, and the count
        /// in EFL[2] stays 0. The group name is inserted into the patterns as a regex group name,
        /// so it must be a valid one, such as GEOMETRY.
        /// </summary>
        private string[] checkVectorOfValuesSyntax(string input, string group, int No, bool check)
        {
            string[] EFL = new string[] { "OK", "Proceed:OK", "0" };
            List<string> grouplist = new List<string>();
            // On the spaceless text, pattern_1 only tests that the brackets hold digits and
            // decimal points in number form. Because it cannot see where one number ends, the
            // counting is left to pattern_2.
            string pattern_1 = @"^\[(?<" + group + @">\d+(\.\d+)?)*\]$";
            string pattern_2 = @"(?<" + group + @">\d+(\.\d+)?)";
            // Spaces and tabs are removed and a trailing # comment is dropped before the
            // whole-string test.
            string input_replaced = input.Trim().Replace(" ", "").Replace("\t", "").Split('#')[0];
            // Here only brackets are removed and tabs become spaces, so [1.5 2 3 4] yields four
            // separate matches: 1.5, 2, 3 and 4.
            string input_replaced2 = input.Replace("[", "").Replace("]", "").Replace("\t", " ").Split('#')[0];

            Regex rx1 = new Regex(pattern_1);
            Regex rx2 = new Regex(pattern_2);

            // The group numbers include 0 and the unnamed decimal group. The loop keeps only the
            // group named after the parameter group.
            int[] groupnumbers = rx2.GetGroupNumbers();

            // A count of 1 means the whole string matched, because the pattern is anchored at both
            // ends.
            if (Regex.Matches(input_replaced, pattern_1).Count == 1)
            {
                foreach (Match match_1 in Regex.Matches(input_replaced, pattern_1))
                {
                    if (match_1.Success)
                    {
                        foreach (Match match_2 in Regex.Matches(input_replaced2, pattern_2))
                        {
                            for (int i = 0; i < groupnumbers.Length; i++)
                            {
                                if (rx2.GroupNameFromNumber(groupnumbers[i]) == group && match_2.Groups[groupnumbers[i]].Value != "")
                                {
                                    grouplist.Add(match_2.Groups[groupnumbers[i]].Value);
                                }
                            }
                        }
                    }
                    else
                    {
                        EFL[0] = "Fail";
                        EFL[1] = "Check syntax in " + group + ".";
                    }
                }
                // For GEOMETRY with No 4, [1 2 3] gives three values and fails.
                if (check && grouplist.Count() != No)
                {
                    EFL[0] = "Fail";
                    EFL[1] = "Check syntax in " + group + ".";
                }

            }
            else
            {
                EFL[0] = "Fail";
                EFL[1] = "Check syntax in " + group + ".";
            }

            return EFL;
        }
        /// <summary>
        /// Checks a bracketed table of values keyed by (symbol1 index, symbol2 index) pairs. The
        /// first index runs fastest, from 1 up to the limit in symbol1[1], and then the second
        /// index steps up. checkVar1 and checkVar2 require the final indices to equal the limits in
        /// symbol1[1] and symbol2[1]. A separate pass then checks that items are separated by
        /// single spaces. On success, EFL[2] holds the number of values.
        /// </summary>
        private string[] checkSoCCDoubleVectorWithValueSyntaxInverted(string input, string[] symbol1, string[] symbol2, string group, bool checkVar1, bool checkVar2)
        {
            string[] EFL = new string[] { "OK", "Proceed:OK", "0" };
            // current_symbol1 and current_symbol2 are the next expected indices. maxsymbol1
            // records one past the highest first index seen.
            int current_symbol1 = 1;
            int current_symbol2 = 1;
            int maxsymbol1 = 1;
            List<string> grouplist = new List<string>();
            // pattern_1 accepts the spaceless text only as a bracketed run of (Xn,Ym)value
            // entries, with symbol1[0] and symbol2[0] inserted as literal text.
            string pattern_1 = @"^\[{1}(?<" + group + @">\(" + symbol1[0] + @"\d+," + symbol2[0] + @"\d+\)\d+(\.\d+)?)*\]$";
            // pattern_2 splits each entry into var1 with its opening parenthesis, var2 with its
            // closing one, and the number. This is why the comparisons below add ( and ).
            string pattern_2 = @"(?<var1>\(" + symbol1[0] + @"\d+),(?<var2>" + symbol2[0] + @"\d+\))(?<value>\d+(\.\d+)?)";
            Regex rx1 = new Regex(pattern_1);
            Regex rx2 = new Regex(pattern_2);
            string input_replaced = input.Trim().Replace(" ", "").Replace("\t", "").Split('#')[0];
            string input_replaced2 = input_replaced.Replace("[", "").Replace("]", "");

            // Named groups are numbered after the unnamed decimal group, in the order var1, var2,
            // value. So in each match var1 is handled first, and var2 sees current_symbol1 already
            // advanced.
            int[] groupnumbers = rx2.GetGroupNumbers();
            if (Regex.Matches(input_replaced, pattern_1).Count == 1)
            {
                foreach (Match match_1 in Regex.Matches(input_replaced, pattern_1))
                {
                    if (match_1.Success)
                    {
                        foreach (Match match_2 in Regex.Matches(input_replaced2, pattern_2))
                        {
                            for (int i = 0; i < groupnumbers.Length; i++)
                            {
                                string groupname = rx2.GroupNameFromNumber(groupnumbers[i]);
                                if (groupname == "var1" && match_2.Groups[groupnumbers[i]].Value.Length != 0)
                                {
                                    // Each first index must be exactly the expected next one, so
                                    // order is strict. For example, (F2,V1) as the first entry
                                    // fails.
                                    if (match_2.Groups[groupnumbers[i]].Value != "(" + symbol1[0] + current_symbol1.ToString(System.Globalization.CultureInfo.InvariantCulture.NumberFormat))
                                    {
                                        EFL[0] = "Fail";
                                        EFL[1] = "Check syntax in " + group + ".";
                                        break;
                                    }
                                    else
                                    {
                                        current_symbol1++;
                                        if (current_symbol1 > maxsymbol1)
                                        {
                                            maxsymbol1 = current_symbol1;
                                        }
                                        // After the limit, the first index wraps back to 1. Trace
                                        // with limits 2 and 2: (F1,V1) moves it to 2, then (F2,V1)
                                        // moves it to 3, which wraps to 1. The second index then
                                        // steps to 2, and (F1,V2) is expected next.
                                        if (current_symbol1 > int.Parse(symbol1[1], System.Globalization.CultureInfo.InvariantCulture.NumberFormat))
                                        {
                                            current_symbol1 = 1;
                                        }
                                    }
                                }
                                if (groupname == "var2" && match_2.Groups[groupnumbers[i]].Value.Length != 0)
                                {
                                    if (match_2.Groups[groupnumbers[i]].Value != symbol2[0] + current_symbol2.ToString(System.Globalization.CultureInfo.InvariantCulture.NumberFormat) + ")")
                                    {
                                        EFL[0] = "Fail";
                                        EFL[1] = "Check syntax in " + group + ".";
                                        break;
                                    }
                                    else
                                    {
                                        // The second index only advances once the first has just
                                        // wrapped, that is, after the last entry of a row.
                                        if (current_symbol1 == 1)
                                        {
                                            current_symbol2++;
                                        }
                                    }
                                }
                                if (groupname == "value" && match_2.Groups[groupnumbers[i]].Value.Length != 0)
                                {
                                    grouplist.Add(match_2.Groups[groupnumbers[i]].Value);
                                }
                            }
                            // A mismatch stops the scan of the remaining entries.
                            if (EFL[0] != "OK")
                            {
                                break;
                            }
                        }
                        if (EFL[0] == "OK")
                        {
                            // A full table needs rows times columns values. After four entries
                            // with limits 2 and 2, maxsymbol1 and current_symbol2 are both 3, so
                            // (3-1)*(3-1)=4 matches the count. Stopping after (F1,V2) gives 2*1=2
                            // against 3 values, which fails.
                            if ((maxsymbol1 - 1) * (current_symbol2 - 1) != grouplist.Count())
                            {
                                EFL[0] = "Fail";
                                EFL[1] = "Check syntax in " + group + ". Inconcistency in " + symbol1[0] + ".";
                                break;
                            }
                            else
                            {
                                // With the flags set, the table must reach exactly the given
                                // limits, not just be rectangular.
                                if (checkVar1 && maxsymbol1 - 1 != int.Parse(symbol1[1], System.Globalization.CultureInfo.InvariantCulture.NumberFormat))
                                {
                                    EFL[0] = "Fail";
                                    EFL[1] = "Check syntax in " + group + ". Inconcistency in " + symbol1[0] + ".";
                                    break;
                                }
                                if (checkVar2 && current_symbol2 - 1 != int.Parse(symbol2[1], System.Globalization.CultureInfo.InvariantCulture.NumberFormat))
                                {
                                    EFL[0] = "Fail";
                                    EFL[1] = "Check syntax in " + group + ". Inconcistency in " + symbol2[0] + ".";
                                    break;
                                }
                            }
                        }
                        if (EFL[0] == "OK")
                        {
                            // The count is published only on success; otherwise it stays 0.
                            EFL[2] = grouplist.Count().ToString(System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
                        }
                    }
                    else
                    {
                        EFL[0] = "Fail";
                        EFL[1] = "Check syntax in " + group + ".";
                        break;
                    }
                }
            }
            else
            {
                EFL[0] = "Fail";
                EFL[1] = "Check syntax in " + group + ".";
            }
            // The layout check uses the original text between the first [ and the first ]. Keys
            // and values must be separated by single spaces or tabs, so [(F1,V1) 10 (F2,V1) 20]
            // splits into four tokens, twice the two values.
            if (EFL[0] == "OK")
            {
                string[] spaceCharactrs = input.Split('[')[1].Split(']')[0].Trim().Replace("\t", " ").Split(' ');
                // Missing spaces lower the token count and doubled spaces add empty tokens, so
                // either one fails.
                if (spaceCharactrs.Length == 2 * grouplist.Count())
                {
                    List<string> spaceCharactrslist = new List<string>();
                    for (int i = 0; i < spaceCharactrs.Length; i++)
                    {
                        // Tokens containing the first symbol are keys; the rest should be values.
                        if (!spaceCharactrs[i].Contains(symbol1[0]) && spaceCharactrs[i] != "")
                        {
                            spaceCharactrslist.Add(spaceCharactrs[i]);
                        }
                    }
                    // Every remaining token must match a parsed value as text. Except compares as
                    // sets, so repeated values are not counted.
                    if (spaceCharactrslist.Except(grouplist).Count() > 0)
                    {
                        EFL[0] = "Fail";
                        EFL[1] = "Check spaces between values in " + group + ".";
                    }
                }
                else
                {
                    EFL[0] = "Fail";
                    EFL[1] = "Check spaces between values in " + group + ".";
                }
            }
            return EFL;
        }
        /// <summary>
        /// Checks FACTOR as bracketed entries, each a tag (A), (T), (P) or (SP) followed by whole
        /// digits. Entries are separated by single spaces, for example [(A) 1 (T) 2 (P) 3 (SP) 4].
        /// The pattern allows any number of entries and repeated tags. Only the count of eight
        /// tokens limits it to four entries.
        /// </summary>
        private string[] checkCoreFactorSyntax(string input, string group)
        {
            double value1;
            bool value = true;
            string[] EFL = new string[] { "OK", "Proceed:OK", "0" };
            string pattern_1 = @"^\[(?<factor>\([ATP]\)\d+|\(SP\)\d+)*\]$";
            Regex rx1 = new Regex(pattern_1);
            string input_replaced = input.Trim().Replace(" ", "").Replace("\t", "").Split('#')[0];
            if (Regex.Matches(input_replaced, pattern_1).Count == 1)
            {
                // Splits the original text between the brackets on spaces after turning tabs into
                // spaces, so each tag and each number is its own token.
                string[] spaceCharactrs = input.Split('[')[1].Split(']')[0].Trim().Replace("\t", " ").Split(' ');
                if (spaceCharactrs.Length == 8)
                {
                    for (int i = 0; i < spaceCharactrs.Length; i++)
                    {
                        // Tokens containing a tag letter are skipped, and the others must parse as
                        // numbers. Once a token fails, the Fail status stays even if later tokens
                        // parse, because EFL is never reset.
                        if (!spaceCharactrs[i].Contains("A") && !spaceCharactrs[i].Contains("T") && !spaceCharactrs[i].Contains("P") && !spaceCharactrs[i].Contains("SP") && spaceCharactrs[i] != "")
                        {
                            value = double.TryParse(spaceCharactrs[i], out value1);
                        }
                        if (value == false)
                        {
                            EFL[0] = "Fail";
                            EFL[1] = "Check spaces between values in " + group + ".";
                        }
                    }
                }
                else
                {
                    EFL[0] = "Fail";
                    EFL[1] = "Check spaces between values in " + group + ".";
                }
            }
            else
            {
                EFL[0] = "Fail";
                EFL[1] = "Check syntax in " + group + ".";
            }
            return EFL;
        }
        /// <summary>
        /// Rewrites a space-separated numeric text file as a tab-separated copy. With FvsV, the
        /// first four fields of each line are scaled by ratios from the v and f tables. Otherwise,
        /// each field becomes three values, scaled by the squared ratio of each V entry to
        /// V[selectedV].
        /// </summary>
        public void handlecptrace(string file, int selectedV, bool FvsV)
        {
            ReadWriteTextFile rwt = new ReadWriteTextFile();
            // The copy sits beside the input: trace.cptrace gives trace_new.cptrace.
            var Output_cptrace_filepath = Path.Combine(Path.GetDirectoryName(file), Path.GetFileNameWithoutExtension(file) + "_new.cptrace");
            string[] Input_cptrace = rwt.readtxtfile(file);
            string[] Output_cptrace = new string[Input_cptrace.Length];
            // f and v are paired by position with an offset of one, so f[j] goes with v[j+1]. The
            // first output field uses v[0] against f[0].
            double[] f = { 180, 90, 45, 22.5 };
            double[] v = { 400, 200, 100, 50, 25 };
            double[] V = { 0.95, 1.1, 1.25 };
            for (int i = 0; i < Input_cptrace.Length; i++)
            {
                // Fields are split on single spaces only. A tab-separated or short line has fewer
                // than four fields and is copied unchanged. Double spaces give empty fields, which
                // make double.Parse throw.
                string[] intervalVector = Input_cptrace[i].Split(' ');
                if (intervalVector.Length >= 4)
                {
                    // Trace with fields 1.8 1 1 1: 1.8*400/180=4, then 1.8*200/180=2, then
                    // 1*100/90, 1*50/45 and 1*25/22.5, each 1.111111 after rounding. So field 0
                    // appears twice at two scales, and fields past index 3 are dropped.
                    if (FvsV)
                    {
                        double temp = double.Parse(intervalVector[0], System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
                        Output_cptrace[i] = Math.Round(temp * (v[0] / f[0]), 6).ToString(System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
                        // Only the fields that the frequency table covers are scaled.
                        for (int j = 0; j < f.Length; j++)
                        {
                            temp = double.Parse(intervalVector[j], System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
                            double output_ti = Math.Round(temp * (v[j + 1] / f[j]), 6);
                            Output_cptrace[i] += "\t" + output_ti.ToString(System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
                        }
                    }
                    else
                    {
                        for (int j = 0; j < intervalVector.Length; j++)
                        {
                            for (int k = 0; k < V.Length; k++)
                            {
                                // selectedV indexes V, so it must be 0, 1 or 2. Trace with
                                // selectedV 1 and field 2.42: (0.95/1.1)^2 gives 1.805, the ratio
                                // for k=1 is 1 and gives 2.42, and (1.25/1.1)^2 gives 3.125.
                                double temp = Math.Round(double.Parse(intervalVector[j], System.Globalization.CultureInfo.InvariantCulture.NumberFormat) * Math.Pow((V[k] / V[selectedV]), 2), 6);

                                // The format keeps at least six decimals, so these print as
                                // 1.805000, 2.420000 and 3.125000. The first value starts the line
                                // and the rest follow after tabs.
                                if (j == 0 && k == 0)
                                    Output_cptrace[i] = temp.ToString("0.000000#", System.Globalization.CultureInfo.InvariantCulture);
                                else
                                    Output_cptrace[i] += "\t" + temp.ToString("0.000000#", System.Globalization.CultureInfo.InvariantCulture);
                            }
                        }

                    }
                }
                else
                {
                    // Short lines, including empty ones, pass through, so the output keeps one
                    // line per input line.
                    Output_cptrace[i] = Input_cptrace[i];
                }
            }
            rwt.writeFile(Output_cptrace, Output_cptrace_filepath);
        }
    }
}
