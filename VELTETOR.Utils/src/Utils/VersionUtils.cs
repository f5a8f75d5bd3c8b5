/*
 * Compares dotted version numbers part by part as integers, returning 1, -1 or 0. The Version
 * overload formats both values and defers to the string overload.
 */
using System;
using System.Linq;

namespace VELTETOR.Utils;

public static class VersionUtils
{
    public static int CompareVersions(this Version versionA, Version versionB)
    {
        ElrivioArgumentException.ThrowIfNull(versionA, nameof(versionA));
        ElrivioArgumentException.ThrowIfNull(versionB, nameof(versionB));

        return versionA.ToString().CompareVersions(versionB.ToString());
    }

    public static int CompareVersions(this string versionA, string versionB)
    {
        ElrivioArgumentException.ThrowIfNullOrWhiteSpace(versionA, nameof(versionA));
        ElrivioArgumentException.ThrowIfNullOrWhiteSpace(versionB, nameof(versionB));

        // Each part goes through int.Parse, so a part such as "0-beta" throws FormatException;
        // numeric comparison makes "1.10" greater than "1.9".
        var a = versionA.Split('.').Select(item => int.Parse(item)).ToList();
        var b = versionB.Split('.').Select(item => int.Parse(item)).ToList();

        while (a.Count < b.Count)
        {
            a.Add(0);
        }

        while (b.Count < a.Count)
        {
            b.Add(0);
        }

        for (int i = 0; i < a.Count; i++)
        {
            if (a[i] > b[i])
            {
                return 1;
            }
            else if (b[i] > a[i])
            {
                return -1;
            }
        }

        return 0;
    }
}
