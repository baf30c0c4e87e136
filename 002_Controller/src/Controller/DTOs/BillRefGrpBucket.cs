/*
 * Holds one bucket for a bill reference group: a long reference, a bucket name, the double value
 * still remaining and an int flag.
 */
namespace Controller.DTOs
{
    public partial class BillRefGrpBucket
    {
        private long _Ref;
        private string _Bucket;
        private double _ValueRemaining;
        private int _Flag;
    }
}
