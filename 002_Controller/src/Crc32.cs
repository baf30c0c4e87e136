/*
 * Computes a 32-bit table-driven CRC over unmanaged memory; the static constructor fills the
 * 256-entry table before first use.
 */
using System;

public static class Crc32
{
	private static uint[] Table;

	public unsafe static uint Compute(IntPtr data, uint length)
	{
		// Because the CRC starts at zero, a length of 0 returns ~0u, with all bits set.
		uint crc = 0u;
		byte* ptr = (byte*)(void*)data;
		for (int i = 0; i < (long)(ulong)length; i++)
		{
			crc = Table[(byte)(ptr[i] ^ crc)] ^ (crc >> 8);
		}
		return ~crc;
	}

	static Crc32()
	{
		Table = new uint[256];
		for (int i = 0; i < Table.Length; i++)
		{
			uint value = (uint)i;
			for (int bit = 0; bit < 8; bit++)
			{
				if ((value & 1u) == 1u)
				{
					value = (value >> 1) ^ 3988292384u;
				}
				else
				{
					value >>= 1;
				}
			}
			Table[i] = value;
		}
	}
}
