/*
 * Holds the circle list, target center and damping settings that a concrete packer drives through
 * Run. LoadCircle assigns each circle its index as id. Initialize records the largest and smallest
 * radii. Collide resolves every pair once and counts overlaps. RecalculateDamping uses that count
 * to shrink Damping when AutoDamp is set. This class never creates the circle list, so a subclass
 * must do so before LoadCircle is called.
 */
using System;
using System.Collections.Generic;

namespace packing
{
    public class CirclePacker
    {
        internal List<Circle> circles;

        internal Point3 center;

        public bool AutoDamp = false;

        public double MinDistance = 0;

        public double Damping = 1;

        internal int iteration = 0;

        /// <summary>
        /// Overlap count for the current Run; base Run resets it, Collide increments it and
        /// RecalculateDamping reads it.
        /// </summary>
        private float collision = 0;

        /// <summary>
        /// Sorts largest radius first, so Initialize finds the maximum at index 0 and the minimum
        /// at the end; an empty list makes sorted[0] throw.
        /// </summary>
        private int RadiusCompare(Circle c1, Circle c2)
        {
            if (c1.Radius < c2.Radius) return 1;
            if (c1.Radius > c2.Radius) return -1;
            return 0;
        }

        internal double maxRadius = 0;

        internal double minRadius = 0;

        public virtual void Run(int n)
        {

        }

        /// <summary>
        /// Overrides call this first so the iteration counter advances and the collision count
        /// starts from zero for each step.
        /// </summary>
        public virtual void Run()
        {
            iteration++;
            collision = 0;
        }

        public virtual void Initialize()
        {
            List<Circle> sorted = new List<Circle>(circles);
            sorted.Sort(RadiusCompare);
            maxRadius = sorted[0].Radius;
            minRadius = sorted[sorted.Count - 1].Radius;
        }

        /// <summary>
        /// Index is 1-based; 0 or anything past the count returns a default point instead of
        /// throwing.
        /// </summary>
        public Point3 GetCircle(int i)
        {
            if (i > 0 && i <= circles.Count)
            {
                return circles[i - 1].Center;
            }
            else
            {
                return new Point3();
            }
        }

        public void LoadCircle(float x, float y, float z, float radius)
        {
            Point3 pos = new Point3(x, y, z);
            Circle c = new Circle(circles.Count, pos, radius);
            circles.Add(c);

        }

        public void Reset()
        {
            circles.Clear();
        }

        public void SetCenter(float x, float y, float z)
        {
            center = new Point3(x, y, z);
        }

        /// <summary>
        /// Each unordered pair is tested once; for 4 circles that is 6 tests. Positions change
        /// during the loop, so later pairs see earlier pushes.
        /// </summary>
        internal void Collide(List<Circle> circleList)
        {
            var count = circleList.Count;

            for (var a = 0; a < count - 1; a++)
            {
                for (var b = a + 1; b < count; b++)
                {
                    if (a == b)
                        continue;

                    if (Circle.Collide(circleList[a], circleList[b], MinDistance))
                        collision++;
                }
            }
        }

        /// <summary>
        /// Scales damping by the fraction of pairs not in collision. With 10 circles and 20
        /// collisions, Damping is multiplied by 0.8.
        /// </summary>
        internal void RecalculateDamping()
        {
            int n = circles.Count;

            Damping *= 1 - (collision / (n * n));
        }
    }
}
