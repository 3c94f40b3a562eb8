/*
 * Runs a Dean-Dixon outlier test. A text table of critical values is parsed once into one row per
 * sample size. Each instance sorts a copy of its values and picks the row for its count. TestMin
 * or TestMax then computes a gap ratio for the lowest or highest value and compares it with the
 * critical value at the chosen alpha. The tests reorder the instance's list in place, so each one
 * reads the current order before reversing it. Mittelwert returns the mean and spread of the same
 * values.
 */
using System;
using System.Collections.Generic;

namespace SoldeVex.Mathematics
{
    public class DeanDixon
    {
        /// <summary>
        /// The header row's percent tokens become the accepted alpha strings; each further row is a
        /// sample size followed by one critical value per header column.
        /// </summary>
        static string[] s_strings = {
" N   0.1%  0.2%  0.5%   1%    2%    5%    10%   20%",
"  3 0.999 0.998 0.994 0.988 0.976 0.941 0.886 0.782",
"  4 0.964 0.949 0.921 0.889 0.847 0.766 0.679 0.561",
"  5 0.895 0.869 0.824 0.782 0.729 0.643 0.559 0.452",
"  6 0.822 0.792 0.744 0.698 0.646 0.563 0.484 0.387",
"  7 0.763 0.731 0.681 0.636 0.587 0.507 0.433 0.344",
"  8 0.799 0.769 0.724 0.682 0.633 0.554 0.480 0.386",
"  9 0.750 0.720 0.675 0.634 0.586 0.512 0.441 0.352",
" 10 0.713 0.683 0.637 0.597 0.551 0.477 0.409 0.325",
" 11 0.770 0.746 0.708 0.674 0.636 0.575 0.518 0.445",
" 12 0.739 0.714 0.676 0.643 0.605 0.546 0.489 0.420",
" 13 0.713 0.687 0.649 0.617 0.580 0.522 0.467 0.399",
" 14 0.732 0.708 0.672 0.640 0.603 0.546 0.491 0.422",
" 15 0.708 0.685 0.648 0.617 0.582 0.524 0.470 0.403",
" 16 0.691 0.667 0.630 0.598 0.562 0.505 0.453 0.386",
" 17 0.671 0.647 0.611 0.580 0.545 0.489 0.437 0.373",
" 18 0.652 0.628 0.594 0.564 0.529 0.475 0.424 0.361",
" 19 0.640 0.617 0.581 0.551 0.517 0.462 0.412 0.349",
" 20 0.627 0.604 0.568 0.538 0.503 0.450 0.401 0.339",
" 25 0.574 0.550 0.517 0.489 0.457 0.406 0.359 0.302",
" 30 0.539 0.517 0.484 0.456 0.425 0.376 0.332 0.278",
" 35 0.511 0.490 0.459 0.431 0.400 0.354 0.311 0.260",
" 40 0.490 0.469 0.438 0.412 0.382 0.337 0.295 0.246",
" 45 0.475 0.454 0.423 0.397 0.368 0.323 0.283 0.234",
" 50 0.460 0.439 0.410 0.384 0.355 0.312 0.272 0.226",
" 60 0.437 0.417 0.388 0.363 0.336 0.294 0.256 0.211",
" 70 0.422 0.403 0.374 0.349 0.321 0.280 0.244 0.201",
" 80 0.408 0.389 0.360 0.337 0.310 0.270 0.234 0.192",
" 90 0.397 0.377 0.350 0.326 0.300 0.261 0.226 0.185",
"100 0.387 0.368 0.341 0.317 0.292 0.253 0.219 0.179"};

        static string[] s_prozente;
        /// <summary>
        /// Rows stay in the table's ascending size order, which the constructor's search relies on.
        /// </summary>
        static Utilities.Pair<int, double[]>[] s_listOfPairs;

        static DeanDixon()
        {
            string[] stringsArray = s_strings[0].Split(" ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            s_prozente = new string[stringsArray.Length - 1];
            for (int i = 1; i < stringsArray.Length; i++)
                s_prozente[i - 1] = stringsArray[i];

            s_listOfPairs = new Utilities.Pair<int, double[]>[s_strings.Length - 1];
            for (int i = 1; i < s_strings.Length; i++)
            {
                stringsArray = s_strings[i].Split(" ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                int n = System.Convert.ToInt32(stringsArray[0]);
                List<double> doubles = new List<double>();
                for (int k = 1; k < stringsArray.Length; k++)
                    doubles.Add(Utilities.Str.ToDouble(stringsArray[k]));
                s_listOfPairs[i - 1] = new Utilities.Pair<int, double[]>(n, doubles.ToArray());
            }
        }

        List<double> m_values;
        int m_posAnzahl = -1;

        /// <summary>
        /// Picks the row matching the count or, between listed sizes, the next smaller one: for 22
        /// values the loop meets 25, sees 22 &lt; 25 and steps back to the 20 row. Counts above 100
        /// keep the last row; counts below 3 give -1, but Test rejects them first.
        /// </summary>
        public DeanDixon(params double[] values)
        {
            m_values = new List<double>(values);
            m_values.Sort();
            int n = m_values.Count;
            m_posAnzahl = s_listOfPairs.Length - 1;
            for (int i = 0; i < s_listOfPairs.Length; i++)
            {
                if (s_listOfPairs[i].First == n)
                {
                    m_posAnzahl = i;
                    return;
                }
                else if (n < s_listOfPairs[i].First)
                {
                    m_posAnzahl = i - 1;
                    return;
                }
            }
        }

        /// <summary>
        /// mf is the root mean square deviation dividing by n, not n - 1: for 1, 2, 3 the mean is 2
        /// and mf is sqrt(2/3) ≈ 0.816. An empty list gives NaN for both.
        /// </summary>
        public double Mittelwert(out double mf)
        {
            double m = 0.0;
            mf = 0.0;
            if (m_values != null)
            {
                foreach (double d in m_values)
                    m += d;
                m /= m_values.Count;
                foreach (double d in m_values)
                    mf += Math.Pow(m - d, 2);
                mf = Math.Sqrt(mf / m_values.Count);
            }
            return m;
        }


        public double? TestMin(string alphaInProzent)
        {
            return Test(alphaInProzent, false);
        }

        public double? TestMax(string alphaInProzent)
        {
            return Test(alphaInProzent, true);
        }

        /// <summary>
        /// The alpha string must equal a header token exactly, so "5%" works but "5 %" or "0.05"
        /// throws.
        /// </summary>
        private double? Test(string alphaInProzent, bool fTestMax)
        {
            if (m_values == null || m_values.Count < 3)
                throw new Exception("Dean-Dixon Ausreißertest: Die Liste ist null oder enthält weniger als 3 Werte.");
            int posAlpha = -1;
            for (int i = 0; i < s_prozente.Length; i++)
                if (alphaInProzent == s_prozente[i])
                {
                    posAlpha = i;
                    break;
                }
            if (posAlpha == -1)
                throw new Exception("Dean-Dixon: Der Wert " + alphaInProzent + " konnte nicht zugeordnet werden." + System.Environment.NewLine +
                                    "Erlaubt sind folgende Angaben: 0.1%, 0.2%, 0.5%, 1%, 2%, 5%, 10% und 20%");

            double tabellenwert = s_listOfPairs[m_posAnzahl].Second[posAlpha];


            int n = m_values.Count;
            int n1 = n - 1;

            // An earlier test may have left the list descending, so its ends show the current
            // order; after any reversal index 0 holds the tested extreme. With all values equal
            // the ratio is 0/0 and null is returned.
            bool isTestMax = m_values[0] < m_values[n1];

            if (isTestMax & fTestMax)
                m_values.Reverse();
            else if (!isTestMax && !fTestMax)
                m_values.Reverse();
            double x = m_values[0];
            double f;
            // Neighbour and reference points move inward as n grows: indices 1 and n-1 up to 7
            // values, 1 and n-2 for 8 to 10, 2 and n-2 for 11 to 13, 2 and n-3 beyond. For 1, 2,
            // 3, 10 and TestMax the list becomes 10, 3, 2, 1 and f = 7/9 ≈ 0.778.
            if (n < 8)
            {
                double x1 = m_values[1];
                double xn = m_values[n1];
                f = (x - x1) / (x - xn);
            }

            else if (n < 11)
            {
                double x2 = m_values[1];
                double xn1 = m_values[n1 - 1];
                f = (x - x2) / (x - xn1);
            }
            else if (n < 14)
            {
                double x3 = m_values[2];
                double xn1 = m_values[n1 - 1];
                f = (x - x3) / (x - xn1);
            }
            else
            {
                double x3 = m_values[2];
                double xn2 = m_values[n1 - 2];
                f = (x - x3) / (x - xn2);
            }

            // That 0.778 exceeds 0.766 at "5%" for n = 4, so 10 is returned, but it does not
            // exceed 0.889 at "1%", so null is returned.
            if (f > tabellenwert)
                return m_values[0];
            else
                return null;
        }

        /// <summary>
        /// Returns the array Test matches against itself, not a copy.
        /// </summary>
        public static string[] ListeAlphaInProzent
        {
            get
            {
                return s_prozente;
            }
        }

    }
}
