/*
 * Describes one batch as private fields: int type and delete type, a short contract, a date and
 * quantity, net and gross amounts due, paid and totalled as doubles, several bools and int status
 * codes, and a double limit.
 */
using System;

namespace Controller.DTOs
{
    public partial class BatchDetails
    {
        private int _Type;
        private int _DeleteType;        
        private short _Contract;
        /// <summary>
        /// DateTime is a value type, so an unset batch date is DateTime.MinValue rather than null.
        /// </summary>
        private DateTime _BatchDate;
        private int _Qty;
        private double _NetValueDue;
        private double _GrossValueDue;
        private double _NetValuePaid;        
        private double _GrossValuePaid;
        private double _NetTotalDue;
        private double _GrossTotalDue;
        private bool _NoGroup;
        private string _FullDetail;
        private bool _RemitSwitch;
        private int _MatchingError;
        private int _MatchRef;
        private int _Billed;
        private int _IsVisible;
        /// <summary>
        /// Gross and net each have their own bool for a manual change, so one can be marked changed
        /// while the other stays false.
        /// </summary>
        private bool _GrossManuallyChanged;
        private bool _NetManiallyChanged;
        private bool _topUp;
        private double _DatabaseMaximumLength;
    }
}
