using System;

public static class StringMetric
{
    /// <summary>
    ///  Levenshtein Distance algorithm
    ///  Calculates the similarity of two strings
    ///  Retains a 2 dimensional array of 2 by largerStringLength + 1
    /// </summary>
    /// <param name="stringA">First string to compare</param>
    /// <param name="stringB">Second string to compare</param>
    /// <returns>Number of changes to apply to stringA to make it stringB</returns>
    public static int LevenshteinDistance(string stringA, string stringB)
    {
        // Null counts as empty, so the distance is the other string's length; (null, "abc") gives
        // 3.
        if (string.IsNullOrEmpty(stringA))
        {
            if (string.IsNullOrEmpty(stringB))
            {
                return 0;
            }
            else
            {
                return stringB.Length;
            }
        }
        else if (string.IsNullOrEmpty(stringB))
        {
            return stringA.Length;
        }

        // Always iterate on smallest string
        if (stringA.Length > stringB.Length)
        {
            // The distance is symmetric, so the swap leaves the result unchanged.
            string temp = stringB;
            stringB = stringA;
            stringA = temp;
        }

        //1) Initialize a 2D array of two by the string length of the larger string
        int bLength = stringB.Length;
        int aLength = stringA.Length;

        //  Maintain two arrays for each column
        // The goal is to fill one row at a time for length of A, swapping rows by alternating the row index
        int[,] arr = new int[2, bLength + 1];
        // Row 0 holds the distance from an empty prefix of A to each prefix of B, which is j
        // insertions.
        for (int i = 1; i <= bLength; i++)
        {
            arr[0, i] = i;
        }

        //2) Iterate through each character comparison of the two strings and determine values to populate the result field in the 2D array
        int currentRowIndex = 0;
        for (int i = 1; i <= aLength; i++)
        {
            // i & 1 alternates rows 1, 0, 1, ..., so row i overwrites row i-2, which is no longer
            // needed.
            currentRowIndex = i & 1;
            arr[currentRowIndex, 0] = i;
            int previousRowIndex = currentRowIndex ^ 1;

            for (int j = 1; j <= bLength; j++)
            {
                int cost = (stringB[j - 1] == stringA[i - 1]) ? 0 : 1;
                // Takes the cheapest of deletion, insertion and substitution, where a matching
                // character costs 0. "cat" against "cut" gives 1.
                arr[currentRowIndex, j] =
                    Math.Min(Math.Min(arr[previousRowIndex, j] + 1,
                                    arr[currentRowIndex, j - 1] + 1),
                                    arr[previousRowIndex, j - 1] + cost);
            }
        }

        //The total amount of edits made to stringA to match stringB is found in the last row, final character, of the two dimensional array
        return arr[currentRowIndex, bLength];
    }
}
