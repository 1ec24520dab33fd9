/*
 * Process-wide static storage for an expiry date, a count, a tag and a flag. It can't be
 * instantiated, and its setters are private, so only code inside this partial class can change the
 * values. The getters return null, null, null and false until that code assigns them.
 */
using System;
using System.Collections.Concurrent;
using System.Net.Mime;
using System.Runtime.CompilerServices;

internal sealed partial class LicenseState
{
    private static DateTime? expiryDate;
    private static int? count; 
    private static string tag;
    private static bool flag;

    static LicenseState()
    {
    }

    private LicenseState()
    {
    }

    public static DateTime? GetExpiryDate()
    {
        return expiryDate;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static void SetExpiryDate(DateTime? v)
    {
        expiryDate = v;
    }

    public static int? GetCount()
    {
        return count;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static void SetCount(int? v)
    {
        count = v;
    }

    public static string GetTag()
    {
        return tag;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static void SetTag(string v)
    {
        tag = v;
    }

    public static bool GetFlag()
    {
        return flag;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static void SetFlag(bool v)
    {
        flag = v;
    }
}
