using System;
using System.Globalization;

/// <summary>
/// Short form of big numbers: whole numbers below 1000, then one decimal (cut, not rounded) with
/// K, M, B, T and then aa, ab ... zz for each further factor of 1000: 999, 1.5K, 12.3M.
/// </summary>
public static class LargeNumberDisplayer
{
    private static readonly string[] UNITS = { "", "K", "M", "B", "T" };

    public static string NumberToString(double number)
    {
        int unit = 0;
        while (number >= 1000)
        {
            number /= 1000;
            unit++;
        }

        if (unit == 0)
        {
            return Math.Floor(number).ToString(CultureInfo.InvariantCulture);
        }
        // The small epsilon keeps 12.3 from showing as 12.2 after the divisions.
        double shown = Math.Floor(number * 10 + 1e-9) / 10;
        return shown.ToString("0.#", CultureInfo.InvariantCulture) + UnitName(unit);
    }

    private static string UnitName(int unit)
    {
        if (unit < UNITS.Length)
        {
            return UNITS[unit];
        }
        int index = unit - UNITS.Length;
        return new string(new[] { (char)('a' + index / 26), (char)('a' + index % 26) });
    }
}
