/// <summary>
/// Holds shared LZMA helpers: State steps Index through 0–11, with UpdateChar always leaving it
/// below 7, and GetLenToPosState maps lengths 2–5 to 0–3 and anything longer to 3.
/// </summary>
internal abstract class LzmaBase
{
	protected LzmaBase()
	{
	}

	public static uint GetLenToPosState(uint len)
	{
		// A len below 2 wraps around as a uint, so it also yields 3.
		len -= 2u;
		if (len < 4)
		{
			return len;
		}
		return 3u;
	}

	public struct State
	{
		public uint Index;

		public void UpdateMatch()
		{
			Index = (uint)((Index < 7) ? 7 : 10);
		}

		public bool IsCharState()
		{
			return Index < 7;
		}

		public void UpdateChar()
		{
			if (Index < 4)
			{
				Index = 0u;
			}
			else if (Index < 10)
			{
				Index -= 3u;
			}
			else
			{
				Index -= 6u;
			}
		}

		public void UpdateRep()
		{
			Index = (uint)((Index < 7) ? 8 : 11);
		}

		public void UpdateShortRep()
		{
			Index = (uint)((Index < 7) ? 9 : 11);
		}

		public void Init()
		{
			Index = 0u;
		}
	}
}
