/*
 * Builds the hardware-derived values that licensing reads: a disk serial, a hashed machine id and
 * a comma-separated list of IPv4 addresses. Disk and board values come from WMI queries through
 * wmiFirst, which returns null on any failure so each caller can fall back. Adapter data comes
 * from readAdapters, which walks the native GetAdaptersInfo linked list and falls back to
 * NetworkInformation only when the native call cannot be bound or marshalled. The machine id and
 * the IP list both draw on that adapter list.
 */
using System;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace Heimdall.Licensing
{
    /// <summary>
    /// Declares the native adapter-list call and the struct layouts it fills to read network
    /// adapter details, and reads the disk serial, machine id and IP info that licensing sends.
    /// </summary>
    public class MachineIdentifierService
    {
        private const int MAX_ADAPTER_NAME_LENGTH = 256;

        private const int MAX_ADAPTER_DESCRIPTION_LENGTH = 128;

        private const int MAX_ADAPTER_ADDRESS_LENGTH = 8;

        private const int ERROR_SUCCESS = 0;

        /// <summary>
        /// Called twice by readAdaptersNative: first with a zero pointer so pOutputLen receives the
        /// needed size, then with a buffer of that size.
        /// </summary>
        [DllImport("iphlpapi.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern int GetAdaptersInfo(IntPtr pAdapterInfo, ref int pOutputLen);

        private struct IpAddressString
        {

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] Text;
        }

        /// <summary>
        /// Marshal.PtrToStructure reads these fields by position, so their order, types and array
        /// sizes decide where each later field, including Next, is read from.
        /// </summary>
        private struct IpAdapterInfo
        {

            public IntPtr Next;
            public uint ComboIndex;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_ADAPTER_NAME_LENGTH + 4)]
            public byte[] AdapterName;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_ADAPTER_DESCRIPTION_LENGTH + 4)]
            public byte[] Description;
            public uint AddressLength;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_ADAPTER_ADDRESS_LENGTH)]
            public byte[] Address;
            public uint Index;
            public uint Type;
            public uint DhcpEnabled;
            public IntPtr CurrentIpAddress;
            public IpAddrString IpAddressList;
            public IpAddrString GatewayList;
            public IpAddrString DhcpServer;
            public uint HaveWins;
            public IpAddrString PrimaryWinsServer;
            public IpAddrString SecondaryWinsServer;
            public uint LeaseObtained;
            public uint LeaseExpires;
        }

        private struct IpMaskString
        {

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] Text;
        }

        /// <summary>
        /// One node of a linked list of address strings; the first node sits inline in
        /// IpAdapterInfo and Next points to any further node.
        /// </summary>
        private struct IpAddrString
        {

            public IntPtr Next;
            public IpAddressString IpAddress;
            public IpMaskString IpMask;
            public uint Context;
        }

        private const int ERROR_BUFFER_OVERFLOW = 111;

        private const uint MIB_IF_TYPE_ETHERNET = 6;

        private const uint IF_TYPE_IEEE80211 = 71;

        /// <summary>
        /// Serial number of the first physical disk, read through WMI; empty where WMI is absent
        /// (e.g. Mono on Linux).
        /// </summary>
        public string GetHDSerialNoNew()
        {
            // Ordering by Index makes the lowest-numbered disk win; Win32_PhysicalMedia is queried
            // only when this yields nothing non-blank.
            string serial = wmiFirst("SELECT Index, SerialNumber FROM Win32_DiskDrive", "SerialNumber", "Index");
            if (string.IsNullOrWhiteSpace(serial))
                serial = wmiFirst("SELECT Tag, SerialNumber FROM Win32_PhysicalMedia", "SerialNumber", "Tag");
            // wmiFirst gives null on failure or when no row has a value, so the result is an empty
            // string, never null.
            return (serial ?? "").Trim();
        }

        /// <summary>
        /// A hash of the processor id, the board serial and the first adapter's hardware address.
        /// Where WMI is absent the machine name stands in for the two WMI values.
        /// </summary>
        public string GetMachineIDNew()
        {
            string cpu = wmiFirst("SELECT ProcessorId FROM Win32_Processor", "ProcessorId", null);
            string board = wmiFirst("SELECT SerialNumber FROM Win32_BaseBoard", "SerialNumber", null);
            // The machine name stands in only when both values are blank; if just one is blank it
            // stays empty in the seed.
            if (string.IsNullOrWhiteSpace(cpu) && string.IsNullOrWhiteSpace(board))
                cpu = Environment.MachineName;
            var adapters = readAdapters();
            // Ethernet and wireless adapters first, so a VPN or virtual adapter does not change the id.
            AdapterEntry first = adapters.FirstOrDefault(a => a.Physical) ?? adapters.FirstOrDefault();
            string mac = first?.Mac ?? "";
            // Example: cpu "ABC", blank board and mac "00-11-22-33-44-55" give
            // "ABC||00-11-22-33-44-55"; with no adapters the seed ends in "|".
            string seed = string.Join("|", (cpu ?? "").Trim(), (board ?? "").Trim(), mac);
            using (var sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(seed));
                // Only 16 of the 32 hash bytes are kept, giving 32 uppercase hex digits once the
                // dashes are removed.
                return BitConverter.ToString(hash, 0, 16).Replace("-", "");
            }
        }

        /// <summary>
        /// The IPv4 addresses of this machine's adapters, joined by commas.
        /// </summary>
        public string GetIPInfoForSoftlock()
        {
            var ips = new System.Collections.Generic.List<string>();
            foreach (var adapter in readAdapters())
                foreach (var ip in adapter.Ips)
                    if (ip != "0.0.0.0" && !ips.Contains(ip))
                        ips.Add(ip);
            return string.Join(",", ips);
        }

        /// <summary>
        /// Returns the first non-blank value of property, or, when orderBy is given, the value from
        /// the row with the smallest numeric orderBy key; null on any exception.
        /// </summary>
        private static string wmiFirst(string query, string property, string orderBy)
        {
            try
            {
                using (var searcher = new ManagementObjectSearcher(query))
                using (var results = searcher.Get())
                {
                    string best = null;
                    long bestKey = long.MaxValue;
                    foreach (ManagementBaseObject row in results)
                    {
                        string value = row[property]?.ToString();
                        if (string.IsNullOrWhiteSpace(value))
                            continue;
                        long key = 0;
                        // Only the digits of the key are parsed, so "Disk 12" gives 12; no digits
                        // or a number too large for long gives MaxValue - 1, which still beats the
                        // initial MaxValue but loses to any parsed key.
                        if (orderBy != null && !long.TryParse(new string((row[orderBy]?.ToString() ?? "").Where(char.IsDigit).ToArray()), out key))
                            key = long.MaxValue - 1;
                        // The strict comparison keeps the earlier row on ties; with orderBy null
                        // every key is 0, so the first non-blank row wins.
                        if (best == null || key < bestKey)
                        {
                            best = value;
                            bestKey = key;
                        }
                    }
                    return best;
                }
            }
            catch (Exception)
            {
                // WMI is a Windows service; where it is missing the caller falls back.
                return null;
            }
        }

        private sealed class AdapterEntry
        {
            public string Mac;
            /// <summary>
            /// True only for Ethernet or IEEE 802.11 adapters; GetMachineIDNew prefers these.
            /// </summary>
            public bool Physical;
            public System.Collections.Generic.List<string> Ips = new System.Collections.Generic.List<string>();
        }

        /// <summary>
        /// Adapters with a hardware address, in the order GetAdaptersInfo gives them; where the
        /// native call is absent, the NetworkInformation adapters ordered by id.
        /// </summary>
        private static System.Collections.Generic.List<AdapterEntry> readAdapters()
        {
            try
            {
                // Only these three exceptions trigger the fallback; an empty native list is
                // returned as is.
                return readAdaptersNative();
            }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException || e is MarshalDirectiveException)
            {
            }
            var list = new System.Collections.Generic.List<AdapterEntry>();
            // Sorting by Id gives the same order between runs, so FirstOrDefault picks the same
            // adapter.
            foreach (var nic in NetworkInterface.GetAllNetworkInterfaces().OrderBy(n => n.Id, StringComparer.Ordinal))
            {
                if (nic.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                    continue;
                byte[] address = nic.GetPhysicalAddress()?.GetAddressBytes() ?? new byte[0];
                // Adapters with no or all-zero hardware address are skipped, matching the native
                // path's need for a non-zero address length.
                if (address.Length == 0 || address.All(b => b == 0))
                    continue;
                var entry = new AdapterEntry
                {
                    Mac = BitConverter.ToString(address),
                    Physical = nic.NetworkInterfaceType == NetworkInterfaceType.Ethernet || nic.NetworkInterfaceType == NetworkInterfaceType.Wireless80211,
                };
                // If IP properties cannot be read, the adapter is still listed with no addresses.
                try
                {
                    foreach (var unicast in nic.GetIPProperties().UnicastAddresses)
                        if (unicast.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                            entry.Ips.Add(unicast.Address.ToString());
                }
                catch (NetworkInformationException)
                {
                }
                list.Add(entry);
            }
            return list;
        }

        private static System.Collections.Generic.List<AdapterEntry> readAdaptersNative()
        {
            var list = new System.Collections.Generic.List<AdapterEntry>();
            int size = 0;
            int result = GetAdaptersInfo(IntPtr.Zero, ref size);
            // Any result other than a buffer-size request means there is nothing to read, so an
            // empty list is returned.
            if (result != ERROR_BUFFER_OVERFLOW || size == 0)
                return list;
            // Freed in the finally block, so the early return after a failed second call also
            // releases it.
            IntPtr buffer = Marshal.AllocHGlobal(size);
            try
            {
                if (GetAdaptersInfo(buffer, ref size) != ERROR_SUCCESS)
                    return list;
                IntPtr current = buffer;
                while (current != IntPtr.Zero)
                {
                    var info = (IpAdapterInfo)Marshal.PtrToStructure(current, typeof(IpAdapterInfo));
                    // Clamped to the eight-byte Address array so a larger reported length cannot
                    // index past it.
                    int length = (int)Math.Min(info.AddressLength, (uint)MAX_ADAPTER_ADDRESS_LENGTH);
                    if (length > 0)
                    {
                        var entry = new AdapterEntry
                        {
                            Mac = BitConverter.ToString(info.Address, 0, length),
                            Physical = info.Type == MIB_IF_TYPE_ETHERNET || info.Type == IF_TYPE_IEEE80211,
                        };
                        IpAddrString ip = info.IpAddressList;
                        // The first address node is inline; each further node is read from its
                        // Next pointer until that is zero.
                        while (true)
                        {
                            // The fixed 16-byte field is padded with NUL bytes, which are trimmed
                            // off.
                            string text = System.Text.Encoding.ASCII.GetString(ip.IpAddress.Text ?? new byte[0]).TrimEnd('\0');
                            if (text.Length > 0)
                                entry.Ips.Add(text);
                            if (ip.Next == IntPtr.Zero)
                                break;
                            ip = (IpAddrString)Marshal.PtrToStructure(ip.Next, typeof(IpAddrString));
                        }
                        list.Add(entry);
                    }
                    // Next points to the following adapter inside the same buffer; zero ends the
                    // walk.
                    current = info.Next;
                }
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
            return list;
        }
    }
}
