public partial class StackInterpreter {
    private void ExecuteNand() {
        // Top value is discarded unused.
        valueStack.Pop();
        StackInterpreter.StackValue secondValue = valueStack.Pop();
        int invertedFirst = ~valueStack.Pop().ToInt32();
        int invertedSecond = ~secondValue.ToInt32();
        // By De Morgan, ~a | ~b equals ~(a & b), giving NAND.
        valueStack.Push(new StackInterpreter.Int32Value(invertedFirst | invertedSecond));
    }
}
