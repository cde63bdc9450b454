namespace TDMSLibrary2DSoC
{
	/// <summary>
	/// Rectangle given by point p, width and height, tagged with layer, island, partition, power,
	/// voltage and core.
	/// </summary>
	public struct cRectangle
	{
		public cPoint p;
		public float width;
		public float height;
		public int layer;
		public int island;
		public int partition;
		public float power;
		public string voltage;
		public string core;
	}
}
