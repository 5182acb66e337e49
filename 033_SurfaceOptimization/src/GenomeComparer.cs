/*
 * Orders Genome objects by ascending Fitness for non-generic sorting, so a higher Fitness compares
 * greater; any argument that is not a Genome, including null, raises ArgumentException.
 */
using System;
using System.Collections;

namespace SurfaceOptimization
{
    /// <summary>
    ///     A simple comparer class for storing the population
    /// </summary>
    public sealed class GenomeComparer : IComparer
    {
        public GenomeComparer()
        {
        }

        public int Compare(object x, object y)
        {
            if (!(x is Genome) || !(y is Genome)) throw new ArgumentException("Not of type Genome");
            if (((Genome) x).Fitness > ((Genome) y).Fitness) return 1;
            return ((Genome) x).Fitness == ((Genome) y).Fitness ? 0 : -1;
        }
    }
}
