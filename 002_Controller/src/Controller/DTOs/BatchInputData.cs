/*
 * Holds the state of one batch input as private fields: long ids for contract, account,
 * sub-account and site, totals and an input amount as doubles, references and payment method text,
 * allocation year, period and group, several int status values, and two lists of BatchReference
 * objects. The class is partial, so other declarations can add members over these fields.
 */
using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    public partial class BatchInputData
    {
        private string _Misc1;
        private string _Misc2;
        private long _IDContract;
        private long _IDAcct;
        private long _IDSubAcct;
        private long _IDSite;
        private double _TotalNetValue;
        private double _TotalGrossVAT;
        private double _InputAmount;
        private string _BatchRef;
        /// <summary>
        /// A non-nullable DateTime; unset it is DateTime.MinValue, and the separate bool
        /// _ChangedDate records a changed date.
        /// </summary>
        private DateTime _InputDate;
        private long _tempBatchInput;
        private long _Batch;
        private short _PerGroup;
        private int _Qty;
        private string _MyRef;
        private string _LastRef;
        private string _PytMethod;
        private string _RemitRef;
        private bool _RecordDataChanged;
        private double _HidZeroValue;
        private int _Allocated;
        private double _Remap;
        private double _NetSame;
        private double _GrossSame;
        private short _Type;
        private short _VATRate;
        private int _AllocYear;
        private int _AllocPer;
        private int _AllocGroup;
        private int _DeleteMode;
        private bool _ChangedDate;
        /// <summary>
        /// Unlike the other int status fields, this one is a long.
        /// </summary>
        private long _SavingStatus;
        private int _RefCountStatus;
        private int _MatchNewRefStatus;
        private int _TotalMatch;
        private bool _MatchWithOverSea;
        /// <summary>
        /// Both reference lists are null until assigned, so callers must create them before adding
        /// references or check for null before reading them.
        /// </summary>
        private List<BatchReference> _newRefs;
        private List<BatchReference> _sapNewRefs;
        private bool _isInCredit;
    }
}
