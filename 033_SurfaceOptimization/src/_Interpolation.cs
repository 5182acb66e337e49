using System;


namespace SurfaceOptimization
{
    /// <summary>
    /// Lagrange interpolation of numbers, points and vertices over node positions given as doubles.
    /// </summary>
    public static class _Interpolation
    {
        public delegate T lagrangeFunc<T>(T[] ArrayOfValues, double[] ArrayOfIndexies, double x);


        /// <summary>
        /// Basis polynomial L_i(x): 1 at node i, 0 at every other node. Nodes must be distinct,
        /// since a repeated node divides by zero. Example: nodes {0,1,2}, i=1, x=0.5 gives
        /// (0.5-0)/(1-0)*(0.5-2)/(1-2) = 0.75.
        /// </summary>
        public static double lagrangePolynomialFunction(double[] arrayOfIndexies, int i, double x)
        {
            double returnValue = 1;

            for (int j = 0; j < arrayOfIndexies.Length; j++)
            {
                if (j != i)
                {
                    returnValue *= (x - arrayOfIndexies[j]) / (arrayOfIndexies[i] - arrayOfIndexies[j]);
                }
            }

            return (returnValue);
        }

        /// <summary>
        /// Values and nodes must have the same length. An empty array returns 0.
        /// </summary>
        public static double lagrangePolynomialInterpolation(double[] ArrayOfValues, double[] ArrayOfIndexies, double x)
        {
            double returnValue = 0;

            for (int i = 0; i < ArrayOfValues.Length; i++)
            {
                returnValue += lagrangePolynomialFunction(ArrayOfIndexies, i, x) * ArrayOfValues[i];
            }

            return (returnValue);
        }

        public static Point3 lagrangePolynomialInterpolation(Point3[] ArrayOfValues, double[] ArrayOfIndexies, double x)
        {
            Point3 returnValue = Point3.Zero;

            for (int i = 0; i < ArrayOfValues.Length; i++)
            {
                returnValue += lagrangePolynomialFunction(ArrayOfIndexies, i, x) * ArrayOfValues[i];
            }

            return (returnValue);
        }

        /// <summary>
        /// The weighted sum is normalized before returning, so the result is only the interpolated
        /// direction, not the raw combination.
        /// </summary>
        public static Vertex lagrangePolynomialInterpolation(Vertex[] ArrayOfValues, double[] ArrayOfIndexies, double x)
        {
            Vertex returnValue = new Vertex();

            for (int i = 0; i < ArrayOfValues.Length; i++)
            {
                returnValue += lagrangePolynomialFunction(ArrayOfIndexies, i, x) * ArrayOfValues[i];
            }

            return (returnValue.Normalize());
        }

        /// <summary>
        /// Interpolate with a Lagrange polynomial the function values given in ArrayOfValues (with the corresponding Indexies in the ArrayOfIndexies)
        /// at a point 'x'. The function values can be any type of object as long as the Lagrange polynomial ('func') can evaluate the object.
        /// </summary>
        /// <typeparam name="T">The type of the function values we want to interpolate.</typeparam>
        /// <param name="ArrayOfValues">The function values that are interpolated.</param>
        /// <param name="ArrayOfIndexies">The corresponding indecies for the function values.</param>
        /// <param name="x">The point where we perform the interpolation.</param>
        /// <param name="func">The interploation function that inerpolates the values at the points in the ArrayOfIndexies.</param>
        /// <returns>An interpolated object of type T at the point 'x'.</returns>
        public static T lagrangePolynomialInterpolation<T>(T[] ArrayOfValues, double[] ArrayOfIndexies, double x, lagrangeFunc<T> func)
        {
            T returnValue = func(ArrayOfValues, ArrayOfIndexies, x);

            return (returnValue);
        }


        /// <summary>
        /// Interpolate with a Lagrange polynomial the function values given in ArrayOfValues (with the corresponding Indexies in ArrayOfXIndexies and ArrayOfYIndexies)
        /// at a point ('x', 'y'). The function values can be any type of object as long as the Lagrange polynomial ('func') can evaluate the object.
        /// </summary>
        /// <typeparam name="T">The type of the function values we want to interpolate.</typeparam>
        /// <param name="ArrayOfValues">The function values that are interpolated.</param>
        /// <param name="ArrayOfXIndexies">The corresponding indecies for the function values in the first direction.</param>
        /// <param name="ArrayOfYIndexies">The corresponding indecies for the function values in the second direction.</param>
        /// <param name="x">The first coordinate of the point where we perform the interpolation.</param>
        /// <param name="y">The second coordinate of the point where we perform the interpolation.</param>
        /// <param name="func">The interploation function that inerpolates the values at the points in the index arrays.</param>
        /// <returns>An interpolated object of type T at the point ('x', 'y').</returns>
        public static T Interpolate_2D<T>(T[][] ArrayOfValues, double[] ArrayOfXIndexies, double[] ArrayOfYIndexies, double x, double y, lagrangeFunc<T> func)
        {
            T[] arrayOfValuesDIMS = new T[ArrayOfYIndexies.Length];
            for (int i = 0; i < ArrayOfYIndexies.Length; i++)
            {
                T temp = func(ArrayOfValues[i], ArrayOfXIndexies, x);

                // A null row result leaves that slot at default(T), so the y pass sees null there.
                if (temp != null)
                    arrayOfValuesDIMS[i] = temp;
            }

            T returnValue = func(arrayOfValuesDIMS, ArrayOfYIndexies, y);

            return (returnValue);
        }
    }
}
