using System;

namespace Controller.DTOs
{
    /// <summary>The members of a bank reconciliation send row that the bulk voucher sync reads and queues.</summary>
    public partial class BankRecoSendRowDTO
    {
        public int BalID { get => _BalID; set => _BalID = value; }
        public short BalYear { get => _BalYear; set => _BalYear = value; }
        public short BalPer { get => _BalPer; set => _BalPer = value; }
        public short BalType { get => _BalType; set => _BalType = value; }
        public short BalContract { get => _BalContract; set => _BalContract = value; }
        public int BalBillNo { get => _BalBillNo; set => _BalBillNo = value; }
        public DateTime? BalDate { get => _BalDate; set => _BalDate = value; }
        public string BalRef { get => _BalRef; set => _BalRef = value; }
        public DateTime? BalPaidInDate { get => _BalPaidInDate; set => _BalPaidInDate = value; }
        public short BaPaidStatus { get => _BaPaidStatus; set => _BaPaidStatus = value; }
        public bool BalSelected { get => _BalSelected; set => _BalSelected = value; }
        public string BalSelectRef { get => _BalSelectRef; set => _BalSelectRef = value; }
        public string DDError { get => _DDError; set => _DDError = value; }
    }
}
