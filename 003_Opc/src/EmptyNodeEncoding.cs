/*
 * A NodeEncoding that stands for no content: zero length, no chunks, an empty display name,
 * DateTime.MinValue as timestamp and a null context.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

[Preserve]
internal sealed class EmptyNodeEncoding
    : NodeEncoding
{
    public EmptyNodeEncoding()
    { 
    }

    public override long GetLength()
    {
        return 0L;
    }

    public override bool IsFixedLength()
    {
        return false;
    }

    public override bool IsOptional()
    {
        return false;
    }

    public override string GetDisplayName()
    {
        return string.Empty;
    }

    public override DateTime GetTimestamp()
    {
        return DateTime.MinValue;
    }

    /// <summary>
    /// Callers must handle a null context here.
    /// </summary>
    public override EncodingContext GetContext()
    {
        return null;
    }

    public override LicenseFlags GetAccessFlags()
    {
        // Keeps whatever the base class reports and adds the Empty flag on top of it.
        return base.GetAccessFlags() | LicenseFlags.Empty;
    }

    public override IEnumerable<byte[]> GetChunks()
    {
        return Array.Empty<byte[]>();
    }

    public override bool IsAbstract()
    {
        return false;
    }
}
