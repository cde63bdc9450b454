/*
 * Checks a SoC description file and records the outcome on the shared scr object. OrderSoCSyntax
 * reads the file and places each recognised parameter line into a fixed slot. checkSoCSyntax then
 * checks those lines in that order, because the island, core, voltage-level and frequency counts
 * found early are stored in scr.ICVF and passed as expected sizes to the later checks. Each helper
 * returns a three-element array of status, message and count. The results end up in
 * scr.SOCMESSAGES, either as an error list or as a warning, and in the FLAGENABLED and FLAGCHECKED
 * switches that missing optional parameters turn off.
 */
using System;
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
        /// Each non-comment line is cut at '#', then split on ':' into key, bracketed vector and an
        /// optional unit, and dispatched on the key. Vector errors and unit errors go into
        /// verificationResults. Keys that were seen are recorded so the absent ones can be reported
        /// afterwards. Warnings about core test power profiles are gathered separately and only
        /// reported when nothing failed.
        /// </summary>
        public void checkSoCSyntax(string SoCFile)
        {
            // Holds whole TI_TIME results whose message begins with "Warning", so each can be
            // listed in the final warning text.
            List<string[]> verificationAll = new List<string[]>();
            // Reused for the result of every vector check: [0] is "OK" or "Fail", [1] is a
            // message, [2] is a count as text.
            string[] verification = new string[3];
            // Result of the unit check for the current line. When a line has no unit part, the
            // branches below fill it in by hand.
            string[] verificationUnit = new string[3] { "", "", "" };
            List<string> verificationResults = new List<string>();
            List<string> warningPowerProfilePerCore = new List<string>();
            // All twelve recognised keys, in the same order as the slots OrderSoCSyntax fills.
            // compulSoC and notcompulSoC split them into eight required keys and four optional
            // ones.
            List<string> socCheckList = new List<string>() { "ISLAND", "C", "CORETYPE", "ISLAND_ASSIGN", "V_LEVEL", "TDM_FQ", "F_ISLAND", "TI_TIME", "SR_TIME", "P_CORE", "SP_CORE", "P_ISLAND" };
            List<string> compulSoC = new List<string>() { "ISLAND", "C", "CORETYPE", "ISLAND_ASSIGN", "V_LEVEL", "TDM_FQ", "F_ISLAND", "TI_TIME" };
            List<string> notcompulSoC = new List<string>() { "SR_TIME", "P_CORE", "SP_CORE", "P_ISLAND" };
            // Collects every key found in the file during the loop. After the loop it is reused to
            // hold only the optional keys that were absent.
            List<string> notIncludedParam = new List<string>();
            List<string> disable = new List<string>();
            // Keys come back in dependency order, so ISLAND and C are checked before anything that
            // needs their counts, whatever order the file uses.
            string[] orderedSoCFile = OrderSoCSyntax(SoCFile);
            // Only enable flags 0–6 and 12 are set back to true here. Flags 7–11 and all
            // FLAGCHECKED entries are only ever cleared further down.
            scr.FLAGENABLED[0] = true;
            scr.FLAGENABLED[1] = true;
            scr.FLAGENABLED[2] = true;
            scr.FLAGENABLED[3] = true;
            scr.FLAGENABLED[4] = true;
            scr.FLAGENABLED[5] = true;
            scr.FLAGENABLED[6] = true;
            scr.FLAGENABLED[12] = true;            


            // Slots left as "" by OrderSoCSyntax have length zero and are skipped, so keys missing
            // from the file never reach the checks.
            for (int i = 0; i < orderedSoCFile.Length; i++)
            {
                if (orderedSoCFile[i].Length != 0 && !orderedSoCFile[i].StartsWith("#", StringComparison.InvariantCultureIgnoreCase))
                {
                    // For example, "ISLAND: [I1 I2 I3] # islands" gives ["ISLAND", " [I1 I2 I3]"],
                    // and "V_LEVEL: [V1 0.9 V2 1.1] : V" gives three parts, the third being the
                    // unit.
                    string[] syntaxLine = orderedSoCFile[i].Trim().Split('#')[0].Trim().Split(':');
                    // A line with no ':' cannot be dispatched and falls to the else branch at the
                    // end of this chain.
                    if (syntaxLine.Length >= 2)
                    {
                        // The island names must run I1, I2, … from 1. Their count goes to ICVF[0],
                        // which CORETYPE, ISLAND_ASSIGN, F_ISLAND and P_ISLAND then use as their
                        // expected size.
                        if (syntaxLine[0] == "ISLAND")
                        {
                            notIncludedParam.Add(syntaxLine[0]);
                            verification = checkSoCSimpleVectorSyntax(syntaxLine[1], "I", "ISLAND");
                            // On failure the helper's count stays "0", so ICVF[0] becomes 0 and
                            // the later checks that use it are measured against zero islands.
                            scr.ICVF[0] = int.Parse(verification[2], NumberFormatInfo.InvariantInfo);
                            if (verification[0] != "OK")
                            {
                                verificationResults.Add(verification[1]);
                            }
                        }
                        // Same check for the cores C1, C2, …. The count in ICVF[1] is the expected
                        // size for CORETYPE, ISLAND_ASSIGN, TI_TIME, SR_TIME, P_CORE and SP_CORE.
                        if (syntaxLine[0] == "C")
                        {
                            notIncludedParam.Add(syntaxLine[0]);
                            verification = checkSoCSimpleVectorSyntax(syntaxLine[1], "C", "C");
                            scr.ICVF[1] = int.Parse(verification[2], NumberFormatInfo.InvariantInfo);
                            if (verification[0] != "OK")
                            {
                                verificationResults.Add(verification[1]);
                            }
                        }
                        // CORETYPE is checked against the core count. symbol2 is an empty symbol
                        // with count "0", used when the vector has a single index.
                        if (syntaxLine[0] == "CORETYPE")
                        {
                            notIncludedParam.Add(syntaxLine[0]);
                            string[] symbol1 = new string[2] { "C", scr.ICVF[1].ToString(NumberFormatInfo.InvariantInfo) };
                            string[] symbol2 = new string[2]{ "", "0" };
                            verification = checkSoCSimpleVectorWithValueSyntax(syntaxLine[1], symbol1, symbol2, "CORETYPE", true, false, true, SoCFile);
                            if (verification[0] != "OK")
                            {
                                verificationResults.Add(verification[1]);
                            }
                            else
                            {
                                // A successful result whose message reads "Warning:<text>" keeps
                                // only <text>. Messages such as the default "Proceed:OK" are
                                // ignored.
                                if (verification[1].Split(':')[0] == "Warning")
                                    warningPowerProfilePerCore.Add(verification[1].Split(':')[1]);
                            }

                        }
                        // ISLAND_ASSIGN needs both counts: the core count as the first symbol and
                        // the island count as the second.
                        if (syntaxLine[0] == "ISLAND_ASSIGN")
                        {
                            notIncludedParam.Add(syntaxLine[0]);
                            string[] symbol1 = new string[2] { "C", scr.ICVF[1].ToString(NumberFormatInfo.InvariantInfo) };
                            string[] symbol2 = new string[2] { "I", (scr.ICVF[0]).ToString() };
                            verification = checkSoCSimpleVectorWithValueSyntax(syntaxLine[1], symbol1, symbol2, "ISLAND_ASSIGN", true, true, true, SoCFile);
                            if (verification[0] != "OK")
                            {
                                verificationResults.Add(verification[1]);
                            }
                        }
                        // V_LEVEL defines the voltage levels. Its count goes to ICVF[2], which
                        // F_ISLAND, TI_TIME, SR_TIME, P_CORE and SP_CORE all use.
                        if (syntaxLine[0] == "V_LEVEL")
                        {
                            notIncludedParam.Add(syntaxLine[0]);
                            // The unit is checked only when the line has exactly three ':' parts.
                            // Two parts means the unit is missing, and more than three is also
                            // treated as wrong syntax.
                            if (syntaxLine.Length == 3)
                            {
                                verificationUnit = checkUnitsSyntax(syntaxLine[2], "V_LEVEL", 64);
                            }
                            else
                            {
                                verificationUnit[0] = "Fail";
                                verificationUnit[1] = "Check V_LEVEL unit dimension. Wrong syntax or it is missing.";
                            }
                            string[] symbol1 = new string[2] { "V", "0" };
                            string[] symbol2 = new string[2] { "", "0" };
                            verification = checkSoCSimpleVectorWithValueSyntax(syntaxLine[1], symbol1, symbol2, "V_LEVEL", false, false, true, SoCFile);
                            // Whatever count the helper returns, "0" on failure included, becomes
                            // the voltage-level count for the checks that follow.
                            scr.ICVF[2] = int.Parse(verification[2], NumberFormatInfo.InvariantInfo);
                            if (verification[0] != "OK")
                            {
                                verificationResults.Add(verification[1]);
                            }
                            if (verificationUnit[0] != "OK")
                            {
                                verificationResults.Add(verificationUnit[1]);
                            }
                        }
                        // TDM_FQ lists the test frequencies. Their count goes to ICVF[3], which
                        // TI_TIME, P_CORE and SP_CORE use as their middle dimension.
                        if (syntaxLine[0] == "TDM_FQ")
                        {
                            notIncludedParam.Add(syntaxLine[0]);
                            if (syntaxLine.Length == 3)
                            {
                                verificationUnit = checkUnitsSyntax(syntaxLine[2], "TDM_FQ", 16);
                            }
                            else
                            {
                                verificationUnit[0] = "Fail";
                                verificationUnit[1] = "Check TDM_FQ unit dimension. Wrong syntax or it is missing.";
                            }
                            string[] symbol1 = new string[2] { "F", ""};
                            string[] symbol2 = new string[2] { "", "0" };
                            verification = checkSoCSimpleVectorWithValueSyntax(syntaxLine[1], symbol1, symbol2, "TDM_FQ", false, false, true, SoCFile);
                            // Stored before the result is inspected, so a failed TDM_FQ still sets
                            // ICVF[3], normally to 0.
                            scr.ICVF[3] = int.Parse(verification[2], NumberFormatInfo.InvariantInfo);
                            if (verification[0] != "OK")
                            {
                                verificationResults.Add(verification[1]);
                            }
                            if (verificationUnit[0] != "OK")
                            {
                                verificationResults.Add(verificationUnit[1]);
                            }
                        }
                        // F_ISLAND must hold one value for every (island, voltage level) pair.
                        // With 2 islands and 2 levels that is "[(I1,V1) 400 (I1,V2) 600 (I2,V1)
                        // 400 (I2,V2) 600]". Its unit is checked under the label "MAX_ATE_F".
                        if (syntaxLine[0] == "F_ISLAND")
                        {
                            notIncludedParam.Add(syntaxLine[0]);
                            if (syntaxLine.Length == 3)
                            {
                                verificationUnit = checkUnitsSyntax(syntaxLine[2], "MAX_ATE_F", 16);
                            }
                            else
                            {
                                verificationUnit[0] = "Fail";
                                verificationUnit[1] = "Check F_ISLAND unit dimension. Wrong syntax or it is missing.";
                            }
                            string[] symbol1 = new string[2] { "I", scr.ICVF[0].ToString(NumberFormatInfo.InvariantInfo)};
                            string[] symbol2 = new string[2] { "V", scr.ICVF[2].ToString(NumberFormatInfo.InvariantInfo) };
                            // Passing true for both flags makes the helper require exactly ICVF[0]
                            // islands and ICVF[2] levels.
                            verification = checkSoCCDoubleVectorWithValueSyntax(syntaxLine[1], symbol1, symbol2,"F_ISLAND", true, true);
                            if (verification[0] != "OK")
                            {
                                verificationResults.Add(verification[1]);
                            }
                            if (verificationUnit[0] != "OK")
                            {
                                verificationResults.Add(verificationUnit[1]);
                            }
                        }
                        // TI_TIME is checked over three dimensions (core, frequency, voltage
                        // level), sized by ICVF[1], ICVF[3] and ICVF[2].
                        if (syntaxLine[0] == "TI_TIME")
                        {
                            notIncludedParam.Add(syntaxLine[0]);
                            if (syntaxLine.Length == 3)
                            {
                                verificationUnit = checkUnitsSyntax(syntaxLine[2], "TI_TIME", 4);
                            }
                            else
                            {
                                verificationUnit[0] = "Fail";
                                verificationUnit[1] = "Check TI_TIME unit dimension. Wrong syntax or it is missing.";
                            }
                            string[] symbol1 = new string[2] { "C", scr.ICVF[1].ToString(NumberFormatInfo.InvariantInfo) };
                            string[] symbol2 = new string[2] { "F", scr.ICVF[3].ToString(NumberFormatInfo.InvariantInfo) };
                            string[] symbol3 = new string[2] { "V", scr.ICVF[2].ToString(NumberFormatInfo.InvariantInfo) };
                            verification = checkSoCCTripleVectorWithValueSyntax(syntaxLine[1], symbol1, symbol2, symbol3, "TI_TIME", true, true, true, SoCFile);
                            if (verification[0] != "OK")
                            {
                                verificationResults.Add(verification[1]);
                            }
                            else
                            {
                                // A TI_TIME warning is expected in the form "Warning:<a>:<b>".
                                // Joining <a> and <b> keeps a ':' in the stored entry, which later
                                // tells it apart from a CORETYPE entry.
                                if (verification[1].Split(':')[0] == "Warning")
                                {
                                    warningPowerProfilePerCore.Add(verification[1].Split(':')[1] + ":" + verification[1].Split(':')[2]);
                                    // The whole result array is kept so the final warning can
                                    // print parts 1 and 2 of each TI_TIME warning.
                                    verificationAll.Add(verification);
                                }
                            }
                            if (verificationUnit[0] != "OK")
                            {
                                verificationResults.Add(verificationUnit[1]);
                            }
                        }
                        // SR_TIME needs one value for every (core, voltage level) pair, and the
                        // helper requires both counts to match exactly.
                        if (syntaxLine[0] == "SR_TIME")
                        {
                            notIncludedParam.Add(syntaxLine[0]);
                            if (syntaxLine.Length == 3)
                            {
                                verificationUnit = checkUnitsSyntax(syntaxLine[2], "SR_TIME", 4);
                            }
                            else
                            {
                                verificationUnit[0] = "Fail";
                                verificationUnit[1] = "Check SR_TIME unit dimension. Wrong syntax or it is missing.";
                            }
                            string[] symbol1 = new string[2] { "C", scr.ICVF[1].ToString() };
                            string[] symbol2 = new string[2] { "V", scr.ICVF[2].ToString() };
                            verification = checkSoCCDoubleVectorWithValueSyntax(syntaxLine[1], symbol1, symbol2, "SR_TIME", true, true);
                            if (verification[0] != "OK")
                            {
                                verificationResults.Add(verification[1]);
                            }
                            if (verificationUnit[0] != "OK")
                            {
                                verificationResults.Add(verificationUnit[1]);
                            }
                        }
                        // P_CORE has the same three-dimensional shape as TI_TIME, but any warning
                        // message it returns is not collected.
                        if (syntaxLine[0] == "P_CORE")
                        {
                            notIncludedParam.Add(syntaxLine[0]);
                            if (syntaxLine.Length == 3)
                            {
                                verificationUnit = checkUnitsSyntax(syntaxLine[2], "P_CORE", 1);
                            }
                            else
                            {
                                verificationUnit[0] = "Fail";
                                verificationUnit[1] = "Check P_CORE unit dimension. Wrong syntax or it is missing.";
                            }
                            string[] symbol1 = new string[2] { "C", scr.ICVF[1].ToString(NumberFormatInfo.InvariantInfo) };
                            string[] symbol2 = new string[2] { "F", scr.ICVF[3].ToString(NumberFormatInfo.InvariantInfo)};
                            string[] symbol3 = new string[2] { "V", scr.ICVF[2].ToString(NumberFormatInfo.InvariantInfo) };
                            verification = checkSoCCTripleVectorWithValueSyntax(syntaxLine[1], symbol1, symbol2, symbol3,"P_CORE", true, true, true, SoCFile);
                            if (verification[0] != "OK")
                            {
                                verificationResults.Add(verification[1]);
                            }
                            if (verificationUnit[0] != "OK")
                            {
                                verificationResults.Add(verificationUnit[1]);
                            }
                        }
                        // SP_CORE is checked exactly like P_CORE, over cores, frequencies and
                        // voltage levels.
                        if (syntaxLine[0] == "SP_CORE")
                        {
                            notIncludedParam.Add(syntaxLine[0]);
                            if (syntaxLine.Length == 3)
                            {
                                verificationUnit = checkUnitsSyntax(syntaxLine[2], "SP_CORE", 1);
                            }
                            else
                            {
                                verificationUnit[0] = "Fail";
                                verificationUnit[1] = "Check SP_CORE unit dimension. Wrong syntax or it is missing.";
                            }
                            string[] symbol1 = new string[2] { "C", scr.ICVF[1].ToString(NumberFormatInfo.InvariantInfo) };
                            string[] symbol2 = new string[2] { "F", scr.ICVF[3].ToString(NumberFormatInfo.InvariantInfo) };
                            string[] symbol3 = new string[2] { "V", scr.ICVF[2].ToString(NumberFormatInfo.InvariantInfo) };
                            verification = checkSoCCTripleVectorWithValueSyntax(syntaxLine[1], symbol1, symbol2, symbol3, "SP_CORE", true, true, true, SoCFile);
                            if (verification[0] != "OK")
                            {
                                verificationResults.Add(verification[1]);
                            }
                            if (verificationUnit[0] != "OK")
                            {
                                verificationResults.Add(verificationUnit[1]);
                            }
                        }
                        // P_ISLAND holds one value per island, checked against the island count in
                        // ICVF[0].
                        if (syntaxLine[0] == "P_ISLAND")
                        {
                            notIncludedParam.Add(syntaxLine[0]);
                            if (syntaxLine.Length == 3)
                            {
                                verificationUnit = checkUnitsSyntax(syntaxLine[2], "P_ISLAND", 1);
                            }
                            else
                            {
                                verificationUnit[0] = "Fail";
                                verificationUnit[1] = "Check P_ISLAND unit dimension. Wrong syntax or it is missing.";
                            }
                            string[] symbol1 = new string[2] { "I", scr.ICVF[0].ToString(NumberFormatInfo.InvariantInfo) };
                            string[] symbol2 = new string[2] { "", "0" };
                            verification = checkSoCSimpleVectorWithValueSyntax(syntaxLine[1], symbol1, symbol2, "P_ISLAND", true, false, true, SoCFile);
                            if (verification[0] != "OK")
                            {
                                verificationResults.Add(verification[1]);
                            }
                            if (verificationUnit[0] != "OK")
                            {
                                verificationResults.Add(verificationUnit[1]);
                            }
                        }
                    }
                    else
                    {
                        // This result is never added to verificationResults, and verification is
                        // replaced by the next helper call. So a line without ':' changes none of
                        // the final messages by itself.
                        verification[0] = "Fail";
                        verification[1] = "Check Parameters. Wrong syntax or some value is missing.";
                    }
                }

            }
            
            // Except gives the keys never seen, in socCheckList order. For example, a file without
            // SR_TIME and P_ISLAND gives a = [SR_TIME, P_ISLAND], which makes disable empty and
            // notIncludedParam = [SR_TIME, P_ISLAND].
            List<string> a = socCheckList.Except(notIncludedParam).ToList<string>();
            disable = a.Intersect(compulSoC).ToList<string>();
            notIncludedParam = a.Intersect(notcompulSoC).ToList<string>();

            // Any missing required key or any collected vector or unit error makes the result a
            // failure. Optional keys and power-profile warnings are then not reported.
            if (disable.Count > 0 || verificationResults.Count > 0)
            {
                // Slot 0 holds the status and slot 1 a summary line. Each entry of
                // verificationResults follows from slot 2.
                scr.SOCMESSAGES = new string[verificationResults.Count + 2];
                scr.SOCMESSAGES[0] = "FAIL";
                scr.SOCMESSAGES[1] = "Error:";
                // Missing required keys are joined with ", ", and the last one ends the sentence.
                // For example, [C, TI_TIME] gives "Error:C, TI_TIME should incorporated in SoC
                // description. …".
                if (disable.Count > 0)
                {
                    for (int n = 0; n < disable.Count; n++)
                    {
                        if (disable.Count - 1 == n)
                        {
                            scr.SOCMESSAGES[1] += disable[n] + " should incorporated in SoC description. Check file (.soc). ";
                        }
                        else
                        {
                            scr.SOCMESSAGES[1] += disable[n] + ", ";
                        }
                    }
                }
                if (verificationResults.Count > 0)
                {
                    scr.SOCMESSAGES[1] += "There are Vector errors.";
                    for (int o = 0; o < verificationResults.Count; o++)
                    {
                        scr.SOCMESSAGES[2 + o] = verificationResults[o];
                    }
                    // When only required keys are missing, the method skips this block and reaches
                    // the final return instead. Either way the failure message is complete.
                    return;
                }
            }
            else
            {
                // This branch writes into the SOCMESSAGES array already held by scr, without
                // resizing it or setting slot 0, so that array must already have at least two
                // slots. If there is nothing to warn about, SOCMESSAGES is left untouched.
                if (notIncludedParam.Count > 0 || warningPowerProfilePerCore.Count > 0)
                {
                    scr.SOCMESSAGES[1] = "Warning:";
                    if (notIncludedParam.Count > 0)
                    {
                        // Each absent optional key is replaced in place by a readable label, and
                        // its options are switched off, before the separator test. As a result the
                        // label, not the key, is printed.
                        for (int m = 0; m < notIncludedParam.Count; m++)
                        {
                            // A missing SR_TIME clears option 0, both its checked and its enabled
                            // flag.
                            if (notIncludedParam[m] == "SR_TIME")
                            {
                                notIncludedParam.RemoveAt(m);
                                notIncludedParam.Insert(m, "State Retention switch");
                                scr.FLAGCHECKED[0] = false;
                                scr.FLAGENABLED[0] = false;
                            }
                            // A missing P_CORE clears checked flags 1–5 and enabled flags 1–11.
                            if (notIncludedParam[m] == "P_CORE")
                            {
                                notIncludedParam.RemoveAt(m);
                                notIncludedParam.Insert(m, "Power and Thermal measurements");
                                scr.FLAGCHECKED[1] = false;
                                scr.FLAGENABLED[1] = false;
                                scr.FLAGCHECKED[2] = false;
                                scr.FLAGENABLED[2] = false;
                                scr.FLAGCHECKED[3] = false;
                                scr.FLAGENABLED[3] = false;
                                scr.FLAGCHECKED[4] = false;
                                scr.FLAGENABLED[4] = false;
                                scr.FLAGCHECKED[5] = false;
                                scr.FLAGENABLED[5] = false;
                                scr.FLAGENABLED[6] = false;
                                scr.FLAGENABLED[7] = false;
                                scr.FLAGENABLED[8] = false;
                                scr.FLAGENABLED[9] = false;
                                scr.FLAGENABLED[10] = false;
                                scr.FLAGENABLED[11] = false;
                            }
                            // SP_CORE clears the same flags as P_CORE and uses the same label, so
                            // when both are missing the label appears twice in the message.
                            if (notIncludedParam[m] == "SP_CORE")
                            {
                                notIncludedParam.RemoveAt(m);
                                notIncludedParam.Insert(m, "Power and Thermal measurements");
                                scr.FLAGCHECKED[1] = false;
                                scr.FLAGENABLED[1] = false;
                                scr.FLAGCHECKED[2] = false;
                                scr.FLAGENABLED[2] = false;
                                scr.FLAGCHECKED[3] = false;
                                scr.FLAGENABLED[3] = false;
                                scr.FLAGCHECKED[4] = false;
                                scr.FLAGENABLED[4] = false;
                                scr.FLAGCHECKED[5] = false;
                                scr.FLAGENABLED[5] = false;
                                scr.FLAGENABLED[6] = false;
                                scr.FLAGENABLED[7] = false;
                                scr.FLAGENABLED[8] = false;
                                scr.FLAGENABLED[9] = false;
                                scr.FLAGENABLED[10] = false;
                                scr.FLAGENABLED[11] = false;
                            }
                            // A missing P_ISLAND clears FLAGCHECKED[6] and FLAGENABLED[12], which
                            // use different indices.
                            if (notIncludedParam[m] == "P_ISLAND")
                            {
                                notIncludedParam.RemoveAt(m);
                                notIncludedParam.Insert(m, "Power limit per island ");
                                scr.FLAGCHECKED[6] = false;
                                scr.FLAGENABLED[12] = false;
                            }
                            // The last entry ends the sentence. The others are followed by ", ".
                            if (notIncludedParam.Count - 1 == m)
                            {
                                scr.SOCMESSAGES[1] += notIncludedParam[m] + " will be disabled. Check Configuration Tab.";
                            }
                            else
                            {
                                scr.SOCMESSAGES[1] += notIncludedParam[m] + ", ";
                            }
                        }
                    }
                    // Entries in verificationAll are only added together with a warning entry, so
                    // whenever this block runs, warningPowerProfilePerCore[0] exists.
                    if (warningPowerProfilePerCore.Count > 0 || verificationAll.Count > 0)
                    {
                        // CORETYPE is checked before TI_TIME and stores its text without a ':', so
                        // a ':' here means the first warning came from TI_TIME. When CORETYPE also
                        // warned, only its message is shown, and the TI_TIME details are not
                        // listed.
                        if (warningPowerProfilePerCore[0].Split(':').Length > 1)
                        {
                            for (int m = 0; m < verificationAll.Count; m++)
                                scr.SOCMESSAGES[1] += "Check " + verificationAll[m][1].Split(':')[1] + ". " + verificationAll[m][1].Split(':')[2] + "\n";
                            scr.SOCMESSAGES[1] += "Use of Core Test Power Profile will be disabled. Check Configuration Tab.";
                        }
                        else scr.SOCMESSAGES[1] += "No Core Test Power Profile for " + warningPowerProfilePerCore[0] + 
                                ". This option will be disabled. Check Configuration Tab.";
                        // In both cases the core test power profile option (index 3) is unchecked
                        // and disabled.
                        scr.FLAGCHECKED[3] = false;
                        scr.FLAGENABLED[3] = false;
                    }
                }
            }



            return;
        }

        /// <summary>
        /// Reads the whole file and puts each line with a recognised key into a fixed slot, in the
        /// order checkSoCSyntax relies on. Lines with unknown keys are dropped. When a key appears
        /// twice, the later line replaces the earlier one.
        /// </summary>
        private string[] OrderSoCSyntax(string SoCFile)
        {

            // Twelve slots, one per key, in the same order as socCheckList. Slots stay "" when
            // their key is absent.
            string[] order = new string[12];
            for(int i = 0; i < order.Length; i++)
            {
                order[i] = "";
            }
            // File.ReadAllLines loads the whole file at once and throws if the path cannot be
            // read.
            string[] SoCFileLines = File.ReadAllLines(SoCFile);
            for (int i = 0; i < SoCFileLines.Length; i++)
            {
                
                if (SoCFileLines[i].Length != 0 && !SoCFileLines[i].StartsWith("#", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Uses the same cutting at '#' and ':' as the main loop, so keys match exactly
                    // and case-sensitively. The untouched original line is what gets stored.
                    string[] syntaxLine = SoCFileLines[i].Trim().Split('#')[0].Trim().Split(':');

                    if (syntaxLine[0] == "ISLAND")
                    {
                        order[0] = SoCFileLines[i];
                    }
                    if (syntaxLine[0] == "C")
                    {
                        order[1] = SoCFileLines[i];
                    }
                    if (syntaxLine[0] == "CORETYPE")
                    {
                        order[2] = SoCFileLines[i];
                    }
                    if (syntaxLine[0] == "ISLAND_ASSIGN")
                    {
                        order[3] = SoCFileLines[i];
                    }
                    if (syntaxLine[0] == "V_LEVEL")
                    {
                        order[4] = SoCFileLines[i];
                    }
                    if (syntaxLine[0] == "TDM_FQ")
                    {
                        order[5] = SoCFileLines[i];
                    }
                    if (syntaxLine[0] == "F_ISLAND")
                    {
                        order[6] = SoCFileLines[i];
                    }
                    if (syntaxLine[0] == "TI_TIME")
                    {
                        order[7] = SoCFileLines[i];
                    }
                    if (syntaxLine[0] == "SR_TIME")
                    {
                        order[8] = SoCFileLines[i];
                    }
                    if (syntaxLine[0] == "P_CORE")
                    {
                        order[9] = SoCFileLines[i];
                    }
                    if (syntaxLine[0] == "SP_CORE")
                    {
                        order[10] = SoCFileLines[i];
                    }
                    if (syntaxLine[0] == "P_ISLAND")
                    {
                        order[11] = SoCFileLines[i];
                    }

                }
            }

            return order;
        }

        /// <summary>
        /// Checks a bracketed list of names made of symbol followed by a number, which must run 1,
        /// 2, 3, … with no gaps, and returns their count. For example, "[I1 I2 I3]" gives "3", "[I1
        /// I3]" fails at I3, and "[]" passes with count "0".
        /// </summary>
        private string[] checkSoCSimpleVectorSyntax(string input, string symbol, string group)
        {
            string[] SOCMessages = { "OK", "Proceed:OK", "0" };
            int counter = 1;
            // The whole line, stripped of whitespace, must be '[', zero or more names, then ']'.
            // group is used as the regex group name, so it must be a valid group name.
            string patternLine = @"^(\[){1}(?<" + group + @">" + symbol + @"\d+)*(\]){1}$";
            string pattern = @"(?<" + group + @">" + symbol + @"\d+)";
            Regex r = new Regex(patternLine);
            Regex rx = new Regex(pattern);
            // All spaces and tabs are removed, so "[I1 I2]" becomes "[I1I2]". The greedy \d+ still
            // separates the names because each one starts with the symbol.
            string input2 = input.Trim().Replace(" ", "").Replace("\t", "").Split('#')[0];
            string input3 = input2.Replace("[", "").Replace("]", "");

            // The group numbers include the whole-match group 0. Only the group whose name equals
            // group is compared below.
            int[] gnums = rx.GetGroupNumbers();
            // Because of the ^ and $ anchors this is either 0 or 1 match. Anything else, such as
            // missing brackets or stray characters, fails with count "0".
            if (Regex.Matches(input2, patternLine).Count == 1)
            {
                foreach (Match m in Regex.Matches(input2, patternLine))
                {
                    if (m.Success)
                    {
                        foreach (Match q in Regex.Matches(input3, pattern))
                        {
                            foreach (int gnum in gnums)
                            {
                                if (rx.GroupNameFromNumber(gnum) == group)
                                {
                                    if (q.Groups[gnum].Value != "")
                                    {
                                        //I1, I2 ...
                                        if (q.Groups[gnum].Value != symbol + counter.ToString())
                                        {
                                            SOCMessages[0] = "Fail";
                                            SOCMessages[1] = "Check syntax in " + group + ".";

                                            // This break leaves only the group loop. The check at
                                            // the end of each token stops the token loop as well.
                                            break;
                                        }
                                        counter++;
                                    }

                                }

                            }
                            if (SOCMessages[0] != "OK")
                            {
                                break;
                            }
                        }
                        if (SOCMessages[0] == "OK")
                        {
                            // counter has advanced once per accepted name, so counter - 1 is the
                            // count, for example 3 for I1..I3.
                            SOCMessages[2] = (counter - 1).ToString();
                        }

                    }
                    else
                    {
                        SOCMessages[0] = "Fail";
                        SOCMessages[1] = "Check syntax in " + group + ".";
                        break;
                    }
                }
            }
            else
            {
                SOCMessages[0] = "Fail";
                SOCMessages[1] = "Check syntax in " + group + ".";
            }
            return SOCMessages;
        }


        /// <summary>
        /// Checks a list of "(A&lt;i&gt;,B&lt;j&gt;)value" entries that must run row by row: every
        /// j from 1 up to symbol2[1] for i = 1, then again for i = 2, and so on. Optionally the row
        /// and column counts must equal the expected sizes. On success it returns the number of
        /// values as the count.
        /// </summary>
        private string[] checkSoCCDoubleVectorWithValueSyntax(string input, string[] symbol1, string[] symbol2, string group, bool checkVar1, bool checkVar2)
        {
            string[] SOCMessages = { "OK", "Proceed:OK", "0" };
            int counter1 = 1;
            int counter2 = 1;
            List<string> valuesList = new List<string>();
            // After whitespace removal, a valid input looks like "[(I1,V1)400(I1,V2)600]". Values
            // are unsigned decimals with no sign or exponent.
            string patternLine = @"^" + @"\[{1}(?<" + group + @">\(" + symbol1[0] + @"\d+," + symbol2[0] + @"\d+\)\d+(\.\d+)?)*\]$";
            // .NET numbers the unnamed (\.\d+) group before the named ones, and these are numbered
            // left to right. So in each match var1 is handled before var2, and var2 before value,
            // which the counter logic depends on.
            string pattern = @"(?<var1>\(" + symbol1[0] + @"\d+)," + @"(?<var2>" + symbol2[0] + @"\d+\))" + @"(?<value>\d+(\.\d+)?)";
            Regex r = new Regex(patternLine);
            Regex rx = new Regex(pattern);
            string input2 = input.Trim().Replace(" ", "").Replace("\t", "").Split('#')[0];
            string input3 = input2.Replace("[", "").Replace("]", "");
            int[] gnums = rx.GetGroupNumbers();

            if (Regex.Matches(input2, patternLine).Count == 1)
            {
                foreach (Match m in Regex.Matches(input2, patternLine))
                {
                    if (m.Success)
                    {

                        foreach (Match q in Regex.Matches(input3, pattern))
                        {
                            foreach (int gnum in gnums)
                            {
                                if (rx.GroupNameFromNumber(gnum) == "var1" && q.Groups[gnum].Value != "")
                                {
                                    if (q.Groups[gnum].Value != "(" + symbol1[0] + counter1.ToString())
                                    {
                                        SOCMessages[0] = "Fail";
                                        SOCMessages[1] = "Check syntax in " + group + ".";
                                        break;
                                    }
                                    // The row has wrapped, because counter2 has passed the
                                    // expected column count. The new row therefore starts again
                                    // from column 1.
                                    if (counter2 > int.Parse(symbol2[1]))
                                    {
                                        counter2 = 1;
                                    }
                                }
                                if (rx.GroupNameFromNumber(gnum) == "var2" && q.Groups[gnum].Value != "")
                                {
                                    if (q.Groups[gnum].Value != symbol2[0] + counter2.ToString() + ")")
                                    {
                                        SOCMessages[0] = "Fail";
                                        SOCMessages[1] = "Check syntax in " + group + ".";
                                        break;
                                    }

                                    // With symbol2[1] = "2" and entries
                                    // (I1,V1)(I1,V2)(I2,V1)(I2,V2), counter2 reaches 3 after
                                    // (I1,V2), which moves counter1 to 2. It is reset before
                                    // (I2,V1). At the end counter1 = 3 and counter2 = 3.
                                    counter2++;
                                    if (counter2 > int.Parse(symbol2[1]))
                                    {
                                        counter1++;
                                    }
                                }
                                if (rx.GroupNameFromNumber(gnum) == "value" && q.Groups[gnum].Value != "")
                                {
                                    valuesList.Add(q.Groups[gnum].Value);
                                }
                            }
                            if (SOCMessages[0] != "OK")
                            {
                                break;
                            }
                        }

                        if (SOCMessages[0] == "OK")
                        {
                            // Rows times columns must equal the number of values. In the example,
                            // (3-1)*(3-1) = 4 matches the 4 values. This break leaves the outer
                            // match loop.
                            if (((counter1 - 1) * (counter2 - 1)) != valuesList.Count())
                            {
                                SOCMessages[0] = "Fail";
                                SOCMessages[1] = "Check syntax in " + group + ". Inconcistency in " + symbol1[0] + ".";
                                break;
                            }
                            // When checkVar1 is true, the number of rows must equal symbol1[1],
                            // for example the island count from ICVF[0].
                            if (checkVar1 == true)
                            {
                                if (counter1 - 1 != int.Parse(symbol1[1]))
                                {
                                    SOCMessages[0] = "Fail";
                                    SOCMessages[1] = "Check syntax in " + group + ". Inconcistency in " + symbol1[0] + ".";
                                    break;
                                }
                            }
                            // When checkVar2 is true, the number of columns must equal symbol2[1].
                            if (checkVar2 == true)
                            {
                                if ((counter2 - 1) != int.Parse(symbol2[1]))
                                {
                                    SOCMessages[0] = "Fail";
                                    SOCMessages[1] = "Check syntax in " + group + ". Inconcistency in " + symbol2[0] + ".";
                                    break;
                                }

                            }

                        }
                        if (SOCMessages[0] == "OK")
                        {
                            SOCMessages[2] = valuesList.Count().ToString();
                        }
                    }
                    else
                    {
                        SOCMessages[0] = "Fail";
                        SOCMessages[1] = "Check syntax in " + group + ".";
                        break;
                    }
                }
            }
            else
            {
                SOCMessages[0] = "Fail";
                SOCMessages[1] = "Check syntax in " + group + ".";
            }

            if (SOCMessages[0] == "OK")
            {
                // This check runs on the raw input and needs each pair and its value to be separated
                // by blanks. For example "(I1,V1) 0.9" gives two tokens per value, while
                // "(I1,V1)0.9" gives only one and fails.
                string[] tokens = input.Split('[')[1].Split(']')[0].Trim().Replace("\t", " ").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (tokens.Length == ((valuesList.Count()) * 2))
                {
                    List<string> valueTokens = new List<string>();
                    for (int i = 0; i < tokens.Length; i++)
                    {
                        // A token that contains the first symbol's letter is taken to be a pair
                        // such as "(I1,V1)". The rest are taken to be values, and each must be one
                        // of the values parsed above.
                        if (!tokens[i].Contains(symbol1[0]))
                        {
                            valueTokens.Add(tokens[i]);
                        }
                    }
                    if (valueTokens.Except(valuesList).Count() > 0)
                    {
                        SOCMessages[0] = "Fail";
                        SOCMessages[1] = "Check spaces between values in " + group + ".";
                    }
                }
                else
                {
                    SOCMessages[0] = "Fail";
                    SOCMessages[1] = "Check spaces between values in " + group + ".";
                }
            }
            // The count is "0" unless every check, including the spacing check, passed.
            return SOCMessages;
        }

    }
}
