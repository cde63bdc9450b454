// Stand-in for the Unity engine: the engine is not rebuilt here. It holds only the
// members of UnityEngine that TDMSLibrary2DSoC uses: the Rect struct and Mathf.
using System;

namespace UnityEngine
{
    /// <summary>
    /// A rectangle given by its position (x, y) and its size (width, height).
    /// </summary>
    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// The left edge; setting it keeps the right edge.
        /// </summary>
        public float xMin
        {
            get { return x; }
            set { width += x - value; x = value; }
        }

        /// <summary>
        /// The bottom edge; setting it keeps the top edge.
        /// </summary>
        public float yMin
        {
            get { return y; }
            set { height += y - value; y = value; }
        }

        /// <summary>
        /// The right edge; setting it changes the width.
        /// </summary>
        public float xMax
        {
            get { return x + width; }
            set { width = value - x; }
        }

        /// <summary>
        /// The top edge; setting it changes the height.
        /// </summary>
        public float yMax
        {
            get { return y + height; }
            set { height = value - y; }
        }
    }

    /// <summary>
    /// Float helpers.
    /// </summary>
    public static class Mathf
    {
        public static float Abs(float f) { return Math.Abs(f); }

        public static float Min(float a, float b) { return Math.Min(a, b); }

        public static float Max(float a, float b) { return Math.Max(a, b); }
    }
}
