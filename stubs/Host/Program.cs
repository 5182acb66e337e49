// Stand-in for the 3D modelling host program that loads these parts. It is not that program: it
// only does the host's part for each part, one command each, named by the first argument.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using ValrilixCSharp;

namespace Host
{
    public static partial class Program
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        static int Main(string[] args)
        {
            MethodInfo command = args.Length == 0 ? null : typeof(Program).GetMethod(args[0],
                BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.IgnoreCase);
            if (command == null || command.ReturnType != typeof(void))
            {
                Console.Error.WriteLine("usage: Host <command> [arguments]; e.g. surface <ControllerClass> Name=value Name=from:to:count");
                return 2;
            }
            try { command.Invoke(null, new object[] { args.Skip(1).ToArray() }); }
            catch (TargetInvocationException e) { Console.Error.WriteLine(e.InnerException.Message); return 1; }
            return 0;
        }

        static double Num(string s) { return double.Parse(s, Inv); }

        static string Obj(double x, double y, double z)
        {
            return string.Format(Inv, "v {0:R} {1:R} {2:R}", x, y, z);
        }

        /// <summary>Loads every assembly beside the host and finds the named class in them.</summary>
        public static Type FindType(string name)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            foreach (string file in Directory.GetFiles(dir, "*.dll").Concat(Directory.GetFiles(dir, "*.exe")))
            {
                Type[] types;
                try { types = Assembly.LoadFrom(file).GetTypes(); }
                catch (Exception) { continue; }
                Type t = types.FirstOrDefault(x => x.Name == name || x.FullName == name);
                if (t != null) return t;
            }
            throw new ArgumentException("no class " + name + " beside the host");
        }

        /// <summary>
        /// surface ControllerClass Name=value ... Name=from:to:count ...: creates the controller,
        /// sets its inputs, calls Update once, then prints VectorOutput for every combination of
        /// the ranged inputs as OBJ vertices.
        /// </summary>
        static void Surface(string[] args)
        {
            Controller.AfterError += (s, e) => Console.WriteLine("# error: " + ((MessageArgs)e).Message);
            Controller.AfterPrompt += (s, e) => Console.WriteLine("# prompt: " + ((MessageArgs)e).Message);
            Controller c = (Controller)Activator.CreateInstance(FindType(args[0]));
            foreach (string line in Points(c, args.Skip(1)))
                Console.WriteLine(line);
        }

        public static IEnumerable<string> Points(Controller c, IEnumerable<string> settings)
        {
            var ranged = new List<Tuple<Input, double[]>>();
            foreach (string a in settings)
            {
                int eq = a.IndexOf('=');
                string name = a.Substring(0, Math.Max(eq, 0)), val = a.Substring(eq + 1);
                Input input = c.Inputs.Find(i => i.Name == name);
                if (input == null)
                    throw new ArgumentException("no input " + name + "; inputs: " + string.Join(", ", c.Inputs.Select(i => i.Name)));
                string[] r = val.Split(':');
                if (input.Typ == (int)ValriLixTypes.Text)
                    input.SetText(val);
                else if (r.Length == 3)
                {
                    int n = int.Parse(r[2], Inv);
                    double from = Num(r[0]), to = Num(r[1]);
                    ranged.Add(Tuple.Create(input, Enumerable.Range(0, n).Select(k => n == 1 ? from : from + (to - from) * k / (n - 1)).ToArray()));
                    input.SetDouble(from);
                }
                else
                    input.SetDouble(Num(val));
            }
            c.Update();
            return Walk(c, ranged, 0);
        }

        static IEnumerable<string> Walk(Controller c, List<Tuple<Input, double[]>> ranged, int k)
        {
            if (k == ranged.Count)
            {
                var p = c.VectorOutput();
                yield return Obj(p.x, p.y, p.z);
                yield break;
            }
            foreach (double value in ranged[k].Item2)
            {
                ranged[k].Item1.SetDouble(value);
                foreach (string line in Walk(c, ranged, k + 1))
                    yield return line;
            }
        }
    }
}
