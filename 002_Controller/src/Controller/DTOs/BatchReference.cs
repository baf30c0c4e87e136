/*
 * Describes one reference in a batch as private fields: an int id and string reference, input,
 * open and last dates, double amounts for amount, match, allocation, VAT due and VAT reclaim due,
 * paid, remaining and allocated, a match count, a mode string, a short type, several long links
 * and a list of child references.
 */
using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    public partial class BatchReference
    {
        private int _ID;
        private string _Ref;
        private DateTime _InputDate;
        private DateTime _OpenDate;
        private double _Amount;
        private double _Match;
        private double _MatchVAT;
        private double _Allocated;
        /// <summary>
        /// The match count is an int kept apart from the double match totals, so it counts matches
        /// rather than summing them.
        /// </summary>
        private int _MatchCount;
        private DateTime _DateLast;
        private double _DisputeVATDue;
        private double _VATDue;
        private string _Mode;
        private short _Type;
        private long _Arc;
        private long _PreBillRef;
        private long _LastBatch;
        private long _PrevRef;
        private long _InSAP;
        private double _NetsplitID;
        private double _NetVatReclaimDue;
        private double _NetVatReclaimPaid;
        private double _NetVatReclaimRemain;
        private double _NetVatReclaimAllocated;
        /// <summary>
        /// A list of the same type, so one reference can hold child references that can hold their
        /// own; it is null until assigned, and these fields set no limit on nesting depth.
        /// </summary>
        private List<BatchReference> _breakdown;
    }
}
