// Stand-in for ParadoxNotion's OperationTools (plug-in stand-in): value comparisons named by CompareMethod.
using System;

namespace ParadoxNotion
{
    public static class OperationTools
    {
        public static string GetCompareString(CompareMethod cm)
        {
            switch (cm)
            {
                case CompareMethod.GreaterThan: return " > ";
                case CompareMethod.LessThan: return " < ";
                case CompareMethod.GreaterOrEqualTo: return " >= ";
                case CompareMethod.LessOrEqualTo: return " <= ";
                default: return " == ";
            }
        }

        // floatingPoint is the tolerance within which a and b count as equal.
        public static bool Compare(float a, float b, CompareMethod cm, float floatingPoint)
        {
            bool equal = Math.Abs(a - b) <= floatingPoint;
            switch (cm)
            {
                case CompareMethod.GreaterThan: return a > b && !equal;
                case CompareMethod.LessThan: return a < b && !equal;
                case CompareMethod.GreaterOrEqualTo: return a > b || equal;
                case CompareMethod.LessOrEqualTo: return a < b || equal;
                default: return equal;
            }
        }
    }
}
