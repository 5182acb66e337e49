namespace SurfaceOptimization
{
    /// <summary>
    /// Population member ordered by GenomeComparer.
    /// </summary>
    public class Genome
    {
        public double Fitness;
    }
}
