/*
 * Message pair plus string list; both start allocated, the messages null, the list empty, and
 * either can be replaced.
 */
using System.Collections.Generic;

namespace TDMSLibrary2DSoC
{
	public class SimpleVector
	{
		string[] messages;

		List<string> data;

		public string[] MESSAGES
		{
			get
			{
				return messages;
			}
			set
			{
				messages = value;
			}
		}

		public List<string> DATA
		{
			get
			{
				return data;
			}
			set
			{
				data = value;
			}
		}

		public SimpleVector()
		{
			MESSAGES = new string[2];
			DATA = new List<string>();
		}
	}
}
