/*
 * Picks a round grid spacing for a numeric range and lists the line positions inside it. The
 * constructor validates the range and calls GenerateLines, which takes a step from Delta and a
 * start shift from Offset. It then fills Lines with multiples of that step from minValue up to,
 * but not including, maxValue.
 */
using System;
using System.Collections.Generic;

namespace SysaVel.Bezier
{
    public class AdaptiveGrid
    {
        private double minValue;
        private double maxValue;
        private int minDivisions;
        private int maxDivisions;
        private double Length;

        public List<double> Lines;
        public AdaptiveGrid(double min, double max, int mindiv, int maxdiv)
        {
            minValue = min;
            maxValue = max;
            minDivisions = mindiv;
            maxDivisions = maxdiv;
            Length = max - min;

            if (Length <= 0d)
            { 
                throw new ArgumentException("max value must be greater than min value", "max");
            }

            GenerateLines();
        }
        public void GenerateLines()
        {
            Lines = new List<double>();
            double delta = Delta();

            double offsetVal = Offset(delta);

            double runner = minValue + offsetVal;

            while (runner < maxValue)
            {
                Lines.Add(runner);
                runner += delta;
            }
        }

        private double Delta()
        {
            double delta = 1.0;
            double deltaMultiple = 5;
            double deltaDivider = 2;

            bool flagMax = false;     // used to test for getting into an infinite loop
            bool flagMin = false;
            bool lastFlagMax = false;
            bool lastFlagMin = false;

            double prevDelta = delta;

            checkForDelta(ref delta, ref flagMin, ref flagMax);
            lastFlagMin = flagMin; lastFlagMax = flagMax;
            // Steps grow while only flagMin holds (too many divisions) and shrink otherwise,
            // stopping when the flag pair changes. The swap below alternates factors 5 and 2,
            // giving 1, 5, 10, 50 or 0.5, 0.1, 0.05. Example: with Length 1000 and bounds 4 and
            // 20, steps 1, 5, 10, 50 give 1000, 200, 100, 20 divisions; step 100 gives 10 and ends
            // the loop.
            while (lastFlagMax == flagMax && lastFlagMin == flagMin)
            {
                prevDelta = delta;
                if (flagMin && !flagMax)
                {
                    delta *= deltaMultiple;
                }
                else
                {
                    delta /= deltaDivider;
                }
                lastFlagMin = flagMin; lastFlagMax = flagMax;
                checkForDelta(ref delta, ref flagMin, ref flagMax);
                swap(ref deltaMultiple, ref deltaDivider);
            }

            // The last step is kept if it leaves fewer than maxDivisions divisions; otherwise the
            // one before it is used. With Length 10 and bounds 4 and 20, step 0.5 gives 20
            // divisions, so 1 is returned.
            if (flagMax)
            {
                return delta;
            }
            else
            {
                return prevDelta;
            }
        }

        private bool checkForDelta(ref double delta, ref bool flagMin, ref bool flagMax)
        {
            int divisions = (int)Math.Floor(Length / delta);

            flagMin = divisions > minDivisions;
            flagMax = divisions < maxDivisions;

            return (flagMin != flagMax);
        }

        private void swap(ref double x, ref double y)
        {
            double temp = y;
            y = x;
            x = temp;
        }

        private double Offset(double delta)
        {
            int n = (int)Math.Floor(Math.Abs(this.minValue) / delta);
            if (minValue >= 0)
            {
                double rangeMin = minValue - (n * delta);
                if (rangeMin == 0.0) return 0.0;
                else return delta - rangeMin;
            }
            else
            {
                double rangeMin = -minValue - (n * delta);
                return rangeMin;
            }
        }
    }
}
