using System;
using System.Collections.Generic;

// natural sorting for file names. E.g. "Christmas map 10" comes after "Christmas map 9.png", not the second one
public class NaturalStringComparer : IComparer<string>
{
    public int Compare(string a, string b)
    {
        if (a == b) { return 0; }
        // Null sorts before every string.
        if (a == null) { return -1; }
        if (b == null) { return 1; }

        int i = 0, j = 0;

        while (i < a.Length || j < b.Length)
        {
            if (i >= a.Length) { return j >= b.Length ? 0  : -1; } 
            if (j >= b.Length) { return 1; }

            bool digitI = char.IsDigit(a[i]), digitJ = char.IsDigit(b[j]);

            if (digitI && digitJ)
            {
                // Compare as numbers without allocations
                long numI = 0, numJ = 0;
                int tempI = i, tempJ = j;
                int digitCountI = 0, digitCountJ = 0;
            
                // Parse numbers directly from the original strings
                while (tempI < a.Length && char.IsDigit(a[tempI]))
                {
                    digitCountI++;
                    numI = numI * 10 + (a[tempI++] - '0');
                }
            
                while (tempJ < b.Length && char.IsDigit(b[tempJ]))
                {
                    digitCountJ++;
                    numJ = numJ * 10 + (b[tempJ++] - '0');
                }
            
                int numCompareResult = numI.CompareTo(numJ);
                // Equal values with different zero padding, like "07" and "7", count as equal and
                // comparison goes on.
                if (numCompareResult != 0) { return numCompareResult; }
            
                // If numbers are equal, move past the digits
                i = tempI;
                j = tempJ;
            }
            else
            {
                // Compare the non-digit runs as strings, ignoring case
                int startI = i, startJ = j;
            
                while (i < a.Length && !char.IsDigit(a[i])) { i++; }
                while (j < b.Length && !char.IsDigit(b[j])) { j++; }

                var substrI = a.AsSpan(startI, i - startI).ToString();
                var substrJ = b.AsSpan(startJ, j - startJ).ToString();

                // Text runs are compared ordinally, ignoring case, so the result does not depend
                // on the current culture.
                int strCompareResult = string.Compare(substrI, substrJ, System.StringComparison.OrdinalIgnoreCase);
                if (strCompareResult != 0) { return strCompareResult; }
            }
        }
        return 0;
    }
}
