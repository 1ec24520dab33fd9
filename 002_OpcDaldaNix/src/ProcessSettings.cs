/*
 * Holds four process-wide values in static fields that any code can read through the public
 * getters but only this class can change through its private setters. The private constructor
 * prevents instances.
 */
using System;

internal sealed class ProcessSettings
{
    /// <summary>
    /// Nullable so that null can mean "not set". The string likewise starts null and the flag false
    /// until a setter runs.
    /// </summary>
    private static DateTime? m_cachedDateTime;
    private static int? m_cachedNumber;
    private static string m_cachedText;
    private static bool m_cachedFlag;

    static ProcessSettings()
    {
        
    }

    private ProcessSettings()
    {
    }
    
    public static DateTime? CachedDateTime()
    {
        return m_cachedDateTime;
    }
    
    private static void SetCachedDateTime(DateTime? value)
    {
        m_cachedDateTime = value;
    }
    
    public static int? CachedNumber()
    {
        return m_cachedNumber;
    }
    
    private static void SetCachedNumber(int? value)
    {
        m_cachedNumber = value;
    }
    
    public static string CachedText()
    {
        return m_cachedText;
    }
    
    private static void SetCachedText(string value)
    {
        m_cachedText = value;
    }
    
    public static bool CachedFlag()
    {
        return m_cachedFlag;
    }
    
    private static void SetCachedFlag(bool value)
    {
        m_cachedFlag = value;
    }
}
