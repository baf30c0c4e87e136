/// <summary>
/// Decodes adaptive binary symbols: splits Range by an 11-bit probability of 0, adapts that
/// probability, and reads a new byte whenever Range falls below 2^24.
/// </summary>
internal struct BitDecoder
{
	private uint Probability;

	public uint Decode(RangeDecoder rangeDecoder)
	{
		uint bound = (rangeDecoder.Range >> 11) * Probability;
		if (rangeDecoder.Code < bound)
		{
			rangeDecoder.Range = bound;
			Probability += (2048 - Probability) >> 5;
			if (rangeDecoder.Range < 16777216)
			{
				rangeDecoder.Code = (rangeDecoder.Code << 8) | (byte)rangeDecoder.Stream.ReadByte();
				rangeDecoder.Range <<= 8;
			}
			return 0u;
		}
		rangeDecoder.Range -= bound;
		rangeDecoder.Code -= bound;
		Probability -= Probability >> 5;
		if (rangeDecoder.Range < 16777216)
		{
			rangeDecoder.Code = (rangeDecoder.Code << 8) | (byte)rangeDecoder.Stream.ReadByte();
			rangeDecoder.Range <<= 8;
		}
		return 1u;
	}

	public void Init()
	{
		// 1024 out of 2048 means 0 and 1 start out equally likely; a decoded 0 then raises the
		// probability to 1056.
		Probability = 1024u;
	}
}
