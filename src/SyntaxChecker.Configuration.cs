/*
 * Validates a configuration file line by line, turns accepted settings into values in scr.CONFIG
 * and scr.HOTSPOTPARAMETERS, and builds a result summary in scr.CONFIGMESSAGES. checkConfigSyntax
 * gets the lines from OrderConfigSyntax and skips blank lines and lines starting with '#'. It
 * splits each remaining line on '=' and hands the key to a branch that checks the value and either
 * stores it, often as a numeric code, or records an error. Problems are gathered in separate
 * lists: hard errors, path problems that count only as warnings, and soft warnings, while the
 * names seen are kept so that missing required names can be found after the loop. The summary is
 * FAIL when a required name is missing or any error was recorded, Warning when only warnings were
 * gathered, and otherwise keeps the OK text set at the start. Unit text is checked through
 * checkUnitsSyntax, and the Units list is checked against soc2d.MU.unitsByAbrev.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using RTree;

namespace TDMSLibrary2DSoC
{
    public partial class SyntaxChecker
    {
        /// <summary>
        /// Returns nothing and writes its results into scr instead: accepted values go to fixed
        /// slots of scr.CONFIG and scr.HOTSPOTPARAMETERS, and the summary goes to
        /// scr.CONFIGMESSAGES. Except for the PowerConstraint slot, a slot is written only when its
        /// line passes, so a slot whose line is absent or rejected keeps whatever scr held before
        /// the call. soc2d is read only by the Units branch.
        /// </summary>
        public void checkConfigSyntax(string configFile, createSoC soc2d)
        {


            // Files warnings
            scr.CONFIGMESSAGES = new string[] {Path.GetFileNameWithoutExtension(configFile)+":OK", "Proceed:Syntax OK." };
            //File Errors
            List<string> fileErrors = new List<string>();
            // Holds HotSpotPath problems found when no thermal flag is set in hotspotParam.
            // Entries keep the "name:Error:message" form but are shown in the Warning summary, so
            // they cannot turn the result into FAIL.
            List<string> fileErrorsSuggestion = new List<string>();
            //Units for param
            string[] tempUnitsArrays = new string[3]; 
            // Parameters checks
            List<string> paramsChecked = new List<string>();
            // Parameters list
            List<string> allParamsChecked = new List<string>() { "soc", "tam", "Method", "GRDImpl", "SAImpl", "ChangedTasks", "NoReruns", "Step", "InitTemp", "SAMidResults", "Binheight", "RPImpl", "PtraceEnable", "PtracePeriod", "UseIntervals", "EnableStateRetention", "WrapperImpact", "ThermalEnable", "PowerEnable", "InitFreq", "hotspotParam", "SchedulerPath", "HotSpotPath", "Units" };
            // Parameters list with thermals
            List<string> incorrectParamsCheckedWithoutThermals = new List<string>() { "soc", "tam", "Method", "GRDImpl", "SAImpl", "ChangedTasks", "NoReruns", "Step", "InitTemp", "SAMidResults", "Binheight", "RPImpl", "PtraceEnable", "PtracePeriod", "UseIntervals", "EnableStateRetention", "WrapperImpact", "ThermalEnable", "PowerEnable", "InitFreq", "hotspotParam", "SchedulerPath", "Units" };
            // Incorrect Parameters
            //Missing Params found
            List<string> incorrectParams = new List<string>();
            // Gets "HotSpotPath" only inside the HotSpotPath branch, when no thermal flag is set.
            // After the loop, names from this list that were never seen are added to the warnings
            // instead of the required names.
            List<string> incorrectParamsSuggestions = new List<string>();
            // Missing params to warn
            List<string> suggestionParams = new List<string>();
            //Order params
            string[] paramsToBeChecked = OrderConfigSyntax(configFile);
            // Lines are handled in the order OrderConfigSyntax returns them. The HotSpotPath
            // branch reads scr.HOTSPOTPARAMETERS as it stands at that moment, so a hotspotParam
            // line handled before it decides whether its path problems are errors or warnings.
            for (int i = 0; i < paramsToBeChecked.Length; i++)
            {
                
                // Empty lines and lines whose first character is '#' are skipped without being
                // recorded. Only the first character is tested: a line that arrives with spaces
                // before its '#' reaches the split below, leaves a single empty piece and is
                // reported as wrong syntax.
                if (paramsToBeChecked[i].Length != 0 && !paramsToBeChecked[i].StartsWith("#", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Removes the trailing comment and splits on '='. "soc = a.soc # x" gives
                    // ["soc", " a.soc"], since the key is trimmed.
                    string[] tmpParam = paramsToBeChecked[i].Split('#')[0].Trim().Split('=');
                    // Only the key is trimmed here, and each branch trims the value itself. Keys
                    // are compared case-sensitively, and no branch handles an unknown key, so a
                    // line such as "Soc = a.soc" is ignored with no message and soc is later
                    // reported as missing.
                    tmpParam[0] = tmpParam[0].Trim();
                    // A line without '=', such as "soc" alone, gives one piece and gets the
                    // generic error below. If a line has more than one '=', only the text between
                    // the first and the second '=' is read as the value.
                    if (tmpParam.Length >= 2)
                    {
                        if (tmpParam[0] == "soc")
                        {
                            // Each branch records its key before checking the value. A line that
                            // is present but invalid therefore counts as found and is reported by
                            // its own error, not as a missing name. Duplicate lines add the key
                            // twice, and the later line overwrites the slot.
                            paramsChecked.Add(tmpParam[0]);
                            // The tests run in sequence: empty value, then File.Exists on the path
                            // as written (a relative path resolves against the process's current
                            // directory), then an exact ".soc" extension. An existing "chip.SOC"
                            // fails only the last test, because the comparison is case-sensitive.
                            if (tmpParam[1].Trim().Split('#')[0].Trim() == "")
                            {
                                fileErrors.Add("soc:Error:No SoC definition file.");
                            }
                            else if (!File.Exists(tmpParam[1].Trim().Split('#')[0].Trim()))
                            {
                                fileErrors.Add("soc:Error:SoC definition file cannot be found.");
                            }
                            else if (Path.GetExtension(tmpParam[1].Trim().Split('#')[0].Trim()) != ".soc")
                            {
                                fileErrors.Add("soc:Error:No SoC definition file. Check Extension.");
                            }
                            else
                            {
                                // Stores the path text exactly as it was written in the file, with
                                // no conversion to a full path.
                                scr.CONFIG[0] = tmpParam[1].Trim().Split('#')[0].Trim();
                            }

                        }
                        else if (tmpParam[0] == "tam")
                        {
                            paramsChecked.Add(tmpParam[0]);
                            // Uses the same three tests as soc, with ".tam" as the required
                            // extension. Only a path that passes all three reaches scr.CONFIG[1].
                            if (tmpParam[1].Trim().Split('#')[0].Trim().Length == 0)
                            {
                                fileErrors.Add("tam:Error:No TAM definition file.");
                            }
                            else if (!File.Exists(tmpParam[1].Trim().Split('#')[0].Trim()))
                            {
                                fileErrors.Add("tam:Error:TAM definition file cannot be found.");
                            }
                            else if (Path.GetExtension(tmpParam[1].Trim().Split('#')[0].Trim()) != ".tam")
                            {
                                fileErrors.Add("tam:Error:No TAM definition file. Check Extension.");
                            }
                            else
                            {
                                scr.CONFIG[1] = tmpParam[1].Trim().Split('#')[0].Trim();
                            }
                        }
                        else if (tmpParam[0] == "Method")
                        {
                            paramsChecked.Add(tmpParam[0]);
                            // Accepts exactly "GRD" or "SA"; "sa" and "Grd" fail with the
                            // accepted-values error.
                            if (tmpParam[1].Trim().Split('#')[0].Trim().Length == 0)
                            {
                                fileErrors.Add("Method:Error:No value.");
                            }
                            else if (tmpParam[1].Trim().Split('#')[0].Trim() != "GRD" && tmpParam[1].Trim().Split('#')[0].Trim() != "SA")
                            {
                                fileErrors.Add("Method:Error:Accepted values are GRD / SA.");
                            }
                            else
                            {
                                // Stored as text, unlike GRDImpl and SAImpl, which are turned into
                                // digit codes.
                                scr.CONFIG[2] = tmpParam[1].Trim().Split('#')[0].Trim();
                            }
                        }
                        else if (tmpParam[0] == "GRDImpl")
                        {
                            paramsChecked.Add(tmpParam[0]);
                            if (tmpParam[1].Trim().Split('#')[0].Trim().Length == 0)
                            {
                                fileErrors.Add("GRDImpl:Error:No value.");
                            }
                            else if (tmpParam[1].Trim().Split('#')[0].Trim() != "Normal" && tmpParam[1].Trim().Split('#')[0].Trim() != "Enhanced")
                            {
                                fileErrors.Add("GRDImpl:Error:Accepted values are Normal / Enhanced.");
                            }
                            else
                            {
                                // Maps the name to a code: "Normal" becomes "0" and "Enhanced"
                                // becomes "1". The test above lets only these two names through,
                                // so scr.CONFIG[3] only ever receives "0" or "1" from this branch.
                                string valueTmp = tmpParam[1].Trim().Split('#')[0].Trim();
                                if (valueTmp == "Normal")
                                {
                                    valueTmp = "0";
                                }
                                if (valueTmp == "Enhanced")
                                {
                                    valueTmp = "1";
                                }

                                scr.CONFIG[3] = valueTmp;

                            }
                        }
                        else if (tmpParam[0] == "SAImpl")
                        {
                            paramsChecked.Add(tmpParam[0]);
                            if (tmpParam[1].Trim().Split('#')[0].Trim().Length == 0)
                            {
                                fileErrors.Add("SAImpl:Error:No value.");
                            }
                            else if (tmpParam[1].Trim().Split('#')[0].Trim() != "Normal" && tmpParam[1].Trim().Split('#')[0].Trim() != "Fast" && tmpParam[1].Trim().Split('#')[0].Trim() != "Enhanced")
                            {
                                fileErrors.Add("SAImpl:Error:Accepted values are Normal / Fast / Enhanced.");
                            }
                            else
                            {
                                // Maps the name to a code: "Enhanced" becomes "1", "Normal"
                                // becomes "2" and "Fast" becomes "3". The numbering differs from
                                // GRDImpl and starts at 1, so this branch never stores "0" in
                                // scr.CONFIG[4].
                                string valueTmp = tmpParam[1].Trim().Split('#')[0].Trim();
                                valueTmp = tmpParam[1].Trim().Split('#')[0].Trim();
                                if (valueTmp == "Enhanced")
                                {
                                    valueTmp = "1";
                                }
                                if (valueTmp == "Normal")
                                {
                                    valueTmp = "2";
                                }
                                if (valueTmp == "Fast")
                                {
                                    valueTmp = "3";
                                }

                                scr.CONFIG[4] = valueTmp;

                            }
                        }
                        else if (tmpParam[0] == "ChangedTasks")
                        {
                            paramsChecked.Add(tmpParam[0]);
                            if (tmpParam[1].Trim().Split('#')[0].Trim().Length == 0)
                            {
                                fileErrors.Add("ChangedTasks:Error:No value.");
                            }
                            else
                            {

                                // int.TryParse accepts a leading sign, so "-2" or "+3" parse. A
                                // value outside the int range fails and is reported as not an
                                // integer.
                                if (!int.TryParse(tmpParam[1].Trim().Split('#')[0].Trim(), out int cngdTasks))
                                {
                                    fileErrors.Add("ChangedTasks:Error:Accepted values are integers.");
                                }
                                else
                                {
                                    // Warnings added to suggestionParams reach the summary when
                                    // there is no error.
                                    if (cngdTasks != 3)
                                    {
                                        suggestionParams.Add("ChangedTasks:Warning:A value of 3 is proposed (SA)");
                                    }
                                    // The warning above is advice only, and the value is stored
                                    // anyway. The slot receives the trimmed original text rather
                                    // than the parsed number, so "+3" is kept as "+3".
                                    scr.CONFIG[5] = tmpParam[1].Trim().Split('#')[0].Trim();

                                }


                            }
                        }
                        else if (tmpParam[0] == "NoReruns")
                        {
                            paramsChecked.Add(tmpParam[0]);
                            if (tmpParam[1].Trim().Split('#')[0].Trim().Length == 0)
                            {
                                fileErrors.Add("NoReruns:Error:No value.");
                            }
                            else
                            {

                                // Any integer is accepted, including 0 and negative values. Only
                                // values above 1 add the runtime warning: "2" warns, "1" does not,
                                // and both are stored in scr.CONFIG[6].
                                if (!int.TryParse(tmpParam[1].Trim().Split('#')[0].Trim(), out int reRuns))
                                {
                                    fileErrors.Add("NoReruns:Error:Accepted values are integers.");
                                }
                                else
                                {
                                    if (reRuns > 1)
                                    {
                                        suggestionParams.Add("NoReruns:Warning:A value greater than 1 may increase considerably the runtime of SA.");
                                    }
                                    scr.CONFIG[6] = tmpParam[1].Trim().Split('#')[0].Trim();

                                }

                            }
                        }
                        else if (tmpParam[0] == "Step")
                        {
                            paramsChecked.Add(tmpParam[0]);
                            if (tmpParam[1].Trim().Split('#')[0].Trim().Length == 0)
                            {
                                fileErrors.Add("Step:Error:No value.");
                            }
                            else
                            {

                                // double.TryParse here uses the current culture, unlike
                                // PtracePeriod, which fixes the invariant culture, so the accepted
                                // decimal separator depends on the machine's settings.
                                if (!double.TryParse(tmpParam[1].Trim().Split('#')[0].Trim(), out double cngStep))
                                {
                                    fileErrors.Add("Step:Error:Accepted values are of float type.");
                                }
                                else
                                {
                                    // The comparison is exact on the parsed double: "0.9990"
                                    // parses to the same value as 0.999 and draws no warning,
                                    // while "0.99" warns. In both cases the text is stored in
                                    // scr.CONFIG[7].
                                    if (cngStep != 0.999)
                                    {
                                        suggestionParams.Add("Step:Warning:A value of 0.999 is proposed (SA).");
                                    }
                                    scr.CONFIG[7] = tmpParam[1].Trim().Split('#')[0].Trim();

                                }

                            }
                        }
                        else if (tmpParam[0] == "InitTemp")
                        {
                            paramsChecked.Add(tmpParam[0]);
                            if (tmpParam[1].Trim().Split('#')[0].Trim().Length == 0)
                            {
                                fileErrors.Add("InitTemp:Error:No value.");
                            } 
                            
                            // The value must be an integer, so a decimal such as "400.5" is
                            // rejected. "400" draws no warning; any other integer, for example
                            // 350, adds the SA warning and is still stored in scr.CONFIG[8].
                            if (!int.TryParse(tmpParam[1].Trim().Split('#')[0].Trim(), out int temp) )
                            {
                                fileErrors.Add("InitTemp:Error:Accepted values are integers.");
                            }
                            else
                            {
                                if (temp != 400)
                                {
                                    suggestionParams.Add("InitTemp:Warning:A value of 400 is proposed (SA).");
                                }
                                scr.CONFIG[8] = tmpParam[1].Trim().Split('#')[0].Trim();

                            }


                        }
                        else if (tmpParam[0] == "SAMidResults")
                        {
                            paramsChecked.Add(tmpParam[0]);
                            // SAMidResults and the flag keys further down accept only lowercase
                            // "true" or "false" and store the text unchanged, so "True" fails.
                            if (tmpParam[1].Trim().Split('#')[0].Trim().Length == 0)
                            {
                                fileErrors.Add("SAMidResults:Error:No value.");
                            }
                            else if (tmpParam[1].Trim().Split('#')[0].Trim() != "true" && tmpParam[1].Trim().Split('#')[0].Trim() != "false")
                            {
                                fileErrors.Add("SAMidResults:Error:Accepted values are true / false.");
                            }
                            else
                            {
                                scr.CONFIG[9] = tmpParam[1].Trim().Split('#')[0].Trim();
                            }
                        }
                        else if (tmpParam[0] == "Binheight")
                        {
                            paramsChecked.Add(tmpParam[0]);
                            if (tmpParam[1].Trim().Split('#')[0].Trim().Length == 0)
                            {
                                fileErrors.Add("Binheight:Error:No value.");
                            }
                            else
                            {

                                // Any value from 5000000 upward passes silently, and a lower value
                                // such as 4000000 warns but is still stored. A value too large for
                                // int, such as 3000000000, fails TryParse and is reported as not
                                // an integer.
                                if (!int.TryParse(tmpParam[1].Trim().Split('#')[0].Trim(), out int binHeight))
                                {
                                    fileErrors.Add("Binheight:Error:Accepted values are integers.");
                                }
                                else
                                {
                                    if ( binHeight < 5000000)
                                    {
                                        suggestionParams.Add("Binheight:Warning:A value greater than 5000000 is proposed (RP).");
                                    }
                                    scr.CONFIG[10] = tmpParam[1].Trim().Split('#')[0].Trim();

                                }

                            }
                        }
                        else if (tmpParam[0] == "RPImpl")
                        {
                            paramsChecked.Add(tmpParam[0]);
                            if (tmpParam[1].Trim().Split('#')[0].Trim().Length == 0)
                            {
                                fileErrors.Add("RPImpl:Error:No value.");
                            }
                            else if (tmpParam[1].Trim().Split('#')[0].Trim() != "BottomLeftRule" && tmpParam[1].Trim().Split('#')[0].Trim() != "BestAreaFit")
                            {
                                fileErrors.Add("RPImpl:Error:Accepted values are BottomLeftRule / BestAreaFit.");
                            }
                            else
                            {
                                // Only "BestAreaFit" and "BottomLeftRule" get past the test above.
                                // They become "0" and "1" respectively, and that code is what
                                // scr.CONFIG[11] receives.
                                string valueTmp = tmpParam[1].Trim().Split('#')[0].Trim();
                                if (valueTmp == "BestAreaFit")
                                {
                                    valueTmp = "0";
                                }
                                else if (valueTmp == "BottomLeftRule")
                                {
                                    valueTmp = "1";
                                }
                                else if (valueTmp == "ContactPoint")
                                {
                                    valueTmp = "2";
                                }
                                else if (valueTmp == "BestLongSideFit")
                                {
                                    valueTmp = "3";
                                }
                                else if (valueTmp == "BestShortSideFit")
                                {
                                    valueTmp = "4";
                                }

                                scr.CONFIG[11] = valueTmp;

                            }
                        }
                        else if (tmpParam[0] == "PtraceEnable")
                        {
                            paramsChecked.Add(tmpParam[0]);
                            // Stored in scr.CONFIG[12] with the same lowercase true / false rule
                            // as the other flags.
                            if (tmpParam[1].Trim().Split('#')[0].Trim().Length == 0)
                            {
                                fileErrors.Add("PtraceEnable:Error:No value.");
                            }
                            else if (tmpParam[1].Trim().Split('#')[0].Trim() != "true" && tmpParam[1].Trim().Split('#')[0].Trim() != "false")
                            {
                                fileErrors.Add("PtraceEnable:Error:Accepted values are true / false.");
                            }
                            else
                            {
                                scr.CONFIG[12] = tmpParam[1].Trim().Split('#')[0].Trim();
                            }
                        }
                        else if (tmpParam[0] == "PtracePeriod")
                        {
                            // The expected form is number:unit, for example "200:us". The two
                            // parts are checked independently and can each add an error.
                            // ptracePeriodCheck records that the unit passed, so the slots are
                            // written only when both parts are valid.
                            bool ptracePeriodCheck = false;
                            paramsChecked.Add(tmpParam[0]);
                            if (tmpParam[1].Split(':').Length > 1)
                            {
                                // The unit is the text after the first ':', trimmed.
                                // checkUnitsSyntax is called with 4 as its third argument, and a
                                // result whose first element is "Fail" carries the message in its
                                // second element.
                                tempUnitsArrays = checkUnitsSyntax(tmpParam[1].Split(':')[1].Trim().Split('#')[0].Trim(), "PtracePeriod", 4);
                                if (tempUnitsArrays[0] == "Fail")
                                {
                                    fileErrors.Add("PtracePeriod:Error:" + tempUnitsArrays[1]);
                                }
                                else
                                {
                                    ptracePeriodCheck = true;

                                }



                            }
                            else
                            {
                                fileErrors.Add("PtracePeriod:Error:No units. For example 200:us");
                            }

                            // This tests the whole value, so ":us" with no number is not caught
                            // here. Its empty number part then fails the float parse below
                            // instead.
                            if (tmpParam[1].Trim().Split('#')[0].Trim() == "")
                            {
                                fileErrors.Add("PtracePeriod:Error:No value.");
                            }
                            else
                            {
                                // Only the text before ':' is parsed, with a dot as the decimal
                                // separator.
                                if (!float.TryParse(tmpParam[1].Trim().Split(':')[0].Trim().Split('#')[0].Trim(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float ptracePeriod))
                                {
                                    fileErrors.Add("PtracePeriod:Error:Accepted values are of float type.");
                                }
                                else if (ptracePeriodCheck)
                                {
                                    // Convert.ToInt32 rounds to the nearest integer and sends
                                    // halves to the even neighbour, so "200.4:us" stores "200" and
                                    // "2.5:us" stores "2". The unit text, for example "us", goes
                                    // to scr.CONFIG[14] as written.
                                    scr.CONFIG[13] = Convert.ToInt32(ptracePeriod).ToString();
                                    scr.CONFIG[14] = tmpParam[1].Split(':')[1].Trim().Split('#')[0].Trim();
                                }
                            }




                        }
                        else if (tmpParam[0] == "UseIntervals")
                        {
                            paramsChecked.Add(tmpParam[0]);
                            // This key and the flag keys that follow share one pattern: lowercase
                            // "true" or "false" only, stored as text in their own slot
                            // (UseIntervals 15, EnableStateRetention 16, WrapperImpact 17,
                            // ThermalEnable 18, RegisterOutput 19, PowerEnable 20).
                            if (tmpParam[1].Trim().Split('#')[0].Trim().Length == 0)
                            {
                                fileErrors.Add("UseIntervals:Error:No value.");
                            }
                            else if (tmpParam[1].Trim().Split('#')[0].Trim() != "true" && tmpParam[1].Trim().Split('#')[0].Trim() != "false")
                            {
                                fileErrors.Add("UseIntervals:Error:Accepted values are true / false.");
                            }
                            else
                            {
                                scr.CONFIG[15] = tmpParam[1].Trim().Split('#')[0].Trim();
                            }
                        }
                        else if (tmpParam[0] == "EnableStateRetention")
                        {
                            paramsChecked.Add(tmpParam[0]);
                            if (tmpParam[1].Trim().Split('#')[0].Trim().Length == 0)
                            {
                                fileErrors.Add("EnableStateRetention:Error:No value.");
                            }
                            else if (tmpParam[1].Trim().Split('#')[0].Trim() != "true" && tmpParam[1].Trim().Split('#')[0].Trim() != "false")
                            {
                                fileErrors.Add("EnableStateRetention:Error:Accepted values are true / false.");
                            }
                            else
                            {
                                scr.CONFIG[16] = tmpParam[1].Trim().Split('#')[0].Trim();
                            }
                        }
                        else if (tmpParam[0] == "WrapperImpact")
                        {
                            paramsChecked.Add(tmpParam[0]);
                            if (tmpParam[1].Trim().Split('#')[0].Trim().Length == 0)
                            {
                                fileErrors.Add("WrapperImpact:Error:No value.");
                            }
                            else if (tmpParam[1].Trim().Split('#')[0].Trim() != "true" && tmpParam[1].Trim().Split('#')[0].Trim() != "false")
                            {
                                fileErrors.Add("WrapperImpact:Error:Accepted values are true / false.");
                            }
                            else
                            {
                                scr.CONFIG[17] = tmpParam[1].Trim().Split('#')[0].Trim();
                            }
                        }
                        else if (tmpParam[0] == "ThermalEnable")
                        {
                            paramsChecked.Add(tmpParam[0]);
                            if (tmpParam[1].Trim().Split('#')[0].Trim().Length == 0)
                            {
                                fileErrors.Add("ThermalEnable:Error:No value.");
                            }
                            else if (tmpParam[1].Trim().Split('#')[0].Trim() != "true" && tmpParam[1].Trim().Split('#')[0].Trim() != "false")
                            {
                                fileErrors.Add("ThermalEnable:Error:Accepted values are true / false.");
                            }
                            else
                            {
                                scr.CONFIG[18] = tmpParam[1].Trim().Split('#')[0].Trim();
                            }
                        }
                        else if (tmpParam[0] == "RegisterOutput")
                        {
                            // RegisterOutput is validated like the other flags but is not among
                            // the expected names listed before the loop, so leaving it out of the
                            // file gives neither an error nor a warning.
                            paramsChecked.Add(tmpParam[0]);
                            if (tmpParam[1].Trim().Split('#')[0].Trim().Length == 0)
                            {
                                fileErrors.Add("RegisterOutput:Error:No value.");
                            }
                            else if (tmpParam[1].Trim().Split('#')[0].Trim() != "true" && tmpParam[1].Trim().Split('#')[0].Trim() != "false")
                            {
                                fileErrors.Add("RegisterOutput:Error:Accepted values are true / false.");
                            }
                            else
                            {
                                scr.CONFIG[19] = tmpParam[1].Trim().Split('#')[0].Trim();
                            }
                        }
                        else if (tmpParam[0] == "PowerEnable")
                        {
                            paramsChecked.Add(tmpParam[0]);
                            if (tmpParam[1].Trim().Split('#')[0].Trim().Length == 0)
                            {
                                fileErrors.Add("PowerEnable:Error:No value.");
                            }
                            else if (tmpParam[1].Trim().Split('#')[0].Trim() != "true" && tmpParam[1].Trim().Split('#')[0].Trim() != "false")
                            {
                                fileErrors.Add("PowerEnable:Error:Accepted values are true / false.");
                            }
                            else
                            {
                                scr.CONFIG[20] = tmpParam[1].Trim().Split('#')[0].Trim();
                            }
                        }
                        else if (tmpParam[0] == "PowerConstraint")
                        {
                            // powerConsSimple starts empty and gets a value only on a fully valid
                            // line, so it doubles as the value written to the slot when the line
                            // fails.
                            bool powerConsSimpleCheck = false;
                            string powerConsSimple = "";
                            paramsChecked.Add(tmpParam[0]);
                            // The mode is the first space-separated word, as in "TotalSoC 5:W" or
                            // "PerIslandFromFile". Like RegisterOutput, PowerConstraint is not
                            // among the expected names, so the file may leave it out.
                            if (tmpParam[1].Trim().Split(' ')[0].Split('#')[0].Trim().Length == 0)
                            {
                                fileErrors.Add("PowerConstraint:Error:No value.");
                            }
                            else if (tmpParam[1].Trim().Split(' ')[0].Split('#')[0].Trim() != "TotalSoC" && tmpParam[1].Trim().Split(' ')[0].Split('#')[0].Trim() != "PerIslandFromFile")
                            {
                                fileErrors.Add("PowerConstraint:Error:Accepted values are TotalSoC value / PerIslandFromFile.");
                            }
                            else if (tmpParam[1].Trim().Split(' ')[0].Split('#')[0].Trim() == "TotalSoC")
                            {
                                // The unit after ':' is checked against group 1. Without a ':' the
                                // unit is missing, which is an error.
                                if (tmpParam[1].Split(':').Length > 1)
                                {
                                    tempUnitsArrays = checkUnitsSyntax(tmpParam[1].Split(':')[1].Trim().Split('#')[0].Trim(), "PowerConstraint", 1);
                                    if (tempUnitsArrays[0] == "Fail")
                                    {
                                        fileErrors.Add("PowerConstraint:Error:" + tempUnitsArrays[1]);
                                    }
                                    else
                                    {
                                        powerConsSimpleCheck = true;
                                    }
                                }
                                else
                                {
                                    fileErrors.Add("PowerConstraint:Error:No unit. For example TotalSoC 5:W");
                                }


                                // The number is the second space-separated piece, taken up to its
                                // ':', for example "5" from "TotalSoC 5:W". With two spaces
                                // between the words that piece is empty and the parse below fails.
                                if (tmpParam[1].Trim().Split(' ').Length < 2)
                                {
                                    fileErrors.Add("PowerConstraint:Error:No value for power constraint.");
                                }
                                else
                                {
                                    // double.TryParse uses the current culture here, as in Step,
                                    // so the decimal separator accepted for the power value
                                    // depends on the machine.
                                    if (!double.TryParse(tmpParam[1].Trim().Split(' ')[1].Split(':')[0].Split('#')[0].Trim(), out double powerConstraint))
                                    {
                                        fileErrors.Add("PowerConstraint:Error:Accepted values are of float type.");
                                    }
                                    else if (powerConsSimpleCheck)
                                    {
                                        // The whole text is stored, mode included, for example
                                        // "TotalSoC 5:W", but only when both the unit and the
                                        // number passed.
                                        powerConsSimple = tmpParam[1].Trim().Split('#')[0].Trim();
                                    }
                                }
                            }
                            else
                            {
                                // PerIslandFromFile needs no number or unit, and whatever follows
                                // the word on the line is stored with it.
                                powerConsSimple = tmpParam[1].Trim().Split('#')[0].Trim();
                            }


                            // Runs on every PowerConstraint line, so a rejected line sets
                            // scr.CONFIG[21] to "" instead of leaving an earlier value in place.
                            scr.CONFIG[21] = powerConsSimple;
                        }
                        else if (tmpParam[0] == "InitFreq")
                        {
                            paramsChecked.Add(tmpParam[0]);
                            if (tmpParam[1].Trim().Split('#')[0].Trim().Length == 0)
                            {
                                fileErrors.Add("InitFreq:Error:No value.");
                            }
                            else if (tmpParam[1].Trim().Split('#')[0].Trim() != "min" && tmpParam[1].Trim().Split('#')[0].Trim() != "max")
                            {
                                fileErrors.Add("InitFreq:Error:Accepted values are min / max.");
                            }
                            else
                            {
                                // Maps "min" to "0" and "max" to "1" before storing in
                                // scr.CONFIG[22]; the test above lets no other text through.
                                string valueTmp = tmpParam[1].Trim().Split('#')[0].Trim();
                                if (valueTmp == "min")
                                {
                                    valueTmp = "0";
                                }
                                else if (valueTmp == "max")
                                {
                                    valueTmp = "1";
                                }
                                scr.CONFIG[22] = valueTmp;

                            }
                        }
                        else if (tmpParam[0] == "hotspotParam")
                        {
                            paramsChecked.Add(tmpParam[0]);
                            // The value must split on ':' into exactly six fields, for example
                            // "WIN:true:false:318.15:1:true". Any other count gives the single
                            // field-count error, and none of the fields is stored.
                            if (tmpParam[1].Trim().Split('#')[0].Trim().Length == 0)
                            {
                                fileErrors.Add("hotspotParam:Error:No value.");
                            }
                            else if (tmpParam[1].Trim().Split('#')[0].Trim().Split(':').Length != 6)
                            {
                                fileErrors.Add("hotspotParam:Error:Wrong number of parameters. They should be 6 parameters separated by colon (1. WIN / WSL to run hotspot, 2. true / false for using hotspot, 3. true / false for using hotfloorplan, 4. Initial Temperature of SoC, 5. Number of times to execute hotspot, 1 or 2), 6. true / false for using Grid / Block model. ");
                            }
                            else
                            {
                                // Each field is tested on its own. A bad field adds its error
                                // while the valid fields are still written to
                                // scr.HOTSPOTPARAMETERS, so the slots can be partly updated on a
                                // failing line.
                                if (tmpParam[1].Trim().Split('#')[0].Trim().Split(':')[0] != "WIN" && tmpParam[1].Trim().Split('#')[0].Trim().Split(':')[0] != "WSL")
                                {
                                    fileErrors.Add("hotspotParam:Error:Accepted values are WIN / WSL.");
                                }
                                else
                                {
                                    scr.HOTSPOTPARAMETERS[0] = tmpParam[1].Trim().Split('#')[0].Trim().Split(':')[0];
                                }
                                // Fields 2 and 3 are the thermal flags. The HotSpotPath branch and
                                // the check after the loop read them back from
                                // scr.HOTSPOTPARAMETERS[1] and [2].
                                if (tmpParam[1].Trim().Split('#')[0].Trim().Split(':')[1] != "true" && tmpParam[1].Trim().Split('#')[0].Trim().Split(':')[1] != "false")
                                {
                                    fileErrors.Add("hotspotParam:Error:Accepted values are true / false (hotspot, 2nd parameter). ");
                                }
                                else
                                {
                                    scr.HOTSPOTPARAMETERS[1] = tmpParam[1].Trim().Split('#')[0].Trim().Split(':')[1];
                                }

                                if (tmpParam[1].Trim().Split('#')[0].Trim().Split(':')[2] != "true" && tmpParam[1].Trim().Split('#')[0].Trim().Split(':')[2] != "false")
                                {
                                    fileErrors.Add("hotspotParam:Error:Accepted values are true / false (hotfloorplan, 3rd parameter). ");
                                }
                                else
                                {
                                    scr.HOTSPOTPARAMETERS[2] = tmpParam[1].Trim().Split('#')[0].Trim().Split(':')[2];
                                }

                                // Parsed with the current culture. The range is inclusive, so 228
                                // and 450 pass and 227.9 fails. The stored text is the field as
                                // written, not the parsed number.
                                if (!float.TryParse(tmpParam[1].Trim().Split('#')[0].Trim().Split(':')[3], out float temperature))
                                {
                                    fileErrors.Add("hotspotParam:Error:Accepted values are floats (Kelvin Temperature).");
                                }
                                else if (temperature < 228 || temperature > 450)
                                {
                                    fileErrors.Add("hotspotParam:Error:Value should be in the range [228..450](HotSpot) .");
                                }
                                else
                                {
                                    scr.HOTSPOTPARAMETERS[3] = tmpParam[1].Trim().Split('#')[0].Trim().Split(':')[3];
                                }

                                // Only 1 or 2 pass; 0, negative values and 3 or more fail with the
                                // range message.
                                if (!int.TryParse(tmpParam[1].Trim().Split('#')[0].Trim().Split(':')[4], out int runtimes))
                                {
                                    fileErrors.Add("hotspotParam:Error:Accepted values are integers.");
                                }
                                else if (runtimes > 2 || runtimes <= 0)
                                {
                                    fileErrors.Add("hotspotParam:Error:Value should be 1 or 2 (HotSpot).");
                                }
                                else
                                {
                                    scr.HOTSPOTPARAMETERS[4] = tmpParam[1].Trim().Split('#')[0].Trim().Split(':')[4];
                                }
                                // The sixth field chooses the model: "true" for grid and "false"
                                // for block. It is stored as text in scr.HOTSPOTPARAMETERS[5].
                                if (tmpParam[1].Trim().Split('#')[0].Trim().Split(':')[5] != "true" && tmpParam[1].Trim().Split('#')[0].Trim().Split(':')[5] != "false")
                                {
                                    fileErrors.Add("hotspotParam:Error:Accepted values are true(grid model) / false (block model) (hotspot, 6th parameter). ");
                                }
                                else
                                {
                                    scr.HOTSPOTPARAMETERS[5] = tmpParam[1].Trim().Split('#')[0].Trim().Split(':')[5];
                                }

                            }
                        }
                        else if (tmpParam[0] == "SchedulerPath")
                        {
                            paramsChecked.Add(tmpParam[0]);
                            // Uses three tests as for soc and tam, but the last one compares the
                            // whole file name, case-sensitively, with the scheduler executable's
                            // name. Only a path ending in exactly that name is stored in
                            // scr.CONFIG[23].
                            if (tmpParam[1].Trim().Split('#')[0].Trim().Length == 0)
                            {
                                fileErrors.Add("SchedulerPath:Error:No TDM Scheduler.");
                            }
                            else if (!File.Exists(tmpParam[1].Trim().Split('#')[0].Trim()))
                            {
                                fileErrors.Add("SchedulerPath:Error:TDM Scheduler cannot be found in this path.");
                            }
                            else if (Path.GetFileName(tmpParam[1].Trim().Split('#')[0].Trim()) != "2DTDMConsole.exe")
                            {
                                fileErrors.Add("SchedulerPath:Error:No TDM Scheduler (2DTDMConsole.exe).");
                            }
                            else
                            {
                                scr.CONFIG[23] = tmpParam[1].Trim().Split('#')[0].Trim();
                            }
                        }
                        else if (tmpParam[0] == "HotSpotPath")
                        {
                            bool hasThermals;
                            // hasThermals is true when the second or third hotspotParam field
                            // holds true. Both slots are read with bool.Parse as they stand when
                            // this line is handled, so they must hold text that bool.Parse accepts
                            // at that point.
                            if (bool.Parse(scr.HOTSPOTPARAMETERS[1]) || bool.Parse(scr.HOTSPOTPARAMETERS[2]))
                            {
                                // With a thermal flag set, HotSpotPath joins the required names,
                                // and every problem found below is a hard error.
                                incorrectParamsCheckedWithoutThermals.Add("HotSpotPath");
                                hasThermals = true;
                            }
                            else
                            {
                                // Without thermals the path is only suggested. Every problem below
                                // goes to fileErrorsSuggestion, so the file can still end as
                                // Warning rather than FAIL.
                                incorrectParamsSuggestions.Add("HotSpotPath");
                                hasThermals = false;
                            }
                            bool configFound = false;
                            bool hotspotExeFound = false;
                            bool hotFloorExeFound = false;
                            paramsChecked.Add(tmpParam[0]);

                            // In each check below, hasThermals alone chooses between the error
                            // list and the warning list; the message text is the same either way.
                            if (tmpParam[1].Trim().Split('#')[0].Trim().Length == 0)
                            {
                                if (hasThermals)
                                {
                                    fileErrors.Add("HotSpotPath:Error:No path is given.");
                                }
                                else
                                {
                                    fileErrorsSuggestion.Add("HotSpotPath:Error:No path is given.");
                                }                         
                                
                            }
                            else
                            {
                                // hotspot.config must exist directly inside the given folder,
                                // whatever the first hotspotParam field says.
                                if (!File.Exists(Path.Combine(tmpParam[1].Trim().Split('#')[0].Trim(), "hotspot.config")))
                                {
                                    if (hasThermals)
                                    {
                                        fileErrors.Add("HotSpotPath:Error:No \"hotspot.config\" file.");
                                    }
                                    else
                                    {
                                        fileErrorsSuggestion.Add("HotSpotPath:Error:No \"hotspot.config\" file.");
                                    }
                                }
                                else
                                {
                                    configFound = true;
                                }
                                // The two executables are looked for only when the first
                                // hotspotParam field is "WIN". For any other value, including
                                // "WSL", both count as found and only hotspot.config is required.
                                if (scr.HOTSPOTPARAMETERS[0] == "WIN")
                                {
                                    if (!File.Exists(Path.Combine(tmpParam[1].Trim().Split('#')[0].Trim(), "hotspot.exe")))
                                    {
                                        if (hasThermals)
                                        {
                                            fileErrors.Add("HotSpotPath:Error:No hotspot executable.");
                                        }
                                        else
                                        {
                                            fileErrorsSuggestion.Add("HotSpotPath:Error:No hotspot executable.");
                                        }                                        
                                    }
                                    else
                                    {
                                        hotspotExeFound = true;
                                    }
                                    if (!File.Exists(Path.Combine(tmpParam[1].Trim().Split('#')[0].Trim(), "hotfloorplan.exe")))
                                    {
                                        if (hasThermals)
                                        {
                                            fileErrors.Add("HotSpotPath:Error:No hotfloorplan executable.");
                                        }
                                        else
                                        {
                                            fileErrorsSuggestion.Add("HotSpotPath:Error:No hotfloorplan executable.");
                                        }                                         
                                    }
                                    else
                                    {
                                        hotFloorExeFound = true;
                                    }
                                }
                                else
                                {
                                    hotspotExeFound = true;
                                    hotFloorExeFound = true;
                                }

                                // The folder is stored in scr.CONFIG[24] only when every needed
                                // file was found. A problem that was turned into a warning still
                                // leaves the slot unwritten.
                                if (configFound && hotspotExeFound && hotFloorExeFound)
                                {
                                    scr.CONFIG[24] = tmpParam[1].Trim().Split('#')[0].Trim();
                                }

                            }
                        }
                        else if (tmpParam[0] == "Units")
                        {
                            bool unitsExist = true;
                            paramsChecked.Add(tmpParam[0]);
                            if (tmpParam[1].Trim().Split('#')[0].Trim().Length == 0)
                            {
                                fileErrors.Add("Units:Error:No units are given.");
                            }
                            else
                            {
                                // The list is split on ',' and the items are not trimmed, so "nm,
                                // um" looks up " um" with its leading space. Each item must be
                                // found by ContainsKey in soc2d.MU.unitsByAbrev.
                                string[] tempUnits = tmpParam[1].Trim().Split('#')[0].Trim().Split(',');
                                if (tempUnits != null && tempUnits.Length != 0)
                                {
                                    for (int j = 0; j < tempUnits.Length; j++)
                                    {
                                        // The check stops at the first unknown unit.
                                        if (!soc2d.MU.unitsByAbrev.ContainsKey(tempUnits[j]))
                                        {
                                            fileErrors.Add("Units:Error:See example of accepted value->Units=nm,um,V,MHz,us,uW,um^2");
                                            unitsExist = false;
                                            break;
                                        }
                                    }

                                    // Both slots are written only when every item was found: the
                                    // list text goes to scr.CONFIG[25] and "true" to
                                    // scr.CONFIG[26].
                                    if (unitsExist)
                                    {
                                        scr.CONFIG[25] = tmpParam[1].Trim().Split('#')[0].Trim();
                                        scr.CONFIG[26] = "true";
                                    }
                                }
                                else
                                {
                                    fileErrors.Add("Units:Error:See example of accepted value->Units=nm,um,V,MHz,us,uW,um^2");
                                }
                            }
                        }
                    }
                    else
                    {
                        // This message has no ':' fields, so the summary copies it whole. It does
                        // not name the key of the offending line.
                        fileErrors.Add("Check Parameters. Wrong syntax or some value is missing.");
                    }
                }
            }

            // Gives the expected names that never appeared. Except returns each name once, in the
            // order of allParamsChecked, so duplicate lines do not matter and the messages keep
            // that order. The query is lazy and is evaluated again at each use below.
            var paramsToWarn = allParamsChecked.Except(paramsChecked);
            // Missing required names cause a FAIL. HotSpotPath is required when hotspotParam sets a
            // thermal flag.
            if (scr.HOTSPOTPARAMETERS[1] == "true" || scr.HOTSPOTPARAMETERS[2] == "true")
                incorrectParamsCheckedWithoutThermals.Add("HotSpotPath");
            // The required list is allParamsChecked without HotSpotPath until a thermal flag adds
            // it. For example, "WIN:true:false:318.15:1:true" with no HotSpotPath line leaves
            // HotSpotPath missing and required, so the result is FAIL. The test above compares
            // exact lowercase "true", unlike bool.Parse.
            incorrectParams = paramsToWarn.Intersect(incorrectParamsCheckedWithoutThermals).ToList();
            // Missing names from incorrectParamsSuggestions join the warnings collected in the
            // loop. That list gets "HotSpotPath" only when the line was present, so none joins.
            suggestionParams.AddRange(paramsToWarn.Intersect(incorrectParamsSuggestions));

            // Errors take priority over warnings: when a required name is missing or any error was
            // recorded, none of the gathered warnings is shown.
            if (incorrectParams.Count > 0 || fileErrors.Count > 0)
            {

                // The array holds two header slots plus one slot per error. Missing names are all
                // folded into the headline in slot 1 rather than getting slots of their own.
                scr.CONFIGMESSAGES = new string[fileErrors.Count + 2];
                // The header uses the file name without its folder or extension, so "run.c2d"
                // gives "run:FAIL".
                scr.CONFIGMESSAGES[0] = Path.GetFileNameWithoutExtension(configFile) + ":FAIL";
                scr.CONFIGMESSAGES[1] = "Error:";
                if (incorrectParams.Count > 0)
                {

                    // For two missing names this builds "Error:tam, Step should incorporated in
                    // config file. Check file (.c2d). ": every name but the last is followed by ",
                    // ", and the last is followed by the sentence.
                    for (int j = 0; j < incorrectParams.Count; j++)
                    {
                        if (incorrectParams.Count - 1 == j)
                        {
                            scr.CONFIGMESSAGES[1] += incorrectParams[j] + " should incorporated in config file. Check file (.c2d). ";
                        }
                        else
                        {
                            scr.CONFIGMESSAGES[1] += incorrectParams[j] + ", ";
                        }
                    }

                }
                if (fileErrors.Count > 0)
                {
                    // Appended after any missing-name text, so one headline can report both
                    // missing names and value errors.
                    scr.CONFIGMESSAGES[1] += "There are errors related to parameters. Check Configuration Tab.";
                    for (int m = 0; m < fileErrors.Count; m++)
                    {

                        // PtracePeriod and PowerConstraint messages can contain a further ':', so
                        // a fourth field is kept. "PtracePeriod:Error:No units. For example
                        // 200:us" becomes "PtracePeriod:No units. For example 200:us".
                        if (fileErrors[m].Split(':')[0] == "PtracePeriod" && fileErrors[m].Split(':').Length > 3 || fileErrors[m].Split(':')[0] == "PowerConstraint" && fileErrors[m].Split(':').Length > 3)
                        {
                            scr.CONFIGMESSAGES[2 + m] = fileErrors[m].Split(':')[0] + ":" + fileErrors[m].Split(':')[2] + ":" + fileErrors[m].Split(':')[3];
                        }
                        else if (fileErrors[m].Split(':').Length < 3)
                        {
                            // An entry with fewer than three ':' fields, such as the generic
                            // syntax message, is copied whole.
                            scr.CONFIGMESSAGES[2 + m] = fileErrors[m];
                        }
                        else
                        {
                            // Otherwise the "Error" field is dropped and only the third field is
                            // kept, so "Method:Error:Accepted values are GRD / SA." becomes
                            // "Method:Accepted values are GRD / SA.".
                            scr.CONFIGMESSAGES[2 + m] = fileErrors[m].Split(':')[0] + ":" + fileErrors[m].Split(':')[2];
                        }
                    }

                }
            }
            else if (suggestionParams.Count > 0 || fileErrorsSuggestion.Count > 0)
            {
                //add warning 
                scr.CONFIGMESSAGES = new string[suggestionParams.Count + fileErrorsSuggestion.Count + 2];
                // This is reached only with no errors and a non-empty warning list.
                scr.CONFIGMESSAGES[0] = Path.GetFileNameWithoutExtension(configFile) + ":Warning";
                // The headline starts with "Warning:" and then gets one sentence for each
                // non-empty warning list.
                scr.CONFIGMESSAGES[1] = "Warning:";
                if (suggestionParams.Count > 0)
                {
                    scr.CONFIGMESSAGES[1] += "There are warnings related to parameters.";
                    for (int n = 0; n < suggestionParams.Count; n++)
                    {
                        // Each entry is written as name plus message, with the "Warning" field
                        // dropped.
                        scr.CONFIGMESSAGES[2 + n] = suggestionParams[n].Split(':')[0] + ":" + suggestionParams[n].Split(':')[2];
                    }

                }
                if (fileErrorsSuggestion.Count > 0)
                {
                    // If both lists had entries, this text is added to the headline after the
                    // previous one and these entries follow the parameter warnings.
                    scr.CONFIGMESSAGES[1] += "There are warnings related to parameters. Check Configuration.";
                    for (int n = 0; n < fileErrorsSuggestion.Count; n++)
                    {
                        // These entries are offset by suggestionParams.Count so they follow the
                        // parameter warnings, and the "Error" field is dropped, giving for example
                        // "HotSpotPath:No path is given.".
                        scr.CONFIGMESSAGES[2 + suggestionParams.Count + n] = fileErrorsSuggestion[n].Split(':')[0] + ":" + fileErrorsSuggestion[n].Split(':')[2];
                    }
                }
            }


        }
    }
}
