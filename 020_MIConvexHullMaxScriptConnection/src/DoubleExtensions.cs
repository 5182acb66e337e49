using System;

namespace MIConvexHull.MaxScriptConnection
{
    public static class DoubleExtensions
    {
        /// <summary>
        /// True when a and b differ by at most epsilon.
        /// </summary>
        public static bool NearlyEqual(this double a, double b, double epsilon)
        {
            return Math.Abs(a - b) <= epsilon;
        }
    }
}
