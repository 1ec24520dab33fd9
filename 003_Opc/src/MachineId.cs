/*
 * Builds per-machine id byte arrays from hardware data and answers whether a given id belongs to
 * the current machine. On Windows, WindowsSources hashes WMI processor, disk and network adapter
 * values. On Linux, LinuxSources hashes disk serials read through udevadm, and reads MAC addresses
 * and a processor id through the native libnma.so library. On ARM it first tries a single id from
 * MailboxReader's query of /dev/vcio. Each hashed set is XOR-combined, wrapped in a
 * PlatformEnvelope tagged with an IdSource, and encoded. The results are cached per mode under one
 * lock, and ContainerDetector is used to refuse Linux hardware ids inside containers.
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

internal static partial class MachineId
{
    /// <summary>
    /// Encoded ids for the default mode served by GetMachineIds; null until the first successful
    /// load, then reused for the rest of the process.
    /// </summary>
    static byte[][] cachedIds;

    /// <summary>
    /// Encoded ids for the wider mode used by ContainsId: both Linux variants, or Windows adapters
    /// taken without filtering.
    /// </summary>
    static byte[][] cachedAllIds;

    /// <summary>
    /// Guards both cache fields and the load itself, so concurrent first calls load each mode only
    /// once.
    /// </summary>
    static readonly object cacheLock = new object();

    /// <summary>
    /// Returns the ids of the machine.
    /// </summary>
    /// <returns>The machine ids.</returns>
    public static IEnumerable<byte[]> GetMachineIds() => GetCachedIds(false);

    /// <summary>
    /// Returns whether the machine runs on a Linux machine.
    /// </summary>
    /// <returns>Whether the machine runs on a Linux machine.</returns>
    public static bool IsLinux() =>
        RuntimeInformation.IsOSPlatform(OSPlatform.Linux);

    /// <summary>
    /// Returns whether the machine runs on a Linux machine that is a container.
    /// </summary>
    /// <returns>Whether the machine runs on a Linux machine that is a container.</returns>
    public static bool IsLinuxContainer() => IsLinux() && LinuxSources.ContainerDetector.IsInContainer();

    /// <summary>
    /// Returns the container type if applicable.
    /// </summary>
    /// <returns>The container type.</returns>
    public static string GetContainerType()
    {
        // ContainerDetector caches its result, so repeated calls return the same enum name, for
        // example "Docker" or "None", without touching the file system again.
        if (IsLinux())
        {
            return LinuxSources.ContainerDetector.DetectContainer().ToString();
        }

        throw new NotSupportedException("Container type detection is only supported on Linux systems.");
    }

    /// <summary>
    /// Returns whether the machine runs on a Mac OS X machine.
    /// </summary>
    /// <returns>Whether the machine runs on a Mac OS X machine.</returns>
    public static bool IsMacOs() =>
        RuntimeInformation.IsOSPlatform(OSPlatform.OSX);

    /// <summary>
    /// Returns whether the specified id is a machine id.
    /// </summary>
    /// <param name="id">The id.</param>
    /// <returns>Whether the specified id is a machine id.</returns>
    public static bool ContainsId(byte[] id)
    {
        // Checks against the wider set, so an id produced by either Linux variant, or by any
        // Windows adapter that the default filter would skip, still matches.
        foreach (byte[] machineId in GetCachedIds(true))
        {
            bool matches;
            // An empty id is rejected before any comparison, so it can never match, whatever the
            // cached ids hold.
            if (id.Length == 0)
            {
                matches = false;
            }
            else if (id.Length != machineId.Length)
            {
                matches = false;
            }
            else
            {
                matches = true;
                // Compares byte by byte and stops at the first difference; for example id {1,2,3}
                // against machine id {1,2,4} fails at index 2 and moves on to the next machine id.
                for (int index = 0; index < machineId.Length; index++)
                {
                    if (id[index] != machineId[index])
                    {
                        matches = false;
                        break;
                    }
                }
            }

            if (matches)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns whether the machine runs on a Windows machine.
    /// </summary>
    /// <returns>Whether the machine runs on a Windows machine.</returns>
    public static bool IsWindows() =>
        RuntimeInformation.IsOSPlatform(OSPlatform.Windows);

    /// <summary>
    /// Hashes the UTF-8 bytes of the text; for example "24-ABC" becomes six bytes before hashing,
    /// and the digest length is whatever the given algorithm produces.
    /// </summary>
    static byte[] HashString(HashAlgorithm algorithm, string value)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(value);

        return algorithm.ComputeHash(bytes);
    }

    /// <summary>
    /// Picks the platform source, collects its envelopes and encodes each one; the array it returns
    /// is what GetCachedIds stores.
    /// </summary>
    static byte[][] LoadIds(bool allIds)
    {
        PlatformEnvelope[] envelopes = null;
        List<byte[]> ids;

        // Windows is checked first; allIds becomes the adapter-filter bypass in
        // GetWindowsAdapterIds.
        if (IsWindows())
        {
            envelopes = WindowsSources.GetWindowsSources(allIds);
        }
        else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            // The wider mode concatenates the envelopes of every variant in the order
            // GetVariantIndexes yields them, so variant 0 ids come before variant 1 ids.
            if (allIds)
            {
                var allEnvelopes = new List<PlatformEnvelope>();
                foreach (int variant in LinuxSources.GetVariantIndexes())
                {
                    allEnvelopes.AddRange(LinuxSources.GetSourcesForVariant(variant));
                }

                envelopes = allEnvelopes.ToArray();
            }
            else
            {
                // The default mode uses variant 1 only.
                envelopes = LinuxSources.GetSourcesForVariant(1);
            }
        }
        else
        {
            // Any other platform, macOS included, is rejected here even though IsMacOs exists.
            throw new PlatformNotSupportedException();
        }
        {
            ids = new List<byte[]>();
            // Output order follows envelope order, and no duplicates are removed.
            foreach (PlatformEnvelope envelope in envelopes)
            {
                ids.Add(envelope.Encode());
            }

            return ids.ToArray();
        }
    }

    /// <summary>
    /// Returns the cached array for the requested mode and loads it on first use; the load runs
    /// inside the lock, so other callers wait instead of loading in parallel.
    /// </summary>
    static IEnumerable<byte[]> GetCachedIds(bool allIds)
    {
        byte[][] ids;

        lock (cacheLock)
        {
            if (allIds)
            {
                ids = cachedAllIds;
            }
            else
            {
                ids = cachedIds;
            }

            // If LoadIds throws, the exception leaves the lock with the cache still null, so the
            // next call tries the load again.
            if (ids == null)
            {
                ids = LoadIds(allIds);
                if (allIds)
                {
                    cachedAllIds = ids;
                }
                else
                {
                    cachedIds = ids;
                }
            }
        }

        // The cached array itself is returned, not a copy.
        return ids;
    }

    static class LinuxSources
    {
        /// <summary>
        /// Variant 0 selects CombineSourcesReversed and variant 1 selects CombineSources in
        /// GetSourcesForVariant.
        /// </summary>
        public static IEnumerable<int> GetVariantIndexes()
        {
            int[] variants = { 0, 1 };

            return variants;
        }

        /// <summary>
        /// Chooses an IdSource from the process architecture, checks the environment and the native
        /// library, then builds envelopes for the requested variant. Unknown variants throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static PlatformEnvelope[] GetSourcesForVariant(int machineCodeAlgorithmVersion)
        {
            IdSource source;
            // On ARM a successful mailbox read returns straight away for either variant, skipping
            // the container and native-version checks below; in the wider mode GetMailboxIds
            // therefore runs once per variant.
            if (RuntimeInformation.ProcessArchitecture == Architecture.Arm || RuntimeInformation.ProcessArchitecture == Architecture.Arm64)
            {
                try
                {
                    return MailboxReader.GetMailboxIds();
                }
                catch (Exception)
                {
                    // Any mailbox failure is swallowed and the disk, adapter and processor path is
                    // used instead, tagged Arm64 or Arm.
                    source = RuntimeInformation.ProcessArchitecture == Architecture.Arm64 ? IdSource.Arm64 : IdSource.Arm;
                }
            }
            else if (RuntimeInformation.ProcessArchitecture == Architecture.X64 || RuntimeInformation.ProcessArchitecture == Architecture.X86)
            {
                source = IdSource.X64;
            }
            else
            {
                throw new PlatformNotSupportedException();
            }

            // Hardware ids are refused inside any container that ContainerDetector recognises,
            // before the native library is touched.
            if (ContainerDetector.IsInContainer())
            {
                throw new PlatformNotSupportedException();
            }

            // Native results are only trusted when the library reports version 1; any other value
            // throws with both versions in the message.
            var version = NativeMethods.GetVersion();
            if (version != 1)
            {
                throw new NotSupportedException(string.Format(CultureInfo.InvariantCulture, "Native library version v{0} is not compatible. Expected: v{1}.", version, 1));
            }

            if (machineCodeAlgorithmVersion == 0)
            {
                return CombineSourcesReversed(source).ToArray();
            }

            if (machineCodeAlgorithmVersion == 1)
            {
                return CombineSources(source).ToArray();
            }

            throw new ArgumentOutOfRangeException(nameof(machineCodeAlgorithmVersion));
        }

        /// <summary>
        /// Produces one envelope per adapter, disk and processor combination, excluding MMC disks.
        /// The count is the product of the three list sizes; for example 2 adapters, 1 disk and 1
        /// processor give 2 envelopes.
        /// </summary>
        static List<PlatformEnvelope> CombineSources(IdSource source)
        {
            int index;

            var envelopes = new List<PlatformEnvelope>();

            byte[][] adapterIds = GetAdapterIds();
            byte[][] diskIds = GetDiskIds(false);
            byte[][] processorIds = GetProcessorIds();

            // With no usable disk, only ARM sources continue, and they use one all-zero disk id.
            if (diskIds.Length == 0)
            {
                if (source != IdSource.Arm && source != IdSource.Arm64)
                {
                    throw new NotSupportedException("No valid disk could be found");
                }

                // XOR with zero bytes leaves adapter^processor unchanged, so the zero disk id adds
                // nothing to the result.
                diskIds = new[] { new byte[32] };
            }

            foreach (byte[] adapterId in adapterIds)
            {
                foreach (byte[] diskId in diskIds)
                {
                    foreach (byte[] processorId in processorIds)
                    {
                        // The output length follows the adapter id; disk and processor ids are
                        // indexed at the same positions. Example byte: 0x0F ^ 0xF0 ^ 0x01 = 0xFE.
                        var combined = new byte[adapterId.Length];
                        for (index = 0; index < combined.Length; index++)
                        {
                            combined[index] = (byte)(adapterId[index] ^ diskId[index] ^ processorId[index]);
                        }

                        envelopes.Add(new PlatformEnvelope(combined, 0, source));
                    }
                }
            }

            return envelopes;
        }

        /// <summary>
        /// Same combination as CombineSources, but MMC disks are kept and there is no zero-disk
        /// fallback for ARM: no disk always throws.
        /// </summary>
        static List<PlatformEnvelope> CombineSourcesReversed(IdSource source)
        {
            int index;

            var envelopes = new List<PlatformEnvelope>();

            byte[][] adapterIds = GetAdapterIds();
            byte[][] diskIds = GetDiskIds(true);
            byte[][] processorIds = GetProcessorIds();

            if (diskIds.Length == 0)
            {
                throw new NotSupportedException("No valid disk could be found");
            }

            foreach (byte[] adapterId in adapterIds)
            {
                foreach (byte[] diskId in diskIds)
                {
                    foreach (byte[] processorId in processorIds)
                    {
                        var combined = new byte[adapterId.Length];
                        for (index = 0; index < combined.Length; index++)
                        {
                            combined[index] = (byte)(adapterId[index] ^ diskId[index] ^ processorId[index]);
                        }

                        envelopes.Add(new PlatformEnvelope(combined, 0, source));
                    }
                }
            }

            return envelopes;
        }

        /// <summary>
        /// Hashes the text prefixed with its character count times eight and a dash, for example
        /// "ABC" becomes "24-ABC". A null or empty identifier hashes the empty string.
        /// </summary>
        static byte[] HashIdentifier(string identifier)
        {
            var builder = new StringBuilder();
            if (!string.IsNullOrEmpty(identifier))
            {
                builder.AppendFormat(CultureInfo.InvariantCulture, "{0}-", identifier.Length << 3);
                _ = builder.Append(identifier);
            }

            // The hash object is disposed after the single digest.
            using (var sha = CryptoHelper.b.Invoke())
            {
                return MachineId.HashString(sha, builder.ToString());
            }
        }

        /// <summary>
        /// Runs udevadm for every entry under /dev/disk/by-id, keeps disks that pass the
        /// DiskFilters checks, and hashes the value of the first serial line of each entry. Returns
        /// an empty array when the directory or udevadm is absent.
        /// </summary>
        static byte[][] GetDiskIds(bool includeMmc)
        {
            Process process;
            IEnumerable<string[]> entries;
            var ids = new List<byte[]>();

            // Both the by-id directory and /sbin/udevadm must exist; otherwise no disk ids are
            // produced, and the combiners then decide whether that is fatal.
            if (Directory.Exists("/dev/disk/by-id") && File.Exists("/sbin/udevadm"))
            {
                IEnumerable<string> files = Directory.EnumerateFiles("/dev/disk/by-id");
                var outputs = new List<string[]>();
                string serialLine;

                foreach (string file in files)
                {
                    process = new Process();
                    try
                    {
                        process.StartInfo.UseShellExecute = false;
                        process.StartInfo.FileName = "/sbin/udevadm";
                        // The path is wrapped in double quotes so it stays one argument.
                        process.StartInfo.Arguments = "info --query=property --name=\"" + file + "\"";
                        process.StartInfo.CreateNoWindow = true;
                        process.StartInfo.RedirectStandardOutput = true;
                        _ = process.Start();
                        // The whole output is read before WaitForExit, so the child cannot block
                        // on a full output pipe.
                        string output = process.StandardOutput.ReadToEnd();
                        process.WaitForExit();
                        // Each entry becomes an array of lines, one property per line, which the
                        // filters below test line by line.
                        outputs.Add(output.Split(new[] { Environment.NewLine }, StringSplitOptions.None));
                    }
                    finally
                    {
                        process.Dispose();
                    }
                }

                entries = outputs;

                // The filter delegates are created on first use and stored in static fields of
                // DiskFilters, so later calls reuse them.
                entries = entries.Where(DiskFilters.DiskEntryPredicate ?? (DiskFilters.DiskEntryPredicate = new Func<string[], bool>(DiskFilters.Instance.HasDiskLine)));
                entries = entries.Where(DiskFilters.NotCdPredicate ?? (DiskFilters.NotCdPredicate = new Func<string[], bool>(DiskFilters.Instance.NotCdDevice)));

                // MMC devices are dropped only for variant 1; variant 0 passes true and keeps
                // them.
                if (!includeMmc)
                {
                    entries = entries.Where(DiskFilters.NotMmcPredicate ?? (DiskFilters.NotMmcPredicate = new Func<string[], bool>(DiskFilters.Instance.NotMmcDevice)));
                }

                foreach (string[] entry in entries)
                {
                    // Entries without a matching serial line yield null and are skipped. Several
                    // by-id links that point to one disk each add an entry, because nothing is
                    // removed as a duplicate.
                    serialLine = entry.Where(DiskFilters.HasSerialPredicate ?? (DiskFilters.HasSerialPredicate = new Func<string, bool>(DiskFilters.Instance.HasSerialId))).FirstOrDefault();
                    if (serialLine != null)
                    {
                        // Only the text between the first and second '=' is taken, for example
                        // "ID_SERIAL=ABC_123" gives "ABC_123".
                        string serial = serialLine.Split('=')[1];
                        ids.Add(HashIdentifier(serial));
                    }
                }
            }

            return ids.ToArray();
        }

        /// <summary>
        /// Asks the native library for the permanent MAC of the interface and checks the native
        /// signature. On success it returns the address as uppercase hex; on a non-positive native
        /// result it returns false with that value as errorCode.
        /// </summary>
        static bool TryGetNativeMac(NetworkInterface networkInterface, out string macAddress, out int errorCode)
        {
            var buffer = new byte[32];
            int length, index;
            string address;
            NativeVerifier verifier;
            byte[] signature;
            nint interfaceName;
            StringBuilder builder;
            bool result;
            // The buffer is pinned so its address stays valid while native code writes into it;
            // every handle and the unmanaged name are released in the finally block.
            GCHandle bufferHandle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            verifier = new NativeVerifier();
            // The signature buffer starts as a copy of this verifier's random key and is passed to
            // native code; what it holds afterwards is checked by VerifyNative.
            signature = verifier.GetKeyCopy();
            GCHandle signatureHandle = GCHandle.Alloc(signature, GCHandleType.Pinned);
            interfaceName = Marshal.StringToHGlobalAnsi(networkInterface.Id);
            macAddress = string.Empty;
            errorCode = 0;
            try
            {
                // The return value is the number of address bytes written, or zero or a negative
                // error code.
                length = NativeMethods.GetPermanentMacAddress(interfaceName, bufferHandle.AddrOfPinnedObject(), buffer.Length, signatureHandle.AddrOfPinnedObject());
                if (length <= 0)
                {
                    errorCode = length;
                    result = false;
                }
                else
                {
                    // A signature mismatch throws rather than returning false, so it aborts the
                    // whole adapter scan.
                    if (!verifier.VerifyNative(signature, buffer, length))
                    {
                        throw new InvalidOperationException("Native library could not be verified.");
                    }

                    builder = new StringBuilder();

                    // Each byte becomes two uppercase hex digits, for example bytes 00 1A 2B give
                    // "001A2B".
                    for (index = 0; index < length; index++)
                    {
                        _ = builder.AppendFormat(CultureInfo.InvariantCulture, "{0:X2}", buffer[index]);
                    }

                    address = builder.ToString();
                    // An all-zero result such as "000000" trims to empty, so the managed
                    // PhysicalAddress text is used instead.
                    if (address.Trim('0').Length == 0)
                    {
                        address = networkInterface.GetPhysicalAddress().ToString();
                    }

                    macAddress = address;
                    result = true;
                }
            }
            finally
            {
                bufferHandle.Free();
                signatureHandle.Free();
                Marshal.FreeHGlobal(interfaceName);
            }

            return result;
        }

        /// <summary>
        /// Hashes MAC addresses of non-loopback interfaces, using physical ones first and virtual
        /// ones only when no physical interface gave an address. With none at all it throws
        /// NotSupportedException listing the native error codes.
        /// </summary>
        static byte[][] GetAdapterIds()
        {
            Process process;
            var ids = new List<byte[]>();

            List<NetworkInterface> interfaces = NetworkInterface.GetAllNetworkInterfaces().ToList();
            var virtualInterfaces = new List<NetworkInterface>();
            var errors = new List<AdapterError>();

            // The output of ls -l on /sys/class/net shows where each interface link points, which
            // is how virtual devices are told apart.
            process = new Process();
            string[] links;
            try
            {
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.FileName = "/bin/ls";
                process.StartInfo.Arguments = "-l /sys/class/net";
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.RedirectStandardOutput = true;
                _ = process.Start();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();

                links = output.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            }
            finally
            {
                process.Dispose();
            }

            string address;
            foreach (NetworkInterface networkInterface in interfaces)
            {
                var matcher = new InterfaceMatcher();
                // Loopback interfaces are ignored entirely.
                if (networkInterface.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                {
                    matcher.interfaceId = networkInterface.Id;
                    // Takes the first ls line that InterfaceMatcher accepts for this interface id,
                    // and the target after "->". Targets under ../../devices/virtual mark a
                    // virtual interface. A missing line or a line without "->" throws.
                    if (links.Where(new Func<string, bool>(matcher.MatchesInterface)).First().Split(new[] { "->" }, StringSplitOptions.None)[1].Trim(' ').StartsWith("../../devices/virtual", StringComparison.Ordinal))
                    {
                        virtualInterfaces.Add(networkInterface);
                    }
                    else
                    {
                        // Failures are not fatal here; the interface id and error code are kept
                        // for the final message.
                        if (TryGetNativeMac(networkInterface, out address, out int errorCode))
                        {
                            ids.Add(HashIdentifier(address));
                        }
                        else
                        {
                            errors.Add(new AdapterError(matcher.interfaceId, errorCode));
                        }
                    }
                }
            }

            // Virtual interfaces are consulted only when no physical interface produced an id.
            if (ids.Count == 0)
            {
                foreach (NetworkInterface virtualInterface in virtualInterfaces)
                {
                    if (TryGetNativeMac(virtualInterface, out address, out int errorCode))
                    {
                        // A virtual address that is still all zeros after the managed fallback
                        // adds no id and no error.
                        if (address.Trim('0').Length != 0)
                        {
                            ids.Add(HashIdentifier(address));
                        }
                    }
                    else
                    {
                        errors.Add(new AdapterError(virtualInterface.Id, errorCode));
                    }
                }
            }

            // Example message: "No valid network adapter could be found. Error codes: eth0: -2,
            // wlan0: -5".
            if (ids.Count == 0)
            {
                var message = new StringBuilder("No valid network adapter could be found.");

                if (errors.Count > 0)
                {
                    message.Append(" Error codes: ");
                    AdapterError last = errors.Last();
                    foreach (AdapterError error in errors)
                    {
                        _ = message.Append(string.Format("{0}: {1}", error.GetAdapterId(), error.GetErrorCode()));
                        // Reference comparison with the last element puts a comma between entries
                        // but not after the final one.
                        if (last != null && error != last)
                        {
                            _ = message.Append(", ");
                        }
                    }
                }

                throw new NotSupportedException(message.ToString());
            }

            return ids.ToArray();
        }

        /// <summary>
        /// Reads up to 8 processor id bytes from the native library, checks the signature and
        /// returns one hashed id. A read error or a failed check throws instead of returning an
        /// empty array.
        /// </summary>
        static byte[][] GetProcessorIds()
        {
            var processorId = new byte[8];

            var ids = new List<byte[]>();

            int length, index;
            var verifier = new NativeVerifier();
            byte[] signature = verifier.GetKeyCopy();
            StringBuilder builder;
            GCHandle signatureHandle = GCHandle.Alloc(signature, GCHandleType.Pinned);
            GCHandle processorIdHandle = GCHandle.Alloc(processorId, GCHandleType.Pinned);
            try
            {
                // The buffer size 8 is passed as the limit; the return value is the byte count or
                // a non-positive error shown as ERRNO in the exception.
                length = NativeMethods.GetProcessorId(processorIdHandle.AddrOfPinnedObject(), 8, signatureHandle.AddrOfPinnedObject());
                if (length <= 0)
                {
                    throw new NotSupportedException(string.Format(CultureInfo.InvariantCulture, "Processor ID could not be read. ERRNO: {0}", length));
                }

                if (!verifier.VerifyNative(signature, processorId, length))
                {
                    throw new InvalidOperationException("Native library could not be verified.");
                }

                builder = new StringBuilder();

                for (index = 0; index < length; index++)
                {
                    _ = builder.AppendFormat(CultureInfo.InvariantCulture, "{0:X2}", processorId[index]);
                }

                // The uppercase hex text is hashed with the same length prefix as the disk and MAC
                // values.
                ids.Add(HashIdentifier(builder.ToString()));
            }
            finally
            {
                processorIdHandle.Free();
                signatureHandle.Free();
            }

            if (ids.Count == 0)
            {
                throw new NotSupportedException("No valid processor could be found");
            }

            return ids.ToArray();
        }

        /// <summary>
        /// Line tests for udevadm property output. The static delegate fields are filled lazily by
        /// GetDiskIds and HasDiskLine and bound to the shared Instance.
        /// </summary>
        [Serializable]
        sealed class DiskFilters
        {
            public static Func<string[], bool> DiskEntryPredicate;
            public static Func<string[], bool> NotCdPredicate;
            public static Func<string[], bool> NotMmcPredicate;
            public static Func<string, bool> HasSerialPredicate;
            public static readonly DiskFilters Instance = new DiskFilters();
            /// <summary>
            /// An entry counts as a disk when any of its lines passes IsDiskLine.
            /// </summary>
            public bool HasDiskLine(string[] lines) => lines.Any(DiskLinePredicate ?? (DiskLinePredicate = new Func<string, bool>(Instance.IsDiskLine)));
            public bool IsDiskLine(string line) => StringChecks.b(line, "DEVTYPE=disk");
            /// <summary>
            /// Rejects the whole entry as soon as any line passes the cd check.
            /// </summary>
            public bool NotCdDevice(string[] lines)
            {
                foreach (string line in lines)
                {
                    if (StringChecks.b(line, "ID_TYPE=cd"))
                    {
                        return false;
                    }
                }

                return true;
            }

            /// <summary>
            /// Rejects the whole entry as soon as any line passes the "mmcblk" check.
            /// </summary>
            public bool NotMmcDevice(string[] lines)
            {
                foreach (string line in lines)
                {
                    if (StringChecks.b(line, "mmcblk"))
                    {
                        return false;
                    }
                }

                return true;
            }

            public bool HasSerialId(string line) => StringChecks.b(line, "ID_SERIAL");
            internal static Func<string, bool> DiskLinePredicate;
        }

        /// <summary>
        /// Carries the interface id into a delegate for the ls line search; interfaceId must be set
        /// before MatchesInterface is used.
        /// </summary>
        sealed class InterfaceMatcher
        {
            public bool MatchesInterface(string line) => StringChecks.b(line, interfaceId);
            public string interfaceId;
        }

        /// <summary>
        /// Checks results of native calls against a random key held per instance. A native result
        /// passes when the signature equals a hash of the data, the key and a fixed salt, so each
        /// verifier only accepts signatures produced for its own key.
        /// </summary>
        sealed class NativeVerifier
        {
            static readonly byte[] salt;
            readonly byte[] machineKey;
            static NativeVerifier()
            {
                // Fixed salt fed after the key into every verification hash.
                salt = Encoding.ASCII.GetBytes("NATIVE_LIBRARY_SALT");
            }

            public NativeVerifier()
            {
                machineKey = GenerateKey();
            }

            /// <summary>
            /// Hands out a copy, so native code writing into the signature buffer cannot change the
            /// stored key.
            /// </summary>
            public byte[] GetKeyCopy() => machineKey.ToArray();
            /// <summary>
            /// Hashes the first length bytes of data, then the key, then the salt, in that order,
            /// and returns the result of CryptoHelper.a on the signature and that hash.
            /// </summary>
            public bool VerifyNative(byte[] signature, byte[] data, int length)
            {
                using (var sha = CryptoHelper.b.Invoke())
                {
                    _ = sha.TransformBlock(data, 0, length, null, 0);
                    _ = sha.TransformBlock(this.machineKey, 0, this.machineKey.Length, null, 0);
                    _ = sha.TransformFinalBlock(salt, 0, salt.Length);

                    return CryptoHelper.a(new ArraySegment<byte>(signature), new ArraySegment<byte>(sha.Hash));
                }
            }

            /// <summary>
            /// Each verifier gets 32 fresh random bytes, so no two calls share a key.
            /// </summary>
            static byte[] GenerateKey()
            {
                var key = new byte[32];
                using (var generator = RandomNumberGenerator.Create())
                {
                    generator.GetBytes(key);
                }

                return key;
            }
        }

        /// <summary>
        /// Cdecl entry points of libnma.so; the two readers return a byte count or a non-positive
        /// error code and write a signature for the caller to check.
        /// </summary>
        sealed class NativeMethods
        {
            [DllImport("libnma.so", EntryPoint = "nma_getPermanentMacAddress", CallingConvention = CallingConvention.Cdecl)]
            public static extern int GetPermanentMacAddress(nint interfaceName, nint buffer, int length, nint signature);
            [DllImport("libnma.so", EntryPoint = "nma_getProcessorId", CallingConvention = CallingConvention.Cdecl)]
            public static extern int GetProcessorId(nint buffer, int length, nint signature);
            [DllImport("libnma.so", EntryPoint = "nma_getVersion", CallingConvention = CallingConvention.Cdecl)]
            public static extern int GetVersion();
        }

        /// <summary>
        /// Pairs an interface id with the native error code it returned, for the adapter failure
        /// message.
        /// </summary>
        public sealed class AdapterError
        {
            readonly string adapterId;
            readonly int errorCode;
            public AdapterError(string adapterId, int errorCode)
            {
                this.adapterId = adapterId;
                this.errorCode = errorCode;
            }

            public string GetAdapterId() => adapterId;
            public int GetErrorCode() => errorCode;
        }

        /// <summary>
        /// Classifies the Linux environment by probing /proc, /run and environment variables, and
        /// caches the first answer in a static field. IsInContainer treats the members from None to
        /// OtherContainer as the container range.
        /// </summary>
        public static class ContainerDetector
        {
            /// <summary>
            /// Null until DetectContainer runs; after that every call returns the stored value.
            /// </summary>
            static Nullable<ContainerType> cachedContainer;
            /// <summary>
            /// Known container names, matched against the trimmed text exactly as written; anything
            /// else becomes OtherContainer.
            /// </summary>
            static readonly Dictionary<string, ContainerType> containerNames = new Dictionary<string, ContainerType>
            {
                ["lxc"] = ContainerType.Lxc,
                ["lxc-libvirt"] = ContainerType.LxcLibvirt,
                ["systemd-nspawn"] = ContainerType.SystemdNSpawn,
                ["docker"] = ContainerType.Docker,
                ["podman"] = ContainerType.Podman,
                ["rkt"] = ContainerType.Rkt,
                ["wsl"] = ContainerType.Wsl,
                ["proot"] = ContainerType.PRoot
            };

            public static Nullable<ContainerType> GetCachedContainer() => cachedContainer;
            static void SetCachedContainer(Nullable<ContainerType> value) =>
                cachedContainer = value;

            /// <summary>
            /// Probes in a fixed order and stops at the first hit: OpenVZ files, the kernel release
            /// text, a PRoot tracer, this process being PID 1, /run/systemd/container, the
            /// container variable of PID 1, and finally the scheduler line of PID 1. Every outcome
            /// is cached before it is returned.
            /// </summary>
            public static ContainerType DetectContainer()
            {
                Nullable<ContainerType> cached = GetCachedContainer();
                if (cached.HasValue)
                {
                    cached = GetCachedContainer();
                    return cached.Value;
                }

                // OpenVZ is recognised by both /proc/vz and /proc/bc being present.
                if (File.Exists("/proc/vz") && File.Exists("/proc/bc"))
                {
                    SetCachedContainer(ContainerType.OpenVZ);
                    cached = GetCachedContainer();
                    return cached.Value;
                }

                string containerVariable, osRelease;
                // A kernel release text that passes the "Microsoft" or "WSL" check means Wsl; read
                // failures fall through to the next probe.
                if (File.Exists("/proc/sys/kernel/osrelease"))
                {
                    try
                    {
                        osRelease = File.ReadAllText("/proc/sys/kernel/osrelease");
                        if (StringChecks.b(osRelease, "Microsoft") || StringChecks.b(osRelease, "WSL"))
                        {
                            SetCachedContainer(ContainerType.Wsl);
                            cached = GetCachedContainer();
                            return cached.Value;
                        }
                    }
                    catch
                    {
                    }
                }

                string tracerPid, commPath, environmentValue;
                // A TracerPid of 0, meaning not traced, maps to /proc/self/comm, so this process's
                // own name is tested; a comm starting with "proot", ignoring case, means PRoot.
                if (File.Exists("/proc/self/status"))
                {
                    tracerPid = ReadStatusField("/proc/self/status", "TracerPid");
                    if (tracerPid.Length > 0 && TryParsePid(tracerPid, out int pid))
                    {
                        commPath = BuildProcPath(pid, "comm");

                        if (File.Exists(commPath))
                        {
                            try
                            {
                                if (File.ReadAllText(commPath).StartsWith("proot", StringComparison.OrdinalIgnoreCase))
                                {
                                    SetCachedContainer(ContainerType.PRoot);
                                    cached = GetCachedContainer();
                                    return cached.Value;
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }

                // When this process is PID 1, its own container variable decides, and the later
                // file and PID 1 probes are skipped.
                if (GetCurrentPid() == 1)
                {
                    containerVariable = Environment.GetEnvironmentVariable("container");
                    // With no container variable, the decision falls to the scheduler line of PID
                    // 1.
                    if (containerVariable == null)
                    {
                        SetCachedContainer(DetectFromInitProcess());
                        cached = GetCachedContainer();
                        return cached.Value;
                    }

                    // A container variable that is set but empty counts as no container.
                    if (containerVariable.Length == 0)
                    {
                        SetCachedContainer(ContainerType.None);
                        cached = GetCachedContainer();
                        return cached.Value;
                    }

                    SetCachedContainer(ParseContainerName(containerVariable));
                    cached = GetCachedContainer();
                    return cached.Value;
                }

                // The file's text goes through ParseContainerName; a read failure falls through to
                // the next probe.
                if (File.Exists("/run/systemd/container"))
                {
                    try
                    {
                        SetCachedContainer(ParseContainerName(File.ReadAllText("/run/systemd/container")));
                        cached = GetCachedContainer();
                        return cached.Value;
                    }
                    catch
                    {
                    }
                }

                // Reads the container variable of PID 1 from /proc/1/environ; a missing or
                // unreadable file falls through.
                if (TryGetEnvironmentVariable(1, "container", out environmentValue))
                {
                    SetCachedContainer(ParseContainerName(environmentValue));
                    cached = GetCachedContainer();
                    return cached.Value;
                }

                // Last resort; this yields either OtherContainer or None.
                SetCachedContainer(DetectFromInitProcess());
                cached = GetCachedContainer();
                return cached.Value;
            }

            /// <summary>
            /// Runs detection if nothing is cached yet. Returns false for None and for the virtual
            /// machine members after OtherContainer, and true for every container member.
            /// </summary>
            public static bool IsInContainer()
            {
                Nullable<ContainerType> cached = GetCachedContainer();
                if (!cached.HasValue)
                {
                    _ = DetectContainer();
                }

                cached = GetCachedContainer();
                if (cached.GetValueOrDefault() == ContainerType.None && cached.HasValue)
                {
                    return false;
                }

                cached = GetCachedContainer();
                // Relies on declaration order: None through OtherContainer are the container
                // range, so a new container type must be declared before OtherContainer to count.
                if (cached.GetValueOrDefault() <= ContainerType.OtherContainer && cached.HasValue)
                {
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Always reports no detection and sets None.
            /// </summary>
            static bool TryDetectNone(out ContainerType type)
            {
                type = ContainerType.None;
                return false;
            }

            /// <summary>
            /// Reads the DMI product and vendor files in order and returns the first vendor whose
            /// key starts the file text, ignoring case; unreadable files are skipped and no match
            /// gives None.
            /// </summary>
            static bool TryDetectVirtualMachine(out ContainerType type)
            {
                var files = new[] { "/sys/class/dmi/id/product_name", "/sys/class/dmi/id/sys_vendor", "/sys/class/dmi/id/board_vendor", "/sys/class/dmi/id/bios_vendor" };

                var vendors = new Dictionary<string, ContainerType>
                {
                    ["KVM"] = ContainerType.Kvm,
                    ["QEMU"] = ContainerType.Qemu,
                    ["VMware"] = ContainerType.VmWare,
                    ["VMW"] = ContainerType.VmWare,
                    ["innotek GmbH"] = ContainerType.Oracle,
                    ["Oracle Corporation"] = ContainerType.Oracle,
                    ["Xen"] = ContainerType.Xen,
                    ["Bochs"] = ContainerType.Bochs,
                    ["Parallels"] = ContainerType.Parallels,
                    ["BHYVE"] = ContainerType.Bhyve
                };

                foreach (string file in files)
                {
                    if (File.Exists(file))
                    {
                        try
                        {
                            string content = File.ReadAllText(file);

                            foreach (KeyValuePair<string, ContainerType> vendor in vendors)
                            {
                                if (content.StartsWith(vendor.Key, StringComparison.OrdinalIgnoreCase))
                                {
                                    type = vendor.Value;
                                    return true;
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                }

                type = ContainerType.None;
                return false;
            }

            /// <summary>
            /// Reads the first process's scheduler info and treats it as a container when the
            /// process number in the last parenthesis is not 1.
            /// </summary>
            static ContainerType DetectFromInitProcess()
            {
                if (File.Exists("/proc/1/sched"))
                {
                    try
                    {
                        string sched = File.ReadAllText("/proc/1/sched");
                        // For example "init (1, #threads: 1)" gives None, while "sh (4521,
                        // #threads: 1)" gives OtherContainer. Text without '(' makes Substring
                        // throw, which is caught and gives None.
                        if (!sched.Substring(sched.LastIndexOf('(')).StartsWith("(1,", StringComparison.OrdinalIgnoreCase))
                        {
                            return ContainerType.OtherContainer;
                        }
                    }
                    catch
                    {
                    }
                }

                return ContainerType.None;
            }

            /// <summary>
            /// Returns the trimmed text after the first ':' of the first line that starts with the
            /// field name, ignoring case. For example "TracerPid:\t0" gives "0". A missing field or
            /// a read error gives an empty string.
            /// </summary>
            static string ReadStatusField(string path, string field)
            {
                try
                {
                    foreach (string line in File.ReadAllLines(path))
                    {
                        if (line.StartsWith(field, StringComparison.OrdinalIgnoreCase))
                        {
                            int separator = line.IndexOf(":", StringComparison.OrdinalIgnoreCase);
                            return line.Substring(separator + 1, line.Length - separator - 1).Trim();
                        }
                    }
                }
                catch
                {
                }

                return string.Empty;
            }

            static bool TryParsePid(string value, out int pid) =>
                int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out pid);

            /// <summary>
            /// PID 0 means this process, for example name "comm" gives "/proc/self/comm", while 42
            /// gives "/proc/42/comm".
            /// </summary>
            static string BuildProcPath(int pid, string name)
            {
                string path;
                if (pid == 0)
                {
                    path = "/proc/self/" + name;
                }
                else
                {
                    path = "/proc/" + pid.ToString(CultureInfo.InvariantCulture) + "/" + name;
                }

                return path;
            }

            static int GetCurrentPid() => Process.GetCurrentProcess().Id;

            /// <summary>
            /// Surrounding whitespace is trimmed but case is kept, so "docker\n" gives Docker while
            /// "Docker" gives OtherContainer.
            /// </summary>
            static ContainerType ParseContainerName(string name)
            {
                ContainerType type;
                if (containerNames.TryGetValue(name.Trim(), out type))
                {
                    return type;
                }

                return ContainerType.OtherContainer;
            }

            /// <summary>
            /// For PID 0 or this process's own PID it reads the live environment. For other PIDs it
            /// parses /proc/&lt;pid&gt;/environ, and any read or parse failure returns false with
            /// an empty value. Negative PIDs throw.
            /// </summary>
            static bool TryGetEnvironmentVariable(int pid, string name, out string value)
            {
                string[] pair;
                string environPath, variable;
                if (pid == 0 || pid == GetCurrentPid())
                {
                    variable = Environment.GetEnvironmentVariable(name);

                    if (variable == null)
                    {
                        value = string.Empty;
                        return false;
                    }

                    value = variable;
                    return true;
                }

                if (pid < 0)
                {
                    throw new ArgumentOutOfRangeException(nameof(pid));
                }

                environPath = BuildProcPath(pid, "environ");

                if (File.Exists(environPath))
                {
                    try
                    {
                        // Entries in environ are separated by NUL characters.
                        string[] entries = File.ReadAllText(environPath).Split('\0');

                        var variables = new Dictionary<string, string>();
                        foreach (string entry in entries)
                        {
                            pair = entry.Split('=');
                            // Only entries that split into exactly two parts are kept, so "A=b=c"
                            // is dropped and "container=docker" is kept.
                            if (pair.Length == 2)
                            {
                                // A duplicate name makes Add throw; the catch turns that into not
                                // found.
                                variables.Add(pair[0], pair[1]);
                            }
                        }

                        if (variables.TryGetValue(name, out string found))
                        {
                            value = found;
                            return true;
                        }
                    }
                    catch
                    {
                    }
                }

                value = string.Empty;
                return false;
            }
        }

        /// <summary>
        /// The order of members is part of the logic: IsInContainer counts everything up to
        /// OtherContainer as a container and everything after it as a virtual machine.
        /// </summary>
        public enum ContainerType
        {
            None,
            SystemdNSpawn,
            LxcLibvirt,
            Lxc,
            OpenVZ,
            Docker,
            Podman,
            Rkt,
            Wsl,
            PRoot,
            OtherContainer,
            Kvm,
            Qemu,
            Bochs,
            Xen,
            Uml,
            VmWare,
            Oracle,
            Microsoft,
            Zvm,
            Parallels,
            Bhyve,
            Qnx,
            Acrn,
            OtherVirtualMachine
        }
    }

    /// <summary>
    /// Builds a four-tag request buffer, sends it through the /dev/vcio device, checks the response
    /// layout, and hashes the returned words into a single Mailbox envelope.
    /// </summary>
    static class MailboxReader
    {
        /// <summary>
        /// Adds the pointer size shifted left 16 bits to the base constant, so the request code
        /// differs between 32-bit and 64-bit processes; for example an 8-byte pointer sets 0x80000.
        /// </summary>
        static readonly int requestCode = unchecked((int)0xC0006400) | (IntPtr.Size << 16);

        /// <summary>
        /// Any failure in here propagates; GetSourcesForVariant catches it and switches to the
        /// disk, adapter and processor path.
        /// </summary>
        public static PlatformEnvelope[] GetMailboxIds()
        {
            MailboxRequest request;
            StringBuilder builder;
            MailboxDevice device;
            string hex;
            SHA256 sha;
            var envelopes = new List<PlatformEnvelope>();

            request = new MailboxRequest();
            // Tag data lengths are in bytes and must be multiples of four, since MailboxTag stores
            // words.
            request.AddTag(new MailboxTag(65539, 8));
            request.AddTag(new MailboxTag(65537, 4));
            request.AddTag(new MailboxTag(65540, 8));
            request.AddTag(new MailboxTag(65538, 4));

            // Sizes for these tags: 8 header bytes plus 20+16+20+16 gives 80, padded to 128, so
            // the buffer has 32 words. Word 0 holds 128, word 1 holds 0, and the tag headers start
            // at words 2, 7, 11 and 16.
            int[] buffer = request.BuildBuffer();

            device = MailboxDevice.a("/dev/vcio", default(OpenFlags));
            try
            {
                // The buffer is pinned only for the duration of the device call and is unpinned
                // before the device is disposed.
                GCHandle handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
                try
                {
                    // The device call receives requestCode and the buffer address, and a negative
                    // result throws Win32Exception.
                    if (device.SrA4V5msCHgkJbjbkj(requestCode, handle.AddrOfPinnedObject()) < 0)
                    {
                        throw new Win32Exception();
                    }
                }
                finally
                {
                    handle.Free();
                }
            }
            finally
            {
                device?.Dispose();
            }

            // Response words are read back into each tag's data in the order the tags were added.
            request.ParseResponse(buffer, 0);

            builder = new StringBuilder();
            foreach (MailboxTag tag in request.GetTags())
            {
                // Each word becomes eight lowercase hex digits, for example 0x1234 gives
                // "00001234", and negative words give their two's complement digits.
                var tagBuilder = new StringBuilder(tag.GetData().Length * 8);
                foreach (int word in tag.GetData())
                {
                    _ = tagBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0:x08}", word);
                }

                hex = tagBuilder.ToString();
                if (!string.IsNullOrEmpty(hex))
                {
                    // Each tag's hex is prefixed with its character count times eight and a dash,
                    // for example a two-word tag gives "128-" and then 16 digits.
                    builder.AppendFormat(CultureInfo.InvariantCulture, "{0}-", hex.Length << 3);
                    builder.Append(hex);
                }
            }

            // All tags go into one hash, so this path yields exactly one envelope.
            using (sha = CryptoHelper.b.Invoke())
            {
                byte[] hash = MachineId.HashString(sha, builder.ToString());
                envelopes.Add(new PlatformEnvelope(hash, 0, IdSource.Mailbox));
            }

            return envelopes.ToArray();
        }

        /// <summary>
        /// Holds the tags and the request sizes. BuildBuffer must run before ParseResponse, because
        /// ParseResponse checks the size that BuildBuffer stores.
        /// </summary>
        sealed class MailboxRequest
        {
            readonly uint reserved;
            readonly List<MailboxTag> tags = new List<MailboxTag>();
            /// <summary>
            /// Starts at 8 for the size word and the reserved word; AddTag adds each tag's full
            /// size.
            /// </summary>
            uint payloadSize = 8;
            uint totalSize;
            public MailboxRequest()
            {
            }

            public void AddTag(MailboxTag tag)
            {
                this.tags.Add(tag);
                this.payloadSize += (uint)tag.GetByteLength();
            }

            public IEnumerable<MailboxTag> GetTags()
            {
                return this.tags;
            }

            /// <summary>
            /// Writes the total size, the reserved word and each tag header; data words stay zero
            /// in the request.
            /// </summary>
            public int[] BuildBuffer()
            {
                this.totalSize = this.payloadSize;
                // Rounds up to a multiple of 64 bytes, for example 80 gives 128, while 64 stays
                // 64.
                if ((this.totalSize & 63) > 0)
                {
                    this.totalSize += 64 - (this.payloadSize & 63);
                }

                var buffer = new int[this.totalSize / 4];
                int offset = 0;
                buffer[0] = (int)this.totalSize;
                buffer[1] = (int)reserved;
                offset = 2;

                foreach (MailboxTag tag in this.tags)
                {
                    Array.Copy(tag.ToBuffer(), 0, buffer, offset, tag.GetWordCount());

                    offset += tag.GetWordCount();
                }

                return buffer;
            }

            /// <summary>
            /// Expects the echoed size, then int.MinValue, which is only the high bit set, as the
            /// success code; then each tag validates and copies its own part of the buffer.
            /// </summary>
            public void ParseResponse(int[] response, int offset)
            {
                if (response[offset++] != this.totalSize)
                {
                    throw new InvalidDataException();
                }

                if (response[offset++] != int.MinValue)
                {
                    throw new InvalidDataException("Error response code from mailbox interface");
                }

                foreach (MailboxTag tag in this.tags)
                {
                    tag.ReadResponse(response, ref offset);
                }
            }
        }

        /// <summary>
        /// One tag: id, data length in bytes, flags, and a word array sized dataLength/4.
        /// </summary>
        sealed class MailboxTag
        {
            readonly int tagId;
            readonly int dataLength;
            readonly int flags;
            readonly int[] data;
            public MailboxTag(int tagId, int dataLength)
            {
                this.tagId = tagId;
                this.flags = 0;
                this.dataLength = dataLength;
                // A length that is not a multiple of four is rounded down to whole words.
                this.data = new int[dataLength / 4];
            }

            public int[] GetData()
            {
                return this.data;
            }

            public int GetByteLength()
            {
                return GetWordCount() * 4;
            }

            /// <summary>
            /// Three header words plus the data words, for example 8 data bytes give 5 words.
            /// </summary>
            public int GetWordCount()
            {
                return 3 + this.data.Length;
            }

            /// <summary>
            /// Only the three header words are set; the data words are left zero.
            /// </summary>
            public int[] ToBuffer()
            {
                var buffer = new int[3 + this.data.Length];
                buffer[0] = this.tagId;
                buffer[1] = this.dataLength;
                buffer[2] = this.flags;
                return buffer;
            }

            /// <summary>
            /// Requires a matching id and length and the high bit in the status word. It then
            /// copies the data words and advances offset past the header and data.
            /// </summary>
            public void ReadResponse(int[] response, ref int offset)
            {
                if (response[offset++] != this.tagId)
                {
                    throw new InvalidDataException();
                }

                if (response[offset++] != this.dataLength)
                {
                    throw new InvalidDataException();
                }

                if ((response[offset++] & int.MinValue) == 0)
                {
                    throw new InvalidDataException("Error response code from mailbox interface");
                }

                Array.Copy(response, offset, this.data, 0, this.dataLength / 4);

                offset += this.dataLength / 4;
            }
        }
    }

    static partial class WindowsSources
    {
        /// <summary>
        /// Hashes WMI processor, disk and adapter values and XORs every combination into a Windows
        /// envelope. Each list falls back to one hash of the empty string, so there is at least one
        /// envelope, for example 1 processor, 2 disks and 3 adapters give 6.
        /// </summary>
        public static PlatformEnvelope[] GetWindowsSources(bool allAdapters)
        {
            int index;
            SHA256 sha;

            var envelopes = new List<PlatformEnvelope>();

            // One hash object serves all three queries and is disposed in the finally block, even
            // when a query throws.
            sha = CryptoHelper.b.Invoke();
            try
            {
                byte[][] processorIds = GetWindowsProcessorIds(sha),
                    diskIds = GetWindowsDiskIds(sha),
                    adapterIds = GetWindowsAdapterIds(sha, allAdapters);

                foreach (byte[] processorId in processorIds)
                {
                    foreach (byte[] diskId in diskIds)
                    {
                        foreach (byte[] adapterId in adapterIds)
                        {
                            // The output length follows the processor id, and the disk and adapter
                            // bytes are read at the same positions.
                            var combined = new byte[processorId.Length];
                            for (index = 0; index < combined.Length; index++)
                            {
                                combined[index] = (byte)(processorId[index] ^ diskId[index] ^ adapterId[index]);
                            }

                            envelopes.Add(new PlatformEnvelope(combined, 0, IdSource.Windows));
                        }
                    }
                }
            }
            finally
            {
                sha?.Dispose();
            }

            return envelopes.ToArray();
        }

        /// <summary>
        /// Returns a WmiIdentifierSequence constructed with -2 and given the hash algorithm, WMI
        /// class name, key property, filter and property names; the callers enumerate it with
        /// ToArray.
        /// </summary>
        static IEnumerable<byte[]> QueryWmi(HashAlgorithm hashAlgorithm, string className, string keyProperty, Func<ManagementBaseObject, bool> filter, string[] propertyNames) => new WmiIdentifierSequence(-2)
        {
            m = hashAlgorithm, g = className, e = keyProperty, i = filter, k = propertyNames
        };
        static byte[][] GetWindowsProcessorIds(HashAlgorithm hashAlgorithm)
        {
            // Win32_Processor is queried with no key property, every object is accepted, and both
            // ProcessorId and SerialNumber are requested.
            byte[][] ids = QueryWmi(hashAlgorithm, "Win32_Processor", null, AcceptAll.cachedFilter ?? (AcceptAll.cachedFilter = new Func<ManagementBaseObject, bool>(AcceptAll.Instance.Accept)), new[] { "ProcessorId", "SerialNumber" }).ToArray();
            if (ids.Length == 0)
            {
                // A machine where no processor value was found still yields one id, the hash of
                // the empty string, so the XOR loop runs.
                ids = new[] { MachineId.HashString(hashAlgorithm, string.Empty) };
            }

            return ids;
        }

        static byte[][] GetWindowsDiskIds(HashAlgorithm hashAlgorithm)
        {
            // Only drives that IsPhysicalDisk accepts contribute, with Index as the key property.
            byte[][] ids = QueryWmi(hashAlgorithm, "Win32_DiskDrive", "Index", new Func<ManagementBaseObject, bool>(IsPhysicalDisk), new[] { "SerialNumber" }).ToArray();
            if (ids.Length == 0)
            {
                ids = new[] { MachineId.HashString(hashAlgorithm, string.Empty) };
            }

            return ids;
        }

        static byte[][] GetWindowsAdapterIds(HashAlgorithm hashAlgorithm, bool bypassFilter)
        {
            AdapterFilter filter = new AdapterFilter();
            filter.bypassFilter = bypassFilter;
            byte[][] ids = null;
            // The delegate is bound to this AdapterFilter, so it sees retryCount live. Pass 0
            // excludes USB adapters, and pass 1 runs only when pass 0 found nothing and the filter
            // is not bypassed.
            for (filter.retryCount = 0; filter.retryCount < 2; filter.retryCount++)
            {
                ids = QueryWmi(hashAlgorithm, "Win32_NetworkAdapter", "Index", filter.filterDelegate ?? (filter.filterDelegate = new Func<ManagementBaseObject, bool>(filter.IsUsableAdapter)), new[] { "MACAddress" }).ToArray();
                if (filter.bypassFilter || ids.Length != 0)
                {
                    break;
                }
            }

            // Still empty after both passes: the empty-string hash stands in, as for the other
            // sources.
            if (ids.Length == 0)
            {
                ids = new[] { MachineId.HashString(hashAlgorithm, string.Empty) };
            }

            return ids;
        }

        /// <summary>
        /// Accepts SCSI, HDC and IDE interface types, ignoring case.
        /// </summary>
        internal static bool IsPhysicalDisk(ManagementBaseObject disk)
        {
            string interfaceType = (string)disk.GetPropertyValue("InterfaceType");

            return interfaceType.Equals("SCSI", StringComparison.OrdinalIgnoreCase) ||
                interfaceType.Equals("HDC", StringComparison.OrdinalIgnoreCase) ||
                interfaceType.Equals("IDE", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Filter that accepts every WMI object; its delegate is created on first use and kept in
        /// cachedFilter.
        /// </summary>
        [Serializable]
        sealed class AcceptAll
        {
            public static Func<ManagementBaseObject, bool> cachedFilter;
            public static readonly AcceptAll Instance = new AcceptAll();
            public bool Accept(ManagementBaseObject item) => true;
        }

        /// <summary>
        /// propertyName must be set before ReadProperty is called.
        /// </summary>
        sealed class PropertyReader
        {
            public string propertyName;
            public object ReadProperty(ManagementBaseObject item) =>
                item.GetPropertyValue(this.propertyName);
        }

        /// <summary>
        /// Adapter filter state that GetWindowsAdapterIds changes between passes: bypassFilter
        /// turns all checks off, and retryCount 0 additionally excludes USB devices.
        /// </summary>
        sealed class AdapterFilter
        {
            public bool bypassFilter;
            public int retryCount;
            public Func<ManagementBaseObject, bool> filterDelegate;
            public bool IsUsableAdapter(ManagementBaseObject adapter)
            {
                if (!bypassFilter)
                {
                    string deviceId = null;
                    // A failed read of PNPDeviceID leaves it null, which lets the adapter through.
                    try { deviceId = (string)adapter.GetPropertyValue("PNPDeviceID"); } catch { }
                    if (deviceId != null)
                    {
                        // Device ids that start with SWD\, SW\, ROOT\ or the bracketed prefix are
                        // rejected on every pass.
                        if (deviceId.StartsWith("SWD\\", StringComparison.Ordinal) ||
                            deviceId.StartsWith("SW\\", StringComparison.Ordinal))
                        {
                            return false;
                        }

                        if (deviceId.StartsWith("ROOT\\", StringComparison.Ordinal))
                        {
                            return false;
                        }

                        if (deviceId.StartsWith("{5D624F94-8850-40C3-A3FA-A4FD2080BAF3}\\", StringComparison.Ordinal))
                        {
                            return false;
                        }

                        // USB adapters are rejected only on the first pass and accepted on the
                        // retry.
                        if (retryCount == 0 && deviceId.StartsWith("USB\\", StringComparison.Ordinal))
                        {
                            return false;
                        }
                    }
                }

                return true;
            }
        }
    }

    /// <summary>
    /// Stored as short starting at 1, so the members are numbered Mailbox 1, X64 2, Windows 3,
    /// Arm64 4 and Arm 5; inserting a member renumbers the ones after it.
    /// </summary>
    internal enum IdSource : short
    {
        Mailbox = 1,
        X64,
        Windows,
        Arm64,
        Arm
    }
}
