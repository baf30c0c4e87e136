/*
 * Value type identifying a branch and a series each by code and name, plus a vch type.
 */
namespace Controller.Services
{
    public struct VoucherRightGap
    {
        public int BranchCode;

        public string BranchName;

        public int VchType;

        public long SeriesCode;

        public string SeriesName;
    }
}
