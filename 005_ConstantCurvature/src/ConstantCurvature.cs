/*
 * Traces a space curve with constant curvature kappa (input AA) and a torsion that varies with the
 * parameter as b + c·sin t + d·sin 2t + e·sin 3t, by integrating the Frenet–Serret equations with
 * a fourth-order Runge–Kutta scheme. Update reads the scalar inputs and marks the cached frames
 * stale. The first output query then runs createFrenetArray, which integrates from an identity
 * frame at the origin across [Min, Max] in Resolution steps, stores each frame, and shifts all
 * stored points so that their average lies at the origin. Each query then restarts from the
 * nearest stored frame at or below T, integrates only the remainder, and returns the position.
 */
using System;
using ValrilixCSharp;
using ValrilixMath;

namespace ConstantCurvature
{
    public partial class ConstantCurvature : Controller
    {
        /// <summary>
        /// Inputs AA to EE feed kappa and the torsion coefficients b to e. Resolution, Min and Max
        /// fix the sampling grid, and T is the queried parameter.
        /// </summary>
        Input aa, bb, cc, dd, ee, tResolution, tMin, tMax, tParam;
        double kappa, b, c, d, e, tmin, tmax;
        int tr, exampleNumber;
        /// <summary>
        /// Set whenever inputs change, so the stored frames are rebuilt lazily on the next query
        /// rather than in Update.
        /// </summary>
        bool needsNewArray;
        Vector3D startPoint, P, T, N, B;
        /// <summary>
        /// Frames are held as four vectors in the order point, T, N, B, and helperFrame packs
        /// sample k at indices 4k to 4k+3.
        /// </summary>
        Vector3D[] initialFrenet, repere, pointSet, helperFrame;
        /// <summary>
        /// Increment vectors for frenetODEstep4, which writes into them through Assign calls
        /// instead of allocating new ones on every step. They are created in Update.
        /// </summary>
        Vector3D dT1, dN1, dB1, dT2, dN2, dB2, dT3, dN3, dB3, dT4, dN4, dB4, scratch;

        protected override void ManageInputs()
        {
            aa = AddInput("AA", ValriLixTypes.Scalar, UpdateMethod.ByController);
            bb = AddInput("BB", ValriLixTypes.Scalar, UpdateMethod.ByController);
            cc = AddInput("CC", ValriLixTypes.Scalar, UpdateMethod.ByController);
            dd = AddInput("DD", ValriLixTypes.Scalar, UpdateMethod.ByController);
            ee = AddInput("EE", ValriLixTypes.Scalar, UpdateMethod.ByController);
            tResolution = AddInput("Resolution", ValriLixTypes.Scalar, UpdateMethod.ByController);
            tMin = AddInput("Min", ValriLixTypes.Scalar, UpdateMethod.ByController);
            tMax = AddInput("Max", ValriLixTypes.Scalar, UpdateMethod.ByController);
            tParam = AddInput("T", ValriLixTypes.Scalar, UpdateMethod.Always);
            needsNewArray = true;
        }

        protected override void ManageOutputs()
        {
            // A single vector output, produced by VectorOutput.
            AddOutput(ValriLixTypes.Vector);
        }

        public override void Update()
        {
            // The resolution is truncated to an int. It is the number of integration intervals, so
            // tr + 1 frames are stored.
            tr = (int)tResolution.GetValueAsDouble();
            kappa = aa.GetValueAsDouble();
            b = bb.GetValueAsDouble();
            c = cc.GetValueAsDouble();
            d = dd.GetValueAsDouble();
            e = ee.GetValueAsDouble();
            tmin = tMin.GetValueAsDouble();
            tmax = tMax.GetValueAsDouble();

            initialFrenet = new Vector3D[] { startPoint, T, N, B };
            repere = new Vector3D[] { P, T, N, B };

            pointSet = new Vector3D[tr + 1];
            helperFrame = new Vector3D[4 * (tr + 1)];

            dT1 = new Vector3D(0, 0, 0);
            dN1 = new Vector3D(0, 0, 0);
            dB1 = new Vector3D(0, 0, 0);
            dT2 = new Vector3D(0, 0, 0);
            dN2 = new Vector3D(0, 0, 0);
            dB2 = new Vector3D(0, 0, 0);
            dT3 = new Vector3D(0, 0, 0);
            dN3 = new Vector3D(0, 0, 0);
            dB3 = new Vector3D(0, 0, 0);
            dT4 = new Vector3D(0, 0, 0);
            dN4 = new Vector3D(0, 0, 0);
            dB4 = new Vector3D(0, 0, 0);
            scratch = new Vector3D(0, 0, 0);

            // Forces createFrenetArray on the next VectorOutput or makeRepereMobile call, so the
            // new coefficients take effect.
            needsNewArray = true;
        }

        public int getExampleNumberFunction()
        {
            return exampleNumber;
        }

        protected double tau(double t)
        {
            // Torsion at parameter t. With c, d and e zero it is the constant b, which for nonzero
            // kappa gives a helix, or a circle when b is also zero.
            return b + c * Math.Sin(t) + d * Math.Sin(2 * t) + e * Math.Sin(3 * t);
        }

        protected Vector3D[] frenetODEstep2(double tInitial, double tFinal, Vector3D[] initialVal, int numSubdivision)
        {
            P = initialVal[0];
            T = initialVal[1];
            N = initialVal[2];
            B = initialVal[3];

            double t = tInitial;
            double m = Math.Floor((1 + Math.Abs(tFinal - tInitial)) * numSubdivision);
            double k = (tFinal - tInitial) / m;

            Vector3D A1 = new Vector3D(T);
            Vector3D A2 = new Vector3D(N);
            Vector3D A3 = new Vector3D(B);

            int i;
            for (i = 0; i < m; i++)
            {
                A1 = T + N * (kappa * k / 2);
                A2 = N + T * (-kappa * k / 2) + B * (tau(t) * k / 2);
                A3 = B + N * (-tau(t) * k / 2);

                P = P + T * (k / 6) + A1 * 4 * (k / 6);
                t += k / 2;
                T += A2 * kappa * k;
                N = N + A1 * (-kappa * k) + A3 * (tau(t) * k);
                B += A2 * (-tau(t) * k);

                P = P + T * (k / 6);
                t += k / 2;
            }

            return new Vector3D[] { P, T, N, B };
        }

        /// <summary>
        /// Integrates P' = T, T' = kappa N, N' = -kappa T + tau B and B' = -tau N from tInitial to
        /// tFinal, starting from initialVal (point, T, N, B). It returns the final frame in the
        /// same order and also leaves the result in the fields P, T, N and B.
        /// </summary>
        protected Vector3D[] frenetODEstep4(double tInitial, double tFinal, Vector3D[] initialVal, int numSubdivision)
        {
            P = initialVal[0];
            T = initialVal[1];
            N = initialVal[2];
            B = initialVal[3];

            double t = tInitial;
            // The substep count grows with the interval length: for an interval of 0.1 and
            // numSubdivision 32, m = floor(1.1 · 32) = 35. The absolute value lets tFinal lie
            // below tInitial, which gives a negative k and integrates backward. Equal ends give k
            // = 0 and return the start frame unchanged.
            double m = Math.Floor((1 + Math.Abs(tFinal - tInitial)) * numSubdivision);
            // Each outer pass covers 2k in two substeps of size k, so k is half of the interval
            // divided by m.
            double k = (tFinal - tInitial) / m / 2.0;
            m -= 0.0625;
            
            int j;
            for (j = 0; j < m; j++)
            {
                int i;
                for (i = 1; i < 3; i++)
                {
                    // The d*1 and d*4 increments are stored at half of slope times step, while d*2
                    // and d*3 are stored at full size. Adding their sum divided by 3 therefore
                    // gives the classic weights (K1 + 2K2 + 2K3 + K4)/6. tau is read at t for the
                    // first stage, at t + k/2 for the middle two and at t + k for the last.
                    dT1.AssignTimes(kappa * k / 2, N);
                    dN1.AssignLinComb(-kappa * k / 2, T, tau(t) * k / 2, B);
                    dB1.AssignTimes(-tau(t) * k / 2, N);
                    t += k / 2;
                    dT2.AssignSumTimes(N, dN1, kappa * k);
                    dN2.AssignSumTimes(T, dT1, -kappa * k);
                    // scratch is shared space. Each use must be consumed by the next
                    // AssignPlus or += before it is overwritten.
                    scratch.AssignSumTimes(B, dB1, tau(t) * k);
                    dN2.AssignPlus(scratch);
                    dB2.AssignSumTimes(N, dN1, -tau(t) * k);
                    dT3.AssignLinComb(kappa * k, N, kappa * k / 2, dN2);
                    dN3.AssignLinComb(-kappa * k, T, -kappa * k / 2, dT2);
                    scratch.AssignLinComb(tau(t) * k, B, tau(t) * k / 2, dB2);
                    dN3.AssignPlus(scratch);
                    dB3.AssignLinComb(-tau(t) * k, N, -tau(t) * k / 2, dN2);
                    t += k / 2;
                    dT4.AssignSumTimes(N, dN3, kappa * k / 2);
                    dN4.AssignSumTimes(T, dT3, -kappa * k / 2);
                    scratch.AssignSumTimes(B, dB3, tau(t) * k / 2);
                    dN4.AssignPlus(scratch);
                    dB4.AssignSumTimes(N, dN3, -tau(t) * k / 2);
                    // Position follows Simpson's rule over each 2k pass. Before T is advanced,
                    // this line adds k/3 times the start tangent on the first substep and 4k/3
                    // times the mid tangent on the second.
                    P += T * (k * i * i / 3);
                    scratch.AssignSumTimes(dT1, dT2, dT3, dT4, 1.0 / 3);
                    T += scratch;
                    scratch.AssignSumTimes(dN1, dN2, dN3, dN4, 1.0 / 3);
                    N += scratch;
                    scratch.AssignSumTimes(dB1, dB2, dB3, dB4, 1.0 / 3);
                    B += scratch;
                }
                // Adds k/3 times the end tangent, which completes the Simpson weights 1, 4, 1.
                P.AssignLinComb(1, k / 3, T);
            }
            return new Vector3D[] { P, T, N, B };
        }

        /// <summary>
        /// Averages the first numPoints entries. A numPoints of zero gives NaN components.
        /// </summary>
        protected Vector3D getCenterOfPoints(Vector3D[] pointSet, int numPoints)
        {
            double sumX = 0;
            double sumY = 0;
            double sumZ = 0;

            int i;
            for (i = 0; i < numPoints; i++)
            {
                sumX += pointSet[i].x;
                sumY += pointSet[i].y;
                sumZ += pointSet[i].z;
            }
            Vector3D center = new Vector3D(sumX / numPoints, sumY / numPoints, sumZ / numPoints);
            return center;
        }

        private void createFrenetArray()
        {
            // Sample k sits at tmin + k·stepSize. For example, Min 0, Max 10 and Resolution 100
            // give steps of 0.1.
            double stepSize = (tmax - tmin) / tr;
            double tCursor = tmin;
            helperFrame = new Vector3D[4 * (tr + 1)];
            pointSet = new Vector3D[tr + 1];

            // The curve starts at the origin with T, N and B equal to the x, y and z axes.
            helperFrame[0] = new Vector3D(0, 0, 0);
            helperFrame[1] = new Vector3D(1, 0, 0);
            helperFrame[2] = new Vector3D(0, 1, 0);
            helperFrame[3] = new Vector3D(0, 0, 1);
            pointSet[0] = new Vector3D(helperFrame[0]);

            int k;
            for (k = 0; k < tr; k++)
            {
                int j;
                for (j = 0; j < 4; j++)
                {
                    initialFrenet[j] = helperFrame[j + 4 * k];
                }
                // Each interval starts from the previous stored frame, so integration errors
                // accumulate along the chain of intervals rather than being reset.
                repere = frenetODEstep4(tCursor, tCursor + stepSize, initialFrenet, 32);

                for (j = 0; j < 4; j++)
                {
                    helperFrame[j + 4 * (k + 1)] = new Vector3D(repere[j]);
                }
                pointSet[k + 1] = helperFrame[4 * (k + 1)];
                tCursor += stepSize;
            }

            // The negated centroid of all tr + 1 points is added to each stored point, so the
            // curve is centred on the origin. Only indices 4l are shifted, so T, N and B are
            // unchanged.
            startPoint = getCenterOfPoints(pointSet, tr + 1);
            startPoint.x = -startPoint.x;
            startPoint.y = -startPoint.y;
            startPoint.z = -startPoint.z;

            int l;
            for (l = 0; l <= tr; l++)
            {
                helperFrame[4 * l].AssignPlus(startPoint);
            }
        }

        /// <summary>
        /// Returns the whole frame at t in point, T, N, B order, using the same lookup as
        /// VectorOutput.
        /// </summary>
        public Vector3D[] makeRepereMobile(double t)
        {
            if (needsNewArray)
            {
                createFrenetArray();
                needsNewArray = false;
            }

            // Picks the last stored sample at or below t and integrates only the remainder. With
            // Min 0, Max 10, Resolution 100 and t = 3.47, i = floor(34.7) = 34 and tCurs = 3.4,
            // leaving 0.07 to integrate. Clamping sends any t below Min to sample 0, which
            // integrates backward, and any t above Max to sample tr.
            int i = (int)Math.Floor(tr * (t - tmin) / (tmax - tmin));
            i = Math.Max(0, Math.Min(i, tr));
            double tCurs = tmin + i * (tmax - tmin) / tr;

            int j;
            for (j = 0; j < 4; j++)
            {
                initialFrenet[j] = helperFrame[j + 4 * i];
            }
            repere = frenetODEstep4(tCurs, t, initialFrenet, 16);
            return repere;
        }

        public override Vector3D VectorOutput()
        {
            double t = tParam.GetValueAsDouble();

            if (needsNewArray)
            {
                createFrenetArray();
                needsNewArray = false;
            }

            int i = (int)Math.Floor(tr * (t - tmin) / (tmax - tmin));
            i = Math.Max(0, Math.Min(i, tr));
            double tCurs = tmin + i * (tmax - tmin) / tr;

            int j;
            for (j = 0; j < 4; j++)
            {
                initialFrenet[j] = helperFrame[j + 4 * i];
            }

            // Only the point at index 0 of the integrated frame is output.
            Vector3D output = frenetODEstep4(tCurs, t, initialFrenet, 16)[0];
            return output;
        }

        public ConstantCurvature()
        {
            kappa = 0;
            b = 0;
            c = 0;
            d = 0;
            e = 0;
            startPoint = new Vector3D(0, 0, 0);
            // These defaults only seed initialFrenet and repere in Update. createFrenetArray
            // overwrites the frame entries before any integration.
            P = new Vector3D(0, 0, -1);
            T = new Vector3D(1, 0, 0);
            N = new Vector3D(0, 1, 0);
            B = new Vector3D(0, 0, 1);
            initialFrenet = new Vector3D[4];
            needsNewArray = true;
            exampleNumber = 0;
        }
    }
}
