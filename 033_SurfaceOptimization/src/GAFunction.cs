/*
 * Declares the signature of functions that score a double array.
 */
namespace SurfaceOptimization
{
    public delegate double GAFunction(double[] values);
}
