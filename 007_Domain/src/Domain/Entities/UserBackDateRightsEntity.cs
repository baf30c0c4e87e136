namespace Domain.Entities
{
    /// <summary>
    /// Lists which users may enter back-dated transactions.
    /// </summary>
    public class UserBackDateRightsEntity
    {
        private int RECRUITID;
        private int LOGINID;
        private int YYYY;
        private int SLIPNO;
        private bool ISHOLIDAY;
        private int OTHERBRANCHID;
        /// <summary>
        /// Besides the holiday flag, this bool sets whether the fixed time can be bypassed.
        /// </summary>
        private bool BYPASSFIXEDTIME;
        private int RECRUIT_YYYY;
        private int RECRUITSLIPNO;

        /// <summary>The user these rules belong to (the login id).</summary>
        public int UserId { get => LOGINID; set => LOGINID = value; }

        public int vchtype { get; set; }
        public int vchSeriesCode { get; set; }
        /// <summary>The series' name, not stored: the repository reads it from the series code.</summary>
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public string vchSeriesName { get; set; }
        public bool allowBackDateEntry { get; set; }
        public int maxBackDateDays { get; set; }
        public bool checkWithSystemDate { get; set; }
        public int financialYear { get; set; }
    }
}
