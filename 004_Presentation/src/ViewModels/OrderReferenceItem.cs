/*
 * Represents one reference line against an order: five properties notify bound views when set, and
 * a group of plain properties carries voucher codes and prices alongside them.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Presentation.ViewModels;

namespace Presentation.ViewModels
{
    public class OrderReferenceItem : System.ComponentModel.INotifyPropertyChanged
    {
        private int _srNo;
        private string _refNo = string.Empty;
        private double _qty;
        private double _altQty;
        private DateTime _dueDate;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the given name, which defaults to the calling member. The
        /// null-conditional call makes it a no-op when nothing has subscribed.
        /// </summary>
        protected void onPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        public int SrNo
        {
            get => _srNo;
            // Each of these setters raises the event on every assignment, even when the new value
            // equals the old one.
            set { _srNo = value; onPropertyChanged(nameof(SrNo)); }
        }

        public string RefNo
        {
            get => _refNo;
            set { _refNo = value; onPropertyChanged(nameof(RefNo)); }
        }

        public double Qty
        {
            get => _qty;
            set { _qty = value; onPropertyChanged(nameof(Qty)); }
        }

        public double AltQty
        {
            get => _altQty;
            set { _altQty = value; onPropertyChanged(nameof(AltQty)); }
        }

        public DateTime DueDate
        {
            get => _dueDate;
            set { _dueDate = value; onPropertyChanged(nameof(DueDate)); }
        }

        /// <summary>
        /// From here on the properties are auto-implemented and raise no change notification, so a
        /// view bound to them does not refresh when they are assigned.
        /// </summary>
        public int Method { get; set; }
        public long VchCode { get; set; }
        public int VchType { get; set; }
        public long tmpRefCode { get; set; }
        public long tmpMCCode { get; set; }
        public double MainTranPrice { get; set; }
        public double AltTranPrice { get; set; }
        public double NewRefPrice { get; set; }
        public double NewRefAmount { get; set; }
        public int ItemSrNo { get; set; }
        public DateTime Date { get; set; }
    }
}
