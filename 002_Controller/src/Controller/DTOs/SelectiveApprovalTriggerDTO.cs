/*
 * Carries one selective-approval trigger row as public fields, not properties. It has no
 * behaviour, so every member holds its type default until assigned.
 */
namespace Controller.DTOs
{
    public class SelectiveApprovalTriggerDTO
    {
        public int Type;
        public int SrNo;
        public int MasterVchType;
        public int RangeType;
        public long RangeCode;
        /// <summary>
        /// Each numbered block repeats one shape: a bool flag, an int condition, a long, an int
        /// operator, a double value and an int balance type. The Sub fields repeat that same shape.
        /// </summary>
        public bool DefineCon1;
        public int Condition1;
        public long Having1;
        public int Operator1;
        public double Value1;
        public int BalType1;
        public bool DefineSubCon1;
        public int SubCondition1;
        public long SubHaving1;
        public int SubOperator1;
        public double SubValue1;
        public int SubBalType1;
        public int ItemGenOrCon1;
        public bool DefineCon2;
        public int Condition2;
        public long Having2;
        public int Operator2;
        public double Value2;
        public int BalType2;
        public bool DefineSubCon2;
        public int SubCondition2;
        public long SubHaving2;
        public int SubOperator2;
        public double SubValue2;
        public int SubBalType2;
        public int ItemGenOrCon2;
        public bool JoinApplied;
        public int JoinType;
    }
}
