/*
 * General rights for one user: an enabled flag, user name, title and remarks. Many switches are
 * grouped by prefix, covering IMEI and device login, bar-code login, branch transfer, master
 * update rules, two-step verification, narration limits and back days. The class also carries
 * numbered options, a SQL query mode and a VC group.
 */
using Domain.Enums;

namespace Controller.Authorization.UserDTOs
{

    public partial class UserGeneralPermissionsDTO
    {
        public bool IsEnabled { get; set; }

        public string UserName { get; set; }

        public int Byte_EncoderKey { get; set; }

        public string Masters_Title { get; set; }

        public string Masters_Remarks { get; set; }

        public bool Is_AllTableRights { get; set; }

        public bool Is_SecRight { get; set; }

        public bool Is_IMEINo { get; set; }

        /// <summary>
        /// The IMEI flag travels with Is_IMEIChangeable, just as the bar-login flag travels with
        /// BarCode and Is_BarChangeable.
        /// </summary>
        public bool Is_IMEIChangeable { get; set; }

        public bool Is_BrTransferable { get; set; }

        public bool Is_DevLogin { get; set; }

        public string BMCode { get; set; }

        public bool Is_BarLogin { get; set; }

        public string BarCode { get; set; }

        public bool Is_BarChangeable { get; set; }

        /// <summary>
        /// Mast_Dated_Vouchers_Mode and Mast_Update_Condition are free strings that sit beside the
        /// master-update flags.
        /// </summary>
        public string Mast_Dated_Vouchers_Mode { get; set; }

        public bool Is_MastUpdAllow { get; set; }

        public bool Is_MATranUpdAllow { get; set; }

        public string Mast_Update_Condition { get; set; }

        public bool Is_ActFinlYr { get; set; }

        public bool Is_PRDPActive { get; set; }

        public bool Is_PRDPAddress { get; set; }

        public string WindAuth_Key { get; set; }

        public bool IsSuperAdmin { get; set; }

        public bool Is_TwoStepVerf { get; set; }

        public bool OTP_NoNeed { get; set; }

        public bool Is_LimitNarration { get; set; }

        public bool Is_AllowBack_InDays { get; set; }

        /// <summary>
        /// Nineteen numbered option flags, whose meanings are not defined in this class.
        /// </summary>
        public bool Is_Option1 { get; set; }
        public bool Is_Option2 { get; set; }
        public bool Is_Option3 { get; set; }
        public bool Is_Option4 { get; set; }
        public bool Is_Option5 { get; set; }
        public bool Is_Option6 { get; set; }
        public bool Is_Option7 { get; set; }
        public bool Is_Option8 { get; set; }
        public bool Is_Option9 { get; set; }
        public bool Is_Option10 { get; set; }
        public bool Is_Option11 { get; set; }
        public bool Is_Option12 { get; set; }
        public bool Is_Option13 { get; set; }
        public bool Is_Option14 { get; set; }
        public bool Is_Option15 { get; set; }
        public bool Is_Option16 { get; set; }
        public bool Is_Option17 { get; set; }
        public bool Is_Option18 { get; set; }
        public bool Is_Option19 { get; set; }

        /// <summary>
        /// SqlQueryMode is an enum value from Domain.Enums, not a flag.
        /// </summary>
        public SqlQueryMode SqlQueryMode { get; set; }
        public bool Is_DebtorMast { get; set; }
        public bool Is_ChrgnMast { get; set; }
        public bool IsReqVpPRPORetail { get; set; }

        /// <summary>
        /// The VC fields form one group: an on switch, a title, a field name, a value and a
        /// caption, plus two flags about requiring it.
        /// </summary>
        public bool Is_VC { get; set; }

        public string VC_Title { get; set; }

        public string VCFldName { get; set; }
        public bool Is_ReqWithVC { get; set; }

        public string VC_Value { get; set; }

        public bool Is_VCRequired { get; set; }

        public string VC_Caption { get; set; }

    }
}
