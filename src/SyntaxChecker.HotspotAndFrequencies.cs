/*
 * Validates the HotSpot settings and the frequency setup of a SoC, and reports through arrays on
 * scr rather than return values. checkHotspotParameters resets HOTSPOTMESSAGES to an OK pair,
 * gathers errors and warnings in local lists, and fills the six HOTSPOTPARAMETERS slots: the
 * platform tag, three enable flags as lowercase text, the initial temperature and a fixed "2".
 * checkFrequencyCombatibility compares the values in scr.CHECKFQ and scr.CHECKATEF through ratios
 * of c entries from soc2d.MU.unitsByAbrev and writes FREQCOMPMESSAGES.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;

namespace TDMSLibrary2DSoC
{
    /// <summary>
    /// The class for checking errors and warnings
    /// </summary>
    
    public partial class SyntaxChecker
    {
        /// <summary>
        /// This function checks if the hotspot parameters are valid
        /// </summary>
        /// <param name="file">the path whose directory and name locate the floorplan and ptrace files</param>
        /// <param name="enhotspot">if hotspot checks are enabled true or false</param>
        /// <param name="hotspot">the path of hotspot executable</param>
        /// <param name="WinvsWSL">Windows or Linux operating system</param>
        /// <param name="HinitTemp">the initial temperature of SoC</param>
        /// <param name="enfloor">if floorplan generation is enabled true or false</param>
        /// <param name="engrid">if grid mode is enabled true or false</param>

        public void checkHotspotParameters(string file, bool enhotspot, string hotspot, bool WinvsWSL, string HinitTemp, bool enfloor, bool engrid)
        {
            // Entries in liste fail the check, while entries in listw only change the message text
            // when there are no errors.
            List<string> liste = new List<string>();
            List<string> listw = new List<string>();
            bool HotSpotPathCheck = false;
            bool HinitCheck = false;
            bool HSfileCheck = false;
            // This default is kept when enhotspot is true and nothing is queued; on the enabled
            // branch, errors replace it and warnings edit its second entry.
            scr.HOTSPOTMESSAGES = new string[] { "HOTSPOT:OK", "Proceed:Syntax OK. " };

            if (enhotspot)
            {
                // The floorplan and ptrace files are expected beside file with the same base name,
                // so "C:\run\soc.xml" leads to "C:\run\soc.flp" and "C:\run\soc.ptrace".
                string cff = Path.GetFileNameWithoutExtension(file);
                string filepath = Path.GetDirectoryName(file);
                string HSfloorFile = Path.Combine(filepath, cff + ".flp");
                string HSptraceFile = Path.Combine(filepath, cff + ".ptrace");
                float outfloat;

                if (hotspot.Trim().Length == 0)
                {
                    liste.Add("HotSpotPath:Error:No path is given.");
                }  
                else
                {
                    // On Windows the executable must exist in the given folder. Under WSL no file
                    // check is made, so the path counts as valid and a warning is queued.
                    if (WinvsWSL)
                    {
                        if (!File.Exists(Path.Combine(hotspot.Trim(), "hotspot.exe")))
                        {
                            liste.Add("HotSpotPath:Error:No hotspot executable.");
                        }
                        else HotSpotPathCheck = true;
                    }
                    if (!WinvsWSL)
                    {
                        listw.Add("Hotfloorplan:Warning:Ensure that wsl exists, hotspot tool is included and its path is included in PATH environment variable. ");
                        HotSpotPathCheck = true;
                    }
                }
                // The temperature is in Kelvin. For example, "300" passes and is stored in slot 3
                // at once, even if other checks fail, while "500" or "abc" adds an error.
                if (HinitTemp.Trim().Length == 0)
                {
                    liste.Add("hotspotParam:Error:No SoC Init. Temp. value. ");
                }
                else if (!float.TryParse(HinitTemp.Trim(), out outfloat))
                {
                   liste.Add("hotspotParam:Error:Accepted values are floats (Kelvin Temperature).");
                }
                else if (outfloat < 228f || outfloat > 450f)
                {
                    liste.Add("hotspotParam:Error:Value should be in the range [228..450](HotSpot) .");
                }
                else
                {
                    scr.HOTSPOTPARAMETERS[3] = HinitTemp.Trim();
                    scr.HOTSPOTPARAMETERS[4] = "2";
                    HinitCheck = true;
                }
                // When either file is missing, each missing file gets its own error.
                if (File.Exists(HSfloorFile) && File.Exists(HSptraceFile))
                {
                    HSfileCheck = true;
                }
                else
                {
                    if (!File.Exists(HSfloorFile)) liste.Add("HotSpotPath:Error:No floorplan file.");
                    if (!File.Exists(HSptraceFile)) liste.Add("HotSpotPath:Error:No ptrace file.");
                }
                // The platform tag and flags are written only when all three checks pass. Slots 3
                // and 4 were already set by the temperature step.
                if (HotSpotPathCheck && HinitCheck && HSfileCheck)
                {
                    if (WinvsWSL == true) scr.HOTSPOTPARAMETERS[0] = "WIN";
                    else scr.HOTSPOTPARAMETERS[0] = "WSL";
                    scr.HOTSPOTPARAMETERS[1] = enhotspot.ToString().ToLower();
                    scr.HOTSPOTPARAMETERS[2] = enfloor.ToString().ToLower();
                    scr.HOTSPOTPARAMETERS[5] = engrid.ToString().ToLower();
                }
                if (liste.Count > 0)
                {
                    // Two header slots come before the errors, so three errors give an array of
                    // five. Returning here means queued warnings are not shown.
                    scr.HOTSPOTMESSAGES = new string[liste.Count + 2];
                    scr.HOTSPOTMESSAGES[0] = "HOTSPOT:FAIL";
                    scr.HOTSPOTMESSAGES[1] = "Error:";

                    if (liste.Count > 0)
                    {
                        scr.HOTSPOTMESSAGES[1] += "There are errors in configuration of Hotspot. ";
                        for (int i = 0; i < liste.Count; i++)
                        {
                            scr.HOTSPOTMESSAGES[2 + i] = liste[i]; // Error and warning's messages.
                        }
                        return;
                    }
                }
                if (listw.Count > 0)
                {
                    scr.HOTSPOTMESSAGES[1] = "Warning:";
                    for (int i = 0; i < listw.Count; i++)
                    {

                        // Split(':')[2] keeps only the text after "Hotfloorplan:Warning:" and
                        // appends it to the summary entry, which then reads "Warning:Ensure that
                        // wsl exists...".
                        scr.HOTSPOTMESSAGES[1] += listw[i].Split(':')[2];// Error and warning's messages.

                    }
                    return;
                }
            }
            else
            {
                // With HotSpot disabled nothing is validated, and all six slots are written
                // straight from the raw inputs.
                if (WinvsWSL) scr.HOTSPOTPARAMETERS[0] = "WIN";
                else scr.HOTSPOTPARAMETERS[0] = "WSL";
                scr.HOTSPOTPARAMETERS[1] = enhotspot.ToString().ToLower();
                scr.HOTSPOTPARAMETERS[2] = enfloor.ToString().ToLower();
                scr.HOTSPOTPARAMETERS[3] = HinitTemp.Trim();
                scr.HOTSPOTPARAMETERS[4] = "2";
                scr.HOTSPOTPARAMETERS[5] = engrid.ToString().ToLower();

            }
        }

        public void checkFrequencyCombatibility(createSoC soc2d)
        {
            // compute the frequency normal ratio of frequency unit and Hz, nr of time and Hz, and compute frequency
            bool IsCompat = true;
            // Each factor is a ratio of c entries. fRatio divides the TDM unit by the ATE unit,
            // t_fRatio divides the ATE unit by "Hz", and fqHz divides the TDM unit by "Hz".
            double fRatio = soc2d.MU.unitsByAbrev[scr.CHECKFQ.Unit].c/soc2d.MU.unitsByAbrev[scr.CHECKATEF.Unit].c;
            double t_fRatio = soc2d.MU.unitsByAbrev[scr.CHECKATEF.Unit].c / soc2d.MU.unitsByAbrev["Hz"].c;
            double fqHz = soc2d.MU.unitsByAbrev[scr.CHECKFQ.Unit].c/soc2d.MU.unitsByAbrev["Hz"].c;

            // For example, with a c entry of 1000 for the ATE unit and 1 for "Hz", F = 0.0005
            // gives 0.5, which is below 1. The check then fails and returns before any TDM
            // frequency is examined.
            if (scr.CHECKATEF.F * t_fRatio < 1d)
            {
                scr.FREQCOMPMESSAGES = new string[2];
                scr.FREQCOMPMESSAGES[0] = "FAIL";
                scr.FREQCOMPMESSAGES[1] = "Error:Too low ATE Frequency. It must be greater than 1 Hz.";
                return;
            }

            for (int i = 0; i < scr.CHECKFQ.SoCTDMFQ.Length; i++)
            {
                // Each TDM frequency, scaled by fqHz, must be above 1. The first one at or below 1
                // writes the error and ends the loop.
                if (scr.CHECKFQ.SoCTDMFQ[i] * fqHz <= 1d)
                {
                    scr.FREQCOMPMESSAGES = new string[2];
                    scr.FREQCOMPMESSAGES[0] = "FAIL";
                    scr.FREQCOMPMESSAGES[1] = "Error:Too low ATE Frequency. It must be greater than 1 Hz.";
                    IsCompat = false;
                    break;
                }
                // Each TDM frequency, scaled by fRatio, must be strictly above the ATE frequency.
                // For example, with fRatio 1, a TDM value of 5 against an ATE value of 5 breaks
                // the loop here.
                if (scr.CHECKFQ.SoCTDMFQ[i] * fRatio <= scr.CHECKATEF.F)
                {
                    IsCompat = false;
                    break;
                }
            }

            if (IsCompat)
            {
                scr.FREQCOMPMESSAGES = new string[2];
                scr.FREQCOMPMESSAGES[0] = "FAIL";
                scr.FREQCOMPMESSAGES[1] = "Error:ATE Frequency must be greater than minimum frequency used in TDM.";
            }
        }
    }
}
