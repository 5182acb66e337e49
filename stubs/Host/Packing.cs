using System;
using System.IO;
using System.Linq;
using System.Reflection;
using packing;

namespace Host
{
    public static partial class Program
    {
        /// <summary>
        /// circlesaroundcenter center=x,y,z circle=x,y,z,r ... [steps=n] [Field=value ...]: packs
        /// the circles around the centre and prints their centres as OBJ vertices, in load order.
        /// </summary>
        static void CirclesAroundCenter(string[] args)
        {
            PackCircles(new CirclePackingAroundCenter(), args);
        }

        /// <summary>
        /// circlesbygravity circle=x,y,z,r ... force=x,y,z,amount ... [steps=n] [Field=value ...]:
        /// packs the circles by their pull towards the force points.
        /// </summary>
        static void CirclesByGravity(string[] args)
        {
            PackCircles(new CirclePackingByGravity(), args);
        }

        static void PackCircles(CirclePacker p, string[] args)
        {
            int n = 0, steps = 100;
            ReadPacking(p, args, (k, v) =>
            {
                if (k == "circle") { p.LoadCircle((float)v[0], (float)v[1], (float)v[2], (float)v[3]); n++; }
                else if (k == "center") p.SetCenter((float)v[0], (float)v[1], (float)v[2]);
                else if (k == "force" && p is CirclePackingByGravity) ((CirclePackingByGravity)p).LoadForce((float)v[0], (float)v[1], (float)v[2], (float)v[3]);
                else if (k == "steps") steps = (int)v[0];
                else throw new ArgumentException("unknown key " + k);
            });
            p.Initialize();
            p.Run(steps);
            for (int i = 1; i <= n; i++)
                Console.WriteLine(Obj(p.GetCircle(i).X, p.GetCircle(i).Y, p.GetCircle(i).Z));
        }

        /// <summary>
        /// rectangles Algorithm=1..4 [MinDistance=d] [BinDistance=d] bin=w,h[,x,y,z] rect=w,h ...:
        /// packs the rectangles into bins set in a row along x and prints each lower-left corner,
        /// in load order; one that fits no bin prints the origin. MinDistance goes before rect.
        /// </summary>
        static void Rectangles(string[] args)
        {
            var p = new RectanglePacker();
            int n = 0;
            double[] bin = null;
            ReadPacking(p, args, (k, v) =>
            {
                if (k == "rect") { p.LoadRectangle((float)v[0], (float)v[1]); n++; }
                else if (k == "bin") bin = v.Concat(new double[3]).ToArray();
                else throw new ArgumentException("unknown key " + k);
            });
            p.StartPacking((float)bin[0], (float)bin[1], (float)bin[2], (float)bin[3], (float)bin[4]);
            for (int i = 1; i <= n; i++)
                Console.WriteLine(Obj(p.GetRectangle(i).X, p.GetRectangle(i).Y, p.GetRectangle(i).Z));
        }

        /// <summary>
        /// Reads key=value arguments, an argument with no '=' naming a text file of such lines
        /// (blank lines and lines starting with # skipped). A key naming a public field or
        /// property of the packer sets it; any other key goes to load with its comma-separated numbers.
        /// </summary>
        static void ReadPacking(object packer, string[] args, Action<string, double[]> load)
        {
            foreach (string a in args.SelectMany(s => s.Contains('=') ? new[] { s } : File.ReadAllLines(s)))
            {
                if (a.Trim() == "" || a.TrimStart().StartsWith("#"))
                    continue;
                int eq = a.IndexOf('=');
                string key = a.Substring(0, Math.Max(eq, 0)).Trim(), val = a.Substring(eq + 1).Trim();
                const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase;
                FieldInfo f = packer.GetType().GetField(key, flags);
                PropertyInfo q = packer.GetType().GetProperty(key, flags);
                if (f != null)
                    f.SetValue(packer, Convert.ChangeType(val, f.FieldType, Inv));
                else if (q != null)
                    q.SetValue(packer, Convert.ChangeType(val, q.PropertyType, Inv));
                else
                    load(key.ToLowerInvariant(), val.Split(',').Select(Num).ToArray());
            }
        }
    }
}
