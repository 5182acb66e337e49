/*
 * Exercises the ImplicitSurface mesher on cubes centred on the origin. Each test builds a surface,
 * runs it, and checks two things: that the vertices satisfy the formula within a tolerance, and
 * that the faces index real vertices. The cases are a closed sphere, a run before any formula was
 * compiled, a formula that fails to compile, the RFM setting and adaptive subdivision. The
 * compiled formula sits in a static field, so a later formula replaces an earlier one in every
 * instance. One test clears that field by reflection.
 */
using System;
using System.Linq;
using MathSurf;
using Xunit;

namespace Tests
{
    // One class: the compiled formula is shared by every ImplicitSurface, so these must not run in parallel.
    public class MathSurfTests
    {
        /// <summary>
        /// Builds a cube from -half to half on every axis and passes the same cells value to
        /// SetIncrement for all three axes.
        /// </summary>
        static ImplicitSurface Surface(string formula, double half, int cells)
        {
            var s = new ImplicitSurface { Formula = formula };
            s.SetMin(-half, -half, -half);
            s.SetMax(half, half, half);
            s.SetIncrement(cells, cells, cells);
            return s;
        }

        static void AssertFacesIndexVertices(ImplicitSurface s)
        {
            Assert.NotEmpty(s.face_array);
            // The range 1..Count means face indices are one-based into vert_array. An index of 0
            // or Count + 1 fails the test.
            Assert.All(s.face_array, f => Assert.All(new[] { f.x, f.y, f.z }, i => Assert.InRange(i, 1, s.vert_array.Count)));
        }

        [Fact]
        public void SphereMeshIsClosedAndEveryVertexLiesOnIt()
        {
            var s = Surface("x*x+y*y+z*z-4", 2.5, 6);
            s.Precision_Exponent = 4;
            s.Run();
            Assert.Equal("", s.ErrorLog);
            // The formula is a sphere of radius 2, so every vertex length must lie within 1e-4 of
            // 2 at this precision setting.
            Assert.All(s.vert_array, v => Assert.InRange(v.Length(), 2 - 1e-4, 2 + 1e-4));
            AssertFacesIndexVertices(s);
            // Every edge is shared by exactly two triangles.
            var edges = s.face_array.SelectMany(f => new[] { Tuple.Create(f.x, f.y), Tuple.Create(f.y, f.z), Tuple.Create(f.z, f.x) })
                .GroupBy(e => Tuple.Create(Math.Min(e.Item1, e.Item2), Math.Max(e.Item1, e.Item2)));
            // Edges are grouped without direction, as (min, max) pairs. A count of 2 for every
            // pair rules out open borders and edges shared by three or more triangles, so the mesh
            // is closed.
            Assert.All(edges, e => Assert.Equal(2, e.Count()));
        }

        [Fact]
        public void RunBeforeAnyFormulaMeshesTheDefaultSphere()
        {
            // As in a fresh process: nothing compiled yet.
            typeof(ImplicitSurface).GetField("xyz", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            var s = new ImplicitSurface();
            s.Run();
            Assert.Equal("", s.ErrorLog);
            Assert.All(s.vert_array, v => Assert.InRange(v.Length(), 2 - 1e-3, 2 + 1e-3));
            AssertFacesIndexVertices(s);
        }

        [Fact]
        public void BadFormulaLeavesItsErrorsAndKeepsThePreviousFunction()
        {
            var s = Surface("x*x+y*y+z*z-1", 1.5, 4);
            // The error appears in ErrorLog before Run, so assigning Formula compiles it at once.
            // The following Run still meshes the unit sphere that Surface set up.
            s.Formula = "x*x+ -";
            Assert.Contains("Error", s.ErrorLog);
            s.Run();
            Assert.All(s.vert_array, v => Assert.InRange(v.Length(), 1 - 1e-3, 1 + 1e-3));
            AssertFacesIndexVertices(s);
        }

        [Fact]
        public void RegulaFalsiLandsOnTheSurface()
        {
            // Ellipsoid with semi-axes parameters[0], 1, 1.
            var s = Surface("x*x/(parameters[0]*parameters[0])+y*y+z*z-1", 2.5, 7);
            // The check below divides x² by 4, so after this call parameters[0] must be 2, giving
            // the ellipsoid an x semi-axis of 2.
            s.SetParameter(2, 1);
            s.RFM = 2;
            s.Precision_Exponent = 5;
            s.Run();
            // The check evaluates the ellipsoid equation itself rather than a distance. A vertex
            // passes only if the residual lies within 1e-5 of zero.
            Assert.All(s.vert_array, v => Assert.InRange(v.x * v.x / 4 + v.y * v.y + v.z * v.z - 1, -1e-5, 1e-5));
            AssertFacesIndexVertices(s);
        }

        [Fact]
        public void AdaptiveAngleSubdividesACurvedSurface()
        {
            var s = Surface("Math.Pow(Math.Sqrt(x*x+y*y)-1.5,2)+z*z-0.36", 2.5, 8);
            s.Run();
            int plain = s.face_array.Count;
            // The same torus, with ring radius 1.5 and tube radius 0.6, is meshed again with
            // AdaptiveAngle 10. Getting more faces than the plain run shows that curved regions
            // were subdivided.
            s.AdaptiveAngle = 10;
            s.Run();
            Assert.True(s.face_array.Count > plain);
            AssertFacesIndexVertices(s);
        }
    }
}
