public partial class ValueEmitter
{
	/// <summary>
	/// Reads one short and appends it, boxed, to the channel.
	/// </summary>
	private void PushShortValues()
	{
		short a = this.valueSource.ReadInt16Scanned();
		ushort b = 0;
		// Since b | 0 equals b, the body runs once.
		do
		{
			this.channel.Append(new ValueEmitter.ShortBox(a));
		}
		while (b > (b | 0));
	}
}
