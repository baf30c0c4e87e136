/*
 * Carries approval settings as part of a partial class: seven string-typed flags for approve,
 * authorize, approved, authorized and auto-print states, plus three double totals for edit,
 * authorisation and print approvals.
 */
namespace Controller.DTOs
{
    public partial class ApprovalDetailsDTO
    {
        public string Approve { get; set; }
        public string AuthorizeInv { get; set; }
        public string AuthorizeAcc { get; set; }
        public string Approved { get; set; }
        public string AuthorizedInv { get; set; }
        public string AuthorizedAcc { get; set; }
        public string AutoPrint { get; set; }
        public double TotalApprovalsForEdit { get; set; }
        public double TotalApprovalsForAuth { get; set; }
        public double TotalApprovalsForPrint { get; set; }
    }
}
