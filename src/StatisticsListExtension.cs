using System;
using System.Collections.Generic;
using System.Linq;

namespace TDMSLibrary2DSoC
{
    /// <summary>
    /// Summary statistics of a list of values.
    /// </summary>
    public static class StatisticsListExtension
    {
        /// <summary>
        /// The arithmetic mean.
        /// </summary>
        public static double Mean(this List<double> values)
        {
            return values.Count == 0 ? 0 : values.Average();
        }

        /// <summary>
        /// The population variance.
        /// </summary>
        public static double Variance(this List<double> values)
        {
            if (values.Count == 0)
            {
                return 0;
            }
            double mean = values.Mean();
            return values.Sum(v => (v - mean) * (v - mean)) / values.Count;
        }

        /// <summary>
        /// The sample variance of the items start..end-1 around the given mean.
        /// </summary>
        public static double SampleVariance(this List<double> values, double mean, int start, int end)
        {
            double sum = 0;
            for (int i = start; i < end; i++)
            {
                sum += (values[i] - mean) * (values[i] - mean);
            }
            return sum / (end - start - 1);
        }

        /// <summary>
        /// The square root of the population variance.
        /// </summary>
        public static double StandardDeviation(this List<double> values)
        {
            return Math.Sqrt(values.Variance());
        }
    }
}
