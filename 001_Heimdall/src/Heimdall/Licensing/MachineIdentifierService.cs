using System;
using System.Management;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace Heimdall.Licensing
{
    /// <summary>
    /// Declares the native adapter-list call and the struct layouts it fills to read network
    /// adapter details.
    /// </summary>
    public class MachineIdentifierService
    {
        private const int MAX_ADAPTER_NAME_LENGTH = 256;

        private const int MAX_ADAPTER_DESCRIPTION_LENGTH = 128;

        private const int MAX_ADAPTER_ADDRESS_LENGTH = 8;

        private const int ERROR_SUCCESS = 0;

        /// <summary>
        /// pOutputLen passes the buffer size in and the required size out; the call returns
        /// ERROR_SUCCESS (0) on success.
        /// </summary>
        [DllImport("iphlpapi.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern int GetAdaptersInfo(IntPtr pAdapterInfo, ref int pOutputLen);

        private struct IpAddressString
        {

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] Text;
        }

        /// <summary>
        /// Field order and sizes must match the native adapter record byte for byte, or every later
        /// field is read at the wrong offset.
        /// </summary>
        private struct IpAdapterInfo
        {

            /// <summary>
            /// Next points to the following adapter record; zero ends the list.
            /// </summary>
            public IntPtr Next;
            public uint ComboIndex;

            /// <summary>
            /// Inline buffers: 256 + 4 = 260 bytes for the name, 128 + 4 = 132 for the description.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_ADAPTER_NAME_LENGTH + 4)]
            public byte[] AdapterName;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_ADAPTER_DESCRIPTION_LENGTH + 4)]
            public byte[] Description;
            /// <summary>
            /// Only the first AddressLength bytes of Address hold the hardware address, at most 8.
            /// </summary>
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

        private struct IpAddrString
        {

            public IntPtr Next;
            public IpAddressString IpAddress;
            public IpMaskString IpMask;
            public uint Context;
        }
    }
}
