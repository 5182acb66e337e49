/*
 * Models a four-sided face for planarity measurement, splitting it into triangles p1-p2-p3 and
 * p3-p4-p1 that supply the normal and the area. One constructor takes the corner positions
 * directly. The mesh constructor stores only the face's vertex indices, so UpdatePoints or
 * Error(poly) must run before any geometric method. Error measures how far the corner angle sum
 * falls from 2π. Unplanarity measures the gap between the two diagonals.
 */
using System;

namespace SurfaceOptimization
{
    public class QuadPoly
    {
        private Point3 _p1, _p2, _p3, _p4;
        private Triangle _t1, _t2;
        private double a1, a2, a3, a4;
        private int[] _verts;
        /// <summary>
        /// Once set, this flag stays set, because UpdateFaces only ever assigns true.
        /// </summary>
        private bool _Invalid = false;
        public QuadPoly(Point3 p1, Point3 p2, Point3 p3, Point3 p4)
        {
            _p1 = p1;
            _p2 = p2;
            _p3 = p3;
            _p4 = p4;
            UpdateFaces();
        }

        public QuadPoly(Vertex v1, Vertex v2, Vertex v3, Vertex v4)
        {
            _p1 = v1.pos;
            _p2 = v2.pos;
            _p3 = v3.pos;
            _p4 = v4.pos;
            UpdateFaces();
        }

        /// <summary>
        /// Corner positions and triangles stay unset here until UpdatePoints loads them from the
        /// mesh.
        /// </summary>
        public QuadPoly(PolyGonMesh poly, int faceIndex)
        {
            _verts = poly.GetQuadVerts(faceIndex);
        }

        public void UpdatePoints(PolyGonMesh poly)
        {
            _p1 = poly.GetVertPos(_verts[0]);
            _p2 = poly.GetVertPos(_verts[1]); 
            _p3 = poly.GetVertPos(_verts[2]);
            _p4 = poly.GetVertPos(_verts[3]); 
            UpdateFaces();
        }

        /// <summary>
        /// Each angle lies between the vectors from a corner to its two neighbours, so a unit
        /// square gives π/2 at every corner.
        /// </summary>
        public void ComputeInternalAngle()
        {
            a2 = Math.Abs(Point3.GetAngle(_p1 - _p2, _p3 - _p2));
            a1 = Math.Abs(Point3.GetAngle(_p4 - _p1, _p2 - _p1));
            a4 = Math.Abs(Point3.GetAngle(_p1 - _p4, _p3 - _p4));
            a3 = Math.Abs(Point3.GetAngle(_p2 - _p3, _p4 - _p3));
        }

        public void UpdateFaces()
        {
            _t1 = new Triangle(_p1, _p2, _p3);
            _t2 = new Triangle(_p3, _p4, _p1);
            // Corners p1 and p4 closer than 0.00001 mark the quad invalid, which makes Error
            // return 0 from then on.
            if (Point3.Distance(_p1, _p4) < 0.00001)
                _Invalid = true;
        }

        public Point3 Normal()
        {
            return (_t1.Normal() + _t2.Normal()).Normalize();
        }

        public double GetArea()
        {
            return _t1.GetArea() + _t2.GetArea();
        }

        /// <summary>
        /// Calculate unplanarity. From "Geometric Modeling with Conical Meshes and Developable Surfaces" by Y. Liu et al.
        /// </summary>
        public double Unplanarity()
        {
            // The diagonals of a planar quad meet, so the closest-point gap is 0; a skew quad
            // leaves a gap d, and dividing d² by the area makes the value independent of scale.
            var diagonal1 = new TwoPointsLine(_p1, _p3);
            var diagonal2 = new TwoPointsLine(_p2, _p4);

            Point3 closestPoint1 = diagonal1.ClosestPoint(diagonal2);
            Point3 closestPoint2 = diagonal2.ClosestPoint(diagonal1);

            // ClosestPoint returns null for parallel diagonals, and that case counts as planar.
            if(closestPoint1 != null && closestPoint2 != null)
            {
                var disparity = (closestPoint2 - closestPoint1).Length();
                return (disparity * disparity) / GetArea();
            }
            else
            {
                return 0;
            }
        }

        public double TotalAngle()
        {
            if (_Invalid)
            {
                // An invalid quad reports π as its angle sum.
                return Math.PI;
            }
            ComputeInternalAngle();
            return a1 + a2 + a3 + a4;
        }

        /// <summary>
        ///     Get error at quad.
        /// </summary>
        public double Error()
        {
            if (_Invalid)
            {
                return 0;
            }
            // A planar convex quad's corner angles sum to exactly 2π, so a square gives 4·π/2 − 2π
            // = 0; a non-planar quad's sum falls short of 2π and gives a negative error.
            return TotalAngle() - 2 * Math.PI;
        }

        /// <summary>
        ///     Get error at quad.
        /// </summary>
        public double Error(PolyGonMesh poly)
        {
            if (_Invalid)
            {
                return 0;
            }
            // Reloads the corner positions first, so the error follows any vertex moves made in
            // the mesh since the last call.
            UpdatePoints(poly);
            return TotalAngle() - 2 * Math.PI;
        }
    }
}
