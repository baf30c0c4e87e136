/*
 * Carries a GSTIN's registration, filing, e-invoice and e-way bill status as text, alongside
 * nullable ids, dates and flags, in one flat object with no logic of its own.
 */
using System;

namespace Controller.DTOs
{
    public class GSTStatusDetDTO
    {
        public string GstinNo { get; set; }
        public string GstnName { get; set; }
        public string Status { get; set; }
        public string EInvoiceStatus { get; set; }
        public string EWBStatus { get; set; }
        /// <summary>
        /// Nullable&lt;int&gt; and Nullable&lt;DateTime&gt; fields start as null, so an absent id
        /// or date stays distinct from 0 or DateTime.MinValue.
        /// </summary>
        public Nullable<int> RegistrationTypeId { get; set; }
        public string RegistrationTypeName { get; set; }
        public Nullable<DateTime> RegistrationDate { get; set; }
        public Nullable<DateTime> ECMRegistrationDate { get; set; }
        public string CancellationDate { get; set; }
        public string FilingMonthlyStatus { get; set; }
        public string MonthsFiled { get; set; }
        public string ReturnMonths { get; set; }
        public string CanFlag { get; set; }
        public string CanFlagDesc { get; set; }
        public string CptyTyp { get; set; }
        /// <summary>
        /// CancellationDate_Dt is a DateTime kept alongside the string CancellationDate; nothing in
        /// this type converts between them or keeps them equal.
        /// </summary>
        public Nullable<DateTime> CancellationDate_Dt { get; set; }
        public Nullable<DateTime> LastUpdatedDate { get; set; }
        public string EInvoiceErrorMessage { get; set; }
        public string EInvoiceStatusDesc { get; set; }
        public string EWBEtinStatus { get; set; }
        public string EWBEtinStatusDesc { get; set; }
        public string EWBEtinErrorMessage { get; set; }
        public string AdhrVdtn { get; set; }
        public string LegalName { get; set; }
        public string TradeName { get; set; }
        public string TdsStatus { get; set; }

        /// <summary>
        /// Sts is a separate string from Status, and the type does not relate them.
        /// </summary>
        public string Sts { get; set; }

        public string GSTStateNm { get; set; }

        public string GSTStatusNm { get; set; }

        public string RGInd { get; set; }

        public string GSTStatusFormulaRes { get; set; }

        public string ActiveGSTStateName { get; set; }

        public Nullable<int> GSTStateCode { get; set; }

        public Nullable<int> GSTStateId { get; set; }

        /// <summary>
        /// Nullable&lt;bool&gt; gives three states: true, false, or null when never set.
        /// </summary>
        public Nullable<bool> IsInvalid { get; set; }

        public Nullable<bool> IsActive { get; set; }

        public string TCS_INFO { get; set; }

        public string GSTIN_INFO { get; set; }

        public string PanValidationStatus { get; set; }

        public Nullable<int> PriceListFunctionResult { get; set; }

        /// <summary>
        /// These ids sit beside the text EInvoiceStatus and EWBStatus fields, and either side can
        /// be filled without the other.
        /// </summary>
        public Nullable<int> EInvoiceStatusId { get; set; }

        public Nullable<int> EWBStatusId { get; set; }
    }
}
