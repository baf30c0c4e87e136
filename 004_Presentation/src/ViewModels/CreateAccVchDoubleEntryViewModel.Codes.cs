using Controller.Constants;

namespace Presentation.ViewModels
{
    // Code tables the double-entry voucher view model names. The values are those of the existing
    // constants (VoucherConstants, MasterConstants, INPUT_MODE, DealerTypes), of the GST screen's
    // own tables (FrmGSTInfoViewModel.GSTPaymentTypes / GSTAdjustmentTypes, whose labels the GST
    // JV popup shows) and of the view model's GST nature list (getGSTNatureListCol /
    // gstRecTypeNum2Str: 51-54 debit/credit notes, 56/57 advance receipt and its refund, 61
    // consolidated RCM payable, 62 RCM expense, 63 registered expense, 65 exempt, 66 tax paid, 67/68
    // advance payment to an unregistered dealer and its refund, 70 composition expense).
    public partial class CreateAccVchDoubleEntryViewModel
    {
        private static class EnumConstants
        {
            /// <summary>Voucher types (VoucherConstants); All (-1) lists every GST nature.</summary>
            public static class VchType
            {
                public const int All = -1;
                public const int Purchase = VoucherConstants.PURCHASE;
                public const int SalesReturn = VoucherConstants.SALE_RETURN;
                public const int Sales = VoucherConstants.SALE;
                public const int PurchaseReturn = VoucherConstants.PURCHASE_RETURN;
                public const int Receipt = VoucherConstants.RECEIPT;
                public const int Contra = VoucherConstants.CONTRA;
                public const int Journal = VoucherConstants.JOURNAL;
                public const int JournalVoucher = VoucherConstants.JOURNAL;
                public const int DebitNote = VoucherConstants.DR_NOTE;
                public const int CreditNote = VoucherConstants.CR_NOTE;
                public const int Payment = VoucherConstants.PAYMENT;
                // The same-series groups of the reconcile: receipts/payments under the receipt's
                // code, the other account vouchers under the journal's, GST notes under the
                // debit note's, ledger opening balances under the opening code.
                public const int RecPayment = VoucherConstants.RECEIPT;
                public const int AccVoucher = VoucherConstants.JOURNAL;
                public const int GSTOtherVoucher = VoucherConstants.DR_NOTE;
                public const int FALedger = VoucherConstants.OP_BAL;
            }

            /// <summary>CompSettings.SeriesType (SeriesType).</summary>
            public static class SeriesType
            {
                public const int Same = Controller.Constants.SeriesType.Same;
            }

            /// <summary>GST natures the debit/credit note check tests.</summary>
            public enum GSTRecType
            {
                Taxable = 63,
                Debit = 51,
                Credit = 52,
                Import = 53,
                Import_Cr = 54,
            }

            /// <summary>GST reporting basis (VchGstSumDTO.GSTRepBasis): 1 the details given in the voucher.</summary>
            public enum GSTRepresetingBasis
            {
                PartyMaster = 0,
                OtherGST_OnASales = 1,
            }

            /// <summary>Party's GST dealer type (MasterConstants.GST_TYPE_OF_DEALER_*).</summary>
            public enum TypeOfDealer
            {
                Unregistered = MasterConstants.GST_TYPE_OF_DEALER_UNREG,
                Registered = MasterConstants.GST_TYPE_OF_DEALER_REG,
                Composition = MasterConstants.GST_TYPE_OF_DEALER_COMPOSITION,
            }

            /// <summary>Section of a debit/credit note's GST detail (ItemGstDetDTO.DCNoteSection) as the GSTR-2A report groups notes.</summary>
            public enum GSTR2ADCNoteSec
            {
                B2B = 1,
                B2CS = 2,
                B2C_Large = 3,
                Exports = 4,
                B2BUR = 5,
                Import = 6,
                Import_ISD_Cdn = 7,
            }

            /// <summary>ITC claim status of a GST detail (0: admissible, not yet claimed).</summary>
            public enum ItemITCClaimedStatus
            {
                ITCAdmissible = 0,
            }
        }

        /// <summary>Input modes (_inputMode): 1 new, 2 modify; a console entry (3) is opened by no menu of this program.</summary>
        private static class EntryModes
        {
            public const int NEW = INPUT_MODE.CREATE;
            public const int MODIFY = INPUT_MODE.MODIFY;
            public const int CONSOLE = 3;
        }

        private static class EditMode
        {
            public const int Add = INPUT_MODE.CREATE;
            public const int Modify = INPUT_MODE.MODIFY;
        }

        private enum VEInputMode
        {
            KeyAdd = INPUT_MODE.CREATE,
            KeyModify = INPUT_MODE.MODIFY,
        }

        /// <summary>Voucher types by the names the voucher title uses.</summary>
        private enum ModuleAV
        {
            RecVch = VoucherConstants.RECEIPT,
            ContraVch = VoucherConstants.CONTRA,
            JournalVch = VoucherConstants.JOURNAL,
            DebitNoteVch = VoucherConstants.DR_NOTE,
            CreditNoteVch = VoucherConstants.CR_NOTE,
            PayVch = VoucherConstants.PAYMENT,
        }

        /// <summary>Voucher type (pdcType2Str): 0 regular, 1 post-dated cheque.</summary>
        private static class PDCType
        {
            public const int Regular = 0;
            public const int PDC = 1;
        }

        /// <summary>GST natures (InvoiceDTO.GSTRectype) of RCM vouchers and of debit/credit notes.</summary>
        private static class GSTRecType
        {
            public const int SalesReturn = 51;
            public const int SalesCreditNote = 52;
            public const int PurchaseReturn = 53;
            public const int PurchaseDebitNote = 54;
            public const int OtherDrCrNote = 63;
            public const int RCM = 61;
        }

        /// <summary>InvoiceDTO.TranType: 0 normal, 1 post-dated cheque.</summary>
        private enum PDCTran
        {
            Normal = 0,
            PDC = 1,
        }

        /// <summary>InvoiceDTO.TranType (PDC 1) and AccDetail.AmountType (1 debit, 2 credit).</summary>
        private static class TransactionType
        {
            public const int Normal = 0;
            public const int PDC = 1;
            public const int Debit = VoucherConstants.DEBIT;
            public const int Credit = VoucherConstants.CREDIT;
        }

        /// <summary>GST payment types of the GST JV popup (FrmGSTInfoViewModel.GSTPaymentTypes).</summary>
        private enum PaymentGSTCredit
        {
            RegularPayment = FrmGSTInfoViewModel.GSTPaymentTypes.RegularPayment,
            RCMPayment = FrmGSTInfoViewModel.GSTPaymentTypes.RCMPayment,
            TDSGSTPayment = FrmGSTInfoViewModel.GSTPaymentTypes.TDSGSTPayment,
        }

        /// <summary>
        /// GST adjustment types of the GST JV popup (FrmGSTInfoViewModel.GSTAdjustmentTypes); output
        /// reclaim takes 6, the code between ITC reclaim (5) and TDS to output (7) the GST screen's
        /// table leaves free.
        /// </summary>
        private enum GSTAdjType
        {
            RegularAdjust = FrmGSTInfoViewModel.GSTAdjustmentTypes.CrossAdjustmentIGSTCGST_SGST,
            InputOutputAdjust = FrmGSTInfoViewModel.GSTAdjustmentTypes.InputOutputAdjustmentSameTax,
            RCMRegularAdjust = FrmGSTInfoViewModel.GSTAdjustmentTypes.RCMToRegularAdjustment,
            InputReversal = FrmGSTInfoViewModel.GSTAdjustmentTypes.ITCReversalIneligibleITC,
            OutputReversal = FrmGSTInfoViewModel.GSTAdjustmentTypes.OutputTaxReversal,
            InputReclaim = FrmGSTInfoViewModel.GSTAdjustmentTypes.ITCReclaim,
            OutputReclaim = 6,
            TDSToOutputAdjust = FrmGSTInfoViewModel.GSTAdjustmentTypes.TDSToOutputAdjustment,
            TCSToOutputAdjust = FrmGSTInfoViewModel.GSTAdjustmentTypes.TCSToOutputAdjustment,
            TransitionCredit1 = FrmGSTInfoViewModel.GSTAdjustmentTypes.TransitionCreditThroughTran1,
            TransitionCredit2 = FrmGSTInfoViewModel.GSTAdjustmentTypes.TransitionCreditThroughTran2,
            InputToBeClaimed = FrmGSTInfoViewModel.GSTAdjustmentTypes.InputToBeClaimedInNextPeriod,
            PrePeriodClaimed = FrmGSTInfoViewModel.GSTAdjustmentTypes.InputClaimedForPreviousPeriod,
        }

        /// <summary>GST natures of the GST advance steps: 0 against the document, advances and their refunds.</summary>
        private enum GstRecType
        {
            AgainstDocument = 0,
            AdvanceAdjust = 56,
            ReceiptSale = 56,
            AdvSaleRet = 57,
            JournalSale = 57,
            PaymentPur = 67,
            JournalPur = 68,
        }

        /// <summary>
        /// GST natures of expense vouchers whose party reporting basis is asked (AskGSTRepBasisInForm):
        /// RCM, tax paid, composition, exempt and registered (B2B) expenses.
        /// </summary>
        private enum vchRecordType
        {
            gstRVC = 62,
            gstITC = 66,
            gstGPC = 70,
            gstINC = 65,
            gstGBR = 63,
        }

        private enum GstDealerType
        {
            Unregistered = MasterConstants.GST_TYPE_OF_DEALER_UNREG,
            Registered = MasterConstants.GST_TYPE_OF_DEALER_REG,
        }

        /// <summary>The company's dealer type (CompSettings.TypeOfDealer, DealerTypes): a regular registered dealer is 0.</summary>
        private enum DealerType
        {
            Registered = DealerTypes.NORMAL_DEALER,
            Composition = DealerTypes.COMPOSITION_DEALER,
        }

        private static class GstConstants
        {
            /// <summary>Reason of a voucher's GST summary (VchGstSumDTO.Reason): 0 the default.</summary>
            public enum msgReasonItemWise
            {
                Default = 0,
            }
        }

        private static class BusinessEnums
        {
            /// <summary>Numbering types (VoucherNumberingDTO.NumberingType) the same-series reconcile tells apart: 3 date-wise.</summary>
            public static class VchSeriesNumberingType
            {
                public const int DateWise = 3;
            }
        }

        /// <summary>Warning settings (WarningAlarmDTO): 1 no warning, 2 ask to continue, 3 cannot save.</summary>
        private enum WarningAlarmType
        {
            NoWarn = 1,
            AskToContinue = 2,
            CannotSave = 3,
        }

        private static class CountryType
        {
            public const int India = COUNTRY.INDIA;
        }

        /// <summary>
        /// Ledger kind (AccountDTO.TypeOfLedger) checked against its general ledger for the bill by
        /// bill rules: the ledger kept under a general ledger (1).
        /// </summary>
        private enum LedgerType
        {
            General = 0,
            Standard = 1,
        }

        private static class AccMaster
        {
            public const int Account = MasterConstants.ACC_MAST;
        }

        /// <summary>Record type of an account row's bill references (Tran2 T2_ACC_DATA).</summary>
        private enum ReferenceType
        {
            Bill = VoucherConstants.T2_ACC_DATA,
        }

        /// <summary>Instrument types of bank rows (CommonFnc.instrumentType2Str): 3 cheque.</summary>
        private static class InstrumentType
        {
            public const int Cheque = 3;
        }

        /// <summary>GST tax heads of accounts (TAX_TYPE; SGST and UTGST share 71).</summary>
        private static class TaxTypes
        {
            public const int StateTax = TAX_TYPE.SGST_TYPE;
            public const int UnionTerritoryTax = TAX_TYPE.SGST_TYPE;
            public const int CentralTax = TAX_TYPE.CGST_TYPE;
            public const int IntegratedTax = TAX_TYPE.IGST_TYPE;
            public const int CompensationCess = TAX_TYPE.CESS_ON_GST_TYPE;
        }
    }
}
