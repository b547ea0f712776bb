/*
 * Solves by repeated linearisation. Each pass evaluates f at x and at n nudged points (n+1 calls)
 * to build a forward-difference Jacobian. It then forms the normal equations and solves them with
 * Gauss-Jordan elimination to get a step. It stops when the largest step component falls below
 * tolerance (converged), when the matrix is singular, or after the iteration cap. In every case it
 * returns the latest x.
 */
using System;

namespace PlatformCommon.Geometry.Solvers.Common
{
    /// <summary>
    /// Gauss-Newton least squares: finds x with f(x) as near zero as it gets, from a start near the
    /// answer (the forward kinematics start from the previous pose).
    /// </summary>
    public static class NewtonSolver
    {
        public static double[] Solve(Func<double[], double[]> f, double[] start, out bool converged, int iterations = 50, double tolerance = 1e-9)
        {
            // Cloning means the caller's start array is never changed.
            double[] x = (double[])start.Clone();
            int n = x.Length;
            converged = false;
            for (int it = 0; it < iterations; it++)
            {
                double[] r = f(x);
                int m = r.Length;
                // Jacobian by forward differences.
                var j = new double[m, n];
                for (int k = 0; k < n; k++)
                {
                    double[] xh = (double[])x.Clone();
                    // The same absolute nudge of 1e-6 is used for every coordinate.
                    xh[k] += 1e-6;
                    double[] rh = f(xh);
                    for (int i = 0; i < m; i++)
                        j[i, k] = (rh[i] - r[i]) / 1e-6;
                }
                // Normal equations (J'J) step = -J'r, solved with partial pivoting.
                var a = new double[n, n + 1];
                for (int p = 0; p < n; p++)
                {
                    for (int q = 0; q < n; q++)
                        for (int i = 0; i < m; i++)
                            a[p, q] += j[i, p] * j[i, q];
                    for (int i = 0; i < m; i++)
                        a[p, n] -= j[i, p] * r[i];
                }
                double[] step = Eliminate(a, n);
                // On a singular matrix it returns x, including steps already taken, with converged
                // still false.
                if (step == null)
                    return x;
                double size = 0;
                for (int k = 0; k < n; k++)
                {
                    x[k] += step[k];
                    size = Math.Max(size, Math.Abs(step[k]));
                }
                // The test runs after the step has been applied, so the returned x includes the
                // final small step.
                if (size < tolerance)
                {
                    converged = true;
                    return x;
                }
            }
            return x;
        }

        /// <summary>
        /// Gauss-Jordan elimination in place on a. For each column it picks the row with the
        /// largest magnitude at or below the diagonal, swaps it up with its right-hand side, then
        /// clears that column from every other row. The matrix ends diagonal, and each unknown is
        /// its right-hand side over the diagonal. It returns null when a pivot is below 1e-15.
        /// </summary>
        static double[] Eliminate(double[,] a, int n)
        {
            for (int c = 0; c < n; c++)
            {
                int pivot = c;
                for (int r = c + 1; r < n; r++)
                    if (Math.Abs(a[r, c]) > Math.Abs(a[pivot, c]))
                        pivot = r;
                if (Math.Abs(a[pivot, c]) < 1e-15)
                    return null;
                for (int k = 0; k <= n; k++)
                {
                    double t = a[c, k];
                    a[c, k] = a[pivot, k];
                    a[pivot, k] = t;
                }
                for (int r = 0; r < n; r++)
                    if (r != c)
                    {
                        double factor = a[r, c] / a[c, c];
                        for (int k = c; k <= n; k++)
                            a[r, k] -= factor * a[c, k];
                    }
            }
            var x = new double[n];
            for (int c = 0; c < n; c++)
                x[c] = a[c, n] / a[c, c];
            return x;
        }
    }
}
