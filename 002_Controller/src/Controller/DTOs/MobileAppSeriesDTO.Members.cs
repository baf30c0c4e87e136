using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The MobileAppSeriesDTO members the program reads and sets.
    /// </summary>
    public partial class MobileAppSeriesDTO
    {
        public int CentralPTCode { get; set; }
        public int CentralSTCode { get; set; }
        public int LocalPTCode { get; set; }
        public int LocalSTCode { get; set; }
        public int MCCode { get; set; }
        public int PRVchSeriesCode { get; set; }
        public int PaymentVchSeriesCode { get; set; }
        public int PurcVchSeriesCode { get; set; }
        public int ReceiptVchSeriesCode { get; set; }
        public int SOVchSeriesCode { get; set; }
        public int SQVchSeriesCode { get; set; }
        public int SRVchSeriesCode { get; set; }
        public int SaleVchSeriesCode { get; set; }
    }
}
