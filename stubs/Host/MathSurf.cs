using System;
using System.Linq;
using MathSurf;

namespace Host
{
    public static partial class Program
    {
        /// <summary>
        /// implicit "formula" Name=value ...: meshes the zero set of the C# expression in x, y, z and
        /// parameters[k] inside the box and prints it as OBJ. Names are Pk (the 1-based parameter k) or
        /// any setting of ImplicitSurface: XMin ... ZInc, AdaptiveAngle, RFM, Precision_Exponent ...
        /// </summary>
        static void Implicit(string[] args)
        {
            var s = new ImplicitSurface();
            s.Formula = args[0];
            if (s.ErrorLog != "")
                throw new ArgumentException(s.ErrorLog);
            foreach (string a in args.Skip(1))
            {
                int eq = a.IndexOf('=');
                string name = a.Substring(0, Math.Max(eq, 0)), val = a.Substring(eq + 1);
                var property = typeof(ImplicitSurface).GetProperty(name);
                if (name.Length > 1 && name[0] == 'P' && name.Skip(1).All(char.IsDigit))
                    s.SetParameter(Num(val), int.Parse(name.Substring(1)));
                else if (property != null && property.CanWrite && name != "Formula")
                    property.SetValue(s, Convert.ChangeType(val, property.PropertyType, Inv));
                else
                    throw new ArgumentException("no setting " + name);
            }
            s.Run();
            foreach (var v in s.vert_array)
                Console.WriteLine(Obj(v.x, v.y, v.z));
            foreach (var f in s.face_array)
                Console.WriteLine(string.Format(Inv, "f {0} {1} {2}", f.x, f.y, f.z));
        }
    }
}
