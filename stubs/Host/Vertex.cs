using System;
using MIConvexHull.MaxScriptConnection;

namespace Host
{
    public static partial class Program
    {
        /// <summary>
        /// vertex ax ay bx by: prints a + b, a - b, 2a, a / 2, a == b, a.Equals(b), the squared
        /// distance a to b and the length of a.
        /// </summary>
        static void Vertex(string[] args)
        {
            Vertex2D a = new Vertex2D(Num(args[0]), Num(args[1])), b = new Vertex2D(Num(args[2]), Num(args[3]));
            Func<Vertex2D, string> show = v => string.Format(Inv, "{0:R} {1:R}", v.X, v.Y);
            Console.WriteLine("a + b = " + show(a + b));
            Console.WriteLine("a - b = " + show(a - b));
            Console.WriteLine("2 * a = " + show(2 * a));
            Console.WriteLine("a / 2 = " + show(a / 2));
            Console.WriteLine("a == b: " + (a == b) + ", a.Equals(b): " + a.Equals(b));
            Console.WriteLine("distance squared = " + a.Distance(b).ToString("R", Inv));
            Console.WriteLine("length of a = " + a.Length().ToString("R", Inv));
        }
    }
}
