/*
 * Holds a payload with an encoding id and a MachineId.IdSource value, and packs them into one byte
 * array by adding a 32-byte trailer. Decode splits the last 32 bytes off and reads the two ids
 * back.
 */
#nullable enable
internal sealed class PlatformEnvelope
{
    private readonly byte[] payload;

    private readonly short encodingId;

    private readonly MachineId.IdSource platform;

    public PlatformEnvelope(byte[] payload, short encodingId, MachineId.IdSource platform)
    {
        this.payload = payload;
        this.encodingId = encodingId;
        this.platform = platform;
    }

    public byte[] GetPayload()
    {
        return payload;
    }

    public short GetEncodingId()
    {
        return encodingId;
    }

    public MachineId.IdSource GetPlatform()
    {
        return platform;
    }

    public static PlatformEnvelope Decode(byte[] data)
    {
        // The trailer is always the final 32 bytes, so a 42-byte input yields a 10-byte payload.
        int payloadLength = data.Length - 32;
        byte[] array = new byte[payloadLength];
        byte[] array2 = new byte[32];
        global::System.Array.Copy(data, array, payloadLength);
        global::System.Array.Copy(data, payloadLength, array2, 0, 32);
        // Both ids are read big-endian; bytes 0x01, 0x02 give 0x0102. The other 28 trailer bytes
        // are not read.
        short platformId = (short)((array2[0] << 8) | array2[1]);
        short encoding = (short)((array2[2] << 8) | array2[3]);
        // Values outside the enum are rejected here rather than turned into an undefined IdSource.
        if (!global::System.Enum.IsDefined(typeof(MachineId.IdSource), platformId))
        {
            throw new global::System.NotSupportedException($"The platform with ID={platformId} does not exist.");
        }
        return new PlatformEnvelope(array, encoding, (MachineId.IdSource)platformId);
    }

    public byte[] Encode()
    {
        byte[] array = GetPayload();
        short encoding = GetEncodingId();
        short platformId = (short)GetPlatform();
        byte[] array2 = new byte[32];
        array2[0] = (byte)(platformId >> 8);
        array2[1] = (byte)platformId;
        array2[2] = (byte)(encoding >> 8);
        array2[3] = (byte)encoding;
        for (int i = 4; i < array2.Length; i++)
        {
            // Trailer bytes 4 to 31 repeat the payload cyclically, each XORed with 0x55. For a
            // 10-byte payload they take indexes 4 to 9, then 0 to 9 twice, then 0 and 1.
            array2[i] = (byte)(array[i % array.Length] ^ 0x55);
        }
        byte[] array4 = new byte[array.Length + array2.Length];
        global::System.Array.Copy(array, array4, array.Length);
        global::System.Array.Copy(array2, 0, array4, array.Length, array2.Length);
        return array4;
    }
}
#nullable disable
