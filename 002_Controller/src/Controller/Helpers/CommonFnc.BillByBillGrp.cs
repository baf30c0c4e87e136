using System.Collections.Generic;

namespace Controller.Helpers
{
    public static partial class CommonFnc
    {
        /// <summary>
        /// Whether bills are kept bill by bill for group grpCode (as MasterHelper.ifBillByBillApplicable:
        /// the party groups Sundry Creditors and Sundry Debtors), looked up within the cached group
        /// list grpCol (e.g. g_Agrps).
        /// </summary>
        public static bool IfBillByBillApplicableInGrpcol(long grpCode, List<string> grpCol) =>
            IfChildInGrpCol(MasterHelper.GRP_SUNDRY_CREDITORS, grpCode, grpCol) ||
            IfChildInGrpCol(MasterHelper.GRP_SUNDRY_DEBTORS, grpCode, grpCol);
    }
}
