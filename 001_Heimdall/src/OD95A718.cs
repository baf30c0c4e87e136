public partial class OD95A718 {
    private void ExecuteNand() {
        // Top value is discarded unused.
        KA26D994.PD29141B();
        OD95A718.G80B888A secondValue = KA26D994.PD29141B();
        int invertedFirst = ~KA26D994.PD29141B().P93319A6();
        int invertedSecond = ~secondValue.P93319A6();
        // By De Morgan, ~a | ~b equals ~(a & b), giving NAND.
        KA26D994.L996C304(new OD95A718.O4265C12(invertedFirst | invertedSecond));
    }
}
