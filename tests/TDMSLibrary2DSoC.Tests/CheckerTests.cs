/*
 * xUnit tests that drive SyntaxChecker through the setup, core data, SoC, TAM, configuration,
 * HotSpot and trace checks. Each test works on a copy of the test data from Data.Copy, edits one
 * file at a time with Data.Replace or File calls, and asserts on the message arrays in SCResults.
 * Every message array opens with a status entry such as "soc1:OK", "coreA:FAIL" or "OK", followed
 * by details. Re-running a check replaces that check's messages; several steps create a fresh
 * SyntaxChecker before checking again.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TDMSLibrary2DSoC;
using Xunit;

namespace TDMSLibrary2DSoC.Tests
{
    public class CheckerTests
    {
        [Fact]
        public void SetupFileAndFrequencies()
        {
            // Edits below touch only the folder returned here.
            string dir = Data.Copy();
            string init = Path.Combine(dir, "soc1.init2D");
            SyntaxChecker sc = new SyntaxChecker();
            sc.checkInit2DSyntax(init, Path.Combine(dir, "soc1.soc"));
            sc.checkFrequencyCombatibility(new createSoC());
            // A passing setup check yields exactly two messages: the status and "Proceed:Syntax
            // OK.".
            Assert.Equal(new[] { "soc1:OK", "Proceed:Syntax OK." }, sc.SCResults.INITMESSAGES);
            Assert.Equal("OK", sc.SCResults.FREQCOMPMESSAGES[0]);

            // Dropping the unit from MAX_ATE_F fails the setup check with the unit-dimension
            // message.
            Data.Replace(init, "MAX_ATE_F: 100 : MHz", "MAX_ATE_F: 10");
            sc.checkInit2DSyntax(init, Path.Combine(dir, "soc1.soc"));
            Assert.Equal("soc1:FAIL", sc.SCResults.INITMESSAGES[0]);
            Assert.Contains("Check MAX_ATE_F unit dimension. Wrong syntax or it is missing.", sc.SCResults.INITMESSAGES);

            // With 10 MHz the syntax passes again, but the frequency check fails because the ATE
            // frequency is below the smallest frequency used.
            Data.Replace(init, "MAX_ATE_F: 10", "MAX_ATE_F: 10 : MHz");
            sc = new SyntaxChecker();
            sc.checkInit2DSyntax(init, Path.Combine(dir, "soc1.soc"));
            sc.checkFrequencyCombatibility(new createSoC());
            Assert.Equal("soc1:OK", sc.SCResults.INITMESSAGES[0]);
            Assert.Equal(new[] { "FAIL", "Error:ATE Frequency must be greater than minimum frequency used in TDM." }, sc.SCResults.FREQCOMPMESSAGES);

            // Leading spaces before an island line are accepted; a missing colon after the island
            // name is rejected as a Parameters error.
            Data.Replace(init, "Island2: [", "  Island2: [");
            sc.checkInit2DSyntax(init, Path.Combine(dir, "soc1.soc"));
            Assert.Equal(new[] { "soc1:OK", "Proceed:Syntax OK." }, sc.SCResults.INITMESSAGES);
            Data.Replace(init, "  Island2: [", "Island2 [");
            sc.checkInit2DSyntax(init, Path.Combine(dir, "soc1.soc"));
            Assert.Equal("soc1:FAIL", sc.SCResults.INITMESSAGES[0]);
            Assert.Contains("Check Parameters. Wrong syntax or some value is missing.", sc.SCResults.INITMESSAGES);
        }

        [Fact]
        public void CoreDataFile()
        {
            string dir = Data.Copy();
            string cdf = Path.Combine(dir, "coreA.cdf");
            SyntaxChecker sc = new SyntaxChecker();
            sc.checkCoreDataFileSyntax(cdf, Path.Combine(dir, "soc1.soc"));
            Assert.Equal(new[] { "coreA:OK", "Proceed:Syntax OK." }, sc.SCResults.COREDATAMESSAGES);

            // 0.0004 m by 0.0003 m is the same 400 by 300 um geometry, and the check accepts it in
            // metres.
            Data.Replace(cdf, "GEOMETRY: [ 0 0 400 300 ] : um", "GEOMETRY: [ 0 0 0.0004 0.0003 ] : m");
            sc.checkCoreDataFileSyntax(cdf, Path.Combine(dir, "soc1.soc"));
            Assert.Equal(new[] { "coreA:OK", "Proceed:Syntax OK." }, sc.SCResults.COREDATAMESSAGES);

            // An added (F3,V2) entry in TI_TIME makes the core data check fail with a TI_TIME
            // syntax message.
            Data.Replace(cdf, "(F2,V2) 600 ]", "(F2,V2) 600 (F3,V2) 700 ]");
            sc.checkCoreDataFileSyntax(cdf, Path.Combine(dir, "soc1.soc"));
            Assert.Equal("coreA:FAIL", sc.SCResults.COREDATAMESSAGES[0]);
            Assert.Contains("Check syntax in TI_TIME.", sc.SCResults.COREDATAMESSAGES);

            // Three edits at once: the extra entry is removed, SP_CORE loses its unit and
            // CORE_WRAPPER_PP is deleted; only the SP_CORE unit message is asserted.
            Data.Replace(cdf, "(F3,V2) 700 ]", "]");
            Data.Replace(cdf, "SP_CORE: [ (V1) 5 (V2) 8 ] : mW", "SP_CORE: [ (V1) 5 (V2) 8 ]");
            Data.Replace(cdf, "CORE_WRAPPER_PP: 2\n", "");
            sc.checkCoreDataFileSyntax(cdf, Path.Combine(dir, "soc1.soc"));
            Assert.Equal("coreA:FAIL", sc.SCResults.COREDATAMESSAGES[0]);
            Assert.Contains("Check SP_CORE unit dimension. Wrong syntax or it is missing.", sc.SCResults.COREDATAMESSAGES);
        }

        [Fact]
        public void SoCThenTAM()
        {
            string dir = Data.Copy();
            string soc = Path.Combine(dir, "soc1.soc");
            string tam = Path.Combine(dir, "soc1.tam");
            SyntaxChecker sc = new SyntaxChecker();
            sc.checkSoCSyntax(soc);
            // The TAM check takes the SoC path as well and runs after the SoC check.
            sc.checkTAMSyntax(tam, soc);
            Assert.Equal("OK", sc.SCResults.SOCMESSAGES[0]);
            Assert.StartsWith("Proceed", sc.SCResults.SOCMESSAGES[1]);
            Assert.Equal("OK", sc.SCResults.TAMMESSAGES[0]);

            File.AppendAllText(Path.Combine(dir, "coreC.cptrace"), "0.1\t0.2\n");
            sc.checkSoCSyntax(soc);
            Assert.Equal("OK", sc.SCResults.SOCMESSAGES[0]);
            Assert.StartsWith("Warning:Check coreC.cptrace. Check syntax in .cptrace file (Line 18).", sc.SCResults.SOCMESSAGES[1]);

            // Without MAX_ATE_F the TAM check no longer reports OK.
            Data.Replace(tam, "MAX_ATE_F:\t100 :   MHz", "");
            sc = new SyntaxChecker();
            sc.checkSoCSyntax(soc);
            sc.checkTAMSyntax(tam, soc);
            Assert.NotEqual("OK", sc.SCResults.TAMMESSAGES[0]);

            // Commenting out TI_TIME with "#" in the SoC file fails the SoC check, and the detail
            // names TI_TIME.
            File.WriteAllText(soc, File.ReadAllText(soc).Replace("TI_TIME:", "#TI_TIME:"));
            sc.checkSoCSyntax(soc);
            Assert.NotEqual("OK", sc.SCResults.SOCMESSAGES[0]);
            Assert.Contains("TI_TIME", sc.SCResults.SOCMESSAGES[1]);
        }

        [Fact]
        public void ConfigurationAndThermalSettings()
        {
            string dir = Data.Copy();
            string config = Config(dir);
            SyntaxChecker sc = new SyntaxChecker();
            sc.checkConfigSyntax(config, new createSoC());
            // A valid GRD configuration still reports "soc1:Warning", with proposed values for the
            // SA parameters.
            Assert.Equal(new[] { "soc1:Warning", "Warning:There are warnings related to parameters.", "Step:A value of 0.999 is proposed (SA).", "InitTemp:A value of 400 is proposed (SA)." }, sc.SCResults.CONFIGMESSAGES);
            Assert.Equal(Path.Combine(dir, "soc1.soc"), sc.SCResults.CONFIG[0]);
            Assert.Equal("GRD", sc.SCResults.CONFIG[2]);
            Assert.Equal("0", sc.SCResults.CONFIG[3]);
            Assert.Equal("10", sc.SCResults.CONFIG[13]);
            Assert.Equal("us", sc.SCResults.CONFIG[14]);
            // The checked configuration exposes the same six HotSpot parameters that Derive in the
            // console program builds by hand.
            Assert.Equal(new[] { "WIN", "false", "false", "318.15", "2", "false" }, sc.SCResults.HOTSPOTPARAMETERS);

            // With these arguments the HotSpot check passes and sets the sixth parameter to
            // "true".
            sc.checkHotspotParameters(Path.Combine(dir, "soc1.soc"), false, "", true, "318.15", false, true);
            Assert.Equal("HOTSPOT:OK", sc.SCResults.HOTSPOTMESSAGES[0]);
            Assert.Equal("true", sc.SCResults.HOTSPOTPARAMETERS[5]);
            // With the second argument true and no path the check fails; after empty soc1.flp and
            // soc1.ptrace exist it passes with "hotspot", adding a wsl warning.
            sc.checkHotspotParameters(Path.Combine(dir, "soc1.soc"), true, "", true, "318.15", false, false);
            Assert.Equal("HOTSPOT:FAIL", sc.SCResults.HOTSPOTMESSAGES[0]);
            File.WriteAllText(Path.Combine(dir, "soc1.flp"), "");
            File.WriteAllText(Path.Combine(dir, "soc1.ptrace"), "");
            sc.checkHotspotParameters(Path.Combine(dir, "soc1.soc"), true, "hotspot", false, "318.15", false, false);
            Assert.Equal("HOTSPOT:OK", sc.SCResults.HOTSPOTMESSAGES[0]);
            Assert.StartsWith("Warning:Ensure that wsl exists", sc.SCResults.HOTSPOTMESSAGES[1]);

            // Three faults together: a total power limit without a unit, WIN:true and no
            // HotSpotPath line; the status fails and both the HotSpotPath and the unit messages
            // appear.
            Data.Replace(config, "PowerConstraint=PerIslandFromFile", "PowerConstraint=TotalSoC 5");
            Data.Replace(config, "hotspotParam=WIN:false", "hotspotParam=WIN:true");
            File.WriteAllLines(config, File.ReadAllLines(config).Where(l => !l.StartsWith("HotSpotPath=")));
            sc = new SyntaxChecker();
            sc.checkConfigSyntax(config, new createSoC());
            Assert.Equal("soc1:FAIL", sc.SCResults.CONFIGMESSAGES[0]);
            Assert.Contains("HotSpotPath", sc.SCResults.CONFIGMESSAGES[1]);
            Assert.Contains("PowerConstraint:No unit. For example TotalSoC 5:W", sc.SCResults.CONFIGMESSAGES);
            // Restores the power constraint and WIN:false so the next cases fail for one reason
            // only.
            File.WriteAllText(config, File.ReadAllText(config).Replace("PowerConstraint=TotalSoC 5", "PowerConstraint=PerIslandFromFile").Replace("hotspotParam=WIN:true", "hotspotParam=WIN:false"));

            // A volume unit in the last Units slot is rejected with the accepted example.
            Data.Replace(config, "Units=nm,um,V,MHz,us,uW,um^2", "Units=nm,um,V,MHz,us,uW,mm^3");
            sc = new SyntaxChecker();
            sc.checkConfigSyntax(config, new createSoC());
            Assert.Equal("soc1:FAIL", sc.SCResults.CONFIGMESSAGES[0]);
            Assert.Contains("Units:See example of accepted value->Units=nm,um,V,MHz,us,uW,um^2", sc.SCResults.CONFIGMESSAGES);

            // An empty Method fails the check and leaves CONFIG[2] null.
            Data.Replace(config, "Method=GRD", "Method=");
            sc = new SyntaxChecker();
            sc.checkConfigSyntax(config, new createSoC());
            Assert.Equal("soc1:FAIL", sc.SCResults.CONFIGMESSAGES[0]);
            Assert.Contains("Method:No value.", sc.SCResults.CONFIGMESSAGES);
            Assert.Null(sc.SCResults.CONFIG[2]);
        }

        /// <summary>
        /// The readers of traces, totals, schedules and the timescale take zero readings, an
        /// inactive first core, two-digit islands and comments, and fail without throwing on rows
        /// wider than their header or before it.
        /// </summary>
        [Fact]
        public void TracesTotalsAndSchedules()
        {
            string dir = Data.Copy();
            SyntaxChecker sc = new SyntaxChecker();
            TimeScale period = new TimeScale(10, "us");
            string ptrace = Path.Combine(dir, "t.ptrace");
            // A header line names the columns; a zero reading in the first row is accepted by both
            // readers.
            File.WriteAllLines(ptrace, new[] { "_1 C2", "0.0 0.5", "0.1 0.2" });
            Assert.Equal("OK", sc.checkPtraceSyntax(ptrace, period, new List<pMeasurementSet>())[0]);
            Assert.Equal("OK", sc.checkPtraceSyntaxFP(ptrace, period, new List<pMeasurementSet>())[0]);
            // One row wider than its header, and rows with no header at all; both readers return
            // "Fail" instead of throwing.
            foreach (string[] lines in new[] { new[] { "_1 C2", "0.1 0.2 0.3" }, new[] { "0.1 0.2" } })
            {
                File.WriteAllLines(ptrace, lines);
                Assert.Equal("Fail", sc.checkPtraceSyntax(ptrace, period, new List<pMeasurementSet>())[0]);
                Assert.Equal("Fail", sc.checkPtraceSyntaxFP(ptrace, period, new List<pMeasurementSet>())[0]);
            }

            string totals = Path.Combine(dir, "t.ptotal2D");
            File.WriteAllLines(totals, new[] { "0.0\t0.5" });
            // Totals are read twice: from the file with a count of 1, and from its lines with a
            // period.
            Assert.Equal("OK", sc.checkPtotalSyntax(totals, 1, new List<List<double>>())[0]);
            Assert.Equal("OK", sc.checkPtotalSyntax(File.ReadAllLines(totals), period, new List<pMeasurementSet>())[0]);

            string cptrace = Path.Combine(dir, "t.cptrace");
            string cttrace = Path.Combine(dir, "t.cttrace");
            // Header "timescale:10:us, NoF:1, NoV:2"; the bad cases are a three-value row after it
            // and a row placed before it.
            foreach (string[] lines in new[] { new[] { "timescale:10:us, NoF:1, NoV:2", "0.1 0.2 0.3" }, new[] { "0.1 0.2", "timescale:10:us, NoF:1, NoV:2" } })
            {
                File.WriteAllLines(cptrace, lines);
                File.WriteAllLines(cttrace, lines);
                Assert.Equal("Fail", sc.checkCPtraceSyntaxSimple(cptrace, new List<pMeasurementSet>())[0]);
                Assert.Equal("Fail", sc.checkCTtraceSyntaxSimple(cttrace, new List<tMeasurementSet>())[0]);
            }

            // Island numbers may have two digits: "I12,..." parses as island 12.
            Assert.Equal(12, sc.checkScheduleLinesSyntax("I12,C3,V1 0 0 10 10").island);
            // Comment lines, a blank line and a trailing comment around "20:us" must not disturb
            // getTimeScale, which is given the SoC path in the same folder.
            File.WriteAllLines(Path.Combine(dir, "timescale.txt"), new[] { "# period of the traces", "", "20:us # written by the scheduler" });
            TimeScale read = sc.getTimeScale(Path.Combine(dir, "soc1.soc"));
            Assert.Equal(20, read.period);
            Assert.Equal("us", read.unit);
        }

        /// <summary>
        /// Writes the test configuration with this folder's paths.
        /// </summary>
        public static string Config(string dir)
        {
            // Rewrites soc1.c2d in place, filling {dir}, {scheduler} and {hotspot}; a second call
            // finds no placeholders left.
            string config = Path.Combine(dir, "soc1.c2d");
            string text = File.ReadAllText(config).Replace("{dir}", dir)
                .Replace("{scheduler}", Path.Combine(Data.Root, "example", "2DTDMConsole.exe"))
                .Replace("{hotspot}", Data.CopyHotspot(dir));
            File.WriteAllText(config, text);
            return config;
        }
    }
}
