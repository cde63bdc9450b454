// Small working replacement for the R-tree library that TDMSLibrary2DSoC calls:
// it keeps the entries it is given and measures the distance between boxes.
using System;
using System.Collections.Generic;

namespace RTree
{
    /// <summary>
    /// An axis-aligned box from (x1, y1, z1) to (x2, y2, z2).
    /// </summary>
    public class Rectangletree
    {
        private readonly float[] min;
        private readonly float[] max;

        public Rectangletree(float x1, float y1, float x2, float y2, float z1, float z2)
        {
            min = new float[] { Math.Min(x1, x2), Math.Min(y1, y2), Math.Min(z1, z2) };
            max = new float[] { Math.Max(x1, x2), Math.Max(y1, y2), Math.Max(z1, z2) };
        }

        /// <summary>
        /// The shortest Euclidean distance between the two boxes, 0 where they touch or overlap.
        /// </summary>
        public float distance(Rectangletree r)
        {
            double sum = 0;
            for (int i = 0; i < 3; i++)
            {
                double gap = Math.Max(0, Math.Max(r.min[i] - max[i], min[i] - r.max[i]));
                sum += gap * gap;
            }
            return (float)Math.Sqrt(sum);
        }
    }

    /// <summary>
    /// Keeps boxes with the items they hold.
    /// </summary>
    public class RTree<T>
    {
        private readonly List<KeyValuePair<Rectangletree, T>> entries = new List<KeyValuePair<Rectangletree, T>>();

        public void Add(Rectangletree r, T item)
        {
            entries.Add(new KeyValuePair<Rectangletree, T>(r, item));
        }
    }
}
