/*
 * Matrix routines on double arrays for least-squares work: products, builders for the normal
 * matrix AᵀA and the vector AᵀY with optional per-row weights, and inversion of symmetric positive
 * definite matrices. The two-dimensional CholeskyInverse chains three in-place steps on one array:
 * Cholesky leaves L in the lower triangle, UdmInverse turns it into L⁻¹, and UdmBildeAAT forms
 * (L⁻¹)ᵀL⁻¹. Other routines use 1-based one-dimensional storage, either a packed triangle or a
 * band. Sizes are passed as arguments, not read from the arrays.
 */
using System;

namespace SoldeVex.Mathematics
{
    public class Matrizen
    {

        /// <summary>
        /// The product of the m by n matrix A and the n by k matrix B.
        /// </summary>
        public static double[,] Multiply(double[,] A, double[,] B, int m, int n, int k)
        {
            double[,] Q = new double[m, k];
            for (int i = 0; i < m; i++)
                for (int j = 0; j < k; j++)
                    for (int l = 0; l < n; l++)
                        Q[i, j] += A[i, l] * B[l, j];
            return Q;
        }

        public static double[,] Multiply(double[,] A, double[,] B, int n)
        {
            return Multiply(A, B, n, n, n);
        }

        /// <summary>
        /// Reads A by columns: Q[j] sums A[k, j]·Y[k] over k &lt; m, which is AᵀY for an m-by-n A
        /// and equals AY for a symmetric A.
        /// </summary>
        public static double[] Multiply(double[,] A, double[] Y, int n, int m)
        {
            double[] Q = new double[n];
            for (int j = 0; j < n; j++)
            {
                double sum = 0;
                for (int k = 0; k < m; k++)
                    sum += A[k, j] * Y[k];
                Q[j] = sum;
            }
            return Q;
        }

        /// <summary>
        /// Weighted AᵀPY, P holding one weight per row of A.
        /// </summary>
        public static double[] Multiply(double[,] A, double[] P, double[] Y, int n, int m)
        {
            double[] Q = new double[n];
            for (int j = 0; j < n; j++)
            {
                double sum = 0;
                for (int k = 0; k < m; k++)
                    sum += A[k, j] * P[k] * Y[k];
                Q[j] = sum;
            }
            return Q;
        }

        /// <summary>
        /// Each entry is summed once for k ≥ j and written to both mirrored places, so the result
        /// is exactly symmetric; the weighted overload puts P[i] inside the same sum.
        /// </summary>
        public static double[,] BildeATA(double[,] A, int m, int n)
        {
            double sum;
            double[,] Q = new double[n, n];
            for (int j = 0; j < n; j++)
                for (int k = j; k < n; k++)
                {
                    sum = 0;
                    for (int i = 0; i < m; i++)
                        sum += A[i, j] * A[i, k];
                    Q[k, j] = Q[j, k] = sum;
                }
            return Q;
        }

        public static double[,] BildeATA(double[,] A, double[] P, int m, int n)
        {
            double sum;
            double[,] Q = new double[n, n];
            for (int j = 0; j < n; j++)
                for (int k = j; k < n; k++)
                {
                    sum = 0;
                    for (int i = 0; i < m; i++)
                        sum += A[i, j] * P[i] * A[i, k];
                    Q[k, j] = Q[j, k] = sum;
                }
            return Q;
        }

        public static double[] BildeATY(double[,] A, double[] Y, int n, int m)
        {
            double[] P = new double[n];
            for (int j = 0; j < n; j++)
            {
                double sum = 0;
                for (int i = 0; i < m; i++)
                    sum += A[i, j] * Y[i];
                P[j] = sum;
            }
            return P;
        }

        public static double[] BildeATY(double[,] A, double[] P, double[] Y, int n, int m)
        {
            double[] Q = new double[n];
            for (int j = 0; j < n; j++)
            {
                double sum = 0;
                for (int i = 0; i < m; i++)
                    sum += A[i, j] * P[i] * Y[i];
                Q[j] = sum;
            }
            return Q;
        }

        /// <summary>
        /// Turns the lower triangle L held in A into the full L·Lᵀ, ignoring the upper input: entry
        /// (j, k) sums A[j, i]·A[k, i] for i ≤ j, is stored above the diagonal and mirrored at the
        /// end. k runs downward so the diagonal A[j, j], which every sum of row j reads, is
        /// overwritten last.
        /// </summary>
        public static void UdmBildeATA(double[,] A, int n)
        {
            double sum;
            for (int j = 0; j < n; j++)
                for (int k = n - 1; k >= j; k--)
                {
                    sum = 0;
                    for (int i = 0; i <= j; i++)
                        sum += A[j, i] * A[k, i];
                    A[j, k] = sum;
                }
            for (int j = 0; j < n; j++)
                for (int k = j + 1; k < n; k++)
                    A[k, j] = A[j, k];
        }

        /// <summary>
        /// Turns the lower triangle L in A into the full LᵀL: entry (j, k) with k ≥ j sums A[i,
        /// j]·A[i, k] over i ≥ k, reading only entries on or below the diagonal that no earlier
        /// step has replaced. With L⁻¹ in A this gives (L·Lᵀ)⁻¹.
        /// </summary>
        public static void UdmBildeAAT(double[,] A, int n)
        {
            double sum;
            for (int j = 0; j < n; j++)
                for (int k = n - 1; k >= j; k--)
                {
                    sum = 0;
                    for (int i = k; i < n; i++)
                        sum += A[i, j] * A[i, k];
                    A[j, k] = sum;
                }

            for (int j = 0; j < n; j++)
                for (int k = j + 1; k < n; k++)
                    A[k, j] = A[j, k];
        }

        /// <summary>
        /// Returns false when Cholesky meets a non-positive pivot, leaving A partly factored rather
        /// than restored.
        /// </summary>
        public static bool CholeskyInverse(double[,] A, int n)
        {
            if (!Cholesky(A, n))
                return false;

            // Bilde die Inverse der unteren Dreiecksmatrix.
            UdmInverse(A, n);

            // Bilde das Produkt der invertierten Dreiecksmatrix mit ihrer Transponierten.
            UdmBildeAAT(A, n);
            return true;
        }

        /// <summary>
        /// Position of 1-based row i, column j ≤ i in a row-by-row packed lower triangle: row i
        /// starts at i(i - 1)/2, so (3, 2) gives 4, after one entry for row 1 and two for row 2.
        /// </summary>
        private static int PackedIndex(int i, int j)
        {
            return i * (i - 1) / 2 + j - 1;
        }

        /// <summary>
        /// Works in place on a lower triangle of order ng packed by PackedIndex, taking the first n
        /// diagonal entries as pivots in order without row exchanges; returns false at the first
        /// pivot below 1e-10 in magnitude, with mat partly transformed.
        /// </summary>
        public static bool UdmInverse(double[] mat, int n, int ng)
        { // Berechnung der Inversen der Matrix mat[i, j]
            double temp;
            int kk;
            for (int i = 1; i <= n; i++)
            {
                kk = PackedIndex(i, i);
                temp = mat[kk];
                if (Math.Abs(temp) < 1.0E-010)
                    return false;
                // Setting the pivot slot to 1 lets the next loop, which starts at j = i, leave
                // 1/pivot there; the updates below use that value through mat[kk].
                mat[kk] = 1;
                for (int j = i; j <= ng; j++)
                    mat[PackedIndex(j, i)] /= temp;
                for (int j = 1; j <= ng; j++)
                    if (j != i)
                    {
                        if (j < i)
                            temp = mat[PackedIndex(i, j)];
                        else
                            temp = mat[PackedIndex(j, i)] / mat[kk];
                        for (int k = j; k <= ng; k++)
                            if (i < k)
                                mat[PackedIndex(k, j)] -= temp * mat[PackedIndex(k, i)];
                            else if (i == k)
                                mat[PackedIndex(k, j)] = -temp * mat[kk];
                            else
                                mat[PackedIndex(k, j)] += temp * mat[PackedIndex(i, k)] * mat[kk];
                    }
            }
            return true;
        }

        /// <summary>
        /// Band Cholesky on 1-based arrays: mat holds the upper band of a symmetric matrix of order
        /// iu row by row from each diagonal, ib entries for rows 1 to iu - ic and ic, ic - 1, ...,
        /// 1 for the last rows. modus: 1 factor; 2 factor and solve; 3 factor, solve and invert; 4
        /// factor and invert; 5 invert an existing factor; 6 solve and invert with an existing
        /// factor. Solving overwrites abv[1..iu]; hv needs indices up to ic. Other modus values or
        /// a non-positive pivot give false.
        /// </summary>
        public static bool CholeskyInverse(double[] mat, double[] abv, double[] hv, int ib, int iu, int modus)
        {
            if (modus < 1 || modus > 6)
                return false;

            // k is the last stored entry, the final diagonal: full rows take (iu - ic)·ib slots
            // and short ones ic(ic + 1)/2 = ic·ib/2, so ib = 3, iu = 5 gives 9 + 3 = 12.
            int ic = ib - 1, k = (iu - ic) * ib + ic * ib / 2, iz, ig2;
            double hg;

            if (modus != 5)
            {
                if (modus != 6)
                {
                    if (mat[1] <= 0)
                        return false;
                    mat[1] = Math.Sqrt(mat[1]);
                    hg = 1 / mat[1];
                    for (int j = 2; j <= ib; j++)
                        mat[j] *= hg;
                    for (int j = 2; j <= iu - ic; j++)
                    {
                        iz = (j - 1) * ib + 1;
                        for (int l = 1; l <= System.Math.Min(j, ib) - 1; l++)
                        {
                            int ik = iz - l * ic;
                            int ij = iz;
                            int il = ik;
                            for (int i = 1; i <= ib - l; i++, ij++, il++)
                                mat[ij] -= mat[ik] * mat[il];
                        }
                        // Each pivot must be positive for the square root; the row is then divided
                        // by it, giving the upper factor R with A = RᵀR.
                        if (mat[iz] <= 0)
                            return false;
                        mat[iz] = Math.Sqrt(mat[iz]);
                        hg = 1 / mat[iz];
                        int ih = iz + 1;
                        for (int i = ih; i <= iz + ic; i++)
                            mat[i] *= hg;
                    }
                    // The last ic rows are shorter, so update lengths shrink with x and iz
                    // advances by the shrinking row length ic - x + 1.
                    iz = (iu - ic) * ib + 1;
                    int km = iz - ic * ic;
                    for (int x = 1; x <= ic; x++)
                    {
                        int il = km;
                        for (int j = 1; j <= ic; j++)
                        {
                            int ij = iz;
                            hg = mat[il];
                            for (int i = 1; i <= System.Math.Min(j, ib - x); i++, ij++, il++)
                                mat[ij] -= hg * mat[il];
                            il += (ic - j);
                        }
                        if (mat[iz] <= 0)
                            return false;
                        mat[iz] = Math.Sqrt(mat[iz]);
                        hg = 1 / mat[iz];
                        int il_ = iz + 1;
                        for (int i = il_; i <= iz + ic - x; i++)
                            mat[i] *= hg;
                        km += ib;
                        iz = iz + ic - x + 1;
                    }
                    if (modus == 1)
                        return true;
                }
                // Forward substitution with Rᵀ over abv, full-band rows first, then the short
                // rows; ig2 walks mat in storage order and then back again for the back
                // substitution with R.
                if (modus != 4)
                {
                    ig2 = 0; // GausFuerCholesky
                    for (int j = 1; j <= iu - ib; j++)
                    {
                        ig2++;
                        int k2 = j;
                        double temp = abv[j] /= mat[ig2];

                        for (int l = 1; l <= ic; l++)
                        {
                            ig2++;
                            k2++;
                            abv[k2] -= temp * mat[ig2];
                        }
                    }

                    for (int j = iu - ib + 1; j <= iu - 1; j++)
                    {
                        ig2++;
                        double temp = abv[j] /= mat[ig2];
                        for (int l = j + 1; l <= iu; l++)
                        {
                            ig2++;
                            abv[l] -= temp * mat[ig2];
                        }
                    }

                    // The last unknown is divided twice: once to end the forward pass and once as
                    // the first back-substitution step, since its row holds only the diagonal.
                    ig2++;
                    abv[iu] /= mat[ig2];
                    abv[iu] /= mat[ig2];

                    for (int l = 1; l <= ic; l++)
                    {
                        int k1 = iu - l;
                        for (int j = iu; j >= iu - l + 1; j--)
                        {
                            ig2--;
                            abv[k1] -= mat[ig2] * abv[j];
                        }
                        ig2--;
                        abv[k1] /= mat[ig2];
                    }

                    for (int j = iu - ib, k1 = iu - ic; j >= 1; j--)
                    {
                        k1--;
                        for (int i = j + ic; i >= j + 1; i--)
                        {
                            ig2--;
                            abv[k1] -= mat[ig2] * abv[i];
                        }
                        ig2--;
                        abv[k1] /= mat[ig2];
                    }
                    if (modus == 2)
                        return true;
                }
            }

            // Rueckwaertseinsetzen
            int ig1 = k; // BerechneInversi
            // The inverse overwrites the factor from the last diagonal upward, only at band
            // positions; each diagonal starts as 1/r².
            mat[ig1] = 1.0 / (mat[ig1] * mat[ig1]);
            for (int j = 2; j <= ib; j++)
            {
                ig2 = j - 1;
                int il_ = ig2;
                ig1 = ig1 - j;
                for (int i = 1; i <= ig2; i++)
                    hv[i] = mat[ig1 + i] / mat[ig1];
                for (int i = 1; i <= ig2; i++)
                {
                    int ik = ig1 + i;
                    int il2 = ik + ig2;
                    mat[ik] = 0.0;
                    for (int l = 1; l <= ig2; l++)
                    {
                        mat[ik] -= hv[l] * mat[il2];
                        if (l >= i)
                            il2++;
                        else
                            il2 += il_ - l;
                    }
                }
                // The diagonal then loses hv times the inverse entries just computed to its right.
                mat[ig1] = 1.0 / (mat[ig1] * mat[ig1]);

                for (int l = 1; l <= ig2; l++)
                    mat[ig1] -= hv[l] * mat[ig1 + l];
            }

            for (int j = ib + 1, l = 2; j <= iu; j++)
            {
                ig2 = ic;
                l++;
                ig1 = ig1 - ib;
                for (int i = 1; i <= ic; i++)
                    hv[i] = mat[ig1 + i] / mat[ig1];
                for (int i = 1; i <= ic; i++)
                {
                    int ik = ig1 + i;
                    int il2 = ik + ig2;
                    int ii = 0;
                    mat[ik] = 0.0;

                    for (int m = 1; m <= ic; m++)
                    {
                        mat[ik] -= hv[m] * mat[il2];
                        if (m >= i)
                        {
                            il2++;
                        }
                        else
                        {
                            // Rows from the (l-1)-th below on are the shorter last rows.
                            il2 += ic - ii;
                            if (m + 2 >= l)
                                ii++;
                        }
                    }
                }
                mat[ig1] = 1.0 / (mat[ig1] * mat[ig1]);
                for (int m = 1; m <= ig2; m++)
                    mat[ig1] -= hv[m] * mat[ig1 + m];
            }

            return true;
        }

        /// <summary>
        /// Inverts a lower triangle in place, column by column. The diagonal becomes its
        /// reciprocal, and A[j, i] below it becomes minus the sum of A[j, k]/A[j, j]·A[k, i] for i
        /// ≤ k &lt; j. Here A[k, i] is already inverted, while A[j, k] and A[j, j] still hold L.
        /// The upper triangle is not touched, and a zero diagonal yields infinities.
        /// </summary>
        public static void UdmInverse(double[,] A, int n)
        {// Berechnung der Inversen der Matrix A(i, j)
            double sum;
            for (int i = 0; i < n; i++)
            {
                A[i, i] = 1.0 / A[i, i];
                for (int j = i + 1; j < n; j++)
                {
                    sum = 0.0;
                    for (int k = i; k < j; k++)
                        sum -= A[j, k] / A[j, j] * A[k, i];
                    A[j, i] = sum;
                }
            }
        }

        /// <summary>
        /// Overwrites the lower triangle with L where A = L·Lᵀ, reading only the input's lower
        /// half, and zeroes the upper triangle; returns false on a non-positive pivot. For the
        /// matrix in Test, L has rows 3; 1, 5; -2, -1, 2; 4, -3, 6, 2.
        /// </summary>
        public static bool Cholesky(double[,] A, int n)
        {// Berechnung der unteren Dreiecksmatrix von mat
            for (int i = 0; i < n; i++)
            {
                for (int j = 0; j < i; j++)
                    A[i, i] = A[i, i] - A[i, j] * A[i, j];
                if (A[i, i] <= 0.0)
                    return false;
                A[i, i] = Math.Sqrt(A[i, i]);
                for (int j = i + 1; j < n; j++)
                {
                    for (int k = 0; k < i; k++)
                        A[j, i] = A[j, i] - A[j, k] * A[i, k];
                    A[j, i] = A[j, i] / A[i, i];
                    A[i, j] = 0;
                }
            }
            return true;
        }

        /// <summary>
        /// Rounds each entry to round decimals, which Math.Round limits to 0 through 15, before
        /// comparing with 1 or 0: 0.9999996 passes at 6 places, not at 7.
        /// </summary>
        public static bool IsEinheitsmatrix(double[,] A, int n, int round)
        {// Prueft, ob mat eine Einheitsmatrix ist
            for (int i = 0; i < n; i++)
                for (int j = 0; j < n; j++)
                    if (i == j)
                    {
                        if (Math.Round(A[i, j], round) != 1.0)
                            return false;
                    }
                    else
                    {
                        if (Math.Round(A[i, j], round) != 0.0)
                            return false;
                    }
            return true;
        }

        public static bool IsEinheitsmatrix(double[,] A, int n)
        {
            return IsEinheitsmatrix(A, n, 6);
        }

        /// <summary>
        /// Runs the sample chosen by name; results stay in local variables.
        /// </summary>
        public static void Test(string what)
        {
            if (what == "Cholesky")
            {
                double[,] A = new double[4, 4];
                double[,] B = new double[4, 4];
                double[,] C = new double[4, 4];
                B[0, 0] = A[0, 0] = 9;
                B[0, 1] = A[0, 1] = 3;
                B[0, 2] = A[0, 2] = -6;
                B[0, 3] = A[0, 3] = 12;
                B[1, 0] = A[1, 0] = 3;
                B[1, 1] = A[1, 1] = 26;
                B[1, 2] = A[1, 2] = -7;
                B[1, 3] = A[1, 3] = -11;
                B[2, 0] = A[2, 0] = -6;
                B[2, 1] = A[2, 1] = -7;
                B[2, 2] = A[2, 2] = 9;
                B[2, 3] = A[2, 3] = 7;
                B[3, 0] = A[3, 0] = 12;
                B[3, 1] = A[3, 1] = -11;
                B[3, 2] = A[3, 2] = 7;
                B[3, 3] = A[3, 3] = 65;
                // B keeps the original, so C = A⁻¹·B rounded to six places is the 4-by-4 identity
                // after a successful inversion.
                CholeskyInverse(A, 4);

                for (int i = 0; i < 4; i++)
                    for (int j = 0; j < 4; j++)
                    {
                        double sum = 0.0;
                        for (int k = 0; k < 4; k++)
                            sum += A[i, k] * B[k, j];
                        C[i, j] = System.Math.Round(sum,6);
                    }
            }
            else if (what == "UdmInverse")
            {
                int n = 4;
                double[] mat = new double[n * (n + 1) / 2];
                int ig2 = 0;
                mat[ig2++] = 9;
                mat[ig2++] = 3;
                mat[ig2++] = -6;
                mat[ig2++] = 12;
                mat[ig2++] = 26;
                mat[ig2++] = -7;
                mat[ig2++] = -11;
                mat[ig2++] = 9;
                mat[ig2++] = 7;
                mat[ig2++] = 65;

                UdmInverse(mat, n, n);
            }
            if (what == "Multiply")
            {
                Utilities.Pair<double, double>[] pointsArray = new Utilities.Pair<double, double>[]
               {
                new Utilities.Pair<double,double>(0, 3),
                new Utilities.Pair<double,double>(1, 4),
                new Utilities.Pair<double,double>(2, 3),
                new Utilities.Pair<double,double>(3, 5),
                new Utilities.Pair<double,double>(4, 5),
                new Utilities.Pair<double,double>(5, 6),
                new Utilities.Pair<double,double>(6, 4),
                new Utilities.Pair<double,double>(7, 6)
               };
                // Fits a polynomial of order 6, with 7 coefficients, to 8 points by weighted least
                // squares: each row of A holds x⁰ to x⁶, and the coefficients are (AᵀPA)⁻¹·AᵀPl.
                int polynomOrder = 6;

                int points = pointsArray.Length;
                int unknowns = polynomOrder + 1;
                double[] l = new double[points];
                for (int i = 0; i < points; i++)
                    l[i] = pointsArray[i].Second;
                double[,] A = new double[points, unknowns];
                for (int i = 0; i < points; i++)
                {
                    double x = pointsArray[i].First;
                    A[i, 0] = 1;
                    for (int j = 1; j < unknowns; j++)
                        A[i, j] = System.Math.Pow(x, j);
                }
                double[] P = new double[points];
                for (int i = 0; i < points; i++)
                    P[i] = 1;
                // Weight 1000 on the point at x = 6 pulls the fit toward it.
                P[6] = 1000;
                double[,] ATA = BildeATA(A, P, points, unknowns);
                double[] ATl = BildeATY(A, P, l, unknowns, points);
                if (Matrizen.CholeskyInverse(ATA, unknowns))
                {
                    // Multiply reads by columns, which gives the same product here because the
                    // inverted normal matrix is symmetric; verbesserung holds fitted minus
                    // observed values, rounded to 5 places.
                    double[] x = Matrizen.Multiply(ATA, ATl, unknowns, unknowns);
                    double[] wert = new double[points];
                    for (int i = 0; i < points; i++)
                    {
                        double px = pointsArray[i].First;
                        double sum = x[0];
                        for (int j = 1; j < unknowns; j++)
                            sum += x[j] * System.Math.Pow(px, j);
                        wert[i] = sum;
                    }
                    double[] verbesserung = new double[points];
                    for (int i = 0; i < points; i++)
                        verbesserung[i] = System.Math.Round(wert[i] - pointsArray[i].Second, 5);
                }
            }
        }
    }
}
