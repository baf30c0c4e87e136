/*
 * Mirrors the on-disk structures of the Windows Portable Executable format, so raw image bytes can
 * be read as typed values. In the format, DosHeader.NewHeaderOffset points to NtHeaders, which is
 * the signature followed by FileHeader. Next comes an OptionalHeader32 or OptionalHeader64, chosen
 * by the Magic at its start, and then the section table. DataDirectory entries and ExportDirectory
 * fields hold relative virtual addresses, which SectionHeader entries map to file offsets. Field
 * order and the absence of padding keep each struct's size equal to the format's, so marshaling
 * from a byte buffer lines up field by field.
 */
using System.Runtime.InteropServices;

namespace CrossCutting.Firma
{
    internal static class PeHeaders
    {
        /// <summary>
        /// This is the PE32 form, 224 bytes: 96 bytes of fixed fields plus 16 eight-byte
        /// DataDirectory entries. In the format its Magic is 0x10B.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct OptionalHeader32
        {
            public ushort Magic;
            public byte MajorLinkerVersion;
            public byte MinorLinkerVersion;
            public uint SizeOfCode;
            public uint SizeOfInitializedData;
            public uint SizeOfUninitializedData;
            public uint AddressOfEntryPoint;
            public uint BaseOfCode;
            /// <summary>
            /// BaseOfData exists only in PE32. Its 4 bytes become the upper half of ImageBase in
            /// the 64-bit form.
            /// </summary>
            public uint BaseOfData;
            /// <summary>
            /// ImageBase is the preferred load address. A relative virtual address plus the actual
            /// base gives the in-memory address.
            /// </summary>
            public uint ImageBase;
            public uint SectionAlignment;
            public uint FileAlignment;
            public ushort MajorOperatingSystemVersion;
            public ushort MinorOperatingSystemVersion;
            public ushort MajorImageVersion;
            public ushort MinorImageVersion;
            public ushort MajorSubsystemVersion;
            public ushort MinorSubsystemVersion;
            public uint Win32VersionValue;
            public uint SizeOfImage;
            public uint SizeOfHeaders;
            public uint CheckSum;
            public ushort Subsystem;
            public ushort DllCharacteristics;
            public uint SizeOfStackReserve;
            public uint SizeOfStackCommit;
            public uint SizeOfHeapReserve;
            public uint SizeOfHeapCommit;
            public uint LoaderFlags;
            /// <summary>
            /// NumberOfRvaAndSizes says how many directory entries are valid. The struct always
            /// declares 16, so entries beyond that count carry no meaning for the image.
            /// </summary>
            public uint NumberOfRvaAndSizes;
            public DataDirectory ExportTable;
            public DataDirectory ImportTable;
            public DataDirectory ResourceTable;
            public DataDirectory ExceptionTable;
            /// <summary>
            /// Unlike the other directories, the certificate table's VirtualAddress is a file
            /// offset, not a relative virtual address.
            /// </summary>
            public DataDirectory CertificateTable;
            public DataDirectory BaseRelocationTable;
            public DataDirectory Debug;
            public DataDirectory Architecture;
            public DataDirectory GlobalPointer;
            public DataDirectory TlsTable;
            public DataDirectory LoadConfigTable;
            public DataDirectory BoundImport;
            public DataDirectory ImportAddressTable;
            public DataDirectory DelayImportDescriptor;
            /// <summary>
            /// ClrRuntimeHeader is non-zero only for managed images. It locates the CLI header.
            /// </summary>
            public DataDirectory ClrRuntimeHeader;
            public DataDirectory Reserved;
        }

        /// <summary>
        /// DosHeader is 64 bytes, made of 30 ushort fields followed by one uint.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DosHeader
        {
            /// <summary>
            /// Magic holds "MZ", read little-endian as 0x5A4D.
            /// </summary>
            public ushort Magic;
            public ushort BytesOnLastPage;
            public ushort PagesInFile;
            public ushort Relocations;
            public ushort SizeOfHeaderInParagraphs;
            public ushort MinExtraParagraphs;
            public ushort MaxExtraParagraphs;
            public ushort InitialSs;
            public ushort InitialSp;
            public ushort Checksum;
            public ushort InitialIp;
            public ushort InitialCs;
            public ushort RelocationTableAddress;
            public ushort OverlayNumber;
            public ushort Reserved0;
            public ushort Reserved1;
            public ushort Reserved2;
            public ushort Reserved3;
            public ushort OemId;
            public ushort OemInfo;
            public ushort SecondReserved0;
            public ushort SecondReserved1;
            public ushort SecondReserved2;
            public ushort SecondReserved3;
            public ushort SecondReserved4;
            public ushort SecondReserved5;
            public ushort SecondReserved6;
            public ushort SecondReserved7;
            public ushort SecondReserved8;
            public ushort SecondReserved9;
            /// <summary>
            /// NewHeaderOffset is the file offset of NtHeaders. For example, 0x80 means the PE
            /// signature starts at byte 128.
            /// </summary>
            public uint NewHeaderOffset;
        }

        /// <summary>
        /// This is the PE32+ form, 240 bytes, with Magic 0x20B in the format. It has no BaseOfData,
        /// so ImageBase follows BaseOfCode at offset 24 in both forms.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct OptionalHeader64
        {
            public ushort Magic;
            public byte MajorLinkerVersion;
            public byte MinorLinkerVersion;
            public uint SizeOfCode;
            public uint SizeOfInitializedData;
            public uint SizeOfUninitializedData;
            public uint AddressOfEntryPoint;
            public uint BaseOfCode;
            public ulong ImageBase;
            public uint SectionAlignment;
            public uint FileAlignment;
            public ushort MajorOperatingSystemVersion;
            public ushort MinorOperatingSystemVersion;
            public ushort MajorImageVersion;
            public ushort MinorImageVersion;
            public ushort MajorSubsystemVersion;
            public ushort MinorSubsystemVersion;
            public uint Win32VersionValue;
            public uint SizeOfImage;
            public uint SizeOfHeaders;
            public uint CheckSum;
            public ushort Subsystem;
            public ushort DllCharacteristics;
            /// <summary>
            /// The four stack and heap sizes widen to ulong, adding 16 bytes. Together with
            /// ImageBase absorbing BaseOfData's 4 bytes, this accounts for 240 bytes versus 224.
            /// </summary>
            public ulong SizeOfStackReserve;
            public ulong SizeOfStackCommit;
            public ulong SizeOfHeapReserve;
            public ulong SizeOfHeapCommit;
            public uint LoaderFlags;
            public uint NumberOfRvaAndSizes;
            public DataDirectory ExportTable;
            public DataDirectory ImportTable;
            public DataDirectory ResourceTable;
            public DataDirectory ExceptionTable;
            public DataDirectory CertificateTable;
            public DataDirectory BaseRelocationTable;
            public DataDirectory Debug;
            public DataDirectory Architecture;
            public DataDirectory GlobalPointer;
            public DataDirectory TlsTable;
            public DataDirectory LoadConfigTable;
            public DataDirectory BoundImport;
            public DataDirectory ImportAddressTable;
            public DataDirectory DelayImportDescriptor;
            public DataDirectory ClrRuntimeHeader;
            public DataDirectory Reserved;
        }

        /// <summary>
        /// Each entry is 8 bytes. A directory that is not present has both fields zero.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DataDirectory
        {
            /// <summary>
            /// Mapping an address to a file offset uses the containing section. For example, 0x2050
            /// in a section with VirtualAddress 0x2000 and PointerToRawData 0x400 lies at file
            /// offset 0x450.
            /// </summary>
            public uint VirtualAddress;
            public uint Size;
        }

        /// <summary>
        /// NtHeaders is 24 bytes and excludes the optional header because that header's size
        /// varies. The section table starts at NewHeaderOffset + 24 + SizeOfOptionalHeader, for
        /// example 128 + 24 + 224 = 376.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct NtHeaders
        {
            /// <summary>
            /// Signature holds "PE" followed by two zero bytes, read as 0x00004550.
            /// </summary>
            public uint Signature;
            public FileHeader FileHeader;
        }

        /// <summary>
        /// ExportDirectory has no explicit Pack, but its ushort pair ends on a 4-byte boundary, so
        /// default sequential layout still gives 40 bytes with no padding.
        /// </summary>
        public struct ExportDirectory
        {
            public uint Characteristics;
            public uint TimeDateStamp;
            public ushort MajorVersion;
            public ushort MinorVersion;
            public uint Name;
            /// <summary>
            /// Base biases ordinals. An exported ordinal equals Base plus an index into the
            /// AddressOfFunctions array.
            /// </summary>
            public uint Base;
            public uint NumberOfFunctions;
            /// <summary>
            /// NumberOfNames can be smaller than NumberOfFunctions, because functions may be
            /// exported by ordinal only.
            /// </summary>
            public uint NumberOfNames;
            public uint AddressOfFunctions;
            public uint AddressOfNames;
            /// <summary>
            /// AddressOfNameOrdinals is a ushort array parallel to AddressOfNames. If name 3 has
            /// entry 5, its code is at AddressOfFunctions[5] and its ordinal is Base + 5.
            /// </summary>
            public uint AddressOfNameOrdinals;
        }

        /// <summary>
        /// SectionHeader is 40 bytes. The long at offset 0 keeps default layout free of padding.
        /// </summary>
        public struct SectionHeader
        {
            /// <summary>
            /// Name is 8 raw bytes read as a long. A name that fills all 8 bytes has no terminating
            /// zero.
            /// </summary>
            public long Name;
            /// <summary>
            /// When VirtualSize exceeds SizeOfRawData, the loader zero-fills the rest of the
            /// section in memory.
            /// </summary>
            public uint VirtualSize;
            public uint VirtualAddress;
            public uint SizeOfRawData;
            public uint PointerToRawData;
            public uint PointerToRelocations;
            public uint PointerToLinenumbers;
            public ushort NumberOfRelocations;
            public ushort NumberOfLinenumbers;
            public uint Characteristics;
        }

        /// <summary>
        /// FileHeader is 20 bytes and follows the signature directly.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct FileHeader
        {
            public ushort Machine;
            /// <summary>
            /// NumberOfSections is the count of SectionHeader entries that follow the optional
            /// header.
            /// </summary>
            public ushort NumberOfSections;
            public uint TimeDateStamp;
            public uint PointerToSymbolTable;
            public uint NumberOfSymbols;
            /// <summary>
            /// SizeOfOptionalHeader gives the byte length to skip to reach the section table. Its
            /// value is 224 for PE32 and 240 for PE32+ when all 16 directories are present.
            /// </summary>
            public ushort SizeOfOptionalHeader;
            public ushort Characteristics;
        }
    }
}
