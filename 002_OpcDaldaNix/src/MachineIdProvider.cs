/*
 * Builds byte-array machine identities for the current host and tests whether a given identity
 * belongs to it. GetDeviceIdentities caches two lists under one lock, one per value of the display
 * flag, and builds each list once through GetCurrentDeviceIdentity. On Windows that path goes to
 * WindowsMachineId. On Linux it goes to LinuxMachineId, which either hashes a hardware property
 * reply (ARM) or XOR-combines three SHA-256 hash lists taken from native library calls and
 * child-process output. Each resulting FramePacket is serialized to bytes. ContainerDetector keeps
 * its own cached result, which both the public container queries and the Linux collector read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

internal static partial class MachineIdProvider
{
    /// <summary>
    /// Cached identities built without display information; null until the first
    /// GetDeviceIdentities(false) call succeeds, then shared by every later caller.
    /// </summary>
    private static byte[][] deviceIdentities;
    /// <summary>
    /// Cached identities built with display information (the larger set used by ContainsId); null
    /// until first built.
    /// </summary>
    private static byte[][] deviceIdentitiesWithAdditionalInformation;
    /// <summary>
    /// Guards both caches so only one thread builds a list and readers never see a half-set field.
    /// </summary>
    private static readonly Object syncLock = new Object();

#pragma warning disable CA1024
    /// <summary>
    /// Returns the cached array itself, so callers share one instance per process.
    /// </summary>
    public static IEnumerable<Byte[]> GetIds() =>
        GetDeviceIdentities(false);
#pragma warning restore CA1024

    public static Boolean IsLinux() =>
        RuntimeInformation.IsOSPlatform(OSPlatform.Linux);

    /// <summary>
    /// The &amp;&amp; short-circuit means container detection, which reads Linux-only paths, never
    /// runs on other platforms.
    /// </summary>
    public static Boolean IsLinuxContainer() =>
        IsLinux() && LinuxMachineId.ContainerDetector.IsContainer();

    /// <summary>
    /// Throws NotSupportedException off Linux; otherwise returns the enum name of the detected
    /// type, for example "Docker" or "None", from the detector's cache when one is set.
    /// </summary>
    public static String GetContainerType()
    {
        if (!IsLinux())
        {
            throw new NotSupportedException(ResourceStringCache.Lookup(414884063));
        }

        return LinuxMachineId.ContainerDetector.DetectContainer().ToString();
    }

    public static bool IsMacOS() =>
        RuntimeInformation.IsOSPlatform(OSPlatform.OSX);

    /// <summary>
    /// Matches against the display-inclusive set, which on Linux holds the identities of both
    /// collection modes, so an ID built in either mode is recognised. Returns true on the first
    /// identity of equal length whose bytes all match.
    /// </summary>
    public static Boolean ContainsId(Byte[] deviceIdentity)
    {
        foreach (Byte[] currentId in GetDeviceIdentities(true))
        {
            // Compare both IDs
            Boolean isEqual = false;

            if (deviceIdentity.Length == 0)
            {
                isEqual = true;
            }
            else if (deviceIdentity.Length == currentId.Length)
            {
                // Compare each byte within the array
                isEqual = true;
                // Byte-by-byte comparison that stops at the first differing byte; arrays of
                // different lengths never reach this loop.
                for (int i = 0; i < currentId.Length; i++)
                {
                    // Bytes don't match, no need to check the remaining ones.
                    if (deviceIdentity[i] != currentId[i])
                    {
                        isEqual = false;
                        break;
                    }
                }
            }

            if (isEqual)
            {
                return true;
            }
        }

        return false;
    }

    public static Boolean IsWindows() =>
        RuntimeInformation.IsOSPlatform(OSPlatform.Windows);

    /// <summary>
    /// Hashes the UTF-8 bytes of the string; for SHA-256 the result is always 32 bytes, which the
    /// XOR combiners rely on.
    /// </summary>
    private static Byte[] ComputeHash(HashAlgorithm hashAlgorithm, String input)
    {
        // Convert the input string to a byte array and compute the hash.
        Byte[] inputBytes = Encoding.UTF8.GetBytes(input);
        return hashAlgorithm.ComputeHash(inputBytes);
    }

    /// <summary>
    /// Chooses the collector by OS: Windows passes the flag straight through, Linux maps it to one
    /// or two collection modes, and any other platform, macOS included, throws
    /// PlatformNotSupportedException.
    /// </summary>
    private static Byte[][] GetCurrentDeviceIdentity(Boolean addDisplayInformation)
    {
        FramePacket[] identities = null;

        if (IsWindows())
        {
            identities = WindowsMachineId.Collect(addDisplayInformation);
        }
        else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            // Without display information only mode 1 (standard identities) is collected.
            if (!addDisplayInformation)
            {
                identities = LinuxMachineId.GetIdsForMode(1);
            }
            else
            {
                // With display information every mode from GetSourceIndices is collected and
                // concatenated in order, mode 0 first, then mode 1, so a two-interface host yields
                // both mode lists back to back.
                List<FramePacket> list = new List<FramePacket>();
                foreach (Int32 resultCode in LinuxMachineId.GetSourceIndices())
                {
                    list.AddRange(LinuxMachineId.GetIdsForMode(resultCode));
                }

                identities = list.ToArray();
            }
        }
        else
        {
            throw new PlatformNotSupportedException();
        }

        // Each FramePacket is reduced to its serialized bytes, which is the form cached and
        // compared by ContainsId.
        var list2 = new List<byte[]>();
        foreach (var identity in identities)
        {
            list2.Add(identity.Serialize());
        }

        return list2.ToArray();
    }

    /// <summary>
    /// Lazily builds and caches the list for the requested flag. If the build throws, nothing is
    /// stored, so the next call retries the full collection.
    /// </summary>
    private static IEnumerable<byte[]> GetDeviceIdentities(Boolean addDisplayInformation)
    {
        Byte[][] result;
        lock (syncLock)
        {
            if (!addDisplayInformation)
            {
                result = deviceIdentities;
            }
            else
            {
                result = deviceIdentitiesWithAdditionalInformation;
            }

            // Building happens inside the lock, so concurrent first callers wait rather than
            // running the native and process probes twice.
            if (result == null)
            {
                result = GetCurrentDeviceIdentity(addDisplayInformation);

                if (addDisplayInformation)
                {
                    deviceIdentitiesWithAdditionalInformation = result;
                }
                else
                {
                    deviceIdentities = result;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Collects Linux identities. On ARM it first tries the hardware property reader. Otherwise it
    /// combines hashed permanent MAC addresses, hashed interface names read through an external
    /// tool, and a hashed processor ID from libnma. It also exposes container detection.
    /// </summary>
    private static class LinuxMachineId
    {
        /// <summary>
        /// Mode indices iterated when display information is wanted: 0 selects display identities,
        /// 1 standard ones.
        /// </summary>
        public static IEnumerable<Int32> GetSourceIndices() => new Int32[] { 0, 1 };

        /// <summary>
        /// Returns the identities for one mode. On ARM a successful hardware read returns
        /// immediately for any mode and skips the container and version checks, so with display
        /// information the same hardware packet appears once per mode.
        /// </summary>
        public static FramePacket[] GetIdsForMode(Int32 resultCode)
        {
            MachineIdSource primitives;
            // The architecture picks the MachineIdSource tag stored in each packet; only ARM, x86
            // and x64 are accepted.
            if (RuntimeInformation.ProcessArchitecture == Architecture.Arm ||
                RuntimeInformation.ProcessArchitecture == Architecture.Arm64)
            {
                try
                {
                    return HardwareIdReader.ReadHardwareIds();
                }
                catch (Exception)
                {
                    // Any failure of the hardware read falls back to the native path, tagged Arm64
                    // or Arm32 so the packet records which route produced it.
                    primitives = RuntimeInformation.ProcessArchitecture == Architecture.Arm64
                        ? MachineIdSource.Arm64
                        : MachineIdSource.Arm32;
                }
            }
            else if (RuntimeInformation.ProcessArchitecture == Architecture.X64 ||
                RuntimeInformation.ProcessArchitecture == Architecture.X86)
            {
                primitives = MachineIdSource.X64;
            }
            else
            {
                throw new PlatformNotSupportedException();
            }

            // The native path refuses to run inside any detected container type (values 1 to 10 of
            // VirtualizationType).
            if (ContainerDetector.IsContainer())
            {
                throw new PlatformNotSupportedException();
            }

            // The native library must report version 1; any other value raises an exception whose
            // message includes the reported and expected versions.
            Int32 version = NmaNative.nma_getVersion();
            if (version != 1)
            {
                throw new NotSupportedException(String.Format(CultureInfo.InvariantCulture, ResourceStringCache.Lookup(414899222), version, 1));
            }

            // Mode 0 uses the interface-name list that skips one exclusion filter; mode 1 applies
            // every filter. Any other mode throws ArgumentOutOfRangeException.
            if (resultCode == 0)
            {
                return GetDisplayDeviceIdentities(primitives).ToArray();
            }

            if (resultCode == 1)
            {
                return GetStandardDeviceIdentities(primitives).ToArray();
            }

            throw new ArgumentOutOfRangeException(ResourceStringCache.Lookup(414900171));
        }

        /// <summary>
        /// Builds every combination of credential hash × interface-name hash × processor-ID hash,
        /// XORed byte by byte. With 2 MAC hashes, 1 name hash and 1 processor hash this yields 2
        /// identities. All inputs are SHA-256 outputs, so every operand is 32 bytes long.
        /// </summary>
        private static List<FramePacket> GetStandardDeviceIdentities(MachineIdSource primitives)
        {
            var deviceIdentities = new List<FramePacket>();
            Byte[][] secretPrimitiveIdentities = GetCredentials();

            Byte[][] nonSecretPrimitiveIdentities = GetMacAddresses(false);
            Byte[][] publicPrimitiveIdentities = GetDbusIdentities();

            // An empty interface-name list is fatal on x86/x64 but tolerated on the ARM fallback.
            if (nonSecretPrimitiveIdentities.Length == 0)
            {
                if (primitives != MachineIdSource.Arm32 && primitives != MachineIdSource.Arm64)
                {
                    throw new NotSupportedException(ResourceStringCache.Lookup(414900166));
                }
                // A single zero-filled 32-byte operand keeps the triple loop producing identities
                // when no interface names were found on ARM.
                nonSecretPrimitiveIdentities = new[] { new Byte[32] };
            }

            // Iteration order (credential, then name, then processor hash) fixes the order of the
            // returned identities.
            foreach (var secretId in secretPrimitiveIdentities)
            {
                foreach (var nonSecretId in nonSecretPrimitiveIdentities)
                {
                    foreach (var publicId in publicPrimitiveIdentities)
                    {
                        // The output length follows the credential hash; indexing the other two
                        // arrays is in range only because all three are 32-byte hashes.
                        var finalId = new byte[secretId.Length];
                        for (int i = 0; i < finalId.Length; i++)
                        {
                            finalId[i] = (byte)(secretId[i] ^ nonSecretId[i] ^ publicId[i]);
                        }

                        deviceIdentities.Add(new FramePacket(finalId, 0, primitives));
                    }
                }
            }

            return deviceIdentities;
        }

        /// <summary>
        /// Same XOR combination as the standard mode, except that the interface names come from
        /// GetMacAddresses(true) and an empty name list is fatal on every architecture.
        /// </summary>
        private static List<FramePacket> GetDisplayDeviceIdentities(MachineIdSource primitives)
        {
            Byte[] hostIdBytes;
            var deviceIdentities = new List<FramePacket>();
            Byte[][] secretPrimitiveIdentities = GetCredentials();
            Byte[][] nonSecretPrimitiveIdentities = GetMacAddresses(true);
            Byte[][] publicPrimitiveIdentities = GetDbusIdentities();

            // Display mode has no ARM fallback for an empty name list.
            if (nonSecretPrimitiveIdentities.Length == 0)
            {
                throw new NotSupportedException(ResourceStringCache.Lookup(414900166));
            }

            foreach (var secretId in secretPrimitiveIdentities)
            {
                foreach (var nonSecretId in nonSecretPrimitiveIdentities)
                {
                    foreach (var publicId in publicPrimitiveIdentities)
                    {
                        hostIdBytes = new Byte[secretId.Length];
                        for (Int32 i = 0; i < hostIdBytes.Length; i++) 
                        {
                            hostIdBytes[i] = (Byte)(secretId[i] ^ nonSecretId[i] ^ publicId[i]);
                        }

                        deviceIdentities.Add(new FramePacket(hostIdBytes, 0, primitives));
                    }
                }
            }

            return deviceIdentities;
        }

        /// <summary>
        /// Prefixes the value with its length in bits, formatted through a cached format string,
        /// then hashes it. For a 12-character value the number formatted is 12 &lt;&lt; 3 = 96. A
        /// null or empty value hashes an empty string.
        /// </summary>
        private static Byte[] ComputeHash(String value)
        {
            var sb = new StringBuilder();
            if (!String.IsNullOrEmpty(value))
            {
                // Including the bit length in the hashed text keeps differently split inputs from
                // producing the same text.
                sb.AppendFormat(CultureInfo.InvariantCulture, ResourceStringCache.Lookup(414900197), value.Length << 3);
                sb.Append(value);
            }

            // A fresh SHA-256 instance per call is disposed before returning; the shared
            // ComputeHash does the UTF-8 encoding.
            using (SHA256 hash = CryptoProvider.CreateSha256())
            {
                return MachineIdProvider.ComputeHash(hash, sb.ToString());
            }
        }

        /// <summary>
        /// Runs a tool once per file in a directory, then keeps only outputs that pass the keyword
        /// filters and hashes the value of one line from each. Returns an empty array when the
        /// directory or the tool is absent.
        /// </summary>
        private static Byte[][] GetMacAddresses(Boolean secretPrimitive)
        {
            String networkAdapters = ResourceStringCache.Lookup(414900112);
            String toolPath = ResourceStringCache.Lookup(414900154);

            var result = new List<byte[]>();

            // Both the directory and the tool path must exist; otherwise no process is started and
            // the result is empty.
            if (Directory.Exists(networkAdapters) &&
                File.Exists(toolPath))
            {
                IEnumerable<String> files = Directory.EnumerateFiles(networkAdapters);

                var resultString = new List<String[]>();
                foreach (String file in files)
                {
                    using (var process = new Process())
                    {
                        process.StartInfo.UseShellExecute = false;
                        process.StartInfo.FileName = toolPath;
                        // The file path sits between two cached argument fragments; each tool
                        // output is read to its end before WaitForExit, which avoids blocking on a
                        // full output pipe.
                        process.StartInfo.Arguments = ResourceStringCache.Lookup(414900142) + file + ResourceStringCache.Lookup(415119653);
                        process.StartInfo.CreateNoWindow = true;
                        process.StartInfo.RedirectStandardOutput = true;
                        process.Start();

                        var output = process.StandardOutput.ReadToEnd();
                        process.WaitForExit();
                        resultString.Add(output.Split(new string[] { Environment.NewLine }, StringSplitOptions.None));
                    }
                }

                // An output is kept only if some line contains the first keyword and no line
                // contains the second; matching ignores case.
                IEnumerable<String[]> addresses = resultString.Where(contents => contents.Any(info => StringExtensions.ContainsIgnoreCase(info, ResourceStringCache.Lookup(414898965))));
                addresses = addresses.Where(contents => !contents.Any(info => StringExtensions.ContainsIgnoreCase(info, ResourceStringCache.Lookup(414899000))));
                // The extra exclusion applies only when secretPrimitive is false (mode 1), so mode
                // 0 can include more interfaces.
                if (!secretPrimitive)
                {
                    addresses = addresses.Where(contents => !contents.Any(info => StringExtensions.ContainsIgnoreCase(info, ResourceStringCache.Lookup(414898985))));
                }

                foreach (String[] contents in addresses)
                {
                    // Only the first line containing the key keyword is used; outputs without one
                    // are skipped silently.
                    String interfaceLine = contents.Where(info => StringExtensions.ContainsIgnoreCase(info, ResourceStringCache.Lookup(414898906))).FirstOrDefault();
                    if (interfaceLine != null)
                    {
                        // Takes the text between the first and the second '=' of that line and
                        // hashes it through the bit-length-prefixed SHA-256.
                        String interfaceName = interfaceLine.Split(new char[] { '=' })[1];
                        result.Add(ComputeHash(interfaceName));
                    }
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// Asks libnma for the permanent hardware address of one interface and verifies the reply
        /// against a per-call random salt. On success it returns the bytes formatted as text,
        /// falling back to the managed physical address when that text contains only '0'
        /// characters. On failure it returns false with the native return code in errno.
        /// </summary>
        private static Boolean TryGetMacAddress(NetworkInterface networkInterface, out String hostId, out Int32 errno)
        {
            // 32-byte receive buffer; its length is passed to the native call as the maximum it
            // may write.
            var macAddressBytes = new Byte[32];
            GCHandle macAddressHandle = GCHandle.Alloc(macAddressBytes, GCHandleType.Pinned);
            var result = new MachineSalt();
            // GetSalt returns a copy; the native call writes into this pinned copy, and VerifyHash
            // then compares what was written with a hash over the reply, the original salt and the
            // signature.
            Byte[] salt = result.GetSalt();
            GCHandle resultHandle = GCHandle.Alloc(salt, GCHandleType.Pinned);
            IntPtr networkInterfaceIdPtr = Marshal.StringToHGlobalAnsi(networkInterface.Id);
            hostId = String.Empty;
            errno = 0;
            try
            {
                // The native call returns the number of bytes written, or a value ≤ 0 on failure.
                Int32 readed = NmaNative.nma_getPermanentMacAddress(
                    networkInterfaceIdPtr,
                    macAddressHandle.AddrOfPinnedObject(),
                    macAddressBytes.Length,
                    resultHandle.AddrOfPinnedObject());

                // A non-positive return is passed back as errno so GetCredentials can list it in
                // its error message.
                if (readed <= 0)
                {
                    errno = readed;
                    return false;
                }

                // A reply whose digest does not match is treated as an error rather than a missing
                // address, so an exception propagates instead of returning false.
                if (!result.VerifyHash(salt, macAddressBytes, readed))
                {
                    throw new InvalidOperationException(ResourceStringCache.Lookup(414900035));
                }

                StringBuilder builder = new StringBuilder();
                for (int i = 0; i < readed; i++)
                {
                    builder.AppendFormat(CultureInfo.InvariantCulture, ResourceStringCache.Lookup(415104862), macAddressBytes[i]);
                }

                String hostid = builder.ToString();

                // Text made only of '0' characters, for example "000000000000", counts as no
                // address, and the managed PhysicalAddress string is used instead.
                if (hostid.Trim('0').Length == 0)
                {
                    hostid = networkInterface.GetPhysicalAddress().ToString();
                }

                hostId = hostid;
                return true;
            }
            finally
            {
                // The handles and the unmanaged ANSI copy of the interface ID are released on
                // every path, including the throwing ones.
                macAddressHandle.Free();
                resultHandle.Free();
                Marshal.FreeHGlobal(networkInterfaceIdPtr);
            }
        }

        /// <summary>
        /// Collects hashed permanent addresses of all non-loopback interfaces. Interfaces whose
        /// status line from an external command starts with a certain prefix are deferred and used
        /// only if no regular interface gives an address. When none gives an address it throws
        /// NotSupportedException listing each interface that failed with its native code.
        /// </summary>
        private static Byte[][] GetCredentials()
        {
            List<Byte[]> identities = new List<Byte[]>();

            Process process;
            List<NetworkInterface> networkInterfaces = NetworkInterface.GetAllNetworkInterfaces().ToList();
            List<NetworkInterface> nonStandardInterfaces = new List<NetworkInterface>();
            List<InterfaceEntry> invalidInterfaces = new List<InterfaceEntry>();
            // Output of the listing command split into lines; each non-loopback interface must
            // appear in some line, because First throws when none matches.
            String[] availableInterfaces = null;
            using (process = new Process())
            {
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.FileName = ResourceStringCache.Lookup(414899999);
                process.StartInfo.Arguments = ResourceStringCache.Lookup(414899977);
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.RedirectStandardOutput = true;
                process.Start();

                String output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();

                availableInterfaces = output.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
            }

            foreach (var networkInterface in networkInterfaces)
            {
                // Loopback interfaces are ignored entirely.
                if (networkInterface.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                {
                    String networkInterfaceId = networkInterface.Id;
                    // Takes the first output line mentioning the interface ID, splits it on a
                    // cached separator, trims spaces from the second part and checks it for a
                    // prefix (ordinal comparison) to decide whether the interface is deferred.
                    if (availableInterfaces
                        .Where(line => StringExtensions.ContainsIgnoreCase(line, networkInterfaceId))
                        .First()
                        .Split(new string[] { ResourceStringCache.Lookup(414900017) }, StringSplitOptions.None)[1].Trim(' ').StartsWith(ResourceStringCache.Lookup(414900014), StringComparison.Ordinal))
                    {
                        nonStandardInterfaces.Add(networkInterface);
                    }
                    else
                    {
                        // A successful read adds the bit-length-prefixed hash of the address text;
                        // a failure records the interface and its native code for the error
                        // message.
                        if (TryGetMacAddress(networkInterface, out String errMsg, out int errno))
                        {
                            identities.Add(ComputeHash(errMsg));
                        }
                        else
                        {
                            invalidInterfaces.Add(new InterfaceEntry(networkInterfaceId, errno));
                        }
                    }
                }
            }

            // Deferred interfaces are tried only when no regular interface produced an identity,
            // so adding one regular address changes the result set.
            if (identities.Count == 0)
            {
                foreach (var networkInterface in nonStandardInterfaces)
                {
                    if (TryGetMacAddress(networkInterface, out String errMsg, out int errno))
                    {
                        // Deferred interfaces must also give a non-zero address text, which keeps
                        // all-'0' replies from becoming identities.
                        if (errMsg.Trim('0').Length != 0)
                        {
                            identities.Add(ComputeHash(errMsg));
                        }
                    }
                    else
                    {
                        invalidInterfaces.Add(new InterfaceEntry(networkInterface.Id, errno));
                    }
                }
            }

            // Reaching this point with no identities is fatal: the message starts with a base text
            // and, when failures were recorded, appends each interface name and code.
            if (identities.Count == 0)
            {
                StringBuilder errorText = new StringBuilder(ResourceStringCache.Lookup(414899914));

                if (invalidInterfaces.Count > 0)
                {
                    errorText.Append(ResourceStringCache.Lookup(414899941));
                    InterfaceEntry identity = invalidInterfaces.Last();
                    foreach (var failedInterface in invalidInterfaces)
                    {
                        errorText.Append(string.Format(ResourceStringCache.Lookup(415052914), failedInterface.GetName(), failedInterface.GetIndex()));
                        if (identity != null && failedInterface.GetName() != identity.GetName() && failedInterface.GetIndex() != failedInterface.GetIndex())
                        {
                            errorText.Append(ResourceStringCache.Lookup(415044198));
                        }
                    }
                }

                throw new NotSupportedException(errorText.ToString());
            }

            return identities.ToArray();
        }

        /// <summary>
        /// Reads the processor ID through libnma into an 8-byte buffer, verifies it with the same
        /// salt check, formats each returned byte and hashes the text. It either returns exactly
        /// one 32-byte hash or throws.
        /// </summary>
        private static Byte[][] GetDbusIdentities()
        {
            var resultString = new byte[8];
            List<Byte[]> identities = new List<Byte[]>();

            var result = new MachineSalt();
            Byte[] salt = result.GetSalt();
            GCHandle resultHandle = GCHandle.Alloc(salt, GCHandleType.Pinned);
            GCHandle resultStringHandle = GCHandle.Alloc(resultString, GCHandleType.Pinned);
            try
            {
                // The buffer size passed (8) matches the allocated array; the return value is the
                // number of bytes written.
                Int32 retVal = NmaNative.nma_getProcessorId(resultStringHandle.AddrOfPinnedObject(), 8, resultHandle.AddrOfPinnedObject());
                if (retVal <= 0)
                {
                    throw new NotSupportedException(string.Format(CultureInfo.InvariantCulture, ResourceStringCache.Lookup(414899854), retVal));
                }

                // Validate the bytes that were returned.
                if (!result.VerifyHash(salt, resultString, retVal))
                {
                    throw new InvalidOperationException(ResourceStringCache.Lookup(414900035));
                }

                // Only the first retVal bytes are formatted, so a 6-byte reply ignores the last
                // two buffer bytes.
                var builder = new StringBuilder();
                for (int i = 0; i < retVal; i++)
                {
                    builder.AppendFormat(CultureInfo.InvariantCulture, ResourceStringCache.Lookup(415104862), resultString[i]);
                }

                identities.Add(ComputeHash(builder.ToString()));
            }
            finally
            {
                resultStringHandle.Free();
                resultHandle.Free();
            }

            if (identities.Count == 0)
            {
                throw new NotSupportedException(ResourceStringCache.Lookup(414899807));
            }

            return identities.ToArray();
        }

        /// <summary>
        /// Holds a random 32-byte salt for one native call and checks the digest the library writes
        /// back.
        /// </summary>
        private sealed class MachineSalt
        {
            private static readonly Byte[] signature = Encoding.ASCII.GetBytes(ResourceStringCache.Lookup(414898890));
            private readonly Byte[] data;

            public MachineSalt() =>
                this.data = CreateSalt();

            /// <summary>
            /// ToArray hands out a copy, so the native write cannot alter the stored salt used in
            /// VerifyHash.
            /// </summary>
            public Byte[] GetSalt() =>
                this.data.ToArray();

            /// <summary>
            /// Recomputes SHA-256 over the first readed bytes of the reply, then the stored salt,
            /// then the signature bytes, and compares the result with source in fixed time. The
            /// order of the three blocks must match the order the library used.
            /// </summary>
            public Boolean VerifyHash(Byte[] source, Byte[] destination, Int32 readed)
            {
                using (SHA256 hash = CryptoProvider.CreateSha256())
                {
                    // Only the readed prefix of the reply is hashed, not the whole buffer.
                    _ = hash.TransformBlock(destination, 0, readed, null, 0);
                    _ = hash.TransformBlock(this.data, 0, this.data.Length, null, 0);
                    _ = hash.TransformFinalBlock(signature, 0, signature.Length);

                    // Fixed-time comparison of the 32-byte values; the hash is complete once
                    // TransformFinalBlock has run.
                    return CryptoProvider.FixedTimeEquals(new ArraySegment<Byte>(source), new ArraySegment<Byte>(hash.Hash));
                }
            }

            /// <summary>
            /// Each instance gets fresh cryptographic random bytes, so replies cannot be replayed
            /// across calls.
            /// </summary>
            private static Byte[] CreateSalt()
            {
                var value = new Byte[32];
                using (var random = RandomNumberGenerator.Create())
                {
                    random.GetBytes(value);
                }

                return value;
            }
        }

        /// <summary>
        /// Cdecl entry points in libnma.so; all buffers passed to them are pinned by the callers
        /// for the duration of the call.
        /// </summary>
        private static class NmaNative
        {
            [DllImport("libnma.so", EntryPoint = "nma_getPermanentMacAddress", CallingConvention = CallingConvention.Cdecl)]
            public static extern Int32 nma_getPermanentMacAddress(IntPtr networkInterfaceId, IntPtr hostId, Int32 size, IntPtr result);

            [DllImport("libnma.so", EntryPoint = "nma_getProcessorId", CallingConvention = CallingConvention.Cdecl)]
            public static extern Int32 nma_getProcessorId(IntPtr result, Int32 size, IntPtr err);

            [DllImport("libnma.so", EntryPoint = "nma_getVersion", CallingConvention = CallingConvention.Cdecl)]
            public static extern Int32 nma_getVersion();
        }

        /// <summary>
        /// Pairs an interface ID with the native return code of its failed read, for the error
        /// message built in GetCredentials.
        /// </summary>
        public sealed class InterfaceEntry
        {
            private readonly String name;
            private readonly Int32 index;

            public InterfaceEntry(String name, Int32 index)
            {
                this.name = name;
                this.index = index;
            }

            public String GetName() => name;

            public Int32 GetIndex() => index;
        }

        /// <summary>
        /// Classifies the Linux environment as a container type or None and caches the first answer
        /// in a static field for the life of the process.
        /// </summary>
        public static class ContainerDetector
        {
            /// <summary>
            /// Null until DetectContainer stores a result; every detection branch ends by storing a
            /// value.
            /// </summary>
            private static VirtualizationType? cachedContainer;
            /// <summary>
            /// Maps trimmed environment or file text to container kinds; the lookup is
            /// case-sensitive and unknown text becomes OtherContainer.
            /// </summary>
            private static readonly Dictionary<String, VirtualizationType> ContainerTypeNames = new Dictionary<String, VirtualizationType>()
            {
                [ResourceStringCache.Lookup(414898925)] = VirtualizationType.Lxc,
                [ResourceStringCache.Lookup(414898843)] = VirtualizationType.LxcLibvirt,
                [ResourceStringCache.Lookup(414898825)] = VirtualizationType.SystemdNSpawn,
                [ResourceStringCache.Lookup(414898866)] = VirtualizationType.Docker,
                [ResourceStringCache.Lookup(414898863)] = VirtualizationType.Podman,
                [ResourceStringCache.Lookup(414898776)] = VirtualizationType.Rkt,
                [ResourceStringCache.Lookup(414898774)] = VirtualizationType.Wsl,
                [ResourceStringCache.Lookup(414898764)] = VirtualizationType.PRoot
            };

            public static VirtualizationType? GetCachedContainer()
            {
                return cachedContainer;
            }

            private static void SetCachedContainer(VirtualizationType? value)
            {
                cachedContainer = value;
            }

            /// <summary>
            /// Probes in a fixed order and stops at the first hit: two marker files (OpenVZ),
            /// kernel text (WSL), the tracer process command line (PRoot), the own-process or
            /// file-based container variable, the variable in PID 1's environment, and finally a
            /// control-group file.
            /// </summary>
            public static VirtualizationType DetectContainer()
            {
                VirtualizationType? containerType = GetCachedContainer();
                if (containerType.HasValue)
                {
                    return containerType.Value;
                }

                // Both marker files must exist for OpenVZ.
                if (File.Exists(ResourceStringCache.Lookup(414898808)) && File.Exists(ResourceStringCache.Lookup(414898795)))
                {
                    SetCachedContainer(VirtualizationType.OpenVZ);
                    return GetCachedContainer().Value;
                }

                String environment;
                // Read errors are swallowed so detection continues with the next probe.
                if (File.Exists(ResourceStringCache.Lookup(414898714)))
                {
                    try
                    {
                        environment = File.ReadAllText(ResourceStringCache.Lookup(414898714));
                        if (StringExtensions.ContainsIgnoreCase(environment, ResourceStringCache.Lookup(414898747)) ||
                            StringExtensions.ContainsIgnoreCase(environment, ResourceStringCache.Lookup(414898731)))
                        {
                            SetCachedContainer(VirtualizationType.Wsl);
                            return GetCachedContainer().Value;
                        }
                    } catch { }
                }

                // Reads a key's value from a status file; a tracer PID that parses is resolved to
                // that process's command line, which is checked with the same name-table key used
                // for the PRoot entry.
                if (File.Exists(ResourceStringCache.Lookup(414898721)))
                {
                    environment = GetValueInTextFile(ResourceStringCache.Lookup(414898721), ResourceStringCache.Lookup(414899657));
                    if (environment.Length > 0 && GetIntFast(environment, out int tracerPid))
                    {
                        // A tracer PID of 0 builds a path from a different prefix, without a
                        // process number.
                        String tracerCmdLine = GetProcCmdLine(tracerPid, ResourceStringCache.Lookup(414899705));
                        if (File.Exists(tracerCmdLine))
                        {
                            try
                            {
                                if (File.ReadAllText(tracerCmdLine).StartsWith(ResourceStringCache.Lookup(414898764), StringComparison.OrdinalIgnoreCase))
                                {
                                    SetCachedContainer(VirtualizationType.PRoot);
                                    return GetCachedContainer().Value;
                                }
                            }
                            catch { }
                        }
                    }
                }

                String processEnvirion;
                // When this process is PID 1, it reads its own environment: an unset variable
                // falls back to control groups, an empty value means None, and any other value is
                // looked up in the name table.
                if (GetProcessId() == 1)
                {
                    processEnvirion = Environment.GetEnvironmentVariable(ResourceStringCache.Lookup(414899700));
                    if (processEnvirion == null)
                    {
                        SetCachedContainer(DetectFromControlGroups());
                        return GetCachedContainer().Value;
                    }
                    else if (processEnvirion.Length == 0)
                    {
                        SetCachedContainer(VirtualizationType.None);
                        return GetCachedContainer().Value;
                    }

                    SetCachedContainer(GetContainerType(processEnvirion));
                    return GetCachedContainer().Value;
                }
                else if (File.Exists(ResourceStringCache.Lookup(414899684)))
                {
                    // A readable marker file decides the type from its trimmed text; a read
                    // failure falls through to the next probes.
                    try
                    {
                        SetCachedContainer(GetContainerType(File.ReadAllText(ResourceStringCache.Lookup(414899684))));
                        return GetCachedContainer().Value;
                    }
                    catch { }
                }

                // Reads the variable from PID 1's environment file; when it is missing or
                // unreadable, control groups decide.
                if (GetProcEnviron(1, ResourceStringCache.Lookup(414899700), out processEnvirion))
                {
                    SetCachedContainer(GetContainerType(processEnvirion));
                    return GetCachedContainer().Value;
                }

                // Last resort: OtherContainer or None, from the control-group file.
                SetCachedContainer(DetectFromControlGroups());
                return GetCachedContainer().Value;
            }

            /// <summary>
            /// Runs detection on first use, then returns true for values 1 to 10. This relies on
            /// the enum order: container kinds sit before OtherContainer and virtual-machine kinds
            /// after it.
            /// </summary>
            public static Boolean IsContainer()
            {
                VirtualizationType? containerType = GetCachedContainer();
                if (containerType == null) { DetectContainer(); }
                containerType = GetCachedContainer();
                // Virtual machines (11 to 24) and None count as not a container.
                if (containerType != VirtualizationType.None &&
                    containerType <= VirtualizationType.OtherContainer)
                {
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Reads a file, takes the text from its last '(' onward and returns OtherContainer
            /// unless that text starts with a given string. A missing '(' makes Substring throw,
            /// which is caught and gives None.
            /// </summary>
            private static VirtualizationType DetectFromControlGroups()
            {
                if (File.Exists(ResourceStringCache.Lookup(414899372)))
                {
                    try
                    {
                        String content = File.ReadAllText(ResourceStringCache.Lookup(414899372));
                        // Comparison ignores case, and only the tail after the last '(' is
                        // checked.
                        if (!content.Substring(content.LastIndexOf('(')).StartsWith(ResourceStringCache.Lookup(414899280), StringComparison.OrdinalIgnoreCase))
                        {
                            return VirtualizationType.OtherContainer;
                        }
                    }
                    catch { }
                }

                return VirtualizationType.None;
            }

            /// <summary>
            /// Returns the trimmed text of the first line starting with the key, from the separator
            /// onward; any read error, or a line without the separator, yields an empty string.
            /// </summary>
            private static String GetValueInTextFile(String fileName, String key)
            {
                try
                {
                    foreach (String line in File.ReadAllLines(fileName))
                    {
                        if (line.StartsWith(key, StringComparison.OrdinalIgnoreCase))
                        {
                            // A missing separator gives -1, so Substring throws and the catch
                            // returns an empty string.
                            Int32 index = line.IndexOf(ResourceStringCache.Lookup(414745844), StringComparison.OrdinalIgnoreCase);
                            return line.Substring(index, line.Length - index).Trim();
                        }
                    }
                } catch { }

                return String.Empty;
            }

            /// <summary>
            /// Parses an invariant-culture integer, allowing surrounding whitespace and a leading
            /// sign.
            /// </summary>
            private static bool GetIntFast(String str, out int val) =>
                Int32.TryParse(str, NumberStyles.Integer, CultureInfo.InvariantCulture, out val);

            /// <summary>
            /// Builds a per-process file path from a prefix, the decimal PID, a separator and the
            /// file name; PID 0 uses another prefix with no number.
            /// </summary>
            private static String GetProcCmdLine(Int32 processId, String fileName)
            {
                if (processId == 0)
                {
                    return ResourceStringCache.Lookup(414899278) + fileName;
                }

                return ResourceStringCache.Lookup(414899324) + processId.ToString(CultureInfo.InvariantCulture) + ResourceStringCache.Lookup(415100568) + fileName;
            }

            private static Int32 GetProcessId() => Process.GetCurrentProcess().Id;

            /// <summary>
            /// Unknown text maps to OtherContainer, so any non-empty unrecognised marker still
            /// counts as a container.
            /// </summary>
            private static VirtualizationType GetContainerType(String value)
            {
                if (ContainerTypeNames.TryGetValue(value.Trim(), out VirtualizationType type))
                {
                    return type;
                }

                return VirtualizationType.OtherContainer;
            }

            /// <summary>
            /// Looks up an environment variable of a process: its own (or PID 0) through
            /// Environment, negative PIDs throw, and other PIDs through the environ file, parsed as
            /// space-separated key=value pairs.
            /// </summary>
            private static Boolean GetProcEnviron(Int32 processId, String variable, out String value)
            {
                // Reading the own process avoids the file, and an unset variable returns false
                // with an empty value.
                if (processId == 0 || processId == GetProcessId())
                {
                    String val = Environment.GetEnvironmentVariable(variable);

                    if (val == null)
                    {
                        value = String.Empty;
                        return false;
                    }
                    else
                    {
                        value = val;
                        return true;
                    }
                }
                else if (processId < 0)
                {
                    throw new ArgumentOutOfRangeException(ResourceStringCache.Lookup(414899305));
                }

                var procCmdLine = GetProcCmdLine(processId, ResourceStringCache.Lookup(414899300));
                if (File.Exists(procCmdLine))
                {
                    try
                    {
                        // Pairs are split on spaces; entries with zero or several '=' are skipped.
                        var values = File.ReadAllText(procCmdLine).Split(' ');
                        var envs = new Dictionary<string, string>();

                        foreach (var pair in values)
                        {
                            // A duplicate key makes Dictionary.Add throw; the catch then returns
                            // false for the whole lookup.
                            var keyValue = pair.Split('=');
                            if (keyValue.Length == 2)
                            {
                                envs.Add(keyValue[0], keyValue[1]);
                            }
                        }

                        if (envs.TryGetValue(variable, out var val))
                        {
                            value = val;
                            return true;
                        }
                    } catch { }
                }

                value = String.Empty;
                return false;
            }
        }

        /// <summary>
        /// Values 1 to 10 are container kinds and 11 to 24 virtual-machine kinds; IsContainer
        /// depends on this order, so new container kinds must go before OtherContainer.
        /// </summary>
        public enum VirtualizationType
        {
            None = 0,
            SystemdNSpawn = 1,
            LxcLibvirt = 2,
            Lxc = 3,
            OpenVZ = 4,
            Docker = 5,
            Podman = 6,
            Rkt = 7,
            Wsl = 8,
            PRoot = 9,
            OtherContainer = 10,
            Kvm = 11,
            Qemu = 12,
            Bochs = 13,
            Xen = 14,
            Uml = 15,
            VmWare = 16,
            Oracle = 17,
            Microsoft = 18,
            Zvm = 19,
            Parallels = 20,
            Bhyve = 21,
            Qnx = 22,
            Acrn = 23,
            OtherVirtualMachine = 24
        }
    }

    /// <summary>
    /// Sends one property request to a native device and hashes the returned words into a single
    /// identity tagged Hardware.
    /// </summary>
    private static class HardwareIdReader
    {
        /// <summary>
        /// The pointer size is ORed into bits 16 and up, so 4-byte and 8-byte processes send
        /// different request codes (4 &lt;&lt; 16 vs 8 &lt;&lt; 16).
        /// </summary>
        private static readonly Int32 PropertyRequestCode = -1073716224 | IntPtr.Size << 16;

        /// <summary>
        /// Builds the request buffer, sends it through the loader's IoControl, validates the reply
        /// in place, then formats every returned word, prefixes each block's text with its bit
        /// length and hashes the whole text with SHA-256.
        /// </summary>
        public static FramePacket[] ReadHardwareIds()
        {
            var packets = new List<FramePacket>();
            var sequence = new BlockSequence();
            // Four blocks: two with 8 data bytes and two with 4. The sequence size becomes 8 + 20
            // + 16 + 20 + 16 = 80 bytes.
            sequence.Add(new Block(65539, 8));
            sequence.Add(new Block(65537, 4));
            sequence.Add(new Block(65540, 8));
            sequence.Add(new Block(65538, 4));
            // Build pads 80 bytes up to 128, so the buffer holds 32 Int32 words.
            Int32[] buffer = sequence.Build();

            // The buffer stays pinned only for the IoControl call, and the loader is disposed once
            // the request returns.
            using (NativeLoader loader = NativeLoader.Open(ResourceStringCache.Lookup(414899716), LoadFlags.None))
            {
                GCHandle bufferHandle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
                try
                {
                    // A negative result raises Win32Exception, which takes its code from the last
                    // platform error.
                    if (loader.IoControl(PropertyRequestCode, bufferHandle.AddrOfPinnedObject()) < 0)
                    {
                        throw new Win32Exception();
                    }
                }
                finally
                {
                    bufferHandle.Free();
                }
            }

            // Validation and data copy happen after the native call has filled the same managed
            // buffer.
            sequence.ReadFrom(buffer, 0);

            var builder = new StringBuilder();
            // Blocks are formatted in the order they were added, so that order is part of the
            // identity.
            foreach (Block block in sequence.GetBlocks())
            {
                var blockBuilder = new StringBuilder(block.GetData().Length * 8);
                foreach (Int32 value in block.GetData())
                {
                    blockBuilder.AppendFormat(CultureInfo.InvariantCulture, ResourceStringCache.Lookup(414899764), value);
                }

                String text = blockBuilder.ToString();
                // Empty texts are skipped; a block with data words never gives empty text.
                if (!String.IsNullOrEmpty(text))
                {
                    builder.AppendFormat(CultureInfo.InvariantCulture, ResourceStringCache.Lookup(414900197), text.Length << 3);
                    builder.Append(text);
                }
            }

            using (SHA256 hash = CryptoProvider.CreateSha256())
            {
                Byte[] id = ComputeHash(hash, builder.ToString());
                packets.Add(new FramePacket(id, 0, MachineIdSource.Hardware));
            }

            return packets.ToArray();
        }

        /// <summary>
        /// Lays out a request as a header of two words (total size, then the header field) followed
        /// by each block's words, and checks and reads the reply in the same layout.
        /// </summary>
        private sealed class BlockSequence
        {
            private readonly UInt32 header;
            private UInt32 totalSize;
            private readonly List<Block> blocks = new List<Block>();
            /// <summary>
            /// Starts at 8 for the two header words; each Add grows it by the block's byte size.
            /// </summary>
            private UInt32 size = 8u;

            public void Add(Block block)
            {
                this.blocks.Add(block);
                // Blocks must be added before Build, because size and totalSize are fixed when
                // Build runs.
                this.size += (UInt32)block.GetByteCount();
            }

            public IEnumerable<Block> GetBlocks()
            {
                return this.blocks;
            }

            /// <summary>
            /// Rounds the size up to a multiple of 64 bytes. For 80: 80 &amp; 63 = 16, so 64 − 16 =
            /// 48 is added, giving 128. Sizes already on a boundary stay as they are.
            /// </summary>
            public Int32[] Build()
            {
                this.totalSize = this.size;
                // The extra padding words stay zero.
                if ((this.totalSize & 63u) > 0u)
                {
                    this.totalSize += 64u - (this.size & 63u);
                }

                // Word count is bytes / 4; each block is copied at the current offset, starting
                // after the two header words.
                Int32[] buffer = new Int32[(Int32)(this.totalSize / 4u)];
                buffer[0] = (Int32)this.totalSize;
                buffer[1] = (Int32)this.header;
                Int32 offset = 2;
                foreach (Block block in this.blocks)
                {
                    Array.Copy(block.ToWords(), 0, buffer, offset, block.GetWordCount());
                    offset += block.GetWordCount();
                }

                return buffer;
            }

            /// <summary>
            /// Checks that the first word still holds the total size and the second equals
            /// Int32.MinValue (high bit only), then lets each block read its part in order.
            /// </summary>
            public void ReadFrom(Int32[] buffer, Int32 offset)
            {
                if (buffer[offset++] != this.totalSize)
                {
                    throw new InvalidDataException();
                }

                // A second word other than Int32.MinValue means the request failed as a whole.
                if (buffer[offset++] != Int32.MinValue)
                {
                    throw new InvalidDataException(ResourceStringCache.Lookup(414899831));
                }

                foreach (Block block in this.blocks)
                {
                    block.ReadFrom(buffer, ref offset);
                }
            }
        }

        /// <summary>
        /// One request entry: a tag, a byte length and a status word, followed by length / 4 data
        /// words.
        /// </summary>
        private sealed class Block
        {
            private readonly Int32 tag;
            private readonly Int32 length;
            private readonly Int32 status;
            private readonly Int32[] data;

            public Block(Int32 tag, Int32 length)
            {
                this.tag = tag;
                this.status = 0;
                this.length = length;
                // The length is used as a byte count, so 8 gives 2 data words and 4 gives 1.
                this.data = new Int32[length / 4];
            }

            public Int32[] GetData()
            {
                return this.data;
            }

            public Int32 GetByteCount()
            {
                return GetWordCount() * 4;
            }

            /// <summary>
            /// Three fixed words plus the data words: 5 for an 8-byte block, 4 for a 4-byte block.
            /// </summary>
            public Int32 GetWordCount()
            {
                return 3 + this.data.Length;
            }

            /// <summary>
            /// The data words are left as zeros in the request; only tag, length and status are
            /// set.
            /// </summary>
            public Int32[] ToWords()
            {
                Int32[] words = new Int32[3 + this.data.Length];
                words[0] = this.tag;
                words[1] = this.length;
                words[2] = this.status;
                return words;
            }

            /// <summary>
            /// Advances offset past this block's words, so blocks must be read in the order they
            /// were built.
            /// </summary>
            public void ReadFrom(Int32[] buffer, ref Int32 offset)
            {
                if (buffer[offset++] != this.tag)
                {
                    throw new InvalidDataException();
                }

                if (buffer[offset++] != this.length)
                {
                    throw new InvalidDataException();
                }

                // The status word must have its high bit set, otherwise the entry is rejected.
                if ((buffer[offset++] & Int32.MinValue) == 0)
                {
                    throw new InvalidDataException(ResourceStringCache.Lookup(414899831));
                }

                // Copies length / 4 words into data, which GetData then exposes for formatting.
                Array.Copy(buffer, offset, this.data, 0, this.length / 4);
                offset = offset + this.length / 4;
            }
        }
    }

    private static partial class WindowsMachineId
    {
        /// <summary>
        /// Combines three hash lists by XOR in every combination, each list falling back to the
        /// hash of an empty string when empty, so at least one packet is always produced. With 1 ×
        /// 2 × 1 hashes this yields 2 packets.
        /// </summary>
        public static FramePacket[] Collect(Boolean relaxed)
        {
            var packets = new List<FramePacket>();
            using (SHA256 hash = CryptoProvider.CreateSha256())
            {
                Byte[][] firstHashes = GetSystemHashes(hash);
                Byte[][] secondHashes = GetVendorHashes(hash);
                Byte[][] thirdHashes = GetDiskHashes(hash, relaxed);
                // The loop nesting fixes the packet order: system hash outermost, then vendor
                // hash, then disk hash.
                foreach (Byte[] first in firstHashes)
                {
                    foreach (Byte[] second in secondHashes)
                    {
                        foreach (Byte[] third in thirdHashes)
                        {
                            // All three operands come from the same SHA-256 instance, so each is
                            // 32 bytes long.
                            var id = new Byte[first.Length];
                            for (Int32 i = 0; i < id.Length; i++)
                            {
                                id[i] = (Byte)(first[i] ^ second[i] ^ third[i]);
                            }

                            packets.Add(new FramePacket(id, 0, MachineIdSource.Windows));
                        }
                    }
                }
            }

            return packets.ToArray();
        }

        /// <summary>
        /// Uses an always-true predicate and two property names; an empty result is replaced by the
        /// hash of an empty string.
        /// </summary>
        private static Byte[][] GetSystemHashes(HashAlgorithm hashAlgorithm)
        {
            Byte[][] hashes = QueryPropertyHashes(
                hashAlgorithm,
                ResourceStringCache.Lookup(414884274),
                null,
                item => true,
                new String[] { ResourceStringCache.Lookup(414884260), ResourceStringCache.Lookup(414897788) }).ToArray();
            // The replacement keeps the XOR cross product in Collect from becoming empty.
            if (hashes.Length == 0)
            {
                hashes = new Byte[][] { ComputeHash(hashAlgorithm, String.Empty) };
            }

            return hashes;
        }

        /// <summary>
        /// Passes IsVirtualVendor as the predicate and one property name; an empty result is
        /// replaced the same way.
        /// </summary>
        private static Byte[][] GetVendorHashes(HashAlgorithm hashAlgorithm)
        {
            Byte[][] hashes = QueryPropertyHashes(
                hashAlgorithm,
                ResourceStringCache.Lookup(414884170),
                ResourceStringCache.Lookup(415140840),
                IsVirtualVendor,
                new String[] { ResourceStringCache.Lookup(414897788) }).ToArray();
            if (hashes.Length == 0)
            {
                hashes = new Byte[][] { ComputeHash(hashAlgorithm, String.Empty) };
            }

            return hashes;
        }

        /// <summary>
        /// In strict mode, when the first pass finds nothing, a second pass drops the
        /// attempt-0-only rule in AcceptPhysical. Relaxed mode always makes a single pass.
        /// </summary>
        private static Byte[][] GetDiskHashes(HashAlgorithm hashAlgorithm, Boolean relaxed)
        {
            Byte[][] hashes = null;
            // At most two passes; the loop ends early once hashes were found or relaxed is set.
            for (Int32 attempt = 0; attempt < 2; attempt++)
            {
                // Copying the loop counter gives the lambda this iteration's value rather than the
                // shared loop variable.
                Int32 currentAttempt = attempt;
                hashes = QueryPropertyHashes(
                    hashAlgorithm,
                    ResourceStringCache.Lookup(414884220),
                    ResourceStringCache.Lookup(415140840),
                    item => AcceptPhysical(item, relaxed, currentAttempt),
                    new String[] { ResourceStringCache.Lookup(414884123) }).ToArray();
                // Relaxed mode stops after the first pass even when it found nothing.
                if (relaxed || hashes.Length != 0)
                {
                    break;
                }
            }

            // Both passes empty still yields one empty-string hash.
            if (hashes.Length == 0)
            {
                hashes = new Byte[][] { ComputeHash(hashAlgorithm, String.Empty) };
            }

            return hashes;
        }

        /// <summary>
        /// True when a property equals one of three strings (case ignored). A missing or non-string
        /// property makes the cast or Equals throw.
        /// </summary>
        internal static Boolean IsVirtualVendor(ManagementBaseObject item)
        {
            String value = (String)item.GetPropertyValue(ResourceStringCache.Lookup(414884104));
            return value.Equals(ResourceStringCache.Lookup(414884156), StringComparison.OrdinalIgnoreCase) ||
                value.Equals(ResourceStringCache.Lookup(414884139), StringComparison.OrdinalIgnoreCase) ||
                value.Equals(ResourceStringCache.Lookup(414884129), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// In relaxed mode every item is accepted. In strict mode items are rejected by the prefix
        /// of one property; an item whose property cannot be read is accepted.
        /// </summary>
        private static Boolean AcceptPhysical(ManagementBaseObject item, Boolean relaxed, Int32 attempt)
        {
            if (!relaxed)
            {
                String value = null;
                // A read failure is ignored and leaves value null, which accepts the item.
                try
                {
                    value = (String)item.GetPropertyValue(ResourceStringCache.Lookup(414899750));
                }
                catch { }

                if (value != null)
                {
                    if (value.StartsWith(ResourceStringCache.Lookup(414884308), StringComparison.Ordinal) ||
                        value.StartsWith(ResourceStringCache.Lookup(414884291), StringComparison.Ordinal))
                    {
                        return false;
                    }

                    if (value.StartsWith(ResourceStringCache.Lookup(414884345), StringComparison.Ordinal))
                    {
                        return false;
                    }

                    if (value.StartsWith(ResourceStringCache.Lookup(414884341), StringComparison.Ordinal))
                    {
                        return false;
                    }

                    // This prefix is rejected only in the first pass, so the second pass can still
                    // accept such items.
                    if (attempt == 0 && value.StartsWith(ResourceStringCache.Lookup(414884231), StringComparison.Ordinal))
                    {
                        return false;
                    }
                }
            }

            return true;
        }
    }

    /// <summary>
    /// Tag stored in each FramePacket recording which collector produced it; the values are part of
    /// the serialized identity and must stay stable.
    /// </summary>
    internal enum MachineIdSource : Int16
    {
        Hardware = 1,
        X64 = 2,
        Windows = 3,
        Arm64 = 4,
        Arm32 = 5
    }
}
