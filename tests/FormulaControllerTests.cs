/*
 * Checks controllers that compute curves and surfaces against differential geometry, using finite
 * differences of points obtained through Drive.Run. Derivatives samples a 3 x 3 grid around (u, v)
 * to estimate the first and second partial derivatives. AssertConformal uses the first two of
 * these, and the Gaussian-curvature test uses all five. AssertFrenet estimates derivatives up to
 * the third along an evenly sampled curve to check speed, curvature and torsion. Comb, Dot and
 * Cross do the vector arithmetic on three-element arrays.
 */
using System;
using System.Globalization;
using System.Linq;
using ValrilixCSharp;
using Xunit;

namespace Tests
{
    /// <summary>Controllers that compute their own surface or curve (005, 006, 012, 015, 016, 017).</summary>
    public class FormulaControllerTests
    {
        /// <summary>
        /// Returns a scaled weighted sum of points: coordinate c is s * sum of w[i] * p[i][c]. With
        /// w = {1, -1} and s = 0.5 / h this is a central difference.
        /// </summary>
        static double[] Comb(double[] w, double s, params double[][] p)
        {
            return Enumerable.Range(0, 3).Select(c => s * w.Select((x, i) => x * p[i][c]).Sum()).ToArray();
        }

        static double Dot(double[] a, double[] b) { return a[0] * b[0] + a[1] * b[1] + a[2] * b[2]; }

        static double[] Cross(double[] a, double[] b)
        {
            return new[] { a[1] * b[2] - a[2] * b[1], a[2] * b[0] - a[0] * b[2], a[0] * b[1] - a[1] * b[0] };
        }

        static string Range(string name, double from, double to, int n)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}={1:R}:{2:R}:{3}", name, from, to, n);
        }

        /// <summary>First and second derivatives at (u, v) from a 3 x 3 grid of step h: Xu, Xv, Xuu, Xuv, Xvv.</summary>
        static double[][] Derivatives(Controller c, double u, double v, double h, params string[] fixedInputs)
        {
            // U is the outer range, so entry 3a + b lies at (u + (a - 1)h, v + (b - 1)h). Entry 4
            // is the centre, entries 7 and 1 step in u, entries 5 and 3 step in v, and entries 8,
            // 6, 2 and 0 are the corners.
            var p = Drive.Run(c, fixedInputs.Concat(new[] { Range("U", u - h, u + h, 3), Range("V", v - h, v + h, 3) }).ToArray());
            double[] d = { 1, -1 }, dd = { 1, -2, 1 };
            // Xu = (p7 - p1) / 2h, Xuu = (p7 - 2 p4 + p1) / h² and Xuv = (p8 - p6 - p2 + p0) /
            // 4h²; Xv and Xvv use entries 5, 4 and 3 in the same way.
            return new[] { Comb(d, 0.5 / h, p[7], p[1]), Comb(d, 0.5 / h, p[5], p[3]), Comb(dd, 1 / (h * h), p[7], p[4], p[1]),
                Comb(new double[] { 1, -1, -1, 1 }, 0.25 / (h * h), p[8], p[6], p[2], p[0]), Comb(dd, 1 / (h * h), p[5], p[4], p[3]) };
        }

        /// <summary>A Weierstrass surface is conformal: Xv is Xu turned a quarter turn and scaled by |dz/dv| / |dz/du|.</summary>
        static void AssertConformal(Controller c, double u, double v, double scale, params string[] fixedInputs)
        {
            var x = Derivatives(c, u, v, 1e-4, fixedInputs);
            double uu = Dot(x[0], x[0]), vv = Dot(x[1], x[1]);
            // Requiring |Xu|² above 1e-3 keeps the point from being degenerate, so the ratios
            // below are meaningful; the third argument of Assert.Equal here is an absolute
            // tolerance.
            Assert.True(uu > 1e-3);
            // The squared-length ratio holds |Xv| to scale times |Xu|.
            Assert.Equal(1, vv / (scale * scale * uu), 1e-6);
            // The cosine of the angle between Xu and Xv must be zero.
            Assert.Equal(0, Dot(x[0], x[1]) / Math.Sqrt(uu * vv), 1e-6);
        }

        /// <summary>Points sampled at t0, t0 + h, ...: the curve has unit speed and the given curvature and torsion.</summary>
        static void AssertFrenet(double[][] p, double t0, double h, Func<double, double> kappa, Func<double, double> tau)
        {
            // The first two and last two samples are skipped because the third difference reaches
            // two steps in each direction.
            for (int k = 2; k < p.Length - 2; k++)
            {
                double t = t0 + k * h;
                double[] d1 = Comb(new double[] { 1, -1 }, 0.5 / h, p[k + 1], p[k - 1]);
                double[] d2 = Comb(new double[] { 1, -2, 1 }, 1 / (h * h), p[k + 1], p[k], p[k - 1]);
                // Third derivative: (p[k+2] - 2 p[k+1] + 2 p[k-1] - p[k-2]) / 2h³.
                double[] d3 = Comb(new double[] { 1, -2, 2, -1 }, 0.5 / (h * h * h), p[k + 2], p[k + 1], p[k - 1], p[k - 2]);
                double[] c = Cross(d1, d2);
                // With unit speed, the curvature is |r' x r''| without dividing by |r'|³, and the
                // torsion is (r' x r'') . r''' / |r' x r''|²; each check allows 1e-3.
                Assert.Equal(1, Math.Sqrt(Dot(d1, d1)), 1e-3);
                Assert.Equal(kappa(t), Math.Sqrt(Dot(c, c)), 1e-3);
                Assert.Equal(tau(t), Dot(c, d3) / Dot(c, c), 1e-3);
            }
        }

        [Fact]
        public void ConstantCurvatureCurveHasItsKappaAndSineSeriesTorsion()
        {
            // T from 1 to 5 in 161 samples steps by 4 / 160 = 0.025, which matches the t0 and h
            // given to AssertFrenet.
            var p = Drive.Run(new ConstantCurvature.ConstantCurvature(), "AA=0.8", "BB=0.3", "CC=0.4", "DD=0.2", "EE=0.1",
                "Resolution=20", "Min=0", "Max=6", "T=1:5:161");
            AssertFrenet(p, 1, 0.025, t => 0.8, t => 0.3 + 0.4 * Math.Sin(t) + 0.2 * Math.Sin(2 * t) + 0.1 * Math.Sin(3 * t));
        }

        [Fact]
        public void KappaTauCurveFollowsItsCompiledFunctionsAndKeepsThemWhenATextFails()
        {
            var c = new KappaTau.KappaTau();
            string[] inputs = { "AA=1", "BB=0.3", "CC=0.5", "DD=0.1", "Resolution=20", "Min=0", "Max=6", "T=1:5:161",
                "Kappa=public static double Function(double a, double b, double t) { return a + b * Math.Cos(t); }",
                "Tau=public static double Function(double c, double d, double t) { return c + d * t; }" };
            // This run gives the reference points, which a later Kappa that fails to compile must
            // leave unchanged.
            var p = Drive.Run(c, inputs);
            AssertFrenet(p, 1, 0.025, t => 1 + 0.3 * Math.Cos(t), t => 0.5 + 0.1 * t);

            string raised = null;
            // AfterError is a static event, so the handler keeps only messages sent by this
            // controller and is removed in finally so that other tests are unaffected.
            Controller.Message onError = (s, e) => { if (s == c) raised = ((MessageArgs)e).Message; };
            Controller.AfterError += onError;
            try
            {
                // Points applies settings in order, so this bad Kappa, which comes after the good
                // one, is the value set last.
                var q = Drive.Run(c, inputs.Concat(new[] { "Kappa=public static double Function(double a, double b, double t) { return a * ; }" }).ToArray());
                Assert.Contains("Error", c.ErrorLog);
                Assert.Equal(c.ErrorLog, raised);
                // The last Kappa that compiled stays in use.
                Assert.Equal(p, q);
            }
            finally { Controller.AfterError -= onError; }
        }

        [Fact]
        public void ConstCurvOneHelicoidHasGaussianCurvatureOneAndClampsUmax()
        {
            // Umin..Umax within the limit, 60 stored points: u = 30/59 - 0.5 is a stored point. U and V are in units of pi.
            var x = Derivatives(new ConstCurvOneHelicoids.ConstCurvOneHelicoids(), (30.0 / 59 - 0.5) / Math.PI, 0.3, 1e-3 / Math.PI,
                "AA=1.5", "HH=0.3", "Umin=-0.5", "Umax=0.5", "UCount=10");
            // Gaussian curvature from the fundamental forms: E, F and G come from Xu and Xv; L, M
            // and N (here l, m and k) are the second derivatives projected on the unit normal; K =
            // (LN - M²) / (EG - F²).
            double[] n = Cross(x[0], x[1]);
            double e = Dot(x[0], x[0]), f = Dot(x[0], x[1]), g = Dot(x[1], x[1]), nn = Math.Sqrt(Dot(n, n));
            double l = Dot(x[2], n) / nn, m = Dot(x[3], n) / nn, k = Dot(x[4], n) / nn;
            Assert.Equal(1, (l * k - m * m) / (e * g - f * f), 1e-4);

            // A Umax or Umin beyond the limit the curve allows is clamped to it, so the points stay finite.
            foreach (string umin in new[] { "Umin=-1", "Umin=-0.6" })
                foreach (string umax in new[] { "Umax=1", "Umax=0.3" })
                {
                    // U from -0.15 to 0.09 in 5 samples steps by 0.06; only NaN is checked for
                    // each pair of bounds.
                    var p = Drive.Run(new ConstCurvOneHelicoids.ConstCurvOneHelicoids(), "AA=1.5", "HH=0.3", umin, umax, "UCount=10", "U=-0.15:0.09:5", "V=0.3");
                    Assert.All(p, q => Assert.DoesNotContain(q, double.IsNaN));
                }

            // A U beyond Umax (u = 0.15 pi > 0.3) is integrated from the last stored point, as it would be from a wider range.
            Func<string, double[]> at = range => Drive.Run(new ConstCurvOneHelicoids.ConstCurvOneHelicoids(), "AA=1.5", "HH=0.3",
                "Umin=-" + range, "Umax=" + range, "UCount=10", "U=0.15", "V=0.3")[0];
            // U and V have no colon, so they are set directly rather than ranged, and each run
            // yields a single point; the two runs must agree to 4 decimal places.
            Assert.Equal(0, Drive.Dist(at("0.5"), at("0.3")), 4);
        }

        [Fact]
        public void EnneperPolarIsConformalInLogRadiusAndAngle()
        {
            // The scale 0.7 equals the U value sampled, so at this point |Xv| must be 0.7 times
            // |Xu|.
            AssertConformal(new Enneper_Polar.Enneper_Polar(), 0.7, 0.4, 0.7, "AA=1", "BB=0.5", "CC=-0.3");
        }

        [Fact]
        public void InvertedBoysIsConformal()
        {
            // With scale 1, Xu and Xv must have equal lengths as well as being perpendicular.
            AssertConformal(new InvertedBoys.InvertedBoys(), -0.2, 0.5, 1, "AA=0.4");
        }

        [Fact]
        public void KusnerDihedralSymmetricIsConformal()
        {
            AssertConformal(new Kusner_Dihedral_Symmetric.Kusner_Dihedral_Symmetric(), 0.15, 0.5, 1, "AA=0.4", "BB=4");
        }
    }
}
