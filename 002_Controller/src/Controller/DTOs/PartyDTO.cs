/*
 * Holds contact and account details for one party, with a long ledger id and mostly string fields.
 * It declares the PropertyChanged event that INotifyPropertyChanged requires. Its properties are
 * auto-implemented and contain no code of their own.
 */
using System.ComponentModel;

namespace Controller.DTOs
{
    /// <summary>
    /// DTO for party contact details.
    /// </summary>
    public class PartyDTO : INotifyPropertyChanged
    {
        public bool IsSelectable { get; set; }
        public long LedAcId { get; set; }
        public string Party { get; set; }
        public string PID { get; set; }
        public string PartyTyp { get; set; }
        public string City { get; set; }
        public string Phone1 { get; set; }
        public string BillingName { get; set; }
        public string GSTNumber { get; set; }
        public string TransporterName { get; set; }
        public string ContactPerson { get; set; }
        /// <summary>
        /// AgingDays and LimitInDays are doubles, so fractional day counts are kept.
        /// </summary>
        public double AgingDays { get; set; }
        public string Place { get; set; }
        public double LimitInDays { get; set; }
        public string PartiePanNo { get; set; }
        public string MobileNo { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
