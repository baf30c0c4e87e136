/*
 * Reads a 16-bit index from the reader, fetches that operand from the writer, and pushes its load
 * form.
 */
using Heimdall;
public partial class BytecodeEmitter {
private void EmitLoadedValue2() {
BytecodeEmitter.Operand value;
byte step;
short index = reader.ReadInt16Tracked();
step = 110;
// The do-while body, and so the fetch, runs at least once; step only decides repeats.
do {
value = writer.Fetch(index);
step = (byte)(1051864999 / step * (104245656 & step));
} while ((-960640352 + step << 21) % ~(-2012303864 * step * (step >> 9) + step / -893948881) != 0);
writer.Push(value.CopyForLoad());
}
}
