using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The mobile app user record (FrmMobileUser): sign-in, master ranges and selections, per-voucher-type
    /// series, cancel rights and the default sale/purchase types and warehouse.
    /// </summary>
    public partial class CloudSyncUserDTO
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public string SignatureImageLink { get; set; }
        public int Rectype { get; set; }
        public int AccRange { get; set; }
        public int ItemRange { get; set; }
        public int BrokerRange { get; set; }
        public List<long> SelectedAccCol { get; set; }
        public List<long> SelectedItemCol { get; set; }
        public List<long> SelectedBrokerCol { get; set; }
        public bool EnableRights { get; set; }
        public bool ApprovalRights { get; set; }
        public bool MasterCreationRights { get; set; }
        public bool EWayAndEInvRights { get; set; }
        public long LocalSTCode { get; set; }
        public long CentralSTCode { get; set; }
        public long LocalPTCode { get; set; }
        public long CentralPTCode { get; set; }
        public long MCCode { get; set; }
        public bool EnableSaleVchSeries { get; set; }
        public long SaleVchSeriesCode { get; set; }
        public bool CancelSale { get; set; }
        public bool EnableSRVchSeries { get; set; }
        public long SRVchSeriesCode { get; set; }
        public bool CancelSR { get; set; }
        public bool EnableSQVchSeries { get; set; }
        public long SQVchSeriesCode { get; set; }
        public bool CancelSQ { get; set; }
        public bool EnableSOVchSeries { get; set; }
        public long SOVchSeriesCode { get; set; }
        public bool CancelSO { get; set; }
        public bool EnableReceiptVchSeries { get; set; }
        public long ReceiptVchSeriesCode { get; set; }
        public bool CancelReceipt { get; set; }
        public bool EnablePurcVchSeries { get; set; }
        public long PurcVchSeriesCode { get; set; }
        public bool CancelPurc { get; set; }
        public bool EnablePaymentVchSeries { get; set; }
        public long PaymentVchSeriesCode { get; set; }
        public bool CancelPayment { get; set; }
        public bool EnablePRVchSeries { get; set; }
        public long PRVchSeriesCode { get; set; }
        public bool CancelPR { get; set; }
    }
}
