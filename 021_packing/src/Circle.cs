/*
 * A circle in a relaxation scheme that pushes overlapping circles apart and tracks which circles
 * have touched it. The static Collide moves an overlapping pair apart and records each circle in
 * the other's neighbour list. RefreshNeighbours rebuilds that list from the nearest neighbours and
 * neighbours-of-neighbours, then sums a spring-like force vector. Move applies that force, scaled
 * by a damping factor. Equality and hashing depend only on the integer id, so list lookups and
 * Distinct treat circles with the same id as one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace packing
{
    internal class Circle
    {
        private double radius;

        public double Radius
        {
            get { return radius; }
            set { radius = value; }
        }

        private Point3 center;

        public Point3 Center
        {
            get { return center; }
            set { center = value; }
        }

        /// <summary>
        /// Circles this one has collided with; Collide adds to it symmetrically, and
        /// RefreshNeighbours may reorder and trim it but never grow it.
        /// </summary>
        private List<Circle> neighbours;

        private double mass = 1;

        private Point3 forceVector = new Point3();

        private int id;

        public Circle(int _id, Point3 _center, double _radius)
        {
            radius = _radius;
            center = _center;
            neighbours = new List<Circle>();
            id = _id;
        }

        internal static bool Collide(Circle c1, Circle c2, double gap)
        {
            // The push direction runs from c1 to c2: c1 moves back along it and c2 moves forward
            // by the same half distance.
            Point3 centerToCenter = c2.center - c1.Center;

            double r2 = centerToCenter.SquareLength();

            double rr = c1.radius + c2.radius;


            // Triggers when the distance is below rr + gap, and the push then aims at rr + gap. For
            // radii 1 and 1, gap 0 and distance 1.5, t = 0.5, so each circle moves 0.25 apart.
            double diff = r2 - (rr + gap) * (rr + gap);
            if (diff < 0)
            {
                double t = gap + rr - Math.Sqrt(r2);
                Point3 delta = 0.5 * t * centerToCenter.Nomalize();

                c1.Center -= delta;
                c2.Center += delta;

                // Contains compares by id through Equals, so repeated collisions do not add the
                // same circle twice.
                if (!c1.neighbours.Contains(c2))
                    c1.neighbours.Add(c2);

                if (!c2.neighbours.Contains(c1))
                    c2.neighbours.Add(c1);

                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Unlike Collide, this adds without checking for duplicates and does not update the other
        /// circle's list.
        /// </summary>
        internal void AddNeighbour(Circle c)
        {
            neighbours.Add(c);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            Circle circleObj = obj as Circle;
            if ((Object)circleObj == null)
            {
                return false;
            }

            return (id == circleObj.id);
        }

        public bool Equals(Circle c)
        {
            if ((object)c == null)
            {
                return false;
            }

            return (id == c.id);
        }

        public override int GetHashCode()
        {
            return id;
        }

        /// <summary>
        /// Orders circles by squared distance from this circle, nearest first; squaring keeps the
        /// order and avoids a square root.
        /// </summary>
        private int Compare(Circle c1, Circle c2)
        {
            double sl1 = (c1.center - center).SquareLength();
            double sl2 = (c2.center - center).SquareLength();

            if (sl1 > sl2) return 1;
            if (sl1 < sl2) return -1;
            return 0;
        }

        /// <summary>
        /// Clears the force first, then adds a pull toward each neighbour proportional to (distance
        /// - target)/(1 + distance). For radii 1 and 1, gap 0 and distance 3, t = 0.25, so 0.125 is
        /// added toward that neighbour; closer than the target, t is negative and pushes away.
        /// </summary>
        private void CalculateForces(double gap)
        {
            ResetForce();
            foreach (Circle c in neighbours)
            {
                Point3 dir = c.center - center;
                double dis = dir.Length();
                double targetDis = c.radius + radius + gap;

                double t = (dis - targetDis)/(1 + dis);
                Point3 delta = 0.5 * t * dir.Nomalize();

                forceVector += delta;
            }
        }

        /// <summary>
        /// Adds to the current force without resetting it. For amount 4 at distance 1, strength =
        /// 2, mass grows by 1/3, and the force moves 2 units toward the origin; a negative amount
        /// points away.
        /// </summary>
        internal void CalculateForce(Force f)
        {
            Point3 dir = f.origin - center;
            double dist = dir.Length();
            double strength = f.amount/(1 + dist);
            mass += 1 / (Math.Abs(strength) + 1);
            forceVector += strength * dir.Nomalize();
        }

        /// <summary>
        /// Candidates are the current neighbours plus their neighbours, deduplicated by id with
        /// self removed, sorted nearest first, then cut to the old neighbour count. The return
        /// value is how far the nearest neighbour is from exact contact. With no neighbours,
        /// neighbours[0] throws.
        /// </summary>
        internal double RefreshNeighbours(double gap)
        {
            List<Circle> nn = new List<Circle>(neighbours);
            foreach (Circle c in neighbours)
            {
                nn.AddRange(c.neighbours);
            }

            List<Circle> cnn = nn.Distinct().ToList();

            cnn.Remove(this);

            cnn.Sort(Compare);

            int n = neighbours.Count;
            int nnc = cnn.Count;
            if (nnc > n)
                cnn.RemoveRange(n, nnc - n);

            neighbours = cnn;

            CalculateForces(gap);

            return Math.Abs((center - neighbours[0].Center).Length() - (radius + neighbours[0].radius));
        }

        private void Collide(double gap)
        {
            foreach (Circle c in neighbours)
            {
                Collide(this, c, gap);
            }
        }

        /// <summary>
        /// Forces are accumulated separately and applied here, so call a force method before Move
        /// and ResetForce before the next round of accumulation.
        /// </summary>
        internal void Move(double _damping)
        {
            center += _damping * forceVector;
        }

        internal void ResetForce()
        {
            forceVector = new Point3();
            mass = 1;
        }

        internal void AddForce(Point3 origin, double strength)
        {
            Point3 dir = origin - center;
            forceVector += strength * dir.Nomalize();
        }
    }
}
