/*
 * Tests controllers, the Input class and FunctionCreator by passing settings through Host's
 * Points, the same path the surface command takes, and parsing its OBJ vertex lines back into
 * numbers. Drive.Run yields one point for each combination of the ranged settings, with the first
 * range as the outermost loop, so tests find sample (i, j) at entry i * count + j. Drive.Run and
 * Drive.Dist are also used by FormulaControllerTests.
 */
using System;
using System.Linq;
using Host;
using ValrilixCSharp;
using Xunit;

namespace Tests
{
    /// <summary>Drives controllers as the host does and reads its OBJ lines back.</summary>
    public static class Drive
    {
        /// <summary>
        /// Points sets the inputs and calls Update before returning, while its Walk produces the
        /// points lazily and ToArray drains them. Each "v x y z" line drops its leading "v" and
        /// becomes [x, y, z].
        /// </summary>
        public static double[][] Run(Controller c, params string[] settings)
        {
            return Program.Points(c, settings)
                .Select(l => l.Split(' ').Skip(1).Select(s => double.Parse(s, System.Globalization.CultureInfo.InvariantCulture)).ToArray())
                .ToArray();
        }

        // Drives the controller over the whole grid and every copy (Index3, where it has one); p(i, j, k) is grid point i, j of copy k.
        public static Func<int, int, int, double[]> Grid(Controller c, int n, int m, int copies, params string[] settings)
        {
            // A range from 1 to n with n samples gives the integers 1, 2, ..., n; for n = 1 it
            // collapses to the single value 1.
            string[] index = { "Index1=1:" + n + ":" + n, "Index2=1:" + m + ":" + m, "Index3=1:" + copies + ":" + copies };
            // Index3 is added only when the controller declares it, so a controller without it
            // needs copies = 1 or the count check below fails.
            double[][] p = Run(c, settings.Concat(index.Take(c.Inputs.Exists(x => x.Name == "Index3") ? 3 : 2)).ToArray());
            Assert.Equal(n * m * copies, p.Length);
            Assert.All(p, q => Assert.True(q.All(x => !double.IsNaN(x) && !double.IsInfinity(x))));
            // Index1 is the outermost loop and Index3 the innermost, so zero-based (i, j, k) sits
            // at (i * m + j) * copies + k; with m = 3 and copies = 2, point (1, 2, 0) is entry 10.
            return (i, j, k) => p[(i * m + j) * copies + k];
        }

        public static double Dist(double[] a, double[] b)
        {
            // Zip stops at the shorter array, so arrays of unequal length are compared only on
            // their common coordinates.
            return Math.Sqrt(a.Zip(b, (x, y) => (x - y) * (x - y)).Sum());
        }
    }

    public class ControllerTests
    {
        [Fact]
        public void EnneperCartesianWithAAOneIsEnnepersSurface()
        {
            // U takes -1, -0.5, 0, 0.5 and 1, and V runs from -1.5 to 1.5 in steps of 0.5, so 5 x
            // 7 = 35 points come back.
            var p = Drive.Run(new Enneper_Cartesian.Enneper_Cartesian(), "AA=1", "BB=0", "CC=0", "U=-1:1:5", "V=-1.5:1.5:7");
            Assert.Equal(35, p.Length);
            for (int i = 0; i < 5; i++)
                for (int j = 0; j < 7; j++)
                {
                    double u = -1 + 0.5 * i, v = -1.5 + 0.5 * j;
                    // U is the outer range, so sample (i, j) is entry i * 7 + j; for example, u =
                    // 1, v = 0 must give (-2/3, 0, 1), checked to 9 decimal places.
                    double[] q = p[i * 7 + j];
                    // Enneper's surface, mirrored through the z axis.
                    Assert.Equal(-(u - u * u * u / 3 + u * v * v), q[0], 9);
                    Assert.Equal(-(v - v * v * v / 3 + u * u * v), q[1], 9);
                    Assert.Equal(u * u - v * v, q[2], 9);
                }
        }

        [Fact]
        public void BoysSurfaceIsSymmetricUnderConjugationAfterUndoingInversionAndOffset()
        {
            const double aa = 0.3;
            // V runs from -0.9 to 0.9 in steps of 0.3, symmetric about zero, so column 6 - j holds
            // -v for column j.
            var p = Drive.Run(new Boy_s_Bryant_Kusner.Boy_s_Bryant_Kusner(), "AA=0.3", "U=-0.4:0.4:5", "V=-0.9:0.9:7");
            Func<double[], double[]> undo = q =>
            {
                // Inversion in the unit sphere is its own inverse, so dividing by the squared
                // length maps the point back; subtracting aa then removes the offset on z.
                double k = q[0] * q[0] + q[1] * q[1] + q[2] * q[2];
                return new[] { q[0] / k, q[1] / k, q[2] / k - aa };
            };
            for (int i = 0; i < 5; i++)
                for (int j = 0; j < 7; j++)
                {
                    // a is the point at (u, v) and b the point at (u, -v); both are undone before
                    // being compared to 6 decimal places.
                    double[] a = undo(p[i * 7 + j]), b = undo(p[i * 7 + 6 - j]);
                    Assert.True(a.All(x => !double.IsNaN(x)));
                    // w -> conj(w) turns the structure by a half turn about the y axis.
                    Assert.Equal(-a[0], b[0], 6);
                    Assert.Equal(a[1], b[1], 6);
                    Assert.Equal(-a[2], b[2], 6);
                }
        }

        [Fact]
        public void NullObjectAndTextInputsReadAsEmptyText()
        {
            // An Object input with a null default reads as empty text, both as its default and as
            // its value.
            var o = new Input("O", (int)ValriLixTypes.Objetc, null, UpdateMethod.Always);
            Assert.Equal("", o.GetDefaultAsString());
            Assert.Equal("", o.ToString());
            var t = new Input("T", (int)ValriLixTypes.Text, "a", UpdateMethod.Always);
            // Setting the value to null leaves the default alone: ToString gives empty text, while
            // GetDefaultAsString still gives "a".
            t.SetText(null);
            Assert.Equal("", t.ToString());
            Assert.Equal("a", t.GetDefaultAsString());
        }
    }

    public class FunctionCreatorTests
    {
        [Fact]
        public void CompilesAFunctionAndReportsBadCode()
        {
            // The compiled method in definition must return 2 * 3 + 1 = 7.
            var f = new FunctionCreator("public static double Function(double a, double b) { return a * b + 1; }");
            Assert.Equal("", f.Errors);
            Assert.Equal(7.0, (double)f.definition.Invoke(null, new object[] { 2.0, 3.0 }));
            // arguments is the parameter list split on commas, keeping the parentheses and each
            // piece's leading space.
            Assert.Equal(new[] { "(double a", " double b)" }, f.arguments);

            // A syntax error leaves definition null and puts text containing "Error" into Errors.
            var bad = new FunctionCreator("public static double Function(double a) { return a * ; }");
            Assert.Null(bad.definition);
            Assert.Contains("Error", bad.Errors);

            // A warning (an unused local) does not stop the function.
            var warned = new FunctionCreator("public static double Function(double a) { double x; return a; }");
            // Errors stays empty when compilation only warns, and the method still runs.
            Assert.Equal("", warned.Errors);
            Assert.Equal(2.0, (double)warned.definition.Invoke(null, new object[] { 2.0 }));
        }
    }
}
