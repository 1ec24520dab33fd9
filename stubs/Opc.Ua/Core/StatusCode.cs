// Stand-in of the OPC UA stack, written from this project's callers and the public OPC UA specification.
using System;
using System.Globalization;
using System.Text;

namespace Opc.Ua
{
    /// <summary>The limit bits of a status code (bits 8 and 9).</summary>
    public enum LimitBits : uint
    {
        None = 0,
        Low = 0x100,
        High = 0x200,
        Constant = 0x300
    }

    /// <summary>A 32-bit status code: severity (bits 30-31), sub code (16-27), structure and semantics change (15, 14), info type (10-11) and info bits.</summary>
    public partial struct StatusCode : IComparable, IFormattable, IEquatable<StatusCode>
    {
        public StatusCode(uint code) { m_code = code; }

        /// <summary>The whole code.</summary>
        public uint Code { get => m_code; set => m_code = value; }

        /// <summary>The severity and sub code (upper 16 bits).</summary>
        public uint CodeBits => m_code & 0xFFFF0000;

        /// <summary>The flag bits (lower 16 bits).</summary>
        public uint FlagBits => m_code & 0x0000FFFF;

        /// <summary>The sub code (bits 16-27).</summary>
        public uint SubCode => m_code & 0x0FFF0000;

        public bool StructureChanged => (m_code & 0x8000) != 0;

        public bool SemanticsChanged => (m_code & 0x4000) != 0;

        /// <summary>True when the info type (bits 10-11) says that the data value info bits are used.</summary>
        public bool HasDataValueInfo => (m_code & 0x0C00) == 0x0400;

        public LimitBits LimitBits => (LimitBits)(m_code & 0x0300);

        public bool Overflow => (m_code & 0x0480) == 0x0480;

        public AggregateBits AggregateBits => (AggregateBits)(m_code & 0x001F);

        /// <summary>Returns a copy with the code bits replaced and the flag bits kept.</summary>
        public StatusCode SetCodeBits(uint bits) => new StatusCode((bits & 0xFFFF0000) | (m_code & 0x0000FFFF));

        public StatusCode SetCodeBits(StatusCode bits) => SetCodeBits(bits.m_code);

        #region Severity
        public static bool IsGood(StatusCode code) => (code.m_code & 0xC0000000) == 0;
        public static bool IsNotGood(StatusCode code) => (code.m_code & 0xC0000000) != 0;
        public static bool IsUncertain(StatusCode code) => (code.m_code & 0xC0000000) == 0x40000000;
        public static bool IsNotUncertain(StatusCode code) => (code.m_code & 0xC0000000) != 0x40000000;
        public static bool IsBad(StatusCode code) => (code.m_code & 0x80000000) != 0;
        public static bool IsNotBad(StatusCode code) => (code.m_code & 0x80000000) == 0;
        #endregion

        #region Equality and Formatting
        public int CompareTo(object obj)
        {
            if (obj is StatusCode other) return m_code.CompareTo(other.m_code);
            if (obj is uint code) return m_code.CompareTo(code);
            return -1;
        }

        public bool Equals(StatusCode other) => m_code == other.m_code;
        public override bool Equals(object obj) => CompareTo(obj) == 0;
        public override int GetHashCode() => m_code.GetHashCode();

        public static bool operator ==(StatusCode a, StatusCode b) => a.m_code == b.m_code;
        public static bool operator !=(StatusCode a, StatusCode b) => a.m_code != b.m_code;
        public static bool operator ==(StatusCode a, uint b) => a.m_code == b;
        public static bool operator !=(StatusCode a, uint b) => a.m_code != b;
        public static bool operator ==(uint a, StatusCode b) => a == b.m_code;
        public static bool operator !=(uint a, StatusCode b) => a != b.m_code;
        public static bool operator <(StatusCode a, StatusCode b) => a.m_code < b.m_code;
        public static bool operator >(StatusCode a, StatusCode b) => a.m_code > b.m_code;

        public static implicit operator StatusCode(uint code) => new StatusCode(code);
        public static explicit operator uint(StatusCode code) => code.m_code;

        /// <summary>The symbolic name of the code bits, with the flag bits in hex when set.</summary>
        public override string ToString()
        {
            StringBuilder text = new StringBuilder();
            string name = StatusCodes.GetBrowseName(CodeBits);
            text.Append(string.IsNullOrEmpty(name) ? string.Format(CultureInfo.InvariantCulture, "0x{0:X8}", CodeBits) : name);
            if (FlagBits != 0) text.AppendFormat(CultureInfo.InvariantCulture, " [{0:X4}]", FlagBits);
            return text.ToString();
        }

        public string ToString(string format, IFormatProvider formatProvider) => format is null ? ToString() : m_code.ToString(format, formatProvider);
        #endregion

        private uint m_code;
    }
}
