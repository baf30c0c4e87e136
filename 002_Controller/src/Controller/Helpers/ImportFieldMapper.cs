/*
 * Names index positions within several small groups, each numbered from 0 or 1.
 */
namespace Controller.Helpers
{
    public static partial class ImportFieldMapper
    {
        /// <summary>
        /// Values repeat across groups, e.g. F_MAX_SRNO, BTCH_DET1_PHASE1 and F_ORD_DT are all 1,
        /// so a constant only means something within its own group.
        /// </summary>
        private const int F_MIN_SRNO = 0;

        private const int F_MAX_SRNO = 1;

        private const int F_IS_USD_BTCH = 2;

        private const int BTCH_DET1_PHASE1 = 1;

        private const int BTCH_DET2_PHASE1 = 2;

        private const int BTCH_NO_PHASE1 = 0;

        private const int BTCH_ORD_NO_PHASE1 = 1;

        private const int BTCH_ORD_DT_PHASE1 = 2;

        private const int BTCH_CO_ORD_NO_PHASE1 = 3;

        private const int F_NO_PHASE1 = 0;

        private const int F_QUOT_NO_PHASE1 = 1;

        private const int F_QUOT_DT_PHASE1 = 2;

        private const int F_LCK_PRC_PHASE1 = 3;

        private const int F_ORD_NO = 0;

        private const int F_ORD_DT = 1;

        private const int F_DLVRY_DT = 2;
    }
}
