using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The BrokerMastDTO members the program reads and sets.
    /// </summary>
    public partial class BrokerMastDTO
    {
        public AddressDTO Address { get { return address; } set { address = value; } }
        public string Alias { get; set; }
        public ApprovalDetailsDTO ApprovalDetails { get; set; }
        public string BrokerCrAccName { get; set; }
        public double Brokerage { get; set; }
        public bool BrokerageConfigured { get; set; }
        public int BrokerageMode { get; set; }
        public bool FreezeBrokerage { get; set; }
        public bool MasterBlocked { get; set; }
        public bool MasterDeactive { get; set; }
        public string Name { get; set; }
        public string PrintName { get; set; }
        public int PurcBrokerageDebitAccFrom { get; set; }
        public string PurcBrokerageDebitAccName { get; set; }
        public int SalesBrokerageDebitAccFrom { get; set; }
        public string SalesBrokerageDebitAccName { get; set; }
        public int tmpCode { get; set; }
    }
}
