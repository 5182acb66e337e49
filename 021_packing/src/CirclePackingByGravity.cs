/*
 * Simulates circle packing: each step pulls every circle toward loaded force points, moves it, and
 * then resolves collisions across all circles. Initialize links each circle to a fixed number of
 * neighbours by list index and records the strongest and weakest force. Run uses that range to
 * scale each pull, so forces must be loaded with LoadForce before Initialize. Run(int) repeats
 * single steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace packing{
    public class CirclePackingByGravity : CirclePacker
    {
        List<Force> forces;
        public int AdjacentCircles { get { return _numNeighbours; } set { _numNeighbours = value; } }
        int _numNeighbours = 3;
        double maximumDistance = double.PositiveInfinity;
        public CirclePackingByGravity() : base()
        {
            circles = new List<Circle>();
            forces = new List<Force>();
        }

        double minForce = 0;
        double maxForce = 0;
        public override void Initialize()
        {
            base.Initialize();
            int numCircles = circles.Count;

            int start = 0, end = 0;

            for (int i = 0; i < numCircles; i++)
            {
                //establish neighbors
                if(_numNeighbours+i < numCircles)
                {
                    // Example: with 10 circles and 3 neighbours, circle 2 takes indices 3 to 5,
                    // the next three after it.
                    start = i+1;
                    end = _numNeighbours+i+1;
                }
                else
                {
                    if(i-_numNeighbours >= 0)
                    {
                        // Near the end of the list, a circle takes the ones before it instead:
                        // circle 8 of 10 gets indices 5 to 7.
                        start = i - _numNeighbours;
                        end = i;
                    }
                    else
                    {
                        // Too few circles on either side: the last _numNeighbours + 1, less this one.
                        start = Math.Max(numCircles - _numNeighbours - 1, 0);
                        end = numCircles;
                    }
                }
                for (int n = start; n < end; n++)
                {
                    // The range can include i only in the final fallback branch, where this check
                    // skips the circle itself.
                    if (n != i)
                        circles[i].AddNeighbour(circles[n]);
                }
            }//end for circles

            if (forces.Count > 0)
            {
                // Sorting descending lets the first and last entries give the maximum and minimum
                // strength used when scaling each pull.
                forces.Sort(Force.CompareStrenght);
                maxForce = forces[0].amount;
                minForce = forces[forces.Count - 1].amount;
            }
        }
        void CalculateForce(Circle c, Force f)
        {
            double scaledForce = 1, scaledRadius = 1;

            // Example: for forces 2, 5 and 10, the force of 5 scales to (5 - 2) / 10 = 0.3.
            if (maxForce > 0) scaledForce = (f.amount - minForce) / maxForce;
            if (maxRadius > 0) scaledRadius = (c.Radius - minRadius) / maxRadius;
            // The amount peaks at maxForce when the scaled force equals the scaled radius. A gap
            // of 0.3 gives maxForce / 1.09, so a pull is strongest on circles whose relative size
            // matches its relative strength.
            double finalForce = maxForce / (1 + Math.Pow(scaledForce - scaledRadius, 2));

            c.AddForce(f.origin, finalForce);
        }
        public override void Run()
        {
            base.Run();
            int nC = circles.Count,
                nF = forces.Count;
            double maxD = 0;
            foreach (var c in circles)
            {
                maxD = Math.Min(maximumDistance, c.RefreshNeighbours(MinDistance));
                for (int i = 0; i < nF; i++)
                {
                    CalculateForce(c, forces[i]);
                }
                c.Move(Damping);
            }

            // Collisions are resolved once per step, only after every circle has moved.
            Collide(circles);
            if (AutoDamp)
            {
                RecalculateDamping();
            }
        }

        public override void Run(int maximumIteration)
        {
            // Nothing runs unless there are more circles than requested neighbours.
            if(circles.Count > _numNeighbours)
            {
                for (int i = 0; i < maximumIteration; i++)
                {
                    Run();
                }
            }
        }

        /// <summary>
        /// The coordinates become the force origin, and amount is its strength.
        /// </summary>
        public void LoadForce(float xpos, float ypos, float zpos, float amount)
        {
            forces.Add(new Force(new Point3(xpos, ypos, zpos), amount));
        }
    }
}
