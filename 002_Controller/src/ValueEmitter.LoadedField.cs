public partial class ValueEmitter {
    private void EmitLoadedField() {
        ValueEmitter.Handle handle;
        short index = valueSource.ReadInt16();
        handle = channel.GetAt(index);
        // Pushes a clone so later changes don't alter the stored slot value.
        channel.Append(handle.Clone());
    }
}
