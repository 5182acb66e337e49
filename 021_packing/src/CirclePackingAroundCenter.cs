/*
 * Pulls circles toward a shared center each step, then separates overlapping pairs. Initialize
 * must run after all circles are loaded, because it copies them into the list that Run sorts and
 * moves. Each step sorts circles farthest first, moves them inward, resolves collisions in that
 * order, and may lower Damping.
 */
using System;
using System.Collections.Generic;

namespace packing
{
    public class CirclePackingAroundCenter : CirclePacker
    {
        private List<Circle> sortedCircles;

        public CirclePackingAroundCenter()
            : base()
        {
            circles = new List<Circle>();
        }

        public override void Run()
        {
            base.Run();
            sortedCircles.Sort(DistanceCompare);
            MoveToCenter();
            Collide(sortedCircles);
            if (AutoDamp)
            {
                RecalculateDamping();
            }
        }

        public override void Run(int maximumIteration)
        {
            // With zero or one circle there is nothing to pack, so no iterations run.
            if (sortedCircles.Count > 1)
                for (int i = 0; i < maximumIteration; i++)
                    Run();
        }

        public override void Initialize()
        {
            sortedCircles = new List<Circle>(circles);
        }

        private double distanceFromCenter(Circle c)
        {
            return (center - c.Center).Length();
        }

        /// <summary>
        /// Sorts in descending order, so the farthest circle comes first and the nearest comes
        /// last.
        /// </summary>
        private int DistanceCompare(Circle c1, Circle c2)
        {
            double da = distanceFromCenter(c1);
            double db = distanceFromCenter(c2);

            if (da < db) return 1;
            if (da > db) return -1;
            return 0;
        }

        /// <summary>
        /// Once damping falls below 0.001, inward motion stops and only collisions keep moving
        /// circles.
        /// </summary>
        private void MoveToCenter()
        {
            if (Damping < 0.001)
                return;

            // The list was just sorted, so the last entry is the circle nearest the center.
            double d = distanceFromCenter(sortedCircles[sortedCircles.Count - 1]);
            foreach (Circle c in sortedCircles)
            {
                Point3 dir = (center - c.Center).Nomalize();

                double t = 1;
                // Step size grows with distance relative to the nearest circle. If the nearest
                // circle is at 2 and another is at 5, that one moves 5 * Damping while the nearest
                // moves 2 * Damping. If the nearest sits on the center, every circle moves by
                // Damping.
                if (d > 0)
                    t = 2 * distanceFromCenter(c) / d;

                c.Center += t * Damping * dir;
            }
        }

    }
}
