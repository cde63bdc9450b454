/*
 * Checks how createSoC turns a setup file and core data files into SoC and TAM files. Each test
 * copies the inputs to a fresh folder, edits one input when the case needs it, derives either
 * through Data.Derive or through Derive2DIPSoCWFP followed by concludeFloorplanWFP, and then reads
 * the written lines back. AssertCheckersAccept runs both file checkers over the result. Separate
 * tests cover the random list helper, a setup that names a core that was never loaded, and the
 * library's built-in benchmark core data.
 */
using System.IO;
using System.Linq;
using TDMSLibrary2DSoC;
using Xunit;

namespace TDMSLibrary2DSoC.Tests
{
    public class DeriveTests
    {
        static readonly string[] Benchmarks = { "ac97", "aes_core", "des_perf", "ethernet", "mem_ctrl", "pci_bridge32", "s35932", "s38417", "s38584", "tv80s", "usb_func", "vga_lcd", "wb_conmax" };

        /// <summary>
        /// Checks the SoC file first and then the TAM file against it. The TAM path is the SoC path
        /// with its extension changed, so soc1.soc pairs with soc1.tam.
        /// </summary>
        static void AssertCheckersAccept(string soc)
        {
            SyntaxChecker sc = new SyntaxChecker();
            sc.checkSoCSyntax(soc);
            sc.checkTAMSyntax(Path.ChangeExtension(soc, ".tam"), soc);
            Assert.Equal("OK", sc.SCResults.SOCMESSAGES[0]);
            Assert.Equal("OK", sc.SCResults.TAMMESSAGES[0]);
        }

        [Fact]
        public void DeriveFromCoreDataFiles()
        {
            string dir = Data.Copy();
            // Both copied outputs are deleted so the assertions below can only pass on files that
            // Derive has just written.
            File.Delete(Path.Combine(dir, "soc1.soc"));
            File.Delete(Path.Combine(dir, "soc1.tam"));
            createSoC cs = Data.Derive(dir, "", Data.NoThermal);
            string soc = Path.Combine(dir, "soc1.soc");
            AssertCheckersAccept(soc);
            // The setup asks for coreA twice, coreB once and coreC once, so C1 to C4 follow that
            // order. A Bus of {1,1,2,2} puts C1 and C2 on B1 and C3 and C4 on B2, which matches
            // the two buses in the TAM file.
            Assert.Contains("CORETYPE:\t [ (C1) coreA (C2) coreA (C3) coreB (C4) coreC ]", File.ReadAllLines(soc));
            Assert.Equal(new[] { 1, 1, 2, 2 }, cs.Bus);
            Assert.Contains("BUS:\t\t\t\t[ B1 B2 ]", File.ReadAllLines(Path.Combine(dir, "soc1.tam")));
        }

        [Theory]
        [InlineData("false")]
        [InlineData("true")]
        public void FactorsApplyOnce(string floorplan)
        {
            string dir = Data.Copy();
            // Each expected value is coreC's own value divided once by its factor: a time of 200
            // becomes 100, 150 mW read as 150000 becomes 75000, and a static power of 6000 becomes
            // 2000. The case runs both with and without the floorplanner, because the two
            // derivation paths differ.
            Data.Replace(Path.Combine(dir, "coreC.cdf"), "FACTOR: [ (A) 1 (T) 1 (P) 1 (SP) 1 ]", "FACTOR: [ (A) 2 (T) 2 (P) 2 (SP) 3 ]");
            Data.Derive(dir, Data.CopyHotspot(dir), new[] { "WIN", "false", floorplan, "318.15", "2", "false" });
            string[] lines = File.ReadAllLines(Path.Combine(dir, "soc1.soc"));
            Assert.Contains("(C4,F1,V1) 100 ", lines.Single(l => l.StartsWith("TI_TIME:")));
            Assert.Contains("(C4,F1,V1) 75000 ", lines.Single(l => l.StartsWith("P_CORE:")));
            Assert.Contains("(C4,F1,V1) 2000 ", lines.Single(l => l.StartsWith("SP_CORE:")));
            Assert.Contains("Island 2 Surface: 22500um^2", File.ReadAllLines(Path.Combine(dir, "soc1.soc_estimate_fp.txt")));
        }

        [Fact]
        public void DeriveWithoutDynamicPower()
        {
            string dir = Data.Copy();
            // The replacement also removes the trailing newline, so no P_CORE line is left at all.
            // SP_CORE must still be written, with coreC's unscaled 6000.
            Data.Replace(Path.Combine(dir, "coreC.cdf"), "P_CORE: [ (F1,V1) 150 (F2,V1) 75 ] : mW\n", "");
            Data.Derive(dir, "", Data.NoThermal);
            string[] lines = File.ReadAllLines(Path.Combine(dir, "soc1.soc"));
            Assert.DoesNotContain(lines, l => l.StartsWith("P_CORE:"));
            Assert.Contains("(C4,F1,V1) 6000 ", lines.Single(l => l.StartsWith("SP_CORE:")));
        }

        [Fact]
        public void RandomDigitsReachTheirSum()
        {
            // The result is compared as an exact list: two entries of one, which sum to 2.
            Assert.Equal(new[] { 1, 1 }, createSoC.RandomListByIncrementing(0, 1, 2, 2));
        }

        [Fact]
        public void DeriveFromDefaultCores()
        {
            string dir = Data.Copy();
            string init = Path.Combine(dir, "soc2.init2D");
            File.WriteAllText(init, File.ReadAllText(Path.Combine(dir, "soc1.init2D"))
                .Replace("[ coreA 2 coreB 1 ]", "[ ac97 1 tv80s 2 ]").Replace("[ coreC 1 ]", "[ wb_conmax 1 ]"));
            createSoC cs = new createSoC();
            // "Default" makes the library load its built-in benchmark cores, which is why
            // COREMESSAGE reports Default and IPCORES instead of file names.
            cs.CoreDataFiles = new[] { "Default" };
            string soc = Path.Combine(dir, "soc2.soc");
            IP2DSoC data = cs.Derive2DIPSoCWFP(soc, init, "", Data.NoThermal);
            Assert.Equal(new[] { "CDF:Default:OK", "CDF:IPCORES:OK" }, data.COREMESSAGE);
            cs.concludeFloorplanWFP(data);
            AssertCheckersAccept(soc);
            string[] lines = File.ReadAllLines(soc);
            Assert.Contains("CORETYPE:\t [ (C1) ac97 (C2) tv80s (C3) tv80s (C4) wb_conmax ]", lines);
            string times = lines.Single(l => l.StartsWith("TI_TIME:"));
            // F2 is half of F1 (100 and 50 MHz), so ac97's time doubles from 300 to 600 at the
            // same voltage.
            Assert.Contains("(C1,F1,V1) 300 (C1,F1,V2) 240 (C1,F2,V1) 600", times);
            Assert.Contains("(C4,F1,V1) 1020 (C4,F1,V2) 0 ", times);
        }

        [Fact]
        public void SetupNamesAMissingCore()
        {
            string dir = Data.Copy();
            File.Delete(Path.Combine(dir, "soc1.soc"));
            Data.Replace(Path.Combine(dir, "soc1.init2D"), "[ coreC 1 ]", "[ coreZ 1 ]");
            createSoC cs = new createSoC();
            cs.CoreDataFiles = Data.CoreFiles(dir);
            IP2DSoC data = cs.Derive2DIPSoCWFP(Path.Combine(dir, "soc1.soc"), Path.Combine(dir, "soc1.init2D"), "", Data.NoThermal);
            Assert.Contains("CDF:Core data file coreZ in initialization file, is not loaded. Check selected IP cores.:Error", data.COREMESSAGE);
            // When a named core is missing, the core list stays empty and no floorplan estimate is
            // written, so derivation stops before the estimate step.
            Assert.Empty(data.AllCores);
            Assert.False(File.Exists(Path.Combine(dir, "soc1.soc_estimate_fp.txt")));
        }

        [Fact]
        public void EveryDefaultCorePassesTheCoreDataCheck()
        {
            string dir = Data.Copy();
            SyntaxChecker sc = new SyntaxChecker();
            foreach (string name in Benchmarks)
            {
                string cdf = Path.Combine(dir, name + ".cdf");
                // The first returned line must name the benchmark. Writing the lines out as a .cdf
                // file lets the checker read them the same way it reads a user's file.
                string[] lines = new ReadWriteTextFile().getBenchmarksDataFromFile(name);
                Assert.Equal("Benchmark " + name, lines[0]);
                File.WriteAllLines(cdf, lines);
                sc.checkCoreDataFileSyntax(cdf, Path.Combine(dir, "soc1.soc"));
                // One SyntaxChecker is reused for every benchmark, and the whole message list must
                // equal exactly two entries, so each call must replace the messages left by the
                // previous one rather than add to them.
                Assert.Equal(new[] { name + ":OK", "Proceed:Syntax OK." }, sc.SCResults.COREDATAMESSAGES);
            }
        }
    }
}
