/*
 * Back-date rights for one entity type in a company: whether back-dated entries are allowed and
 * for how many days, bill-date editing with remarks, the LastFY edit values for vouchers and
 * masters, and a group id.
 */
namespace Controller.Authorization.UserDTOs
{
    public partial class UserBackDateDTO
    {
        public int CompCode { get; set; }
        public int EntityTypeCode { get; set; }

        public string EntityTypeName { get; set; }

        public int DownloadValue { get; set; }

        public string DownloadName { get; set; }

        public bool IsBackDateAllowed { get; set; }

        public int NumberOfDays { get; set; }

        public bool IsEditBillDate { get; set; }

        public string BillDateRemarks { get; set; }

        public int VchEditAllowedLastFY { get; set; }

        public int MastEditAllowedLastFY { get; set; }

        public int EntityGrpId { get; set; }
    }
}
