namespace TDMSLibrary2DSoC
{
    /// <summary>
    /// Plain 2D point with float coordinates, used inside cRectangle.
    /// </summary>
    public struct cPoint
	{
		public float x;
		public float y;
	}
}
