using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Globalization;
using TDMSLibrary2DSoC.Properties;
using OxyPlot;

namespace TDMSLibrary2DSoC
{
	/// <summary>
	/// Validates a HotSpot steady-state file and fills a caller-owned dictionary with block
	/// temperatures in Celsius.
	/// </summary>
	public partial class SyntaxChecker
	{
		/// <summary>
		/// Checks the syntax of a given steady state file of HotSpot
		/// </summary>
		/// <param name="file">Path of the steady state file</param>
		/// <param name="elementnumber">Number of soc elements (core + tam + dut)</param>
		/// <param name="CoreTempByName">A reference to a dictionary that will save the temperature vs block name</param>
		/// <returns>Returns a string vector: result --> OK, Proceed, error: imbedded message to user</returns>
		public string[] checkSteadyTSyntax(string file, int elementnumber, Dictionary<string, float> CoreTempByName)
		{
			
			string n = "";
			int ln = 0;
			string[] result = { "OK", "Proceed:OK" };
			bool noValues = true;			
			// A data line must be exactly one block name (C or underscore plus digits) and one
			// decimal value; pattern2 then extracts the parts.
			string pattern1 = @"^(?<core>(C|_{1})\d+)\s*(?<value>\d+\.\d+)$";
            string pattern2 = @"(?<core>(C|_)\d+)\s*(?<value>\d+\.\d+)";
			foreach (string line in File.ReadAllLines(file))
			{
				// Blank, comment and internal HotSpot node lines are skipped but still counted, so
				// error messages report the real file line.
				if (line == ""||line.StartsWith("#")||line.StartsWith("iface")||
					line.StartsWith("hsp")||line.StartsWith("hsink")||
					line.StartsWith("inode"))
					ln++;
				else
				{
					// Any data line clears noValues, so a file with only skipped lines fails as
					// having no values.
					noValues = false;
					//Función eliminación de comentarios al final de línea
					string edit_l = line.Trim().Split('#')[0].Trim();
					Regex rg1 = new Regex(pattern1);
					Regex rg2 = new Regex(pattern2);
					int[] groups = rg2.GetGroupNumbers();
					//If the line has a correct syntax
					if (Regex.Matches(edit_l, pattern1).Count == 1)
					{
						float value = 0.0f;
						foreach (Match m in Regex.Matches(edit_l, pattern2))
						{
							foreach (int i in groups)
							{
								string groupName = rg2.GroupNameFromNumber(i);
								if (groupName == "value" && m.Groups[i].Value != "")
									value = float.Parse(m.Groups[i].Value, NumberStyles.Number,
										CultureInfo.InvariantCulture.NumberFormat);
								else if (groupName == "core" && m.Groups[i].Value != "")
									n = m.Groups[i].Value;
							}
							// Kelvin to Celsius, e.g. 318.15 becomes 45.0. Add throws on a
							// duplicate block name, including one already present in the passed
							// dictionary.
							CoreTempByName.Add(n, value - 273.15f);
						}
					}
					//Some error
					else
					{
						// The first bad line stops the scan; entries already added stay in the
						// dictionary.
						result[0] = "Fail";
						result[1] = "Error:Check syntax in .fsteady file (Line " + (ln + 1) + "). ";
						break;
					}
					ln++;
				}
			}
			if (noValues)
			{
				result[0] = "Fail";
				result[1] = "Error:File hasn't values. ";
			}
			return result;
		}
		
		/// <summary>
		/// Picks white or black text by weighted luminance; a background with luminance up to 150
		/// gets white text.
		/// </summary>
		public OxyColor IdealTextColor(OxyColor bg)
		{
			int nThreshold = 105;
			int bgDelta = Convert.ToInt32((bg.R * 0.299) + (bg.G * 0.587) + (bg.B * 0.114));
			if ((255 - bgDelta) >= nThreshold)
				return OxyColors.White;
			else
				return OxyColors.Black;
		}
        
		/// <summary>
		/// Jet palette of 100 colours with alpha 200 so plotted items stay partly transparent.
		/// </summary>
		public OxyPalette MyOxyPallete()
		{
			OxyPalette op = new OxyPalette();
			foreach (OxyColor color in OxyPalettes.Jet(100).Colors)
			{
				OxyColor newColor = OxyColor.FromAColor(200, color);
				op.Colors.Add(newColor);
			}
			return op;
		}
	}
}
