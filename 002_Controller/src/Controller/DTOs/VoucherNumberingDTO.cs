
namespace Controller.DTOs
{
    /// <summary>
    /// Numbering details that go with a voucher series.
    /// </summary>
    public partial class VoucherNumberingDTO
    {
        /// <summary>
        /// Voucher type
        /// </summary>
        public int VchType { get; set; }

        /// <summary>
        /// Voucher series number
        /// </summary>
        public int VchSeries { get; set; }

        /// <summary>
        /// Visible prefix
        /// </summary>
        public string VchDispPrefix { get; set; }

        /// <summary>
        /// Prefix
        /// </summary>
        public string VchPrefix { get; set; }

        /// <summary>
        /// Voucher number
        /// </summary>
        public long VchStNo { get; set; }
        /// <summary>
        /// VchPrMethod is an int with no enum type, so its values are defined by the code that uses
        /// it.
        /// </summary>
        public int VchPrMethod { get; set; }

        /// <summary>
        /// Disable manual reference
        /// </summary>
        public bool ManualReferenceDisable { get; set; }

        /// <summary>
        /// Manual reference type
        /// </summary>
        public int VchUserRefType { get; set; }

        /// <summary>
        /// Manual reference
        /// </summary>
        public string VchUserRef { get; set; }

        /// <summary>
        /// Manual reference value
        /// </summary>
        public int VchUserRefValue { get; set; }

        /// <summary>
        /// Show order reference
        /// </summary>
        public int VchRefShow { get; set; }

        /// <summary>
        /// Refresh order reference label
        /// </summary>
        public string VchRefLab { get; set; }

        /// <summary>
        /// Mandatory order reference
        /// </summary>
        public int VchRefMand { get; set; }

        /// <summary>
        /// Auto generate order reference
        /// </summary>
        public int VchRefAutoGen { get; set; }

        /// <summary>
        /// Include voucher prefix
        /// </summary>
        public bool VchPrefixFlag { get; set; }
        /// <summary>
        /// The series group id, matching VchSeriesG in VchSeriesIDDTO.
        /// </summary>
        public int VchSeriesG { get; set; }

        /// <summary>
        /// Show reference dialog
        /// </summary>
        public bool VchShowRef { get; set; }

        /// <summary>
        /// Default voucher destination bank account
        /// </summary>
        public long VchDstAcc { get; set; }

        /// <summary>
        /// Voucher class
        /// </summary>
        public long VchClassDefAcc { get; set; }

        /// <summary>
        /// Voucher class label
        /// </summary>
        public string VchClassDefAccLabel { get; set; }
        /// <summary>
        /// These flags control automatic generation and mail behaviour. VchAutoFlg is an int, while
        /// the mail and cheque flags are bools.
        /// </summary>
        public int VchAutoFlg { get; set; }
        public bool VchAutoGenMail { get; set; }
        public bool VchAutoGenCheqF { get; set; }
        public int VchDefMailPaymentType { get; set; }
        /// <summary>
        /// The warehouse source is held as a string, not an id.
        /// </summary>
        public string VchWarehouseFrom { get; set; }
        /// <summary>
        /// The LIC flag is an int and the account id is a long. This class does not require an
        /// account when the flag is set.
        /// </summary>
        public int VchLicFlag { get; set; }
        public long VchLicAccountID { get; set; }
    }
}
