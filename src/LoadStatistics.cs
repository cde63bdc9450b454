/*
 * Value type holding max, min, mean, variance, sample variation and standard deviation.
 */
namespace TDMSLibrary2DSoC
{
    public struct LoadStatistics
	{
		public double max;
		public double min;
		public double mean;
		public double variance;
		public double samplevariation;
		public double standarddeviation;
	}
}
