/*
 * Gathers the outcome of several syntax checks in one object: message pairs per input, enable and
 * checked flags, frequency levels, ATE data, a DUT core file list and HotSpot and config strings.
 * Each property returns the stored array, list or object itself, so callers fill and change them
 * in place. The constructor sets the defaults, so a check that never writes its pair still reads
 * as passed, and the other arrays read as empty or false.
 */
using System.Collections.Generic;

namespace TDMSLibrary2DSoC
{
	public class SyntaxCheckerResults
	{
		private string[] initmessages;

		private string[] coredatamessages;

		private string[] socmessages;

		private string[] tammessages;

		private string[] hotspotmessages;

		private string[] configmessages;

		private bool[] flagEnabled;

		private bool[] flagChecked;

		private int[] icvf;

		private SoCFQLevels checkfq;

		private ATEF checkatef;

		private List<string> DUTCoreFiles;

		private bool cptraceFilesExist;

		private string[] HotspotParameters;

		private string[] config;

		private string[] freqcompmessages;

		/// <summary>
		/// The constructor never assigns this array, so it stays null until something sets it.
		/// </summary>
		public string[] COREDATAMESSAGES
		{
			get
			{
				return this.coredatamessages;
			}
			set
			{
				this.coredatamessages = value;
			}
		}

		public string[] INITMESSAGES
		{
			get
			{
				return this.initmessages;
			}
			set
			{
				this.initmessages = value;
			}
		}

		/// <summary>
		/// 0 --> OK / Fail, 1 --> Proceed / "Description of the error"
		/// </summary>
		public string[] SOCMESSAGES
		{
			get
			{
				return this.socmessages;
			}
			set
			{
				this.socmessages = value;
			}
		}

		/// <summary>
		/// 0 --> OK / Fail, 1 --> Proceed / "Description of the error"
		/// </summary>
		public string[] TAMMESSAGES
		{
			get
			{
				return this.tammessages;
			}
			set
			{
				this.tammessages = value;
			}
		}

		public string[] HOTSPOTMESSAGES
		{
			get
			{
				return hotspotmessages;
			}
			set
			{
				this.hotspotmessages = value;
			}
		}

		public string[] CONFIGMESSAGES
		{
			get
			{
				return this.configmessages;
			}
			set
			{
				this.configmessages = value;
			}
		}

		public bool[] FLAGENABLED
		{
			get
			{
				return this.flagEnabled;
			}
			set
			{
				this.flagEnabled = value;
			}
		}

		public bool[] FLAGCHECKED
		{
			get
			{
				return this.flagChecked;
			}
			set
			{
				this.flagChecked = value;
			}
		}

		public int[] ICVF
		{
			get
			{
				return this.icvf;
			}
			set
			{
				this.icvf = value;
			}
		}

		public SoCFQLevels CHECKFQ
		{
			get
			{
				return this.checkfq;
			}
			set
			{
				this.checkfq = value;
			}
		}

		public ATEF CHECKATEF
		{
			get
			{
				return this.checkatef;
			}
			set
			{
				this.checkatef = value;
			}
		}

		public List<string> DUTCOREFILES
		{
			get
			{
				return this.DUTCoreFiles;
			}
			set
			{
				this.DUTCoreFiles = value;
			}
		}

		public bool CPTRACEFILESEXIST
		{
			get
			{
				return this.cptraceFilesExist;
			}
			set
			{
				this.cptraceFilesExist = value;
			}
		}

		public string[] HOTSPOTPARAMETERS
		{
			get
			{
				return this.HotspotParameters;
			}
			set
			{
				this.HotspotParameters = value;
			}
		}

		public string[] CONFIG
		{
			get
			{
				return this.config;
			}
			set
			{
				this.config = value;
			}
		}

		public string[] FREQCOMPMESSAGES
		{
			get
			{
				return this.freqcompmessages;
			}
			set
			{
				this.freqcompmessages = value;
			}
		}

		public SyntaxCheckerResults()
		{
			// INITMESSAGES and CONFIGMESSAGES start as two null strings, while the SoC and TAM
			// pairs start as a passing result until a check overwrites them.
			INITMESSAGES = new string[2];
			SOCMESSAGES = new string[] { "OK", "Proceed:Syntax OK. " };
			TAMMESSAGES = new string[] { "OK", "Proceed:Syntax OK. " };
			// The HotSpot status starts as "HOTSPOT:OK" rather than plain "OK", so comparing slot
			// 0 with "OK" alone would not match it.
			HOTSPOTMESSAGES = new string[] { "HOTSPOT:OK", "Proceed:Syntax OK. " };
			CONFIGMESSAGES = new string[2];
			// All 14 enable flags and all 8 checked flags start false.
			FLAGENABLED = new bool[14];
			for (int i = 0; i < FLAGENABLED.Length; i++)
				FLAGENABLED[i] = false;
			FLAGCHECKED = new bool[8];
			for (int i = 0; i < FLAGCHECKED.Length; i++)
				FLAGCHECKED[i] = false;
			// Four zeros until filled.
			ICVF = new int[4];
			CHECKFQ = new SoCFQLevels();
			CHECKATEF = new ATEF();
			DUTCOREFILES = new List<string>();
			// Trace files count as present by default; only an explicit set to false records
			// otherwise.
			CPTRACEFILESEXIST = true;
			// Sized 6 here and CONFIG 27, all entries null; the setters accept arrays of any
			// length.
			HOTSPOTPARAMETERS = new string[6];
			// Starts passing, with empty text after "Proceed:".
			FREQCOMPMESSAGES = new string[] { "OK", "Proceed:" };
			CONFIG = new string[27];

		}
	}
}
