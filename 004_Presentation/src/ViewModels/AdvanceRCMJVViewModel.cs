/*
 * Builds GST tax-transfer vouchers for several report pages, chosen by RepOptions.RepID: advance
 * tax (3730/3731), consolidated RCM payable (3854/4027), GST summary payment or adjustment
 * (3701/3748) and differential ITC claim (4042). The host sets RepOptions and DataCol and then
 * calls Initialize. Initialize loads saved account defaults, reads tax amounts from DataCol into
 * the _m* fields, sets captions and visibility flags, maps those flags onto positional Top/Bottom
 * rows and fills still-blank accounts from tax-type defaults. CreateCommand runs saveRec, which
 * validates, builds an InvoiceDTO of debit and credit rows, saves the chosen accounts as the next
 * defaults and opens a voucher entry page in new or modify mode.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.Windows.Input;
using Controller;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Microsoft.VisualBasic;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.Views;
using Controller.Constants;

namespace Presentation.ViewModels
{
    public class AdvanceRCMJVViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields for the bound properties below. The account fields hold ledger master
        /// names, not codes; names become codes only when a voucher entry or a configuration packet
        /// is built.
        /// </summary>
        private string _journalVoucherSeries;
        private string _voucherDate;
        /// <summary>
        /// Payable fields hold credit-side account names and InputAvailable fields debit-side names
        /// on the RCM pages; on the GST summary payment page IGSTPayable is instead the single
        /// account credited with the total of every component.
        /// </summary>
        private string _igstPayable;
        private string _cgstPayable;
        private string _sgstPayable;
        private string _cessPayable;
        private string _igstInputAvailable;
        private string _cgstInputAvailable;
        private string _sgstInputAvailable;
        private string _cessInputAvailable;
        private bool _isVoucherDateReadOnly;
        private string _narration;
        /// <summary>
        /// _isIGSTVisible and _isCGSTSGSTVisible gate posting and validation on pages outside the
        /// RCM, GST summary and ITC set; updateCaptionsAndVisibility clears them from
        /// RepOptions.RegionType.
        /// </summary>
        private bool _isIGSTVisible = true;
        private bool _isCGSTSGSTVisible = true;
        private string _sectionCreditCaption = "Account(s) to be credited as RCM Tax Payable";
        private string _sectionDebitCaption = "Account(s) to be debited as RCM Input Available";
        private bool _isIGSTLabelEnabled = true;
        private bool _isIGSTTextBoxVisible = true;
        private bool _isCGSTLabelEnabled = true;
        private bool _isCGSTTextBoxVisible = true;
        private bool _isSGSTLabelEnabled = true;
        private bool _isSGSTTextBoxVisible = true;
        private bool _isCessLabelEnabled = true;
        private bool _isCessTextBoxVisible = true;
        private string _igstAccLabel = "IGST Payable(RCM)";
        private string _cgstAccLabel = "CGST Payable(RCM)";
        private string _sgstAccLabel = "SGST Payable(RCM)";
        private string _igstInputLabel = "IGST Input Available(RCM)";
        private string _cgstInputLabel = "CGST Input Available(RCM)";
        private string _sgstInputLabel = "SGST Input Available(RCM)";
        /// <summary>
        /// Acc flags describe the InputAvailable side and AdvAcc flags the Payable side;
        /// syncPositionalRowVisibility copies them onto the Top/Bottom row flags according to
        /// _isAdvAccOnTop.
        /// </summary>
        private bool _isIGSTAccVisible = true;
        private bool _isCGSTAccVisible = true;
        private bool _isSGSTAccVisible = true;
        private bool _isCessAccVisible = true;
        /// <summary>
        /// The Addl. Cess Acc/AdvAcc flags start false, unlike the other Acc flags; Initialize
        /// turns them on for RepID 3730 and 3731, and updateFormAcc2GSTINDIA may set them from
        /// amounts on the GST summary pages.
        /// </summary>
        private bool _isACessAccVisible;
        private bool _isIGSTAdvAccVisible = true;
        private bool _isCGSTAdvAccVisible = true;
        private bool _isSGSTAdvAccVisible = true;
        private bool _isCessAdvAccVisible = true;
        private bool _isACessAdvAccVisible;
        private string _igstAdvAccLabel = "IGST Payable(RCM)";
        private string _cgstAdvAccLabel = "CGST Payable(RCM)";
        private string _sgstAdvAccLabel = "SGST Payable(RCM)";
        private string _cessAdvAccLabel = "Cess Payable(RCM)";
        private string _acessAdvAccLabel = "Addl. Cess Account to be Credited";
        private string _cessAccLabel = "Cess Input Available(RCM)";
        private string _acessAccLabel = "Addl. Cess Account to be Debited";
        /// <summary>
        /// Chooses which backing field each Top/Bottom proxy property reads and writes;
        /// updateCaptionsAndVisibility sets it before it assigns any Top/Bottom label, so captions
        /// land in the right backing label.
        /// </summary>
        private bool _isAdvAccOnTop = true;
        /// <summary>
        /// Amounts read from DataCol.Col1 by initGSTSummaryData and initInputClaimSummaryData.
        /// Adjustable amounts drive visibility and the entries of the GST summary and ITC vouchers,
        /// and on regular adjustment a negative value selects the debit side; payable amounts feed
        /// the payment-page visibility and replace the adjustable amounts when an existing payment
        /// voucher is modified.
        /// </summary>
        private double _mIGSTPayable;
        private double _mCGSTPayable;
        private double _mSGSTPayable;
        private double _mCessPayable;
        private double _mACessPayable;
        private double _mIGSTAdjustable;
        private double _mCGSTAdjustable;
        private double _mSGSTAdjustable;
        private double _mCessAdjustable;
        private double _mACessAdjustable;
        /// <summary>
        /// TDS and TCS copies of columns 36-38 and 39-41, read for tmpOrgRepID 7 and 8 and passed
        /// to adjustTaxComponents together with the adjustable fields.
        /// </summary>
        private double _mTDSIGSTAdjustable;
        private double _mTDSCGSTAdjustable;
        private double _mTDSSGSTAdjustable;
        private double _mTCSIGSTAdjustable;
        private double _mTCSCGSTAdjustable;
        private double _mTCSSGSTAdjustable;
        /// <summary>
        /// Recomputed by updateFormAcc2GSTINDIA whenever a component has an amount;
        /// createGSTSummaryVch refuses to build while it is false. It is set only on the 3701/3748
        /// path, which is the only path that reads it.
        /// </summary>
        private bool _mFoundPaymentOrAdjustment;
        /// <summary>
        /// Addl. Cess account names start as empty strings rather than null like the other account
        /// fields, so they are filled or left blank by the same configuration and autofill steps.
        /// </summary>
        private string _acessPayable = "";
        private string _acessInputAvailable = "";
        /// <summary>
        /// The Addl. Cess captions are stored directly and do not swap with IsAdvAccOnTop; they
        /// keep whatever updateCaptionsAndVisibility assigns for pages 3730 and 3731, or their
        /// initial text.
        /// </summary>
        private string _topACessLabel = "Addl. Cess Account to be Debited";
        private string _bottomACessLabel = "Addl. Cess Account to be Credited";
        /// <summary>
        /// Positional row flags bound by the view. updateCaptionsAndVisibility resets them to true
        /// and adjusts some; syncPositionalRowVisibility, called later in Initialize, then
        /// overwrites all ten from the Acc/AdvAcc flags.
        /// </summary>
        private bool _isTopIGSTRowVisible = true;
        private bool _isTopCGSTRowVisible = true;
        private bool _isTopSGSTRowVisible = true;
        private bool _isTopCessRowVisible = true;
        private bool _isBottomIGSTRowVisible = true;
        private bool _isBottomCGSTRowVisible = true;
        private bool _isBottomSGSTRowVisible = true;
        private bool _isBottomCessRowVisible = true;
        private bool _isBottomSectionEnabled = true;
        private bool _isBottomIGSTLabelEnabled = true;
        private bool _isBottomCGSTLabelEnabled = true;
        private bool _isBottomSGSTLabelEnabled = true;
        private bool _isTopACessRowVisible = true;
        private bool _isBottomACessRowVisible = true;
        private bool _isBottomIGSTLabelVisible = true;
        private bool _isBottomCGSTLabelVisible = true;
        private bool _isBottomSGSTLabelVisible = true;
        private bool _isBottomCessLabelVisible = true;
        private bool _isACessLabelEnabled = true;
        private bool _isACessTextBoxVisible = true;
        private bool _isTopACessTextBoxVisible = true;
        private bool _isBottomACessTextBoxVisible = true;
        private bool _isBottomCessTextBoxVisible = true;
        /// <summary>
        /// True only for RepID 3854 and 4027; updateCaptionsAndVisibility assigns it at the end of
        /// its label block.
        /// </summary>
        private bool _isCaptionRCMVisible;
        private string _vchSeriesLabel = "Journal Voucher Series";
        /// <summary>
        /// Shows the Journal/Payment selector; only the GST summary payment branch of
        /// updateCaptionsAndVisibility turns it on.
        /// </summary>
        private bool _isVchTypeVisible;
        /// <summary>
        /// Selects the voucher type for series lookup, for the saved configuration and for the GST
        /// summary voucher; the advance, RCM and ITC builders use TVchType.Receipt whatever this
        /// holds.
        /// </summary>
        private string _voucherTypeName = "Journal";
        /// <summary>
        /// Caches the configuration row read by loadConfigDataForAdvanceVchPosting: S1 is the
        /// series name, S2-S9, S11 and S12 are account names in the order
        /// saveConfigDataForAdvanceVchPosting writes them, and L1 holds the stored voucher type.
        /// Fields are replaced individually and never reset, so without a saved row they stay
        /// empty.
        /// </summary>
        private GeneralDTO _udtGen = new GeneralDTO();
        private bool _isPopupOpen;
        private object _currentPopupPage;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Holds one menu entry whose TitleText updateCaptionsAndVisibility replaces with the page
        /// title once RepOptions is known.
        /// </summary>
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        /// <summary>
        /// Uses the caller's member name when none is passed; called directly for derived and proxy
        /// properties that have no backing field of their own.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }



        /// <summary>
        /// Stores the value and raises PropertyChanged only when Equals reports a difference; the
        /// returned bool lets setters raise dependent names only on a real change, so assigning the
        /// same string twice raises nothing.
        /// </summary>
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (Equals(storage, value)) return false;
            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Report context set by the host before Initialize. RepID picks the page; tmpRecType,
        /// tmpOrgRepID, dates, RegionType and tmpVchSeriesGrpCode refine it. initGSTSummaryData,
        /// updateFormAcc2GSTINDIA and the GST summary builders dereference it directly but run only
        /// when it is set.
        /// </summary>
        public RepOptionsDTO RepOptions { get; set; }

        /// <summary>
        /// D1-D5 hold the IGST, CGST, SGST, Cess and Addl. Cess totals used by the advance and RCM
        /// vouchers; Col1 holds either numeric summary columns read through getColDouble or, for
        /// the RCM voucher, delimited per-account strings.
        /// </summary>
        public GeneralDTO DataCol { get; set; }

        /// <summary>
        /// Detail items attached to the consolidated RCM voucher; only ItemGstDetDTO elements are
        /// taken, and any other items are skipped.
        /// </summary>
        public Collection ItemGSTDetCol { get; set; }

        // Cess and ACess visibility matching VB: Enabled = SyteRia.CompSetting.STSurcharge
        public bool IsCessVisible => Controller.Constants.CompSettings.STSurcharge;
        /// <summary>
        /// Both Cess flags are read from company settings on every access and raise no change
        /// notification, so each builder and validator sees the settings as they are when it runs;
        /// Addl. Cess additionally needs SurchargeEnableAddCess.
        /// </summary>
        public bool IsACessVisible => Controller.Constants.CompSettings.STSurcharge && Controller.Constants.CompSettings.SurchargeEnableAddCess;

        /// <summary>
        /// The series name comes from the saved configuration, from the first list entry, or from
        /// the user; ValidateForm rejects it when it does not resolve to an account series under
        /// the selected voucher type.
        /// </summary>
        public string JournalVoucherSeries
        {
            get => _journalVoucherSeries;
            set => SetProperty(ref _journalVoucherSeries, value);
        }

        /// <summary>
        /// onVoucherTypeChanged rebuilds this list in place, so bindings to the same collection
        /// instance stay attached.
        /// </summary>
        public ObservableCollection<string> JournalVoucherSeriesList { get; set; }

        /// <summary>
        /// Voucher date as text in dd-MM-yyyy form. initVars writes that format, and ValidateForm
        /// and saveRec both parse it with that exact pattern and the invariant culture, so any
        /// other format fails validation.
        /// </summary>
        public string VoucherDate
        {
            get => _voucherDate;
            set => SetProperty(ref _voucherDate, value);
        }

        /// <summary>
        /// Account names, not codes. These eight properties, together with ACessPayable and
        /// ACessInputAvailable, are loaded from and saved to the configuration row and passed to
        /// createAccEntry when entries are built.
        /// </summary>
        public string IGSTPayable
        {
            get => _igstPayable;
            set => SetProperty(ref _igstPayable, value);
        }

        public string CGSTPayable
        {
            get => _cgstPayable;
            set => SetProperty(ref _cgstPayable, value);
        }

        public string SGSTPayable
        {
            get => _sgstPayable;
            set => SetProperty(ref _sgstPayable, value);
        }

        public string CessPayable
        {
            get => _cessPayable;
            set => SetProperty(ref _cessPayable, value);
        }

        public string IGSTInputAvailable
        {
            get => _igstInputAvailable;
            set => SetProperty(ref _igstInputAvailable, value);
        }

        public string CGSTInputAvailable
        {
            get => _cgstInputAvailable;
            set => SetProperty(ref _cgstInputAvailable, value);
        }

        public string SGSTInputAvailable
        {
            get => _sgstInputAvailable;
            set => SetProperty(ref _sgstInputAvailable, value);
        }

        public string CessInputAvailable
        {
            get => _cessInputAvailable;
            set => SetProperty(ref _cessInputAvailable, value);
        }

        /// <summary>
        /// Set to true just before this view model navigates through NavigationService on the
        /// modify paths and on the new advance and RCM paths; the RequestCloseAndNavigate branch
        /// leaves it unchanged.
        /// </summary>
        public bool HasNavigatedToVoucher { get; set; }

        /// <summary>
        /// A real change also raises IsVoucherDateEnabled, because that property is derived from
        /// this one and has no field to raise a change itself.
        /// </summary>
        public bool IsVoucherDateReadOnly
        {
            get => _isVoucherDateReadOnly;
            set
            {
                if (SetProperty(ref _isVoucherDateReadOnly, value))
                {
                    OnPropertyChanged(nameof(IsVoucherDateEnabled));
                }
            }
        }

        public bool IsVoucherDateEnabled => !IsVoucherDateReadOnly;

        public string Narration
        {
            get => _narration;
            set => SetProperty(ref _narration, value);
        }

        /// <summary>
        /// Header texts only; updateCaptionsAndVisibility swaps their wording per page, and they do
        /// not affect which side an account is posted to.
        /// </summary>
        public string SectionCreditCaption
        {
            get => _sectionCreditCaption;
            set => SetProperty(ref _sectionCreditCaption, value);
        }

        public string SectionDebitCaption
        {
            get => _sectionDebitCaption;
            set => SetProperty(ref _sectionDebitCaption, value);
        }

        // IGST Visibility
        public bool IsIGSTVisible
        {
            get => _isIGSTVisible;
            set => SetProperty(ref _isIGSTVisible, value);
        }

        /// <summary>
        /// Controls CGST and SGST together; inter-state RegionType clears it on pages outside the
        /// RCM, GST summary and ITC set, and buildAdvanceDTO and ValidateForm read it on those
        /// pages.
        /// </summary>
        public bool IsCGSTSGSTVisible
        {
            get => _isCGSTSGSTVisible;
            set => SetProperty(ref _isCGSTSGSTVisible, value);
        }

        // IGST enabled/visibility
        public bool IsIGSTLabelEnabled
        {
            get => _isIGSTLabelEnabled;
            set => SetProperty(ref _isIGSTLabelEnabled, value);
        }

        /// <summary>
        /// On page 4042, initInputClaimSummaryData turns the label and text box flags off for zero
        /// amounts, and the label-enabled flags then decide both autofill and validation for each
        /// component.
        /// </summary>
        public bool IsIGSTTextBoxVisible
        {
            get => _isIGSTTextBoxVisible;
            set => SetProperty(ref _isIGSTTextBoxVisible, value);
        }

        // CGST enabled/visibility
        public bool IsCGSTLabelEnabled
        {
            get => _isCGSTLabelEnabled;
            set => SetProperty(ref _isCGSTLabelEnabled, value);
        }

        public bool IsCGSTTextBoxVisible
        {
            get => _isCGSTTextBoxVisible;
            set => SetProperty(ref _isCGSTTextBoxVisible, value);
        }

        // SGST enabled/visibility
        public bool IsSGSTLabelEnabled
        {
            get => _isSGSTLabelEnabled;
            set => SetProperty(ref _isSGSTLabelEnabled, value);
        }

        public bool IsSGSTTextBoxVisible
        {
            get => _isSGSTTextBoxVisible;
            set => SetProperty(ref _isSGSTTextBoxVisible, value);
        }

        // Cess enabled/visibility
        public bool IsCessLabelEnabled
        {
            get => _isCessLabelEnabled;
            set => SetProperty(ref _isCessLabelEnabled, value);
        }

        /// <summary>
        /// Several steps write the Cess flags in order: the reset and settings check in
        /// updateCaptionsAndVisibility, the amount checks in updateFormAcc2GSTINDIA, the settings
        /// recheck and bottom-section rule in Initialize, then the 4042 zero check; the last writer
        /// wins.
        /// </summary>
        public bool IsCessTextBoxVisible
        {
            get => _isCessTextBoxVisible;
            set => SetProperty(ref _isCessTextBoxVisible, value);
        }

        // Dynamic captions for "To be Credited" section
        public string IGSTAccLabel
        {
            get => _igstAccLabel;
            set => SetProperty(ref _igstAccLabel, value);
        }

        public string CGSTAccLabel
        {
            get => _cgstAccLabel;
            set => SetProperty(ref _cgstAccLabel, value);
        }

        public string SGSTAccLabel
        {
            get => _sgstAccLabel;
            set => SetProperty(ref _sgstAccLabel, value);
        }

        // Dynamic captions for "To be Debited" section
        public string IGSTInputLabel
        {
            get => _igstInputLabel;
            set => SetProperty(ref _igstInputLabel, value);
        }

        public string CGSTInputLabel
        {
            get => _cgstInputLabel;
            set => SetProperty(ref _cgstInputLabel, value);
        }

        public string SGSTInputLabel
        {
            get => _sgstInputLabel;
            set => SetProperty(ref _sgstInputLabel, value);
        }

        // Visibility for accounting sections
        public bool IsIGSTAccVisible
        {
            get => _isIGSTAccVisible;
            set => SetProperty(ref _isIGSTAccVisible, value);
        }

        public bool IsCGSTAccVisible
        {
            get => _isCGSTAccVisible;
            set => SetProperty(ref _isCGSTAccVisible, value);
        }

        public bool IsSGSTAccVisible
        {
            get => _isSGSTAccVisible;
            set => SetProperty(ref _isSGSTAccVisible, value);
        }

        public bool IsCessAccVisible
        {
            get => _isCessAccVisible;
            set => SetProperty(ref _isCessAccVisible, value);
        }

        public bool IsACessAccVisible
        {
            get => _isACessAccVisible;
            set => SetProperty(ref _isACessAccVisible, value);
        }

        // Advance section visibility
        public bool IsIGSTAdvAccVisible
        {
            get => _isIGSTAdvAccVisible;
            set => SetProperty(ref _isIGSTAdvAccVisible, value);
        }

        public bool IsCGSTAdvAccVisible
        {
            get => _isCGSTAdvAccVisible;
            set => SetProperty(ref _isCGSTAdvAccVisible, value);
        }

        public bool IsSGSTAdvAccVisible
        {
            get => _isSGSTAdvAccVisible;
            set => SetProperty(ref _isSGSTAdvAccVisible, value);
        }

        public bool IsCessAdvAccVisible
        {
            get => _isCessAdvAccVisible;
            set => SetProperty(ref _isCessAdvAccVisible, value);
        }

        public bool IsACessAdvAccVisible
        {
            get => _isACessAdvAccVisible;
            set => SetProperty(ref _isACessAdvAccVisible, value);
        }



        // Advance captions
        public string IGSTAdvAccLabel
        {
            get => _igstAdvAccLabel;
            set => SetProperty(ref _igstAdvAccLabel, value);
        }

        public string CGSTAdvAccLabel
        {
            get => _cgstAdvAccLabel;
            set => SetProperty(ref _cgstAdvAccLabel, value);
        }

        public string SGSTAdvAccLabel
        {
            get => _sgstAdvAccLabel;
            set => SetProperty(ref _sgstAdvAccLabel, value);
        }

        /// <summary>
        /// Cess captions use the Adv/plain label pair, unlike IGST, CGST and SGST, which use
        /// Acc/Input pairs; TopCessLabel and BottomCessLabel map onto these two.
        /// </summary>
        public string CessAdvAccLabel
        {
            get => _cessAdvAccLabel;
            set => SetProperty(ref _cessAdvAccLabel, value);
        }

        public string ACessAdvAccLabel
        {
            get => _acessAdvAccLabel;
            set => SetProperty(ref _acessAdvAccLabel, value);
        }

        public string CessAccLabel
        {
            get => _cessAccLabel;
            set => SetProperty(ref _cessAccLabel, value);
        }

        public string ACessAccLabel
        {
            get => _acessAccLabel;
            set => SetProperty(ref _acessAccLabel, value);
        }

        // Swap-position properties
        public bool IsAdvAccOnTop
        {
            get => _isAdvAccOnTop;
            set
            {
                // Only after a real change are the sixteen dependent names raised: the eight
                // Top/Bottom value proxies and the eight label proxies for IGST, CGST, SGST and
                // Cess.
                if (SetProperty(ref _isAdvAccOnTop, value))
                {
                    OnPropertyChanged(nameof(TopIGSTValue));
                    OnPropertyChanged(nameof(TopCGSTValue));
                    OnPropertyChanged(nameof(TopSGSTValue));
                    OnPropertyChanged(nameof(TopCessValue));
                    OnPropertyChanged(nameof(BottomIGSTValue));
                    OnPropertyChanged(nameof(BottomCGSTValue));
                    OnPropertyChanged(nameof(BottomSGSTValue));
                    OnPropertyChanged(nameof(BottomCessValue));
                    OnPropertyChanged(nameof(TopIGSTLabel));
                    OnPropertyChanged(nameof(TopCGSTLabel));
                    OnPropertyChanged(nameof(TopSGSTLabel));
                    OnPropertyChanged(nameof(TopCessLabel));
                    OnPropertyChanged(nameof(BottomIGSTLabel));
                    OnPropertyChanged(nameof(BottomCGSTLabel));
                    OnPropertyChanged(nameof(BottomSGSTLabel));
                    OnPropertyChanged(nameof(BottomCessLabel));
                }
            }
        }

        /// <summary>
        /// Has no field. While IsAdvAccOnTop is true the top row edits IGSTPayable and the bottom
        /// row IGSTInputAvailable; when it is false the two swap. On page 3701 (not on top), typing
        /// in the top IGST box writes IGSTInputAvailable. The setter raises the backing property
        /// through SetProperty and then its own name.
        /// </summary>
        public string TopIGSTValue
        {
            get => _isAdvAccOnTop ? IGSTPayable : IGSTInputAvailable;
            set { if (_isAdvAccOnTop) IGSTPayable = value; else IGSTInputAvailable = value; OnPropertyChanged(nameof(TopIGSTValue)); }
        }
        /// <summary>
        /// Mirror of TopIGSTValue; the CGST, SGST, Cess and Addl. Cess proxies below follow the
        /// same pattern with their own backing fields.
        /// </summary>
        public string BottomIGSTValue
        {
            get => _isAdvAccOnTop ? IGSTInputAvailable : IGSTPayable;
            set { if (_isAdvAccOnTop) IGSTInputAvailable = value; else IGSTPayable = value; OnPropertyChanged(nameof(BottomIGSTValue)); }
        }
        public string TopCGSTValue
        {
            get => _isAdvAccOnTop ? CGSTPayable : CGSTInputAvailable;
            set { if (_isAdvAccOnTop) CGSTPayable = value; else CGSTInputAvailable = value; OnPropertyChanged(nameof(TopCGSTValue)); }
        }
        public string BottomCGSTValue
        {
            get => _isAdvAccOnTop ? CGSTInputAvailable : CGSTPayable;
            set { if (_isAdvAccOnTop) CGSTInputAvailable = value; else CGSTPayable = value; OnPropertyChanged(nameof(BottomCGSTValue)); }
        }
        public string TopSGSTValue
        {
            get => _isAdvAccOnTop ? SGSTPayable : SGSTInputAvailable;
            set { if (_isAdvAccOnTop) SGSTPayable = value; else SGSTInputAvailable = value; OnPropertyChanged(nameof(TopSGSTValue)); }
        }
        public string BottomSGSTValue
        {
            get => _isAdvAccOnTop ? SGSTInputAvailable : SGSTPayable;
            set { if (_isAdvAccOnTop) SGSTInputAvailable = value; else SGSTPayable = value; OnPropertyChanged(nameof(BottomSGSTValue)); }
        }
        public string TopCessValue
        {
            get => _isAdvAccOnTop ? CessPayable : CessInputAvailable;
            set { if (_isAdvAccOnTop) CessPayable = value; else CessInputAvailable = value; OnPropertyChanged(nameof(TopCessValue)); }
        }
        public string BottomCessValue
        {
            get => _isAdvAccOnTop ? CessInputAvailable : CessPayable;
            set { if (_isAdvAccOnTop) CessInputAvailable = value; else CessPayable = value; OnPropertyChanged(nameof(BottomCessValue)); }
        }

        // ACess Payable/InputAvailable properties
        public string ACessPayable
        {
            get => _acessPayable;
            set => SetProperty(ref _acessPayable, value);
        }
        public string ACessInputAvailable
        {
            get => _acessInputAvailable;
            set => SetProperty(ref _acessInputAvailable, value);
        }

        public string TopACessValue
        {
            get => _isAdvAccOnTop ? ACessPayable : ACessInputAvailable;
            set { if (_isAdvAccOnTop) ACessPayable = value; else ACessInputAvailable = value; OnPropertyChanged(nameof(TopACessValue)); }
        }
        public string BottomACessValue
        {
            get => _isAdvAccOnTop ? ACessInputAvailable : ACessPayable;
            set { if (_isAdvAccOnTop) ACessInputAvailable = value; else ACessPayable = value; OnPropertyChanged(nameof(BottomACessValue)); }
        }

        // Swap-position labels
        public string TopIGSTLabel
        {
            // Label proxies use the same swap; assigning TopIGSTLabel while IsAdvAccOnTop still
            // holds the other orientation would store the caption in the other backing label,
            // which is why updateCaptionsAndVisibility sets IsAdvAccOnTop first.
            get => _isAdvAccOnTop ? IGSTAccLabel : IGSTInputLabel;
            set { if (_isAdvAccOnTop) IGSTAccLabel = value; else IGSTInputLabel = value; OnPropertyChanged(nameof(TopIGSTLabel)); }
        }
        public string BottomIGSTLabel
        {
            get => _isAdvAccOnTop ? IGSTInputLabel : IGSTAccLabel;
            set { if (_isAdvAccOnTop) IGSTInputLabel = value; else IGSTAccLabel = value; OnPropertyChanged(nameof(BottomIGSTLabel)); }
        }
        public string TopCGSTLabel
        {
            get => _isAdvAccOnTop ? CGSTAccLabel : CGSTInputLabel;
            set { if (_isAdvAccOnTop) CGSTAccLabel = value; else CGSTInputLabel = value; OnPropertyChanged(nameof(TopCGSTLabel)); }
        }
        public string BottomCGSTLabel
        {
            get => _isAdvAccOnTop ? CGSTInputLabel : CGSTAccLabel;
            set { if (_isAdvAccOnTop) CGSTInputLabel = value; else CGSTAccLabel = value; OnPropertyChanged(nameof(BottomCGSTLabel)); }
        }
        public string TopSGSTLabel
        {
            get => _isAdvAccOnTop ? SGSTAccLabel : SGSTInputLabel;
            set { if (_isAdvAccOnTop) SGSTAccLabel = value; else SGSTInputLabel = value; OnPropertyChanged(nameof(TopSGSTLabel)); }
        }
        public string BottomSGSTLabel
        {
            get => _isAdvAccOnTop ? SGSTInputLabel : SGSTAccLabel;
            set { if (_isAdvAccOnTop) SGSTInputLabel = value; else SGSTAccLabel = value; OnPropertyChanged(nameof(BottomSGSTLabel)); }
        }
        /// <summary>
        /// With the payable side on top, the top Cess caption is CessAdvAccLabel; otherwise it is
        /// CessAccLabel.
        /// </summary>
        public string TopCessLabel
        {
            get => _isAdvAccOnTop ? CessAdvAccLabel : CessAccLabel;
            set { if (_isAdvAccOnTop) CessAdvAccLabel = value; else CessAccLabel = value; OnPropertyChanged(nameof(TopCessLabel)); }
        }
        public string BottomCessLabel
        {
            get => _isAdvAccOnTop ? CessAccLabel : CessAdvAccLabel;
            set { if (_isAdvAccOnTop) CessAccLabel = value; else CessAdvAccLabel = value; OnPropertyChanged(nameof(BottomCessLabel)); }
        }

        /// <summary>
        /// Stored captions, not proxies; only the 3730/3731 branch of updateCaptionsAndVisibility
        /// assigns them.
        /// </summary>
        public string TopACessLabel
        {
            get => _topACessLabel;
            set => SetProperty(ref _topACessLabel, value);
        }
        public string BottomACessLabel
        {
            get => _bottomACessLabel;
            set => SetProperty(ref _bottomACessLabel, value);
        }

        // Individual row visibility properties
        public bool IsTopIGSTRowVisible { get => _isTopIGSTRowVisible; set => SetProperty(ref _isTopIGSTRowVisible, value); }
        /// <summary>
        /// Top and bottom row flags bound by the view; syncPositionalRowVisibility derives them
        /// from the Acc/AdvAcc flags and the 4042 zero-amount rule.
        /// </summary>
        public bool IsTopCGSTRowVisible { get => _isTopCGSTRowVisible; set => SetProperty(ref _isTopCGSTRowVisible, value); }
        public bool IsTopSGSTRowVisible { get => _isTopSGSTRowVisible; set => SetProperty(ref _isTopSGSTRowVisible, value); }
        public bool IsTopCessRowVisible { get => _isTopCessRowVisible; set => SetProperty(ref _isTopCessRowVisible, value); }

        public bool IsBottomIGSTRowVisible { get => _isBottomIGSTRowVisible; set => SetProperty(ref _isBottomIGSTRowVisible, value); }
        public bool IsBottomCGSTRowVisible { get => _isBottomCGSTRowVisible; set => SetProperty(ref _isBottomCGSTRowVisible, value); }
        public bool IsBottomSGSTRowVisible { get => _isBottomSGSTRowVisible; set => SetProperty(ref _isBottomSGSTRowVisible, value); }
        public bool IsBottomCessRowVisible { get => _isBottomCessRowVisible; set => SetProperty(ref _isBottomCessRowVisible, value); }

        /// <summary>
        /// False only for RepID 3854 or 4027 when the company dealer type is services; Initialize
        /// then derives the bottom label enables from it and turns off the shared Cess label.
        /// </summary>
        public bool IsBottomSectionEnabled { get => _isBottomSectionEnabled; set => SetProperty(ref _isBottomSectionEnabled, value); }
        public bool IsBottomIGSTLabelEnabled { get => _isBottomIGSTLabelEnabled; set => SetProperty(ref _isBottomIGSTLabelEnabled, value); }
        public bool IsBottomCGSTLabelEnabled { get => _isBottomCGSTLabelEnabled; set => SetProperty(ref _isBottomCGSTLabelEnabled, value); }
        public bool IsBottomSGSTLabelEnabled { get => _isBottomSGSTLabelEnabled; set => SetProperty(ref _isBottomSGSTLabelEnabled, value); }

        // ACess row visibility properties
        public bool IsTopACessRowVisible { get => _isTopACessRowVisible; set => SetProperty(ref _isTopACessRowVisible, value); }
        /// <summary>
        /// Set from IsACessAdvAccVisible or IsACessAccVisible by the positional sync, and forced
        /// false on page 4042.
        /// </summary>
        public bool IsBottomACessRowVisible { get => _isBottomACessRowVisible; set => SetProperty(ref _isBottomACessRowVisible, value); }

        // Independent label visibility properties
        public bool IsBottomIGSTLabelVisible { get => _isBottomIGSTLabelVisible; set => SetProperty(ref _isBottomIGSTLabelVisible, value); }
        /// <summary>
        /// Bottom label visibility is independent of row visibility; only the GST summary payment
        /// branch hides the CGST, SGST and Cess bottom labels, leaving a single credit row.
        /// </summary>
        public bool IsBottomCGSTLabelVisible { get => _isBottomCGSTLabelVisible; set => SetProperty(ref _isBottomCGSTLabelVisible, value); }
        public bool IsBottomSGSTLabelVisible { get => _isBottomSGSTLabelVisible; set => SetProperty(ref _isBottomSGSTLabelVisible, value); }
        public bool IsBottomCessLabelVisible { get => _isBottomCessLabelVisible; set => SetProperty(ref _isBottomCessLabelVisible, value); }
        public bool IsACessLabelEnabled { get => _isACessLabelEnabled; set => SetProperty(ref _isACessLabelEnabled, value); }
        public bool IsACessTextBoxVisible { get => _isACessTextBoxVisible; set => SetProperty(ref _isACessTextBoxVisible, value); }

        /// <summary>
        /// Initialize computes these derived text box flags once from the final row flags; nothing
        /// recomputes them if rows change afterwards.
        /// </summary>
        public bool IsTopACessTextBoxVisible { get => _isTopACessTextBoxVisible; set => SetProperty(ref _isTopACessTextBoxVisible, value); }
        public bool IsBottomACessTextBoxVisible { get => _isBottomACessTextBoxVisible; set => SetProperty(ref _isBottomACessTextBoxVisible, value); }
        public bool IsBottomCessTextBoxVisible { get => _isBottomCessTextBoxVisible; set => SetProperty(ref _isBottomCessTextBoxVisible, value); }

        public bool IsCaptionRCMVisible { get => _isCaptionRCMVisible; set => SetProperty(ref _isCaptionRCMVisible, value); }
        /// <summary>
        /// Switches between Voucher Series and Journal Voucher Series; both
        /// updateCaptionsAndVisibility and onVoucherTypeChanged write it, and the later call wins.
        /// </summary>
        public string VchSeriesLabel { get => _vchSeriesLabel; set => SetProperty(ref _vchSeriesLabel, value); }
        public bool IsVchTypeVisible
        {
            get => _isVchTypeVisible;
            set => SetProperty(ref _isVchTypeVisible, value);
        }

        // Voucher Type options for GST Payment/Adjustment (Journal/Payment)
        public ObservableCollection<string> VoucherTypeList { get; set; } = new ObservableCollection<string> { "Journal", "Payment" };
        /// <summary>
        /// A new value rebuilds the series list through onVoucherTypeChanged; assigning the current
        /// value does nothing, so setting Journal while Journal is already selected keeps the list
        /// built by InitializeLists.
        /// </summary>
        public string VoucherTypeName
        {
            get => _voucherTypeName;
            set
            {
                if (SetProperty(ref _voucherTypeName, value))
                {
                    onVoucherTypeChanged();
                }
            }
        }

        /// <summary>
        /// When a handler is attached, the host receives the voucher page and takes care of closing
        /// this page and navigating; without a handler, the view model navigates through
        /// NavigationService itself.
        /// </summary>
        public event Action<Page> RequestCloseAndNavigate;

        // --- POPUP PROPERTIES ---
        public bool IsPopupOpen
        {
            get => _isPopupOpen;
            set => SetProperty(ref _isPopupOpen, value);
        }

        /// <summary>
        /// Content of the popup host; OpenPopup and ClosePopup keep it paired with IsPopupOpen.
        /// </summary>
        public object CurrentPopupPage
        {
            get => _currentPopupPage;
            set => SetProperty(ref _currentPopupPage, value);
        }

        /// <summary>
        /// Assigns the page before opening, so the popup never shows the previous content when
        /// IsPopupOpen turns true.
        /// </summary>
        public void OpenPopup(object page)
        {
            CurrentPopupPage = page;
            IsPopupOpen = true;
        }

        /// <summary>
        /// Closes first and then drops the page reference, so the popup is hidden before its
        /// content is removed.
        /// </summary>
        public void ClosePopup()
        {
            IsPopupOpen = false;
            CurrentPopupPage = null;
        }
        // ------------------------
        // Commands
        public ICommand CreateCommand { get; set; }

        /// <summary>
        /// Resolved once from the service registry; every repository call either checks it for null
        /// or is reached only after such a check.
        /// </summary>
        private readonly IInvoiceRepository _repository;

        /// <summary>
        /// Runs before RepOptions is set. InitializeLists loads the Receipt series list, and
        /// initVars, finding no RepOptions, sets today's date and leaves the series blank;
        /// Initialize must follow to apply the report context. CanCreate allows the command
        /// unconditionally, so every check happens inside saveRec.
        /// </summary>
        public AdvanceRCMJVViewModel()
        {
            _repository = ServiceRegistry.Resolve<IInvoiceRepository>();
            InitializeTopMenu();
            InitializeLists();
            initVars();
            CreateCommand = new RelayCommand(saveRec, CanCreate);
        }

        /// <summary>
        /// Called after RepOptions is set. Mirrors VB form_Activate + initializeFormAcc2 flow.
        /// </summary>
        public void Initialize()
        {
            // Resolves the series group code from its name when only the name was supplied,
            // skipping the all-groups marker. The configuration load and the voucher-exists checks
            // key on tmpVchSeriesGrpCode, so this must run first.
            if (RepOptions != null && RepOptions.tmpVchSeriesGrpCode == 0
                && !string.IsNullOrEmpty(RepOptions.VchSeriesGrpName)
                && RepOptions.VchSeriesGrpName != "<<-ALL->>")
            {
                RepOptions.tmpVchSeriesGrpCode = MasterHelper.MasterName2CodeIfExist(
                    RepOptions.VchSeriesGrpName, (int)MasterHelper.MasterTypes.GRP_CLASS);
            }

            // Step 1: Load DB config data FIRST (defaults from database)
            loadConfigDataForAdvanceVchPosting();

            // Step 2: GST Summary (3701) / 3748 amounts
            if (RepOptions != null)
            {
                // Amounts must be read before updateFormAcc2GSTINDIA and the later visibility
                // steps, because those steps test the _m* fields.
                if (RepOptions.RepID == 3701 || RepOptions.RepID == 3748)
                {
                    initGSTSummaryData();
                }
            }

            // Step 2.5: Initialize ITC Claim Summary data (DataCol.Col1)
            if (RepOptions != null && RepOptions.RepID == 4042)
            {
                // Also hides zero-amount components through their label, text box and AdvAcc
                // flags. updateCaptionsAndVisibility later resets the Cess and Addl. Cess label
                // and text box flags to true, which is why the 4042 checks for those two are
                // repeated near the end of this method.
                initInputClaimSummaryData();
            }

            // Step 3: Advance tax pages (3730 / 3731) show the Addl. Cess rows
            if (RepOptions != null)
            {
                if (RepOptions.RepID == 3730 || RepOptions.RepID == 3731)
                {
                    // The Addl. Cess Acc/AdvAcc flags start false; these two pages turn them on
                    // here, before the positional sync copies them into the row flags.
                    IsACessAccVisible = true;
                    IsACessAdvAccVisible = true;
                }
            }

            // Step 4: Initialize dates and series (may overwrite from RepOptions)
            initVars();

            // Step 5: Set captions and visibility, then the GST Summary amount-based visibility
            updateCaptionsAndVisibility();

            // By now initVars has rerun with RepOptions present: it sets the date from the report
            // period, locks it for 3854 and 4027, and fills the series only if it is still blank,
            // so a series loaded from configuration is kept.
            if (RepOptions != null && (RepOptions.RepID == 3701 || RepOptions.RepID == 3748))
            {
                // Must follow updateCaptionsAndVisibility, which resets the Cess flags; the
                // amount-based Acc/AdvAcc choices made here feed the positional sync on the next
                // step.
                updateFormAcc2GSTINDIA();
            }

            // Step 5: Re-apply positional visibility after possible swap
            syncPositionalRowVisibility();

            // Step 6: Cess/ACess visibility for non-GST page (matching VB: Enabled = False)
            if (!Controller.Constants.CompSettings.STSurcharge)
            {
                // Rechecks the settings after updateFormAcc2GSTINDIA, which on adjustment pages
                // sets the Cess flags from amounts alone; this keeps the controls off while the
                // company setting is off.
                IsCessTextBoxVisible = false;
                IsCessLabelEnabled = false;
            }
            if (!Controller.Constants.CompSettings.STSurcharge || !Controller.Constants.CompSettings.SurchargeEnableAddCess)
            {
                IsACessTextBoxVisible = false;
                IsACessLabelEnabled = false;
            }

            // Step 7: For RCM (RepID 3854) and Advance RCM (4027), disable bottom section for services
            if (RepOptions != null)
            {
                if (RepOptions.RepID == 3854 || RepOptions.RepID == 4027)
                {
                    // Only the RCM pages consult the dealer type; every other page keeps the
                    // bottom section enabled.
                    if (Controller.Constants.CompSettings.TypeOfDealer == __enGSTCompType.dtServices)
                    {
                        IsBottomSectionEnabled = false;
                    }
                }
            }

            // Step 8: Secondary forced label enables based on visibility (matches VB workflows)
            IsBottomIGSTLabelEnabled = IsBottomIGSTRowVisible && IsBottomSectionEnabled;
            // Each bottom label is enabled only when its row is visible after the sync and the
            // section is enabled, so a hidden bottom CGST row yields a disabled label even on an
            // enabled section. These are one-time copies that do not follow later row changes.
            IsBottomCGSTLabelEnabled = IsBottomCGSTRowVisible && IsBottomSectionEnabled;
            IsBottomSGSTLabelEnabled = IsBottomSGSTRowVisible && IsBottomSectionEnabled;
            if (!IsBottomSectionEnabled)
            {
                // IsCessLabelEnabled is shared by the top and bottom Cess rows, so a disabled
                // bottom section disables Cess editing on both.
                IsCessLabelEnabled = false;
            }

            // Textbox visibilities
            IsTopACessTextBoxVisible = IsTopACessRowVisible && IsACessTextBoxVisible;
            // The derived Addl. Cess and Cess text box flags are computed once from the final row
            // flags.
            IsBottomACessTextBoxVisible = IsBottomACessRowVisible && IsACessTextBoxVisible;
            IsBottomCessTextBoxVisible = IsBottomCessRowVisible && IsCessTextBoxVisible;

            // Step 9: For ITC Claim Summary (4042), hide rows for zero adjustable amounts
            // VB Form_load: If mCessAdjustable = 0 Then ... txtCess.Enabled = False ... End If
            if (RepOptions != null && RepOptions.RepID == 4042)
            {
                // Repeated because updateCaptionsAndVisibility reset the Cess and Addl. Cess flags
                // after initInputClaimSummaryData first cleared them; the IGST, CGST and SGST
                // flags were not reset, so they need no repeat.
                if (_mCessAdjustable == 0)
                {
                    IsCessLabelEnabled = false;
                    IsCessTextBoxVisible = false;
                    IsCessAdvAccVisible = false;
                }
                if (_mACessAdjustable == 0)
                {
                    IsACessLabelEnabled = false;
                    IsACessTextBoxVisible = false;
                    IsACessAdvAccVisible = false;
                }
            }

            // Step 9: Auto-fill default account values
            autoFillAccountDefaults();
        }

        /// <summary>
        /// Syncs Top/Bottom section row visibility based on the current swap position and
        /// the underlying physical section visibility.
        /// </summary>
        private void syncPositionalRowVisibility()
        {
            // With the payable side on top (RCM pages), top rows follow the AdvAcc flags and
            // bottom rows the Acc flags; otherwise the mapping reverses. On 3701 payment (not on
            // top), bottom rows follow AdvAcc, where updateFormAcc2GSTINDIA left only IGST on, so
            // one credit row remains.
            if (_isAdvAccOnTop)
            {
                IsTopIGSTRowVisible = IsIGSTAdvAccVisible;
                IsTopCGSTRowVisible = IsCGSTAdvAccVisible;
                IsTopSGSTRowVisible = IsSGSTAdvAccVisible;
                IsTopCessRowVisible = IsCessAdvAccVisible;
                IsTopACessRowVisible = IsACessAdvAccVisible;

                IsBottomIGSTRowVisible = IsIGSTAccVisible;
                IsBottomCGSTRowVisible = IsCGSTAccVisible;
                IsBottomSGSTRowVisible = IsSGSTAccVisible;
                IsBottomCessRowVisible = IsCessAccVisible;
                IsBottomACessRowVisible = IsACessAccVisible;
            }
            else
            {
                IsTopIGSTRowVisible = IsIGSTAccVisible;
                IsTopCGSTRowVisible = IsCGSTAccVisible;
                IsTopSGSTRowVisible = IsSGSTAccVisible;
                IsTopCessRowVisible = IsCessAccVisible;
                IsTopACessRowVisible = IsACessAccVisible;

                IsBottomIGSTRowVisible = IsIGSTAdvAccVisible;
                IsBottomCGSTRowVisible = IsCGSTAdvAccVisible;
                IsBottomSGSTRowVisible = IsSGSTAdvAccVisible;
                IsBottomCessRowVisible = IsCessAdvAccVisible;
                IsBottomACessRowVisible = IsACessAdvAccVisible;
            }

            // Page 4042 hides both rows of any component whose adjustable amount is zero per
            // ifZero, overriding the flags just copied from Acc/AdvAcc.
            if (RepOptions != null && RepOptions.RepID == 4042)
            {
                if (CommonFnc.ifZero(_mIGSTAdjustable))
                {
                    IsTopIGSTRowVisible = false;
                    IsBottomIGSTRowVisible = false;
                }
                if (CommonFnc.ifZero(_mCGSTAdjustable))
                {
                    IsTopCGSTRowVisible = false;
                    IsBottomCGSTRowVisible = false;
                }
                if (CommonFnc.ifZero(_mSGSTAdjustable))
                {
                    IsTopSGSTRowVisible = false;
                    IsBottomSGSTRowVisible = false;
                }
                if (CommonFnc.ifZero(_mCessAdjustable))
                {
                    IsTopCessRowVisible = false;
                    IsBottomCessRowVisible = false;
                }

                // Addl. Cess rows are always hidden on the ITC Claim Summary page
                IsTopACessRowVisible = false;
                IsBottomACessRowVisible = false;
            }
        }

        /// <summary>
        /// Detects the page variant from RepOptions.RepID and sets all captions,
        /// visibility flags, and label enable states accordingly. Matches VB Form_load.
        /// </summary>
        private void updateCaptionsAndVisibility()
        {
            // Leaves the initial captions and flags untouched when RepOptions is null. The text
            // returned by GetStateSGSTCaption becomes the prefix of every SGST label below.
            if (RepOptions == null) return;

            int repId = RepOptions.RepID;
            string sgstCaption = Controller.Constants.CompSettings.GetStateSGSTCaption();

            // Advance RCM (3854 / 4027) shows the Payable section on top
            IsAdvAccOnTop = (repId == 3854 || repId == 4027);

            // Deterministic defaults set before branches override below.
            IsTopIGSTRowVisible = true;
            // IsAdvAccOnTop has just been fixed, ahead of every Top/Bottom label assignment below.
            // The row, label and Cess flags are then reset to true, so values from an earlier call
            // do not carry over.
            IsTopCGSTRowVisible = true;
            IsTopSGSTRowVisible = true;
            IsTopCessRowVisible = true;
            IsTopACessRowVisible = true;

            IsBottomIGSTRowVisible = true;
            IsBottomCGSTRowVisible = true;
            IsBottomSGSTRowVisible = true;
            IsBottomCessRowVisible = true;
            IsBottomACessRowVisible = true;

            IsCessLabelEnabled = true;
            IsCessTextBoxVisible = true;
            IsACessLabelEnabled = true;
            IsACessTextBoxVisible = true;

            IsBottomIGSTLabelVisible = true;
            IsBottomCGSTLabelVisible = true;
            IsBottomSGSTLabelVisible = true;
            IsBottomCessLabelVisible = true;
            // Disable Cess / Addl. Cess controls if STSurcharge/SurchargeEnableAddCess is off
            if (!Controller.Constants.CompSettings.STSurcharge)
            {
                // The settings checks follow the resets, so within this method a disabled company
                // setting overrides the true defaults; later steps in Initialize may still change
                // these flags.
                IsCessLabelEnabled = false;
                IsCessTextBoxVisible = false;
            }
            if (!Controller.Constants.CompSettings.STSurcharge || !Controller.Constants.CompSettings.SurchargeEnableAddCess)
            {
                IsACessLabelEnabled = false;
                IsACessTextBoxVisible = false;
            }

            if (repId == 3854 || repId == 4027)
            {
                // The RCM pages hide the Addl. Cess controls whatever the settings.
                IsACessLabelEnabled = false;
                IsACessTextBoxVisible = false;
            }

            // --- Titles & Headers ---
            string reportTitle = "Advance RCM Entry";
            string seriesLabel = "Journal Voucher Series";

            if (repId == 3854 || repId == 4027)
            {
                reportTitle = "Generate 'Consolidated RCM Payable' Voucher";
            }
            else if (repId == 4042)
            {
                // DataCol.col1(10): 1 = Claimed for Previous Period, 2 = To be Claimed in Next Period
                var col1 = DataCol?.Col1;
                // Column 11 of Col1 (index 10) selects the claim period; without DataCol or with
                // fewer than 11 columns it defaults to 1. Convert.ToInt32 throws if the stored
                // value cannot be converted.
                int mClaimFor = (col1 != null && col1.Count >= 11) ? Convert.ToInt32(col1[10]) : 1;
                reportTitle = mClaimFor == 1 ? "Claimed for Previous Period" : "To be Claimed in Next Period";
            }
            else if (repId == 3730)
            {
                reportTitle = "Generate 'Tax on Advance Receipt' Voucher";
            }
            else if (repId == 3731)
            {
                reportTitle = "Generate 'Tax Adjustable against Advance' Voucher";
            }
            else if (repId == 3701 || repId == 3748)
            {
                // Title for GST Summary (Regular Payment vs RCM Payment vs Adjustment)
                if (RepOptions.tmpRecType == 1)
                {
                    // tmpOrgRepID 0 gets the regular payment title; any other value gets the RCM
                    // payment title.
                    reportTitle = (RepOptions.tmpOrgRepID == 0) ? "Generate 'Regular GST Payment' Voucher" : "Generate 'RCM Payment' Voucher";
                    seriesLabel = "Voucher Series";

                    // Preset the voucher type dropdown from the configured series type
                    // (_udtGen.L1: 16 = Journal, 19 = Payment).
                    IsVchTypeVisible = true;
                    // Switching to Payment here rebuilds the series list and selects its first
                    // entry, replacing the series that loadConfigDataForAdvanceVchPosting applied;
                    // staying on Journal changes nothing, because the setter ignores an equal
                    // value.
                    VoucherTypeName = detectGSTPaymentVchTypeName();
                }
                else
                {
                    // tmpOrgRepID values other than 0, 1, 2, 7 and 8 keep the default title.
                    if (RepOptions.tmpOrgRepID == 0) reportTitle = "Generate 'GST Cross Adjustment' Voucher";
                    else if (RepOptions.tmpOrgRepID == 1) reportTitle = "Generate 'GST Input/Output Adjustment' Voucher";
                    else if (RepOptions.tmpOrgRepID == 2) reportTitle = "Generate 'RCM to Regular Tax Adjustment' Voucher";
                    else if (RepOptions.tmpOrgRepID == 7) reportTitle = "Generate 'TDS' to Output Adjustment";
                    else if (RepOptions.tmpOrgRepID == 8) reportTitle = "Generate 'TCS' to Output Adjustment";
                    seriesLabel = "Journal Voucher Series";
                    // Adjustment voucher always uses Journal (16) - no dropdown needed
                }
            }
            // Only the first menu entry's title changes; an empty or missing menu skips the title.
            if (TopMenu != null && TopMenu.Count > 0) TopMenu[0].TitleText = reportTitle;


            VchSeriesLabel = seriesLabel;

            // VB Form_load: "Account(s) to be Credited as Tax Payable against Advance Receipt"
            // and "Account(s) to be Debited as Tax Adjustable against Tax Paid on Advance"
            if (repId == 3730) // TaxOnAdvanceReceipt
            {
                SectionCreditCaption = "Account(s) to be Credited as Tax Payable against Advance Receipt";
                SectionDebitCaption = "Account(s) to be Debited as Tax Adjustable against Tax Paid on Advance";
            }
            else if (repId == 3731) // TaxAdjustableAgainstAdvance
            {
                SectionCreditCaption = "Account(s) to be Debited as Tax Payable against Advance Receipt";
                SectionDebitCaption = "Account(s) to be Credited as Tax Adjustable against Tax Paid on Advance";
            }
            else if (repId == 3701 || repId == 3748 || repId == 4042)
            {
                SectionCreditCaption = "Account(s) to be Debited";
                SectionDebitCaption = "Account(s) to be Credited";
            }
            else
            {
                SectionCreditCaption = "Account(s) to be Credited as RCM Tax Payable";
                SectionDebitCaption = "Account(s) to be Debited as RCM Input Available";
            }

            // Submitted captions
            bool captionRcmVis = false;

            // Captions go through the Top/Bottom proxies, so on the RCM pages (on top)
            // TopIGSTLabel writes IGSTAccLabel, while on every other page it writes
            // IGSTInputLabel.
            if (repId == 3854 || repId == 4027)
            {
                TopIGSTLabel = "IGST Payable (RCM)";
                TopCGSTLabel = "CGST Payable(RCM)";
                TopSGSTLabel = $"{sgstCaption} Payable (RCM)";
                TopCessLabel = "Cess Payable (RCM)";
                BottomIGSTLabel = "IGST Input Available (RCM)";
                BottomCGSTLabel = "CGST Input Available (RCM)";
                BottomSGSTLabel = $"{sgstCaption} Input Available (RCM)";
                BottomCessLabel = "Cess Input Available (RCM)";
                captionRcmVis = true;
            }
            else if (repId == 3701 || repId == 3748)
            {
                TopIGSTLabel = "IGST Account to be Debited";
                TopCGSTLabel = "CGST Account to be Debited";
                TopSGSTLabel = $"{sgstCaption} Account to be Debited";
                TopCessLabel = "Cess Account to be Debited";
                if (RepOptions.tmpRecType == 2)
                {
                    BottomIGSTLabel = "IGST Account to be Credited";
                    BottomCGSTLabel = "CGST Account to be Credited";
                    BottomSGSTLabel = $"{sgstCaption} Account to be Credited";
                    BottomCessLabel = "Cess Account to be Credited";
                }
                else
                {
                    // Payment mode keeps one credit row: the bottom IGST row is relabelled as the
                    // single account to be credited, and the other bottom rows and their labels
                    // are hidden.
                    BottomIGSTLabel = "Account to be Credited";
                    IsBottomCGSTLabelVisible = false;
                    IsBottomSGSTLabelVisible = false;
                    IsBottomCessLabelVisible = false;
                    IsBottomCGSTRowVisible = false;
                    IsBottomSGSTRowVisible = false;
                    IsBottomCessRowVisible = false;
                }
            }
            else if (repId == 4042)
            {
                TopIGSTLabel = "IGST Account to be Debited";
                TopCGSTLabel = "CGST Account to be Debited";
                TopSGSTLabel = $"{sgstCaption} Account to be Debited";
                TopCessLabel = "Cess Account to be Debited";
                BottomIGSTLabel = "IGST Account to be Credited";
                BottomCGSTLabel = "CGST Account to be Credited";
                BottomSGSTLabel = $"{sgstCaption} Account to be Credited";
                BottomCessLabel = "Cess Account to be Credited";
                // Zero-amount rows are hidden here; syncPositionalRowVisibility applies the same
                // ifZero rule again after it recomputes the rows.
                if (CommonFnc.ifZero(_mIGSTAdjustable))
                {
                    IsTopIGSTRowVisible = false;
                    IsBottomIGSTRowVisible = false;
                }
                if (CommonFnc.ifZero(_mCGSTAdjustable))
                {
                    IsTopCGSTRowVisible = false;
                    IsBottomCGSTRowVisible = false;
                }
                if (CommonFnc.ifZero(_mSGSTAdjustable))
                {
                    IsTopSGSTRowVisible = false;
                    IsBottomSGSTRowVisible = false;
                }
                if (CommonFnc.ifZero(_mCessAdjustable))
                {
                    IsTopCessRowVisible = false;
                    IsBottomCessRowVisible = false;
                }
            }
            else if (repId == 3730 || repId == 3731)
            {
                TopIGSTLabel = "IGST Tax Payable";
                TopCGSTLabel = "CGST Tax Payable";
                TopSGSTLabel = $"{sgstCaption} Payable against Advance Receipt";
                TopCessLabel = "Cess Payable against Advance Receipt";
                TopACessLabel = "Addl. Cess Payable against Advance Receipt";
                BottomIGSTLabel = "IGST Adjustable Agnst. Advance";
                BottomCGSTLabel = "CGST Adjustable Agnst. Advance";
                BottomSGSTLabel = $"{sgstCaption} Adjustable against Tax Paid on Advance";
                BottomCessLabel = "Cess Adjustable against Tax Paid on Advance";
                BottomACessLabel = "Addl. Cess Adjustable against Tax Paid on Advance";
            }
            IsCaptionRCMVisible = captionRcmVis;
            // RegionType narrows rows only on pages outside the RCM, GST summary and ITC set:
            // intra-state hides IGST and inter-state hides CGST and SGST. The same two flags also
            // gate the advance voucher entries and their validation.
            if (repId != 3854 && repId != 4027 && repId != 3701 && repId != 3748 && repId != 4042)
            {
                // Visibility per page variant based on RegionType
                if (RepOptions.RegionType == TLocalType.ltIntra)
                {
                    IsIGSTVisible = false;
                    IsTopIGSTRowVisible = false;
                    IsBottomIGSTRowVisible = false;
                }
                else if (RepOptions.RegionType == TLocalType.ltInter)
                {
                    IsCGSTSGSTVisible = false;
                    IsTopCGSTRowVisible = false;
                    IsTopSGSTRowVisible = false;
                    IsBottomCGSTRowVisible = false;
                    IsBottomSGSTRowVisible = false;
                }
            }
        }

        private void InitializeTopMenu()
        {
            // The title here is a placeholder that updateCaptionsAndVisibility replaces; the back
            // button pops the navigation stack without saving anything.
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Advance RCM Entry",
                    UsedForListing = false,
                    ShowStarButton = false,
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(BackCommandExecute)
                }
            };
        }

        /// <summary>
        /// Reads _udtGen.L1 (PaymentRcpSeries of original series) and
        /// returns "Journal" for 16 or 0 and "Payment" otherwise.
        /// </summary>
        private string detectGSTPaymentVchTypeName()
        {
            try
            {
                // A missing _udtGen or an unset L1 (0) is treated like 16 and yields Journal; any
                // other stored value yields Payment. Only loadConfigDataForAdvanceVchPosting fills
                // L1, so without a saved row the type stays Journal.
                int paymentRcpSeries = _udtGen?.L1 ?? 0;
                switch (paymentRcpSeries)
                {
                    case 16:
                    case 0:
                        return "Journal";
                    default:
                        return "Payment";
                }
            }
            catch { }
            return "Journal";
        }

        private void BackCommandExecute(object obj)
        {
            NavigationService.Instance.GoBack();
        }

        private void InitializeLists()
        {
            // VB: Series(16) = Receipt & Journal — Advance RCM uses Journal series
            var service = new InvoiceService();
            // Loads series for TVchType.Receipt, the same type the advance, RCM and ITC builders
            // resolve series under; a null result becomes an empty list.
            var seriesList = service.GetSeriesList((int)TVchType.Receipt);
            JournalVoucherSeriesList = new ObservableCollection<string>(seriesList ?? new System.Collections.Generic.List<string>());
        }

        /// <summary>
        /// Rebuilds the Voucher Series list whenever the user toggles between
        /// Journal (16) and Payment (19).
        /// </summary>
        private void onVoucherTypeChanged()
        {
            // Journal maps to TVchType.Receipt and Payment to TVchType.Payment, the same mapping
            // that ValidateForm, saveConfigDataForAdvanceVchPosting and buildGSTSummaryDTO use, so
            // the series must belong to the type selected here.
            int vchType = VoucherTypeName == "Payment" ? (int)TVchType.Payment : (int)TVchType.Receipt;
            var service = new InvoiceService();
            var seriesList = service.GetSeriesList(vchType);
            // Clears and refills the existing collection rather than replacing it, so the bound
            // dropdown keeps its source. The current series becomes the first new entry when the
            // list is not empty and stays as it was when the list is empty.
            JournalVoucherSeriesList.Clear();
            if (seriesList == null) seriesList = new System.Collections.Generic.List<string>();
            foreach (var s in seriesList) JournalVoucherSeriesList.Add(s);
            // Auto-select the first series of the new vchType so the dropdown
            // never starts blank after switching Journal -> Payment.
            if (JournalVoucherSeriesList.Count > 0)
                JournalVoucherSeries = JournalVoucherSeriesList[0];
            VchSeriesLabel = VoucherTypeName == "Payment" ? "Voucher Series" : "Journal Voucher Series";
            OnPropertyChanged(nameof(JournalVoucherSeriesList));
        }

        private void initVars()
        {
            // Set date from RepOptions
            if (RepOptions != null)
            {
                // Page 3854 posts on the report start date, the pages listed below on the end
                // date, and any other page on the start date; without RepOptions, as in the
                // constructor, the date is today.
                if (RepOptions.RepID == 3854)
                {
                    VoucherDate = RepOptions.StartDate.ToString("dd-MM-yyyy");
                }
                // These pages post the voucher on the report End Date
                else if (RepOptions.RepID == 3701
                      || RepOptions.RepID == 3748
                      || RepOptions.RepID == 3730
                      || RepOptions.RepID == 3731
                      || RepOptions.RepID == 4027
                      || RepOptions.RepID == 4042)
                {
                    VoucherDate = RepOptions.EndDate.ToString("dd-MM-yyyy");
                }
                else
                {
                    VoucherDate = RepOptions.StartDate.ToString("dd-MM-yyyy");
                }
            }
            else
            {
                VoucherDate = DateTime.Today.ToString("dd-MM-yyyy");
            }

            // Picks the first series only when none is set, RepOptions is present and the page is
            // not a GST summary page; on those pages the series stays blank unless the
            // configuration or the voucher type change supplies one.
            if (string.IsNullOrEmpty(JournalVoucherSeries) && JournalVoucherSeriesList != null && JournalVoucherSeriesList.Count > 0)
            {
                 if (RepOptions != null && RepOptions.RepID != 3701 && RepOptions.RepID != 3748)
                 {
                     JournalVoucherSeries = JournalVoucherSeriesList[0];
                 }
            }

            // Advance RCM (3854) and Consolidated Advance RCM (4027): Voucher Date is READ-ONLY.
            IsVoucherDateReadOnly = RepOptions != null &&
                (RepOptions.RepID == 3854 || RepOptions.RepID == 4027);
        }

        /// <summary>
        /// Maps RepID + tmpRecType + tmpOrgRepID to the AdvanceVchConfig type.
        /// </summary>
        private int getConfigType()
        {
            // Returns the configuration type under which account defaults are stored. Examples:
            // 3701 with tmpRecType 1 and tmpOrgRepID 0 gives 124, with tmpOrgRepID 3 gives 125;
            // 3748 with tmpOrgRepID 0 gives 130; 4042 with claim period 2 gives 152. Unlisted
            // pages and null RepOptions give 122. Load and save both call it, so the same page
            // state reads and writes the same row.
            if (RepOptions == null) return 122;

            int repId = RepOptions.RepID;
            if (repId == 3730 || repId == 3731)
                return 121;
            if (repId == 3701)
            {
                if (RepOptions.tmpRecType == 1)
                {
                    return RepOptions.tmpOrgRepID == 0 ? 124 : 125;
                }
                // tmpRecType other than 1 reaches these checks; tmpOrgRepID 7 or 8 matches none of
                // them and falls through to 122, though the load and save methods return before
                // calling this for those cases.
                if (RepOptions.tmpOrgRepID == 1) return 126;
                if (RepOptions.tmpOrgRepID == 0) return 127;
                if (RepOptions.tmpOrgRepID == 2) return 128;
            }
            else if (repId == 3748)
            {
                return RepOptions.tmpOrgRepID == 0 ? 130 : 131;
            }
            else if (repId == 4042) // RepIDInputClaimSummary
            {
                var col1 = DataCol?.Col1;
                var mClaimFor = (col1 != null && col1.Count >= 11) ? Convert.ToInt32(col1[10]) : 1;
                return mClaimFor == 1 ? 151 : 152;
            }
            return 122;
        }

        /// <summary>
        /// Loads default account/series values from AdvVchConfig.
        /// </summary>
        private void loadConfigDataForAdvanceVchPosting()
        {
            // Without a repository, or for TDS/TCS adjustment, the fields keep what they held; a
            // missing configuration row returns before _udtGen is touched.
            if (_repository == null) return;

            // VB: No config table entry needed for TDS / TCS adjustment
            if (RepOptions != null && RepOptions.RepID == 3701
                && RepOptions.tmpRecType == 2
                && (RepOptions.tmpOrgRepID == 7 || RepOptions.tmpOrgRepID == 8))
                return;

            int configType = getConfigType();
            long vchSeriesGrpCode = RepOptions?.tmpVchSeriesGrpCode ?? 0;

            var udtAdvAdjCon = _repository.loadConfigDataForAdvanceVchPosting(configType, vchSeriesGrpCode);
            if (udtAdvAdjCon == null) return;

            // Stored codes become names again: L1 through its master name into a series name,
            // L2-L12 into ledger names. L10 is not read, and the save packet has no L10 either.
            // L13 keeps the voucher type for detectGSTPaymentVchTypeName.
            _udtGen.S1 = MasterHelper.MasterName2Series(MasterHelper.masterCode2NameIfExist(udtAdvAdjCon.L1));
            _udtGen.S2 = MasterHelper.masterCode2NameIfExist(udtAdvAdjCon.L2);
            _udtGen.S3 = MasterHelper.masterCode2NameIfExist(udtAdvAdjCon.L3);
            _udtGen.S4 = MasterHelper.masterCode2NameIfExist(udtAdvAdjCon.L4);
            _udtGen.S5 = MasterHelper.masterCode2NameIfExist(udtAdvAdjCon.L5);
            _udtGen.S6 = MasterHelper.masterCode2NameIfExist(udtAdvAdjCon.L6);
            _udtGen.S7 = MasterHelper.masterCode2NameIfExist(udtAdvAdjCon.L7);
            _udtGen.S8 = MasterHelper.masterCode2NameIfExist(udtAdvAdjCon.L8);
            _udtGen.S9 = MasterHelper.masterCode2NameIfExist(udtAdvAdjCon.L9);
            _udtGen.S11 = MasterHelper.masterCode2NameIfExist(udtAdvAdjCon.L11);
            _udtGen.S12 = MasterHelper.masterCode2NameIfExist(udtAdvAdjCon.L12);
            _udtGen.L1 = (int)udtAdvAdjCon.L13; // PaymentRcpSeries

            // Outside page 4042 the names overwrite the account fields directly, so this must run
            // before autofill, which fills only blanks. Page 4042 takes just the series here and
            // reads the account names from _udtGen later in
            // autoFillAccountDefaultsForITCClaimSummary.
            if (RepOptions == null || RepOptions.RepID != 4042)
            {
                if (!string.IsNullOrEmpty(_udtGen.S1))
                {
                    JournalVoucherSeries = _udtGen.S1;
                }

                // Pairs with the save packet: S2 IGST input, S3 IGST payable, S4 CGST input, S5
                // CGST payable, and so on through S11 and S12 for Addl. Cess; a null name becomes
                // an empty string.
                IGSTInputAvailable = _udtGen.S2 ?? "";
                IGSTPayable = _udtGen.S3 ?? "";
                CGSTInputAvailable = _udtGen.S4 ?? "";
                CGSTPayable = _udtGen.S5 ?? "";
                SGSTInputAvailable = _udtGen.S6 ?? "";
                SGSTPayable = _udtGen.S7 ?? "";
                CessInputAvailable = _udtGen.S8 ?? "";
                CessPayable = _udtGen.S9 ?? "";
                ACessInputAvailable = _udtGen.S11 ?? "";
                ACessPayable = _udtGen.S12 ?? "";
            }
            else
            {
                if (!string.IsNullOrEmpty(_udtGen.S1))
                {
                    JournalVoucherSeries = _udtGen.S1;
                }
            }
        }

        /// <summary>
        /// Auto-fills default account values from the tax type account defaults.
        /// </summary>
        private void autoFillAccountDefaults()
        {
            // Runs last in Initialize, so it sees the configuration values and the final
            // visibility and label flags. The RCM, advance and GST summary fills touch only blank
            // fields; the ITC fill rewrites each enabled field.
            if (RepOptions == null) return;

            int repId = RepOptions.RepID;

            if (repId == 3854 || repId == 4027)
            {
                autoFillAccountDefaultsForRCM();
            }
            else if (repId == 3730 || repId == 3731)
            {
                autoFillAccountDefaultsForAdvance();
            }
            else if (repId == 3701 || repId == 3748)
            {
                autoFillAccountDefaultsForGSTSummary();
            }
            else if (repId == 4042)
            {
                autoFillAccountDefaultsForITCClaimSummary();
            }
        }

        /// <summary>
        /// Input Available fields default to fixed ledger names when such a master exists. Payable
        /// fields default to the account that getAccCodeFromTaxType returns for the RCM tax types
        /// with the debit flag, assigned only when the call returns nonzero. Cess fields need the
        /// Cess setting, and Addl. Cess is not filled on these pages.
        /// </summary>
        private void autoFillAccountDefaultsForRCM()
        {
            // IGST Input Available (RCM)
            if (CommonFnc.blankStr(IGSTInputAvailable) && MasterHelper.MasterNameExist("IGST Input Available (RCM)"))
                IGSTInputAvailable = "IGST Input Available (RCM)";
            // IGST Payable (RCM)
            if (CommonFnc.blankStr(IGSTPayable))
            {
                string tempAcc = "";
                // tempAcc receives the looked-up name by ref; a zero return leaves the field blank
                // for the user to choose.
                if (OtherServices.getAccCodeFromTaxType((int)AccdeftaxtypedetailEnum.dsTaxableMaterialRCM, ref tempAcc, (int)TobeCreditedType.Dr) != 0)
                    IGSTPayable = tempAcc;
            }

            // CGST Input Available (RCM)
            if (CommonFnc.blankStr(CGSTInputAvailable) && MasterHelper.MasterNameExist("CGST Input Available (RCM)"))
                CGSTInputAvailable = "CGST Input Available (RCM)";
            // CGST Payable (RCM)
            if (CommonFnc.blankStr(CGSTPayable))
            {
                string tempAcc = "";
                if (OtherServices.getAccCodeFromTaxType((int)AccdeftaxtypedetailEnum.dsCentIGSTOffsetRCM, ref tempAcc, (int)TobeCreditedType.Dr) != 0)
                    CGSTPayable = tempAcc;
            }

            // SGST Input Available (RCM)
            if (CommonFnc.blankStr(SGSTInputAvailable) && MasterHelper.MasterNameExist("SGST Input Available (RCM)"))
                SGSTInputAvailable = "SGST Input Available (RCM)";
            // SGST Payable (RCM)
            if (CommonFnc.blankStr(SGSTPayable))
            {
                string tempAcc = "";
                if (OtherServices.getAccCodeFromTaxType((int)AccdeftaxtypedetailEnum.dsSateIGSTOffsetRCM, ref tempAcc, (int)TobeCreditedType.Dr) != 0)
                    SGSTPayable = tempAcc;
            }

            // Cess Input Available (RCM)
            if (IsCessVisible && CommonFnc.blankStr(CessInputAvailable) && MasterHelper.MasterNameExist("Cess Input Available (RCM)"))
                CessInputAvailable = "Cess Input Available (RCM)";
            // Cess Payable (RCM)
            if (IsCessVisible && CommonFnc.blankStr(CessPayable))
            {
                string tempAcc = "";
                if (OtherServices.getAccCodeFromTaxType((int)AccdeftaxtypedetailEnum.dsCessIGSTOffsetRCM, ref tempAcc, (int)TobeCreditedType.Dr) != 0)
                    CessPayable = tempAcc;
            }
        }

        /// <summary>
        /// Reverses the RCM pattern: the Input Available fields come from the non-RCM tax types and
        /// the Payable fields from fixed 'Adjustable Agnst. Advance' ledger names. The SGST name is
        /// built from the state caption, and Addl. Cess is filled only when both surcharge settings
        /// are on.
        /// </summary>
        private void autoFillAccountDefaultsForAdvance()
        {
            if (CommonFnc.blankStr(IGSTInputAvailable))
            {
                string tempAcc = "";
                if (OtherServices.getAccCodeFromTaxType((int)AccdeftaxtypedetailEnum.dsTaxableMaterial, ref tempAcc, (int)TobeCreditedType.Dr) != 0)
                    IGSTInputAvailable = tempAcc;
            }

            if (CommonFnc.blankStr(IGSTPayable) && MasterHelper.MasterNameExist("IGST Adjustable Agnst. Advance"))
                IGSTPayable = "IGST Adjustable Agnst. Advance";

            if (CommonFnc.blankStr(CGSTInputAvailable))
            {
                string tempAcc = "";
                if (OtherServices.getAccCodeFromTaxType((int)AccdeftaxtypedetailEnum.dsCentIGSTOffset, ref tempAcc, (int)TobeCreditedType.Dr) != 0)
                    CGSTInputAvailable = tempAcc;
            }

            if (CommonFnc.blankStr(CGSTPayable) && MasterHelper.MasterNameExist("CGST Adjustable Agnst. Advance"))
                CGSTPayable = "CGST Adjustable Agnst. Advance";

            if (CommonFnc.blankStr(SGSTInputAvailable))
            {
                string tempAcc = "";
                if (OtherServices.getAccCodeFromTaxType((int)AccdeftaxtypedetailEnum.dsSateIGSTOffset, ref tempAcc, (int)TobeCreditedType.Dr) != 0)
                    SGSTInputAvailable = tempAcc;
            }

            // Fallback: SGST Adjustable Agnst. Advance
            if (CommonFnc.blankStr(SGSTPayable))
            {
                string sgstCaption = Controller.Constants.CompSettings.GetStateSGSTCaption() + " Adjustable Agnst. Advance";
                if (MasterHelper.MasterNameExist(sgstCaption))
                    SGSTPayable = sgstCaption;
            }

            if (IsCessVisible && CommonFnc.blankStr(CessInputAvailable))
            {
                string tempAcc = "";
                if (OtherServices.getAccCodeFromTaxType((int)AccdeftaxtypedetailEnum.dsCessOffset, ref tempAcc, (int)TobeCreditedType.Dr) != 0)
                    CessInputAvailable = tempAcc;
            }

            if (IsCessVisible && CommonFnc.blankStr(CessPayable) && MasterHelper.MasterNameExist("Cess Adjustable Agnst. Advance"))
                CessPayable = "Cess Adjustable Agnst. Advance";

            if (Controller.Constants.CompSettings.STSurcharge && Controller.Constants.CompSettings.SurchargeEnableAddCess && CommonFnc.blankStr(ACessInputAvailable))
            {
                string tempAcc = "";
                if (OtherServices.getAccCodeFromTaxType((int)AccdeftaxtypedetailEnum.dsAdditionalSurchargeOffset, ref tempAcc, (int)TobeCreditedType.Dr) != 0)
                    ACessInputAvailable = tempAcc;
            }

            if (Controller.Constants.CompSettings.STSurcharge && Controller.Constants.CompSettings.SurchargeEnableAddCess && CommonFnc.blankStr(ACessPayable) && MasterHelper.MasterNameExist("Add. Cess Adjustable Agnst. Advance"))
                ACessPayable = "Add. Cess Adjustable Agnst. Advance";
        }

        /// <summary>
        /// The claim period decides which side gets a tax-type default: period 1 looks up the input
        /// side with account type 2 and clears the payable side, period 2 looks up the payable side
        /// with type 1 and clears the input side, and any other value clears both. A saved
        /// configuration name takes precedence, and fields of components whose label is disabled
        /// stay untouched.
        /// </summary>
        private void autoFillAccountDefaultsForITCClaimSummary()
        {
            // Populate from the saved config (_udtGen) or fall back to the tax type defaults based on mClaimFor
            var col1 = DataCol?.Col1;
            int mClaimFor = (col1 != null && col1.Count >= 11) ? Convert.ToInt32(col1[10]) : 1;

            string tempAcc = "";
            if (IsIGSTLabelEnabled)
            {
                if (!CommonFnc.blankStr(_udtGen.S2)) IGSTInputAvailable = _udtGen.S2;
                else if (mClaimFor == 1) 
                {
                    // Inside this branch mClaimFor is 1, so the type passed is 2; the payable
                    // branches run only for 2 and pass 1.
                    int igstAccType = mClaimFor == 1 ? 2 : 1;
                    OtherServices.getAccCodeFromTaxType((int)AccdeftaxtypedetailEnum.dsTaxableMaterial, ref tempAcc, igstAccType);
                    // The lookup's return value is not checked; tempAcc is reset after each use so
                    // one component's result cannot carry into the next lookup.
                    IGSTInputAvailable = tempAcc; tempAcc = "";
                }
                else IGSTInputAvailable = "";
            }

            if (IsIGSTLabelEnabled)
            {
                if (!CommonFnc.blankStr(_udtGen.S3)) IGSTPayable = _udtGen.S3;
                else if (mClaimFor == 2) 
                {
                    int igstAccType = mClaimFor == 1 ? 2 : 1;
                    OtherServices.getAccCodeFromTaxType((int)AccdeftaxtypedetailEnum.dsTaxableMaterial, ref tempAcc, igstAccType);
                    IGSTPayable = tempAcc; tempAcc = "";
                }
                else IGSTPayable = "";
            }

            if (IsCGSTLabelEnabled)
            {
                if (!CommonFnc.blankStr(_udtGen.S4)) CGSTInputAvailable = _udtGen.S4;
                else if (mClaimFor == 1)
                {
                    int igstAccType = mClaimFor == 1 ? 2 : 1;
                    OtherServices.getAccCodeFromTaxType((int)AccdeftaxtypedetailEnum.dsCentIGSTOffset, ref tempAcc, igstAccType);
                    CGSTInputAvailable = tempAcc; tempAcc = "";
                }
                else CGSTInputAvailable = "";
            }

            if (IsCGSTLabelEnabled)
            {
                if (!CommonFnc.blankStr(_udtGen.S5)) CGSTPayable = _udtGen.S5;
                else if (mClaimFor == 2)
                {
                    int igstAccType = mClaimFor == 1 ? 2 : 1;
                    OtherServices.getAccCodeFromTaxType((int)AccdeftaxtypedetailEnum.dsCentIGSTOffset, ref tempAcc, igstAccType);
                    CGSTPayable = tempAcc; tempAcc = "";
                }
                else CGSTPayable = "";
            }

            if (IsSGSTLabelEnabled)
            {
                if (!CommonFnc.blankStr(_udtGen.S6)) SGSTInputAvailable = _udtGen.S6;
                else if (mClaimFor == 1)
                {
                    int igstAccType = mClaimFor == 1 ? 2 : 1;
                    OtherServices.getAccCodeFromTaxType((int)AccdeftaxtypedetailEnum.dsSateIGSTOffset, ref tempAcc, igstAccType);
                    SGSTInputAvailable = tempAcc; tempAcc = "";
                }
                else SGSTInputAvailable = "";
            }

            if (IsSGSTLabelEnabled)
            {
                if (!CommonFnc.blankStr(_udtGen.S7)) SGSTPayable = _udtGen.S7;
                else if (mClaimFor == 2)
                {
                    int igstAccType = mClaimFor == 1 ? 2 : 1;
                    OtherServices.getAccCodeFromTaxType((int)AccdeftaxtypedetailEnum.dsSateIGSTOffset, ref tempAcc, igstAccType);
                    SGSTPayable = tempAcc; tempAcc = "";
                }
                else SGSTPayable = "";
            }

            if (IsCessLabelEnabled)
            {
                if (!CommonFnc.blankStr(_udtGen.S8)) CessInputAvailable = _udtGen.S8;
                else if (mClaimFor == 1)
                {
                    int igstAccType = mClaimFor == 1 ? 2 : 1;
                    OtherServices.getAccCodeFromTaxType((int)AccdeftaxtypedetailEnum.dsCessOffset, ref tempAcc, igstAccType);
                    CessInputAvailable = tempAcc; tempAcc = "";
                }
                else CessInputAvailable = "";
            }

            if (IsCessLabelEnabled)
            {
                if (!CommonFnc.blankStr(_udtGen.S9)) CessPayable = _udtGen.S9;
                else if (mClaimFor == 2)
                {
                    int igstAccType = mClaimFor == 1 ? 2 : 1;
                    OtherServices.getAccCodeFromTaxType((int)AccdeftaxtypedetailEnum.dsCessOffset, ref tempAcc, igstAccType);
                    CessPayable = tempAcc; tempAcc = "";
                }
                else CessPayable = "";
            }
        }

        /// <summary>
        /// Fills each blank account of a visible component from the tax-type defaults and assigns a
        /// result only when it is non-empty. On payment pages IGSTPayable, the single credit
        /// account, gets no default, so it comes from the configuration or the user.
        /// </summary>
        private void autoFillAccountDefaultsForGSTSummary()
        {
            // tmpRecType: 1 = Payment, 2 = Adjustment.
            // tmpOrgRepID: 0 = Regular, 1 = Input/Output, 2 = RCM, 7 = TDS, 8 = TCS.

            if (IsIGSTAccVisible && CommonFnc.blankStr(IGSTInputAvailable))
            {
                string tempAcc = "";
                // Payment takes the regular tax type for tmpOrgRepID 0 and the RCM type otherwise,
                // both with the debit flag; adjustment uses the regular type with the credit flag
                // for tmpOrgRepID 2 and the debit flag for every other value.
                if (RepOptions.tmpRecType == 1)
                {
                    if (RepOptions.tmpOrgRepID == 0)
                        OtherServices.getAccCodeFromTaxType((int)AccdeftaxtypedetailEnum.dsTaxableMaterial, ref tempAcc, (int)TobeCreditedType.Dr);
                    else
                        OtherServices.getAccCodeFromTaxType((int)AccdeftaxtypedetailEnum.dsTaxableMaterialRCM, ref tempAcc, (int)TobeCreditedType.Dr);
                }
                else if (RepOptions.tmpOrgRepID == 2)
                {
                    OtherServices.getAccCodeFromTaxType((int)AccdeftaxtypedetailEnum.dsTaxableMaterial, ref tempAcc, (int)TobeCreditedType.Cr);
                }
                else
                {
                    OtherServices.getAccCodeFromTaxType((int)AccdeftaxtypedetailEnum.dsTaxableMaterial, ref tempAcc, (int)TobeCreditedType.Dr);
                }
                if (!string.IsNullOrEmpty(tempAcc)) IGSTInputAvailable = tempAcc;
            }

            if (IsCGSTAccVisible && CommonFnc.blankStr(CGSTInputAvailable))
            {
                string tempAcc = "";
                if (RepOptions.tmpRecType == 1)
                {
                    if (RepOptions.tmpOrgRepID == 0)
                        OtherServices.getAccCodeFromTaxType((int)AccdeftaxtypedetailEnum.dsCentIGSTOffset, ref tempAcc, (int)TobeCreditedType.Dr);
                    else
                        OtherServices.getAccCodeFromTaxType((int)AccdeftaxtypedetailEnum.dsCentIGSTOffsetRCM, ref tempAcc, (int)TobeCreditedType.Dr);
                }
                else if (RepOptions.tmpOrgRepID == 2)
                {
                    OtherServices.getAccCodeFromTaxType((int)AccdeftaxtypedetailEnum.dsCentIGSTOffset, ref tempAcc, (int)TobeCreditedType.Cr);
                }
                else
                {
                    OtherServices.getAccCodeFromTaxType((int)AccdeftaxtypedetailEnum.dsCentIGSTOffset, ref tempAcc, (int)TobeCreditedType.Dr);
                }
                if (!string.IsNullOrEmpty(tempAcc)) CGSTInputAvailable = tempAcc;
            }

            if (IsSGSTAccVisible && CommonFnc.blankStr(SGSTInputAvailable))
            {
                string tempAcc = "";
                if (RepOptions.tmpRecType == 1)
                {
                    if (RepOptions.tmpOrgRepID == 0)
                        OtherServices.getAccCodeFromTaxType((int)AccdeftaxtypedetailEnum.dsSateIGSTOffset, ref tempAcc, (int)TobeCreditedType.Dr);
                    else
                        OtherServices.getAccCodeFromTaxType((int)AccdeftaxtypedetailEnum.dsSateIGSTOffsetRCM, ref tempAcc, (int)TobeCreditedType.Dr);
                }
                else if (RepOptions.tmpOrgRepID == 2)
                {
                    OtherServices.getAccCodeFromTaxType((int)AccdeftaxtypedetailEnum.dsSateIGSTOffset, ref tempAcc, (int)TobeCreditedType.Cr);
                }
                else
                {
                    OtherServices.getAccCodeFromTaxType((int)AccdeftaxtypedetailEnum.dsSateIGSTOffset, ref tempAcc, (int)TobeCreditedType.Dr);
                }
                if (!string.IsNullOrEmpty(tempAcc)) SGSTInputAvailable = tempAcc;
            }

            // Needs both the Cess text box and label. Payment with tmpOrgRepID other than 0 uses
            // the RCM Cess type, and adjustments with tmpOrgRepID 7 or 8 look up nothing.
            if (IsCessTextBoxVisible && IsCessLabelEnabled && CommonFnc.blankStr(CessInputAvailable))
            {
                string tempAcc = "";
                if (RepOptions.tmpRecType == 1)
                {
                    if (RepOptions.tmpOrgRepID == 0)
                        OtherServices.getAccCodeFromTaxType((int)AccdeftaxtypedetailEnum.dsCessOffset, ref tempAcc, (int)TobeCreditedType.Dr);
                    else
                        OtherServices.getAccCodeFromTaxType((int)AccdeftaxtypedetailEnum.dsCessIGSTOffsetRCM, ref tempAcc, (int)TobeCreditedType.Dr);
                }
                else if (RepOptions.tmpOrgRepID == 1 || RepOptions.tmpOrgRepID == 0 || RepOptions.tmpOrgRepID == 2)
                {
                    if (RepOptions.tmpOrgRepID == 2)
                        OtherServices.getAccCodeFromTaxType((int)AccdeftaxtypedetailEnum.dsCessOffset, ref tempAcc, (int)TobeCreditedType.Cr);
                    else
                        OtherServices.getAccCodeFromTaxType((int)AccdeftaxtypedetailEnum.dsCessOffset, ref tempAcc, (int)TobeCreditedType.Dr);
                }
                if (!string.IsNullOrEmpty(tempAcc)) CessInputAvailable = tempAcc;
            }

            // Addl. Cess input has a default only for regular payment (tmpRecType 1, tmpOrgRepID
            // 0) and for input/output adjustment (tmpOrgRepID 1).
            if (IsACessTextBoxVisible && IsACessLabelEnabled && CommonFnc.blankStr(ACessInputAvailable))
            {
                string tempAcc = "";
                if (RepOptions.tmpRecType == 1)
                {
                    if (RepOptions.tmpOrgRepID == 0)
                        OtherServices.getAccCodeFromTaxType((int)AccdeftaxtypedetailEnum.dsAdditionalSurchargeOffset, ref tempAcc, (int)TobeCreditedType.Dr);
                }
                else if (RepOptions.tmpOrgRepID == 1)
                {
                    OtherServices.getAccCodeFromTaxType((int)AccdeftaxtypedetailEnum.dsAdditionalSurchargeOffset, ref tempAcc, (int)TobeCreditedType.Dr);
                }
                if (!string.IsNullOrEmpty(tempAcc)) ACessInputAvailable = tempAcc;
            }

            // Credit-side IGST defaults apply only to adjustments: RCM adjustment uses the fixed
            // RCM input ledger name when it exists, TDS (7) and TCS (8) use their output offset
            // types, and the rest use the regular IGST type with the credit flag.
            if (IsIGSTAdvAccVisible && CommonFnc.blankStr(IGSTPayable))
            {
                string tempAcc = "";
                if (RepOptions.tmpRecType != 1)
                {
                    if (RepOptions.tmpOrgRepID == 2)
                    {
                        if (MasterHelper.MasterNameExist("IGST Input Available (RCM)")) tempAcc = "IGST Input Available (RCM)";
                    }
                    else if (RepOptions.tmpOrgRepID == 7)
                        OtherServices.getAccCodeFromTaxType((int)AccdeftaxtypedetailEnum.dsTDSOutputOffset, ref tempAcc, (int)TobeCreditedType.Cr);
                    else if (RepOptions.tmpOrgRepID == 8)
                        OtherServices.getAccCodeFromTaxType((int)AccdeftaxtypedetailEnum.dsTCSOutputOffset, ref tempAcc, (int)TobeCreditedType.Cr);
                    else
                        OtherServices.getAccCodeFromTaxType((int)AccdeftaxtypedetailEnum.dsTaxableMaterial, ref tempAcc, (int)TobeCreditedType.Cr);
                }
                if (!string.IsNullOrEmpty(tempAcc)) IGSTPayable = tempAcc;
            }

            // Unlike IGST, the CGST and SGST credit defaults do not test tmpRecType; on payment
            // pages updateFormAcc2GSTINDIA hides their AdvAcc rows, so the visibility check is
            // what skips them.
            if (IsCGSTAdvAccVisible && CommonFnc.blankStr(CGSTPayable))
            {
                string tempAcc = "";
                if (RepOptions.tmpOrgRepID == 2)
                {
                    if (MasterHelper.MasterNameExist("CGST Input Available (RCM)")) tempAcc = "CGST Input Available (RCM)";
                }
                else if (RepOptions.tmpOrgRepID == 7)
                    OtherServices.getAccCodeFromTaxType((int)AccdeftaxtypedetailEnum.dsTDSCentOutputOffset, ref tempAcc, (int)TobeCreditedType.Cr);
                else if (RepOptions.tmpOrgRepID == 8)
                    OtherServices.getAccCodeFromTaxType((int)AccdeftaxtypedetailEnum.dsTCSCentOutputOffset, ref tempAcc, (int)TobeCreditedType.Cr);
                else
                    OtherServices.getAccCodeFromTaxType((int)AccdeftaxtypedetailEnum.dsCentIGSTOffset, ref tempAcc, (int)TobeCreditedType.Cr);
                if (!string.IsNullOrEmpty(tempAcc)) CGSTPayable = tempAcc;
            }

            if (IsSGSTAdvAccVisible && CommonFnc.blankStr(SGSTPayable))
            {
                string tempAcc = "";
                if (RepOptions.tmpOrgRepID == 2)
                {
                    if (MasterHelper.MasterNameExist("SGST Input Available (RCM)")) tempAcc = "SGST Input Available (RCM)";
                }
                else if (RepOptions.tmpOrgRepID == 7)
                    OtherServices.getAccCodeFromTaxType((int)AccdeftaxtypedetailEnum.dsTDSSateOutputOffset, ref tempAcc, (int)TobeCreditedType.Cr);
                else if (RepOptions.tmpOrgRepID == 8)
                    OtherServices.getAccCodeFromTaxType((int)AccdeftaxtypedetailEnum.dsTCSSateOutputOffset, ref tempAcc, (int)TobeCreditedType.Cr);
                else
                    OtherServices.getAccCodeFromTaxType((int)AccdeftaxtypedetailEnum.dsSateIGSTOffset, ref tempAcc, (int)TobeCreditedType.Cr);
                if (!string.IsNullOrEmpty(tempAcc)) SGSTPayable = tempAcc;
            }

            // Same lookup as the Cess input fill above, without the label condition; it acts only
            // if that fill left the field blank, so a visible Cess text box with a disabled label
            // still gets a default.
            if (IsCessTextBoxVisible && CommonFnc.blankStr(CessInputAvailable))
            {
                string tempAcc = "";
                if (RepOptions.tmpRecType == 1)
                {
                    if (RepOptions.tmpOrgRepID == 0)
                        OtherServices.getAccCodeFromTaxType((int)AccdeftaxtypedetailEnum.dsCessOffset, ref tempAcc, (int)TobeCreditedType.Dr);
                    else
                        OtherServices.getAccCodeFromTaxType((int)AccdeftaxtypedetailEnum.dsCessIGSTOffsetRCM, ref tempAcc, (int)TobeCreditedType.Dr);
                }
                else if (RepOptions.tmpOrgRepID == 1 || RepOptions.tmpOrgRepID == 0 || RepOptions.tmpOrgRepID == 2)
                {
                    if (RepOptions.tmpOrgRepID == 2)
                        OtherServices.getAccCodeFromTaxType((int)AccdeftaxtypedetailEnum.dsCessOffset, ref tempAcc, (int)TobeCreditedType.Cr);
                    else
                        OtherServices.getAccCodeFromTaxType((int)AccdeftaxtypedetailEnum.dsCessOffset, ref tempAcc, (int)TobeCreditedType.Dr);
                }
                if (!string.IsNullOrEmpty(tempAcc)) CessInputAvailable = tempAcc;
            }

            if (IsACessTextBoxVisible && CommonFnc.blankStr(ACessInputAvailable))
            {
                string tempAcc = "";
                if (RepOptions.tmpRecType == 1)
                {
                    if (RepOptions.tmpOrgRepID == 0)
                        OtherServices.getAccCodeFromTaxType((int)AccdeftaxtypedetailEnum.dsAdditionalSurchargeOffset, ref tempAcc, (int)TobeCreditedType.Dr);
                }
                else if (RepOptions.tmpOrgRepID == 1)
                {
                    OtherServices.getAccCodeFromTaxType((int)AccdeftaxtypedetailEnum.dsAdditionalSurchargeOffset, ref tempAcc, (int)TobeCreditedType.Dr);
                }
                if (!string.IsNullOrEmpty(tempAcc)) ACessInputAvailable = tempAcc;
            }

            // Cess credit defaults exist for RCM adjustment (fixed ledger name) and other
            // adjustments (credit-flag lookup); payment leaves it blank.
            if (IsCessAdvAccVisible && CommonFnc.blankStr(CessPayable))
            {
                string tempAcc = "";
                if (RepOptions.tmpOrgRepID == 2)
                {
                    if (MasterHelper.MasterNameExist("Cess Input Available (RCM)")) tempAcc = "Cess Input Available (RCM)";
                }
                else if (RepOptions.tmpRecType == 2)
                {
                    OtherServices.getAccCodeFromTaxType((int)AccdeftaxtypedetailEnum.dsCessOffset, ref tempAcc, (int)TobeCreditedType.Cr);
                }
                if (!string.IsNullOrEmpty(tempAcc)) CessPayable = tempAcc;
            }

            // Addl. Cess credit is defaulted only for input/output adjustment.
            if (IsACessAdvAccVisible && CommonFnc.blankStr(ACessPayable) && RepOptions.tmpOrgRepID == 1)
            {
                string tempAcc = "";
                OtherServices.getAccCodeFromTaxType((int)AccdeftaxtypedetailEnum.dsAdditionalSurchargeOffset, ref tempAcc, (int)TobeCreditedType.Cr);
                if (!string.IsNullOrEmpty(tempAcc)) ACessPayable = tempAcc;
            }
        }

        private void initInputClaimSummaryData()
        {
            // DataCol.Col1[10] is mClaimFor; columns 6-10 hold the amounts for mClaimFor = 2,
            // columns 1-5 for mClaimFor = 1 (one-based, see getColDouble)
            var col1 = DataCol?.Col1;
            // Column 11 holds the claim period, so fewer than 11 columns leaves every amount at 0
            // and changes no flags here.
            if (col1 == null || col1.Count < 11) return;

            int mClaimFor = Convert.ToInt32(col1[10]);
            // Period 2 reads columns 6-10 and any other period reads 1-5, in the order IGST, CGST,
            // SGST, Cess, Addl. Cess.
            if (mClaimFor == 2)
            {
                _mIGSTAdjustable = getColDouble(col1, 6);
                _mCGSTAdjustable = getColDouble(col1, 7);
                _mSGSTAdjustable = getColDouble(col1, 8);
                _mCessAdjustable = getColDouble(col1, 9);
                _mACessAdjustable = getColDouble(col1, 10);
            }
            else
            {
                _mIGSTAdjustable = getColDouble(col1, 1);
                _mCGSTAdjustable = getColDouble(col1, 2);
                _mSGSTAdjustable = getColDouble(col1, 3);
                _mCessAdjustable = getColDouble(col1, 4);
                _mACessAdjustable = getColDouble(col1, 5);
            }

            // VB: If mCessAdjustable = 0 Then txtCess.Enabled=False, Show=False, etcp_cessadv.Visible=False
            if (_mIGSTAdjustable == 0)
            {
                // Each zero component loses its label, its text box and its payable-side row flag;
                // the label flag then also stops autofill and validation for that component on
                // this page.
                IsIGSTLabelEnabled = false;
                IsIGSTTextBoxVisible = false;
                IsIGSTAdvAccVisible = false;
            }
            if (_mCGSTAdjustable == 0)
            {
                IsCGSTLabelEnabled = false;
                IsCGSTTextBoxVisible = false;
                IsCGSTAdvAccVisible = false;
            }
            if (_mSGSTAdjustable == 0)
            {
                IsSGSTLabelEnabled = false;
                IsSGSTTextBoxVisible = false;
                IsSGSTAdvAccVisible = false;
            }
            if (_mCessAdjustable == 0)
            {
                IsCessLabelEnabled = false;
                IsCessTextBoxVisible = false;
                IsCessAdvAccVisible = false;
            }
            if (_mACessAdjustable == 0)
            {
                IsACessLabelEnabled = false;
                IsACessTextBoxVisible = false;
                IsACessAdvAccVisible = false;
            }
        }

        /// <summary>
        /// Reads the payable/adjustable amounts for GST Summary (3701) and 3748 from DataCol.Col1.
        /// Column numbers passed to getColDouble are one-based.
        /// </summary>
        private void initGSTSummaryData()
        {
            var col1 = DataCol?.Col1;
            // Leaves every amount at 0 when Col1 is missing or empty. Each branch reads only the
            // columns of its own mode, so amounts of other modes stay 0, and getColDouble returns
            // 0 for columns past the end.
            if (col1 == null || col1.Count == 0) return;

            int repId = RepOptions.RepID;

            if (repId == 3701)
            {
                if (RepOptions.tmpRecType == 1)
                {
                    // Payment mode:
                    if (RepOptions.tmpOrgRepID == 0)
                    {
                        // Regular GST payment
                        if (col1.Count >= 35)
                        {
                            // Regular payment reads payable amounts from columns 31-35 and
                            // adjustable amounts from 16-20.
                            _mIGSTPayable = getColDouble(col1, 31);
                            _mCGSTPayable = getColDouble(col1, 32);
                            _mSGSTPayable = getColDouble(col1, 33);
                            _mCessPayable = getColDouble(col1, 34);
                            _mACessPayable = getColDouble(col1, 35);
                        }
                        if (col1.Count > 13)
                        {
                            _mIGSTAdjustable = getColDouble(col1, 16);
                            _mCGSTAdjustable = getColDouble(col1, 17);
                            _mSGSTAdjustable = getColDouble(col1, 18);
                            _mCessAdjustable = getColDouble(col1, 19);
                            _mACessAdjustable = getColDouble(col1, 20);
                        }
                    }
                    else if (RepOptions.tmpOrgRepID == 1)
                    {
                        // RCM payment
                        if (col1.Count >= 30)
                        {
                            // RCM payment reads payable amounts from 26-30 and adjustable IGST,
                            // CGST, SGST and Cess from 21-24; Addl. Cess adjustable is not read
                            // and stays 0.
                            _mIGSTPayable = getColDouble(col1, 26);
                            _mCGSTPayable = getColDouble(col1, 27);
                            _mSGSTPayable = getColDouble(col1, 28);
                            _mCessPayable = getColDouble(col1, 29);
                            _mACessPayable = getColDouble(col1, 30);
                        }
                        _mIGSTAdjustable = getColDouble(col1, 21);
                        _mCGSTAdjustable = getColDouble(col1, 22);
                        _mSGSTAdjustable = getColDouble(col1, 23);
                        _mCessAdjustable = getColDouble(col1, 24);
                    }
                }
                else
                {
                    // Adjustment mode:
                    if (RepOptions.tmpOrgRepID == 1) // Input/output adjustment
                    {
                        // Input/output adjustment reads adjustable amounts from columns 1-5.
                        _mIGSTAdjustable = getColDouble(col1, 1);
                        _mCGSTAdjustable = getColDouble(col1, 2);
                        _mSGSTAdjustable = getColDouble(col1, 3);
                        _mCessAdjustable = getColDouble(col1, 4);
                        _mACessAdjustable = getColDouble(col1, 5);
                    }
                    else if (RepOptions.tmpOrgRepID == 2) // RCM adjustment
                    {
                        if (col1.Count > 5)
                        {
                            // RCM adjustment reads adjustable amounts from columns 6-10.
                            _mIGSTAdjustable = getColDouble(col1, 6);
                            _mCGSTAdjustable = getColDouble(col1, 7);
                            _mSGSTAdjustable = getColDouble(col1, 8);
                            _mCessAdjustable = getColDouble(col1, 9);
                            _mACessAdjustable = getColDouble(col1, 10);
                        }
                    }
                    else if (RepOptions.tmpOrgRepID == 0) // Regular adjustment
                    {
                        if (col1.Count > 10)
                        {
                            // Regular adjustment reads IGST, CGST and SGST from columns 11-13;
                            // Cess and Addl. Cess are forced to 0, so they never post on this
                            // voucher.
                            _mIGSTAdjustable = getColDouble(col1, 11);
                            _mCGSTAdjustable = getColDouble(col1, 12);
                            _mSGSTAdjustable = getColDouble(col1, 13);
                            _mCessAdjustable = 0; // No Cess on regular adjustment
                            _mACessAdjustable = 0; // No ACess on regular adjustment

                            // Cross-adjust IGST against CGST/SGST
                            double reduceCGST = 0, reduceSGST = 0, flip850 = 0, flip870 = 0;

                            // Four offsets run in order: positive IGST first absorbs negative
                            // CGST, then negative SGST, then positive CGST and SGST each absorb
                            // negative IGST; the reduce and flip values record what moved.
                            // Example: IGST 100, CGST -30, SGST -50 gives reduceCGST 30 and
                            // reduceSGST 50 with no flips, so the results below are IGST -80, CGST
                            // 30, SGST 50.
                            adjustTaxComponents(ref _mIGSTAdjustable, ref _mCGSTAdjustable, ref reduceCGST);
                            adjustTaxComponents(ref _mIGSTAdjustable, ref _mSGSTAdjustable, ref reduceSGST);
                            adjustTaxComponents(ref _mCGSTAdjustable, ref _mIGSTAdjustable, ref flip850);
                            adjustTaxComponents(ref _mSGSTAdjustable, ref _mIGSTAdjustable, ref flip870);

                            // With nothing moved out of IGST, IGST becomes the total CGST and SGST
                            // pulled from it; otherwise it becomes minus the moved total minus any
                            // flips, replacing any leftover. Example: IGST -90, CGST 40, SGST 20
                            // gives flips 40 and 20, so IGST 60, CGST -40, SGST -20, which
                            // buildGSTSummaryDTO posts as Cr 60 and Dr 40 and 20.
                            if (Controller.Helpers.CommonFnc.ifZero(reduceCGST + reduceSGST))
                            {
                                _mIGSTAdjustable = flip850 + flip870;
                            }
                            else
                            {
                                _mIGSTAdjustable = -System.Math.Abs(reduceCGST + reduceSGST) - (flip850 + flip870);
                            }
                            
                            // CGST and SGST end as what moved into them minus what they moved into
                            // IGST, so a component that took part in no offset ends at 0.
                            _mCGSTAdjustable = reduceCGST - flip850;
                            _mSGSTAdjustable = reduceSGST - flip870;
                        }
                    }
                    else if (RepOptions.tmpOrgRepID == 7) // TDS Adjustment
                    {
                        if (col1.Count > 35)
                        {
                            // Columns 36-38 are read into both the TDS fields and the adjustable
                            // fields; buildGSTSummaryDTO posts from the adjustable fields.
                            _mTDSIGSTAdjustable = getColDouble(col1, 36);
                            _mTDSCGSTAdjustable = getColDouble(col1, 37);
                            _mTDSSGSTAdjustable = getColDouble(col1, 38);

                            _mIGSTAdjustable = getColDouble(col1, 36);
                            _mCGSTAdjustable = getColDouble(col1, 37);
                            _mSGSTAdjustable = getColDouble(col1, 38);

                            double reduceIGST = 0, reduceCGST = 0, reduceSGST = 0;

                            adjustTaxComponents(ref _mTDSIGSTAdjustable, ref _mIGSTAdjustable, ref reduceIGST);
                            adjustTaxComponents(ref _mTDSCGSTAdjustable, ref _mCGSTAdjustable, ref reduceCGST);
                            adjustTaxComponents(ref _mTDSSGSTAdjustable, ref _mSGSTAdjustable, ref reduceSGST);
                        }
                    }
                    else if (RepOptions.tmpOrgRepID == 8) // TCS Adjustment
                    {
                        if (col1.Count > 35)
                        {
                            // TCS reads columns 39-41 the same way; the guard requires more than
                            // 35 columns, and getColDouble returns 0 for any of 39-41 past the
                            // end.
                            _mTCSIGSTAdjustable = getColDouble(col1, 39);
                            _mTCSCGSTAdjustable = getColDouble(col1, 40);
                            _mTCSSGSTAdjustable = getColDouble(col1, 41);

                            _mIGSTAdjustable = getColDouble(col1, 39);
                            _mCGSTAdjustable = getColDouble(col1, 40);
                            _mSGSTAdjustable = getColDouble(col1, 41);

                            double reduceIGST = 0, reduceCGST = 0, reduceSGST = 0;

                            adjustTaxComponents(ref _mTCSIGSTAdjustable, ref _mIGSTAdjustable, ref reduceIGST);
                            adjustTaxComponents(ref _mTCSCGSTAdjustable, ref _mCGSTAdjustable, ref reduceCGST);
                            adjustTaxComponents(ref _mTCSSGSTAdjustable, ref _mSGSTAdjustable, ref reduceSGST);
                        }
                    }
                }
            }
            else if (repId == 3748)
            {
                // 3748 regular reads adjustable amounts from columns 1-5 and payable from 6-10;
                // tmpOrgRepID 1 shifts both ranges by ten. Other tmpOrgRepID values read nothing.
                if (RepOptions.tmpOrgRepID == 0)
                {
                    // Col 1-5 = adjustable, Col 6-10 = payable
                    _mIGSTAdjustable = getColDouble(col1, 1);
                    _mCGSTAdjustable = getColDouble(col1, 2);
                    _mSGSTAdjustable = getColDouble(col1, 3);
                    _mCessAdjustable = getColDouble(col1, 4);
                    _mACessAdjustable = getColDouble(col1, 5);
                    _mIGSTPayable = getColDouble(col1, 6);
                    _mCGSTPayable = getColDouble(col1, 7);
                    _mSGSTPayable = getColDouble(col1, 8);
                    _mCessPayable = getColDouble(col1, 9);
                    _mACessPayable = getColDouble(col1, 10);
                }
                else if (RepOptions.tmpOrgRepID == 1) // Adjustment
                {
                    // Col 11-15 = adjustable, Col 16-20 = payable
                    _mIGSTAdjustable = getColDouble(col1, 11);
                    _mCGSTAdjustable = getColDouble(col1, 12);
                    _mSGSTAdjustable = getColDouble(col1, 13);
                    _mCessAdjustable = getColDouble(col1, 14);
                    _mACessAdjustable = getColDouble(col1, 15);
                    _mIGSTPayable = getColDouble(col1, 16);
                    _mCGSTPayable = getColDouble(col1, 17);
                    _mSGSTPayable = getColDouble(col1, 18);
                    _mCessPayable = getColDouble(col1, 19);
                    _mACessPayable = getColDouble(col1, 20);
                }
            }
        }

        private double getColDouble(List<object> col, int oneBasedIndex)
        {
            try
            {
                int zeroBasedIndex = oneBasedIndex - 1;
                if (zeroBasedIndex < 0 || zeroBasedIndex >= col.Count) return 0.0;
                return Convert.ToDouble(col[zeroBasedIndex]);
            }
            catch { return 0.0; }
        }

        /// <summary>
        /// Offsets a positive output tax component against a negative input tax component.
        /// </summary>
        private void adjustTaxComponents(
            ref double outputTaxComp,
            ref double inputTaxComp,
            ref double adjustedVal)
        {
            // Acts only when output exceeds the tolerance and input is below its negative;
            // otherwise all three refs are left unchanged, so callers start adjustedVal at 0.
            // Example: output 100, input -60 nets 40, giving adjusted 60, output 40, input 0;
            // output 50, input -80 nets -30, giving adjusted 50, output 0, input -30.
            const double FLOAT_TOLERANCE = 1e-9;

            if (outputTaxComp > FLOAT_TOLERANCE && inputTaxComp < -FLOAT_TOLERANCE)
            {
                double inputTaxCompCopy = inputTaxComp;          // negative
                double outputTaxCompCopy = outputTaxComp;         // positive

                double netVal = inputTaxCompCopy + outputTaxCompCopy;

                // A net at or below the tolerance counts as fully absorbed output, so output 50
                // against input -50 gives adjusted 50 and leaves both at 0.
                if (netVal <= FLOAT_TOLERANCE)
                {
                    adjustedVal = System.Math.Abs(outputTaxComp);
                    outputTaxComp = 0.0;
                    inputTaxComp = netVal;                        // leftover negative
                }
                else
                {
                    adjustedVal = System.Math.Abs(inputTaxComp);
                    outputTaxComp = netVal;                       // leftover positive
                    inputTaxComp = 0.0;
                }
            }
        }

        private void updateFormAcc2GSTINDIA()
        {
            // Recomputes _mFoundPaymentOrAdjustment from scratch and sets the Acc/AdvAcc flags
            // from the amounts read earlier; syncPositionalRowVisibility later turns them into
            // rows. On payment pages a component counts when its adjustable or payable amount is
            // positive beyond the tolerance and not zero per ifZero.
            double tolerance = 1e-9;
            _mFoundPaymentOrAdjustment = false;

            if (RepOptions.tmpRecType == 1) // Payment
            {
                // IGST
                bool igstPaymentVis = ((_mIGSTAdjustable > tolerance && !Controller.Helpers.CommonFnc.ifZero(_mIGSTAdjustable)) || (_mIGSTPayable > tolerance && !Controller.Helpers.CommonFnc.ifZero(_mIGSTPayable)));
                IsIGSTAccVisible = igstPaymentVis;
                IsIGSTLabelEnabled = igstPaymentVis;
                if (igstPaymentVis) _mFoundPaymentOrAdjustment = true;

                // CGST
                bool cgstPaymentVis = ((_mCGSTAdjustable > tolerance && !Controller.Helpers.CommonFnc.ifZero(_mCGSTAdjustable)) || (_mCGSTPayable > tolerance && !Controller.Helpers.CommonFnc.ifZero(_mCGSTPayable)));
                IsCGSTAccVisible = cgstPaymentVis;
                IsCGSTLabelEnabled = cgstPaymentVis;
                if (cgstPaymentVis) _mFoundPaymentOrAdjustment = true;

                // SGST
                bool sgstPaymentVis = ((_mSGSTAdjustable > tolerance && !Controller.Helpers.CommonFnc.ifZero(_mSGSTAdjustable)) || (_mSGSTPayable > tolerance && !Controller.Helpers.CommonFnc.ifZero(_mSGSTPayable)));
                IsSGSTAccVisible = sgstPaymentVis;
                IsSGSTLabelEnabled = sgstPaymentVis;
                if (sgstPaymentVis) _mFoundPaymentOrAdjustment = true;

                // CESS
                bool cessPaymentVis = ((_mCessAdjustable > tolerance && !Controller.Helpers.CommonFnc.ifZero(_mCessAdjustable)) || (_mCessPayable > tolerance && !Controller.Helpers.CommonFnc.ifZero(_mCessPayable)));
                // The Cess and Addl. Cess Acc rows stay on, and editing depends on the settings
                // and the amount through the label and text box flags. Example: with STSurcharge
                // on, Cess payable 0 and Cess adjustable 12, the Cess label and box are enabled.
                IsCessAccVisible = true;
                IsCessLabelEnabled = Controller.Constants.CompSettings.STSurcharge && cessPaymentVis;
                IsCessTextBoxVisible = Controller.Constants.CompSettings.STSurcharge && cessPaymentVis;
                if (cessPaymentVis) _mFoundPaymentOrAdjustment = true;

                // ACESS
                bool acessPaymentVis = ((_mACessAdjustable > tolerance && !Controller.Helpers.CommonFnc.ifZero(_mACessAdjustable)) || (_mACessPayable > tolerance && !Controller.Helpers.CommonFnc.ifZero(_mACessPayable)));
                IsACessAccVisible = true;
                IsACessLabelEnabled = Controller.Constants.CompSettings.STSurcharge && Controller.Constants.CompSettings.SurchargeEnableAddCess && acessPaymentVis;
                IsACessTextBoxVisible = Controller.Constants.CompSettings.STSurcharge && Controller.Constants.CompSettings.SurchargeEnableAddCess && acessPaymentVis;
                if (acessPaymentVis) _mFoundPaymentOrAdjustment = true;
                
                // Payment keeps only the IGST payable-side row, which carries the single credit
                // account; every other payable-side row is hidden.
                IsIGSTAdvAccVisible = true;
                IsCGSTAdvAccVisible = false;
                IsSGSTAdvAccVisible = false;
                IsCessAdvAccVisible = false;
                IsACessAdvAccVisible = false;
            }
            else // Adjustment
            {
                // After the cross-adjustment each component shows one side: a negative amount
                // shows the input side, which buildGSTSummaryDTO debits, and a positive amount the
                // payable side, which it credits. Cess and Addl. Cess are switched off because
                // their amounts were forced to 0.
                if (RepOptions.tmpOrgRepID == 0) // Regular Adjustment
                {
                    if (CommonFnc.ifZero(_mIGSTAdjustable))
                    {
                        IsIGSTAccVisible = false;
                        IsIGSTAdvAccVisible = false;
                    }
                    else
                    {
                        _mFoundPaymentOrAdjustment = true;
                        if (_mIGSTAdjustable < -tolerance)
                        {
                            // Negative = debit actual input account, credit preloaded IGST Input Available
                            IsIGSTAccVisible = true; // Debit actual
                            IsIGSTAdvAccVisible = false; // Credit preloaded
                        }
                        else
                        {
                            // Positive = debit preloaded IGST Input Available, credit actual input account
                            IsIGSTAccVisible = false; // Debit preloaded
                            IsIGSTAdvAccVisible = true; // Credit actual
                        }
                    }

                    if (CommonFnc.ifZero(_mCGSTAdjustable))
                    {
                        IsCGSTAccVisible = false;
                        IsCGSTAdvAccVisible = false;
                    }
                    else
                    {
                        _mFoundPaymentOrAdjustment = true;
                        if (_mCGSTAdjustable < -tolerance && !CommonFnc.ifZero(_mCGSTAdjustable))
                        {
                            IsCGSTAccVisible = true;
                            IsCGSTAdvAccVisible = false;
                        }
                        else
                        {
                            IsCGSTAccVisible = false;
                            IsCGSTAdvAccVisible = true;
                        }
                    }

                    if (CommonFnc.ifZero(_mSGSTAdjustable))
                    {
                        IsSGSTAccVisible = false;
                        IsSGSTAdvAccVisible = false;
                    }
                    else
                    {
                        _mFoundPaymentOrAdjustment = true;
                        if (_mSGSTAdjustable < -tolerance && !CommonFnc.ifZero(_mSGSTAdjustable))
                        {
                            IsSGSTAccVisible = true;
                            IsSGSTAdvAccVisible = false;
                        }
                        else
                        {
                            IsSGSTAccVisible = false;
                            IsSGSTAdvAccVisible = true;
                        }
                    }

                    IsCessAccVisible = false;
                    IsCessAdvAccVisible = false;
                    IsCessTextBoxVisible = false;
                    IsCessLabelEnabled = false;
                    IsACessTextBoxVisible = false;
                    IsACessLabelEnabled = false;
                }
                else // RCM Adjustment or others
                {
                    // Other adjustments show both sides of each nonzero component, because
                    // buildGSTSummaryDTO posts a debit and credit pair for each; Addl. Cess stays
                    // only for input/output adjustment (tmpOrgRepID 1).
                    IsIGSTAccVisible = !CommonFnc.ifZero(_mIGSTAdjustable);
                    IsIGSTAdvAccVisible = IsIGSTAccVisible;
                    if (IsIGSTAccVisible) _mFoundPaymentOrAdjustment = true;

                    IsCGSTAccVisible = !CommonFnc.ifZero(_mCGSTAdjustable);
                    IsCGSTAdvAccVisible = IsCGSTAccVisible;
                    if (IsCGSTAccVisible) _mFoundPaymentOrAdjustment = true;

                    IsSGSTAccVisible = !CommonFnc.ifZero(_mSGSTAdjustable);
                    IsSGSTAdvAccVisible = IsSGSTAccVisible;
                    if (IsSGSTAccVisible) _mFoundPaymentOrAdjustment = true;

                    IsCessAccVisible = !CommonFnc.ifZero(_mCessAdjustable);
                    IsCessAdvAccVisible = IsCessAccVisible;
                    IsCessTextBoxVisible = IsCessAccVisible;
                    IsCessLabelEnabled = IsCessAccVisible;
                    if (IsCessAccVisible) _mFoundPaymentOrAdjustment = true;

                    if (RepOptions.tmpOrgRepID == 1) // Input/Output Adjustment
                    {
                        IsACessAccVisible = !CommonFnc.ifZero(_mACessAdjustable);
                        IsACessAdvAccVisible = IsACessAccVisible;
                        IsACessTextBoxVisible = IsACessAccVisible;
                        IsACessLabelEnabled = IsACessAccVisible;
                        if (IsACessAccVisible) _mFoundPaymentOrAdjustment = true;
                    }
                    else
                    {
                        IsACessAccVisible = false;
                        IsACessAdvAccVisible = false;
                        IsACessTextBoxVisible = false;
                        IsACessLabelEnabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Writes the current series and account names back as codes under the configuration type
        /// and series group that loadConfigDataForAdvanceVchPosting reads, so the next visit to
        /// this page prefills them. L10 is not set.
        /// </summary>
        private void saveConfigDataForAdvanceVchPosting()
        {
            if (_repository == null) return;
            
            // VB: No config table entry needed for TDS / TCS adjustment
            if (RepOptions != null && RepOptions.RepID == 3701 && RepOptions.tmpRecType == 2
                && (RepOptions.tmpOrgRepID == 7 || RepOptions.tmpOrgRepID == 8))
                return;

            int configType = getConfigType();
            long vchSeriesGrpCode = RepOptions?.tmpVchSeriesGrpCode ?? 0;
            // The series is resolved under the voucher type chosen in the dropdown, and the same
            // type is stored in L13, which detectGSTPaymentVchTypeName reads back through
            // _udtGen.L1.
            int seriesVchType = VoucherTypeName == "Payment" ? (int)TVchType.Payment : (int)TVchType.Receipt;

            var packet = new AdvanceVchConfigDTO
            {
                L1 = MasterHelper.MasterName2CodeIfExist(MasterHelper.series2MasterName(seriesVchType, JournalVoucherSeries ?? ""), (int)MasterHelper.MasterTypes.ACC_SERIS),
                L2 = MasterHelper.MasterName2CodeIfExist(IGSTInputAvailable, (int)MasterHelper.MasterTypes.ACC_LEDG),
                L3 = MasterHelper.MasterName2CodeIfExist(IGSTPayable, (int)MasterHelper.MasterTypes.ACC_LEDG),
                L4 = MasterHelper.MasterName2CodeIfExist(CGSTInputAvailable, (int)MasterHelper.MasterTypes.ACC_LEDG),
                L5 = MasterHelper.MasterName2CodeIfExist(CGSTPayable, (int)MasterHelper.MasterTypes.ACC_LEDG),
                L6 = MasterHelper.MasterName2CodeIfExist(SGSTInputAvailable, (int)MasterHelper.MasterTypes.ACC_LEDG),
                L7 = MasterHelper.MasterName2CodeIfExist(SGSTPayable, (int)MasterHelper.MasterTypes.ACC_LEDG),
                L8 = MasterHelper.MasterName2CodeIfExist(CessInputAvailable, (int)MasterHelper.MasterTypes.ACC_LEDG),
                L9 = MasterHelper.MasterName2CodeIfExist(CessPayable, (int)MasterHelper.MasterTypes.ACC_LEDG),
                L11 = MasterHelper.MasterName2CodeIfExist(ACessInputAvailable, (int)MasterHelper.MasterTypes.ACC_LEDG),
                L12 = MasterHelper.MasterName2CodeIfExist(ACessPayable, (int)MasterHelper.MasterTypes.ACC_LEDG),
                L13 = VoucherTypeName == "Payment"
                    ? (int)TVchType.Payment
                    : (int)TVchType.Receipt
            };
            // Callers reach this only after a voucher DTO was built, so a refused or empty voucher
            // leaves the previous defaults in place.
            _repository.saveConfigDataForAdvanceVchPosting(configType, vchSeriesGrpCode, packet);
        }

        private bool CanCreate(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Stops at the first failure, showing one message and returning false. The series is
        /// checked first, then the date, which must parse and fall within the current financial
        /// year, then each account the page posts to.
        /// </summary>
        private bool ValidateForm()
        {
            if (CommonFnc.blankStr(JournalVoucherSeries))
            {
                PopupService.Instance.FieldInvalidMsg("Invalid voucher series.", "Invalid data!");
                return false;
            }
            // A series that exists only under the other voucher type fails here, so switching the
            // type without choosing a matching series is caught before posting.
            if (MasterHelper.MasterName2CodeIfExist(
                    MasterHelper.series2MasterName(VoucherTypeName == "Payment" ? (int)TVchType.Payment : (int)TVchType.Receipt, JournalVoucherSeries),
                    (int)MasterHelper.MasterTypes.ACC_SERIS) == 0)
            {
                PopupService.Instance.FieldInvalidMsg("Invalid voucher series.", "Invalid data!");
                return false;
            }
            // The parse result is not checked here; a failed parse leaves vchDate at
            // default(DateTime) for the zero-date check, and saveRec parses again before using the
            // date.
            DateTime.TryParseExact(VoucherDate, "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime vchDate);
            if (CommonFnc.ifZeroDate(vchDate))
            {
                PopupService.Instance.FieldInvalidMsg("Invalid voucher date.", "Invalid data!");
                return false;
            }

            // The voucher date must fall within the current financial year
            if (!Presentation.Helpers.CommonFunctions.ValidDateInCurFY(vchDate))
            {
                PopupService.Instance.FieldInvalidMsg("Voucher date does not fall within the current financial year.", "Invalid data!");
                return false;
            }
            // The flag that makes an account required depends on the page: ITC uses the
            // label-enabled flags, GST summary the Acc (input) and AdvAcc (payable) flags, and the
            // remaining pages the IGST or CGST/SGST visibility. On GST summary payment,
            // IGSTPayable is the only payable field checked, under the name Credit account.
            bool isGSTSummary = isGSTSummaryReport();
            bool isITCClaim = isITCClaimReport();

            if ((isITCClaim ? IsIGSTLabelEnabled : isGSTSummary ? IsIGSTAccVisible : IsIGSTVisible) && !validateAccountField(IGSTInputAvailable, "IGST account"))
                return false;

            if ((isITCClaim ? IsIGSTLabelEnabled : isGSTSummary ? IsIGSTAdvAccVisible : IsIGSTVisible) && 
                !validateAccountField(IGSTPayable, isGSTSummary ? "Credit account" : "IGST account"))
                return false;

            if ((isITCClaim ? IsCGSTLabelEnabled : isGSTSummary ? IsCGSTAccVisible : IsCGSTSGSTVisible) && !validateAccountField(CGSTInputAvailable, "CGST account"))
                return false;

            if ((isITCClaim ? IsCGSTLabelEnabled : isGSTSummary ? IsCGSTAdvAccVisible : IsCGSTSGSTVisible) && !validateAccountField(CGSTPayable, "CGST account"))
                return false;

            if ((isITCClaim ? IsSGSTLabelEnabled : isGSTSummary ? IsSGSTAccVisible : IsCGSTSGSTVisible) && !validateAccountField(SGSTInputAvailable, "SGST account"))
                return false;

            if ((isITCClaim ? IsSGSTLabelEnabled : isGSTSummary ? IsSGSTAdvAccVisible : IsCGSTSGSTVisible) && !validateAccountField(SGSTPayable, "SGST account"))
                return false;

            // On the advance and RCM pages the Cess accounts are required whenever the Cess
            // setting is on, whether or not that voucher has a Cess amount.
            if ((isITCClaim ? IsCessLabelEnabled : isGSTSummary ? (IsCessTextBoxVisible && IsCessLabelEnabled) : IsCessVisible) && !validateAccountField(CessInputAvailable, "Cess account"))
                return false;

            if ((isITCClaim ? IsCessLabelEnabled : isGSTSummary ? (IsCessAdvAccVisible && IsCessLabelEnabled) : IsCessVisible) && !validateAccountField(CessPayable, "Cess account"))
                return false;

            // ACess validation only for GST Summary and ITC Claim pages
            if ((isGSTSummary || isITCClaim) && IsACessTextBoxVisible && IsACessLabelEnabled && !validateAccountField(ACessInputAvailable, "Additional Cess account"))
                return false;

            if ((isGSTSummary || isITCClaim) && IsACessAdvAccVisible && IsACessLabelEnabled && !validateAccountField(ACessPayable, "Additional Cess Advance account"))
                return false;

            return true;
        }

        /// <summary>
        /// Rejects a blank name first and then a name that is not an existing ledger master;
        /// fieldName only shapes the message.
        /// </summary>
        private bool validateAccountField(string value, string fieldName)
        {
            if (CommonFnc.blankStr(value))
            {
                PopupService.Instance.FieldInvalidMsg($"{fieldName} cannot be blank.", "Invalid data!");
                return false;
            }
            if (!MasterHelper.MasterNameExist(value, (int)MasterHelper.MasterTypes.ACC_LEDG))
            {
                PopupService.Instance.FieldInvalidMsg($"{fieldName} does not exist.", "Invalid data!");
                return false;
            }
            return true;
        }

        private bool isAdvanceReport()
        {
            if (RepOptions == null) return false;
            return RepOptions.RepID == 3730 || RepOptions.RepID == 3731;
        }

        /// <summary>
        /// Entry point of CreateCommand. Pages other than GST summary and ITC ask for confirmation
        /// first, and a No answer stops without a message; then come validation, a fresh parse of
        /// the date and dispatch to one builder by page. Exceptions from building or navigation are
        /// caught and shown as an error popup.
        /// </summary>
        private void saveRec(object parameter)
        {
            // Confirmation before voucher creation:
            //   Tax on Advance Receipt (3730) / Tax Adjustable against Advance (3731) / Consolidated RCM
            if (RepOptions != null && (RepOptions.RepID == 3701 || RepOptions.RepID == 3748 || RepOptions.RepID == 4042))
            {
                // GST Summary and ITC Claim pages handle their own flows below
            }
            else
            {
                string confirmMsg;
                string confirmTitle;

                if (RepOptions != null && RepOptions.RepID == 3730)
                {
                    confirmMsg = "Do you want to start 'Tax on Advance Receipt' Vouchers generation?";
                    confirmTitle = "'Tax on Advance Receipt' Voucher !";
                }
                else if (RepOptions != null && RepOptions.RepID == 3731)
                {
                    confirmMsg = "Do you want to start 'Tax Adjustable against Advance' Vouchers generation?";
                    confirmTitle = "'Tax Adjustable agnst Advance' Voucher !";
                }
                else
                {
                    // Every page other than 3730 and 3731 here, including 3854, 4027 and a null
                    // RepOptions, gets the RCM wording.
                    confirmMsg = "Do you want to create 'Consolidated RCM Payable' Voucher?";
                    confirmTitle = "'Consolidated RCM Payable' Voucher!";
                }

                if (!PopupService.Instance.AskYesNo(confirmMsg, confirmTitle))
                    return;
            }

            if (!ValidateForm()) return;

            try
            {
                DateTime vchDate;
                // Parsed again because ValidateForm does not return the date; the exact dd-MM-yyyy
                // pattern with the invariant culture keeps parsing independent of regional
                // settings.
                if (!System.DateTime.TryParseExact(VoucherDate, "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out vchDate))
                {
                    PopupService.Instance.FieldInvalidMsg("Invalid voucher date.", "Invalid data!");
                    return;
                }

                // Anything that is not an advance, ITC or GST summary page, including a null
                // RepOptions, goes to the consolidated RCM voucher.
                if (isAdvanceReport())
                {
                    createAdvanceVch(vchDate);
                }
                else if (isITCClaimReport())
                {
                    createITCClaimVch(vchDate);
                }
                else if (isGSTSummaryReport())
                {
                    createGSTSummaryVch(vchDate);
                }
                else
                {
                    createRCMConsolidatedVch(vchDate);
                }
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Error", $"An error occurred: {ex.Message}");
            }
        }

        private bool isGSTSummaryReport()
        {
            if (RepOptions == null) return false;
            return RepOptions.RepID == 3701 || RepOptions.RepID == 3748;
        }

        private bool isITCClaimReport()
        {
            if (RepOptions == null) return false;
            return RepOptions.RepID == 4042;
        }

        /// <summary>
        /// Creates an Advance Tax JV (RepID 3730/3731).
        /// Generates DR/CR pairs for nonzero IGST/CGST/SGST/CESS/ACess amounts.
        /// </summary>
        private void createAdvanceVch(DateTime vchDate)
        {
            // Auto-generation type 13 is used for page 3730 and 14 otherwise; buildAdvanceDTO
            // writes the same values, so the existence check and the saved voucher agree. An
            // existing voucher for the date and series group is modified if the user agrees;
            // otherwise a new entry page opens in mode 1 and quits after saving.
            int autoGenType = RepOptions?.RepID == 3730 ? 13 : 14;

            long existingVchCode = 0;
            long vchSeriesGrpCode = RepOptions?.tmpVchSeriesGrpCode ?? 0;

            // A null repository counts as no existing voucher; when the check succeeds, the modify
            // branch uses the code returned through the ref parameter.
            bool vchExists = _repository != null && _repository.advanceTaxAccVchExist(
                ref existingVchCode, vchDate, autoGenType, vchSeriesGrpCode);

            if (vchExists)
            {
                string dateStr = CommonFnc.formatDate(vchDate);
                string reportType = RepOptions?.RepID == 3730
                    ? "Tax on Advance Receipt" : "Tax Adjustable against Advance";
                if (!PopupService.Instance.AskYesNo(
                    $"'{reportType}' Voucher already exist for '{dateStr}'. Do you want to Modify '{reportType}' Voucher?",
                    $"Modify '{reportType}' Voucher!"))
                    return;

                var udtJV = buildAdvanceDTO(vchDate);
                // A null DTO means no entries were generated and the builder has already told the
                // user, so no configuration is saved and no page opens.
                if (udtJV == null) return;

                udtJV.VchNo = _repository.getVchNoFromVchCode(existingVchCode);

                // Persist the current account selections on Modify as well
                saveConfigDataForAdvanceVchPosting();

                // Mode 2 with the existing voucher code opens the entry page on that voucher;
                // QuitAfterSaving is not set on this path.
                var modifyForm = new CreateAccVchDoubleEntry((int)TVchType.Receipt, 2, existingVchCode);
                var modifyVm = (CreateAccVchDoubleEntryViewModel)modifyForm.DataContext;
                modifyVm.loadPreDefinedVchData(udtJV);
                // A host handler takes over navigation; only the direct NavigationService path
                // sets HasNavigatedToVoucher.
                if (RequestCloseAndNavigate != null)
                    RequestCloseAndNavigate(modifyForm);
                else
                {
                    HasNavigatedToVoucher = true;
                    NavigationService.Instance.NavigateTo(modifyForm);
                }
                return;
            }

            // Build new voucher
            var udtJV2 = buildAdvanceDTO(vchDate);
            if (udtJV2 == null) return; // no entries generated

            // Persist defaults for the next time the user opens this same voucher type
            saveConfigDataForAdvanceVchPosting();

            var newForm = new CreateAccVchDoubleEntry((int)TVchType.Receipt, 1);
            var newVm = (CreateAccVchDoubleEntryViewModel)newForm.DataContext;
            newVm.loadPreDefinedVchData(udtJV2);
            newVm.QuitAfterSaving = true;
            if (RequestCloseAndNavigate != null)
                RequestCloseAndNavigate(newForm);
            else
            {
                HasNavigatedToVoucher = true;
                NavigationService.Instance.NavigateTo(newForm);
            }
        }

        /// <summary>
        /// Builds InvoiceDTO for Advance Tax JV (REP=3730/3731)
        /// </summary>
        private Controller.DTOs.InvoiceDTO buildAdvanceDTO(DateTime vchDate)
        {
            // The series is resolved under TVchType.Receipt whatever the voucher type dropdown
            // holds. Amounts come from DataCol D1-D5 and are 0 when DataCol is missing.
            string seriesName = JournalVoucherSeries ?? "";
            int vchSeriesCode = MasterHelper.MasterName2CodeIfExist(
                MasterHelper.series2MasterName((int)TVchType.Receipt, seriesName), (int)MasterHelper.MasterTypes.ACC_SERIS);

            var dto = new InvoiceDTO
            {
                VchType = (short)TVchType.Receipt,
                VchSeriesName = seriesName,
                Date = vchDate,
                AutoGeneratedType = (short)(RepOptions?.RepID == 3730 ? 13 : 14),
                tmpVchSeriesCode = vchSeriesCode,
                MasterName1 = "", MasterName2 = "",
            };

            dto.VchOtherInfoDetails.Narration1 = Narration ?? "";

            int srNo = 0;
            // The sides swap by page: on 3730 the Input Available account is credited and the
            // Payable account debited, and on 3731 the reverse. Example: 3731 with IGST 500 gives
            // srNo 1 Dr 500 on IGSTInputAvailable and srNo 2 Cr 500 on IGSTPayable.
            int drType = RepOptions?.RepID == 3730 ? (int)TobeCreditedType.Cr : (int)TobeCreditedType.Dr;
            int crType = RepOptions?.RepID == 3730 ? (int)TobeCreditedType.Dr : (int)TobeCreditedType.Cr;

            double igstAmt = DataCol?.D1 ?? 0;
            double cgstAmt = DataCol?.D2 ?? 0;
            double sgstAmt = DataCol?.D3 ?? 0;
            double cessAmt = DataCol?.D4 ?? 0;
            double acessAmt = DataCol?.D5 ?? 0;

            // A component posts only when its amount is nonzero and its visibility flag is on, and
            // each posted component adds two entries with consecutive serial numbers.
            if (igstAmt != 0 && IsIGSTVisible)
            {
                srNo++;
                dto.AccEntries.Add(createAccEntry(vchDate, srNo, IGSTInputAvailable, drType, igstAmt, vchSeriesCode, (int)TVchType.Receipt));
                srNo++;
                dto.AccEntries.Add(createAccEntry(vchDate, srNo, IGSTPayable, crType, igstAmt, vchSeriesCode, (int)TVchType.Receipt));
            }
            if (cgstAmt != 0 && IsCGSTSGSTVisible)
            {
                srNo++;
                dto.AccEntries.Add(createAccEntry(vchDate, srNo, CGSTInputAvailable, drType, cgstAmt, vchSeriesCode, (int)TVchType.Receipt));
                srNo++;
                dto.AccEntries.Add(createAccEntry(vchDate, srNo, CGSTPayable, crType, cgstAmt, vchSeriesCode, (int)TVchType.Receipt));
            }
            if (sgstAmt != 0 && IsCGSTSGSTVisible)
            {
                srNo++;
                dto.AccEntries.Add(createAccEntry(vchDate, srNo, SGSTInputAvailable, drType, sgstAmt, vchSeriesCode, (int)TVchType.Receipt));
                srNo++;
                dto.AccEntries.Add(createAccEntry(vchDate, srNo, SGSTPayable, crType, sgstAmt, vchSeriesCode, (int)TVchType.Receipt));
            }
            if (cessAmt != 0 && IsCessVisible)
            {
                srNo++;
                dto.AccEntries.Add(createAccEntry(vchDate, srNo, CessInputAvailable, drType, cessAmt, vchSeriesCode, (int)TVchType.Receipt));
                srNo++;
                dto.AccEntries.Add(createAccEntry(vchDate, srNo, CessPayable, crType, cessAmt, vchSeriesCode, (int)TVchType.Receipt));
            }
            if (acessAmt != 0 && IsACessVisible)
            {
                srNo++;
                dto.AccEntries.Add(createAccEntry(vchDate, srNo, ACessInputAvailable, drType, acessAmt, vchSeriesCode, (int)TVchType.Receipt));
                srNo++;
                dto.AccEntries.Add(createAccEntry(vchDate, srNo, ACessPayable, crType, acessAmt, vchSeriesCode, (int)TVchType.Receipt));
            }

            // With no entries, the user is told and null is returned, which the caller treats as
            // cancelling.
            if (dto.AccEntries.Count == 0)
            {
                PopupService.Instance.ShowInfo("Information", "No tax amounts to create voucher for.");
                return null;
            }

            // The total covers IGST, CGST, SGST and Cess; the Addl. Cess amount is not included.
            dto.tmpTotalAmt = igstAmt + cgstAmt + sgstAmt + cessAmt;
            return dto;
        }

        /// <summary>
        /// Creates a Consolidated RCM Payable JV.
        /// Generates separate DR/CR pairs for each tax component from d1-d4.
        /// IGST: DR txtIGSTInputAvailable / CR txtIGSTPayable
        /// CGST: DR txtCGSTInputAvailable / CR txtCGSTPayable
        /// SGST: DR txtSGSTInputAvailable / CR txtSGSTPayable
        /// Cess: DR txtCessInputAvailable / CR txtCessPayable
        /// </summary>
        private void createRCMConsolidatedVch(DateTime vchDate)
        {
            // Same new-or-modify flow as the advance voucher, using auto-generation type 15. The
            // existing-voucher message shows the end date for 4027 and the start date otherwise,
            // the same dates initVars uses for these pages.
            long existingVchCode = 0;
            long vchSeriesGrpCode = RepOptions?.tmpVchSeriesGrpCode ?? 0;

            bool vchExists = _repository != null && _repository.advanceTaxAccVchExist(
                ref existingVchCode, vchDate, 15, vchSeriesGrpCode);

            if (vchExists)
            {
                string dateStr;
                if (RepOptions != null && RepOptions.RepID == 4027)
                    dateStr = CommonFnc.formatDate(RepOptions.EndDate);
                else if (RepOptions != null)
                    dateStr = CommonFnc.formatDate(RepOptions.StartDate);
                else
                    dateStr = CommonFnc.formatDate(vchDate);

                if (!PopupService.Instance.AskYesNo(
                    $"'Consolidated RCM Payable' Voucher already exist for '{dateStr}'. Do you want to Modify Consolidated RCM Payable Voucher?",
                    "Modify 'Consolidated RCM Payable' Voucher!"))
                    return;

                var udtJV = buildRCMConsolidatedDTO(vchDate);
                if (udtJV == null) return;

                udtJV.VchNo = _repository.getVchNoFromVchCode(existingVchCode);

                // Persist the current account selections on Modify as well
                saveConfigDataForAdvanceVchPosting();

                var modifyForm = new CreateAccVchDoubleEntry((int)TVchType.Receipt, 2, existingVchCode);
                var modifyVm = (CreateAccVchDoubleEntryViewModel)modifyForm.DataContext;
                modifyVm.loadPreDefinedVchData(udtJV);
                if (RequestCloseAndNavigate != null)
                    RequestCloseAndNavigate(modifyForm);
                else
                {
                    HasNavigatedToVoucher = true;
                    NavigationService.Instance.NavigateTo(modifyForm);
                }
                return;
            }

            // Build new voucher
            var udtJV2 = buildRCMConsolidatedDTO(vchDate);
            if (udtJV2 == null) return;

            // Persist defaults for the next time the user opens this same voucher type
            saveConfigDataForAdvanceVchPosting();

            var newForm = new CreateAccVchDoubleEntry((int)TVchType.Receipt, 1);
            var newVm = (CreateAccVchDoubleEntryViewModel)newForm.DataContext;
            newVm.loadPreDefinedVchData(udtJV2);
            newVm.QuitAfterSaving = true;
            if (RequestCloseAndNavigate != null)
                RequestCloseAndNavigate(newForm);
            else
            {
                HasNavigatedToVoucher = true;
                NavigationService.Instance.NavigateTo(newForm);
            }
        }

        /// <summary>
        /// Builds InvoiceDTO for Consolidated RCM Payable JV.
        /// For each tax component with amount != 0,
        ///   generates DR on the specific InputAvailable account and CR on Payable account.
        /// </summary>
        private InvoiceDTO buildRCMConsolidatedDTO(DateTime vchDate)
        {
            // Uses auto-generation type 15, the value createRCMConsolidatedVch checks for, and
            // record type 61, which the VchGstSumAcc below also carries. The series is resolved
            // under TVchType.Receipt.
            string seriesName = JournalVoucherSeries ?? "";
            int vchSeriesCode = MasterHelper.MasterName2CodeIfExist(
                MasterHelper.series2MasterName((int)TVchType.Receipt, seriesName), (int)MasterHelper.MasterTypes.ACC_SERIS);

            var dto = new InvoiceDTO
            {
                VchType = (short)TVchType.Receipt,
                VchSeriesName = seriesName,
                Date = vchDate,
                AutoGeneratedType = (short)15,
                GSTRectype = (short)61,
                tmpVchSeriesCode = vchSeriesCode,
                MasterName1 = "", MasterName2 = "",
            };

            dto.VchOtherInfoDetails.Narration1 = Narration ?? "";

            int srNo = 0;
            double igstAmt = DataCol?.D1 ?? 0;
            double cgstAmt = DataCol?.D2 ?? 0;
            double sgstAmt = DataCol?.D3 ?? 0;
            double cessAmt = DataCol?.D4 ?? 0;

            // Each nonzero component from D1-D3 posts a debit to its Input Available account and
            // an equal credit to its Payable account; Cess also needs the Cess setting.
            if (igstAmt != 0)
            {
                srNo++;
                dto.AccEntries.Add(createAccEntry(vchDate, srNo, IGSTInputAvailable, (int)TobeCreditedType.Dr, igstAmt, vchSeriesCode, (int)TVchType.Receipt));
                srNo++;
                dto.AccEntries.Add(createAccEntry(vchDate, srNo, IGSTPayable, (int)TobeCreditedType.Cr, igstAmt, vchSeriesCode, (int)TVchType.Receipt));
            }
            if (cgstAmt != 0)
            {
                srNo++;
                dto.AccEntries.Add(createAccEntry(vchDate, srNo, CGSTInputAvailable, (int)TobeCreditedType.Dr, cgstAmt, vchSeriesCode, (int)TVchType.Receipt));
                srNo++;
                dto.AccEntries.Add(createAccEntry(vchDate, srNo, CGSTPayable, (int)TobeCreditedType.Cr, cgstAmt, vchSeriesCode, (int)TVchType.Receipt));
            }
            if (sgstAmt != 0)
            {
                srNo++;
                dto.AccEntries.Add(createAccEntry(vchDate, srNo, SGSTInputAvailable, (int)TobeCreditedType.Dr, sgstAmt, vchSeriesCode, (int)TVchType.Receipt));
                srNo++;
                dto.AccEntries.Add(createAccEntry(vchDate, srNo, SGSTPayable, (int)TobeCreditedType.Cr, sgstAmt, vchSeriesCode, (int)TVchType.Receipt));
            }
            if (cessAmt != 0 && IsCessVisible)
            {
                srNo++;
                dto.AccEntries.Add(createAccEntry(vchDate, srNo, CessInputAvailable, (int)TobeCreditedType.Dr, cessAmt, vchSeriesCode, (int)TVchType.Receipt));
                srNo++;
                dto.AccEntries.Add(createAccEntry(vchDate, srNo, CessPayable, (int)TobeCreditedType.Cr, cessAmt, vchSeriesCode, (int)TVchType.Receipt));
            }

            // Per-account detail rows in DataCol.Col1: account name followed by IGST, CGST, SGST and Cess
            char delimiter = 'ý';
            // Each Col1 string is split on the delimiter; items that are not strings, are empty or
            // have fewer than five parts are skipped. Part 0 is the account to debit and parts 1-4
            // are the IGST, CGST, SGST and Cess amounts. Example: parts [A, 0, 9, 9, 0] add Dr 18
            // on A, then Cr 9 on CGSTPayable and Cr 9 on SGSTPayable.
            if (DataCol?.Col1 != null)
            {
                foreach (var itemObj in DataCol.Col1)
                {
                    string itemStr = itemObj as string;
                    if (string.IsNullOrEmpty(itemStr)) continue;

                    string[] parts = itemStr.Split(delimiter);
                    if (parts.Length < 5) continue; // ZeroTaxType + 4 tax cols

                    double ipigst = Controller.Helpers.CommonFnc.Text2Dbl(parts[1]);
                    double ipcgst = Controller.Helpers.CommonFnc.Text2Dbl(parts[2]);
                    double ipsgst = Controller.Helpers.CommonFnc.Text2Dbl(parts[3]);
                    double ipcess = Controller.Helpers.CommonFnc.Text2Dbl(parts[4]);

                    double totalItemTax = ipigst + ipcgst + ipsgst + ipcess;
                    // A row whose four amounts sum to 0 posts nothing; otherwise the debit carries
                    // the full sum and a separate credit follows for each nonzero component.
                    if (totalItemTax != 0)
                    {
                        // Debit the account (ZeroTaxType at index 0)
                        srNo++;
                        dto.AccEntries.Add(createAccEntry(vchDate, srNo, parts[0], (int)TobeCreditedType.Dr, totalItemTax, vchSeriesCode, (int)TVchType.Receipt));

                        // Credit the payable
                        if (ipigst != 0)
                        {
                            srNo++;
                            dto.AccEntries.Add(createAccEntry(vchDate, srNo, IGSTPayable, (int)TobeCreditedType.Cr, ipigst, vchSeriesCode, (int)TVchType.Receipt));
                        }
                        if (ipcgst != 0)
                        {
                            srNo++;
                            dto.AccEntries.Add(createAccEntry(vchDate, srNo, CGSTPayable, (int)TobeCreditedType.Cr, ipcgst, vchSeriesCode, (int)TVchType.Receipt));
                        }
                        if (ipsgst != 0)
                        {
                            srNo++;
                            dto.AccEntries.Add(createAccEntry(vchDate, srNo, SGSTPayable, (int)TobeCreditedType.Cr, ipsgst, vchSeriesCode, (int)TVchType.Receipt));
                        }
                        if (ipcess != 0 && IsCessVisible)
                        {
                            srNo++;
                            dto.AccEntries.Add(createAccEntry(vchDate, srNo, CessPayable, (int)TobeCreditedType.Cr, ipcess, vchSeriesCode, (int)TVchType.Receipt));
                        }
                    }
                }
            }

            if (dto.AccEntries.Count == 0)
            {
                PopupService.Instance.ShowInfo("Information", "No tax amounts to create voucher for.");
                return null;
            }

            // The total uses only D1-D4, not the per-account rows added from Col1.
            dto.tmpTotalAmt = igstAmt + cgstAmt + sgstAmt + cessAmt;

            // ItemGSTDetCol: link per-state detail entries into dto.
            if (ItemGSTDetCol != null && ItemGSTDetCol.Count > 0)
            {
                // Detail is attached only when ItemGSTDetCol has items; each ItemGstDetDTO has its
                // LocType set from ZeroTaxType before it is added.
                dto.VchGstSumAcc = new Controller.DTOs.VchGstSumDTO
                {
                    RecType = (short)61,
                    VchDate = vchDate,
                    VchType = (short)TVchType.Receipt,
                };
                foreach (object item in ItemGSTDetCol)
                {
                    if (item is Controller.DTOs.ItemGstDetDTO det)
                    {
                        // LocType = ZeroTaxType keeps the bill/ledger tag intact.
                        det.LocType = det.ZeroTaxType;
                        dto.VchGstSumAcc.ItemGstDet.Add(det);
                    }
                }
            }
            return dto;
        }

        /// <summary>
        /// Creates a GST Summary Payment / Adjustment JV (RepID 3701 / 3748).
        /// </summary>
        private void createGSTSummaryVch(DateTime vchDate)
        {
            // Stops early when updateFormAcc2GSTINDIA found no amount. The existence check keys on
            // the report period, record type, series group and tmpOrgRepID.
            if (!_mFoundPaymentOrAdjustment)
            {
                if (RepOptions.tmpRecType == 1)
                    PopupService.Instance.FieldInvalidMsg("Can not Post Payment Voucher as no Amount is due for payment.", "Invalid data!");
                else
                    PopupService.Instance.FieldInvalidMsg("Can not Post Adjustment Voucher as no Amount is available for Tax Adjustments.", "Invalid data!");
                return;
            }

            long existingVchCode = 0;
            long vchSeriesGrpCode = RepOptions?.tmpVchSeriesGrpCode ?? 0;
            DateTime startDate = RepOptions?.StartDate ?? vchDate;
            DateTime endDate = RepOptions?.EndDate ?? vchDate;

            bool vchExists = _repository != null && _repository.gstSummaryVchExist(
                ref existingVchCode, startDate, endDate, RepOptions.tmpRecType, vchSeriesGrpCode, RepOptions.tmpOrgRepID);

            if (vchExists)
            {
                if (RepOptions.tmpRecType == 1)
                {
                    // Option 1 modifies the existing voucher, 0 or 3 cancels, and any other value
                    // goes on to build a new voucher, after first refusing when every adjustable
                    // amount is zero.
                    int userOption = PopupService.Instance.GetOption3(
                        "Payment Voucher is already exist for this period. Do you want to ",
                        "Modify Existing", "Add New", "Cancel", "Payment Voucher!", 1
                    );

                    if (userOption == 0 || userOption == 3) return;
                    if (userOption == 1)
                    {
                        modifyExistingGSTSummaryVch(vchDate, existingVchCode);
                        return;
                    }

                    // The Add New refusal ignores Cess when the Cess setting is off; with the
                    // setting on, Cess must also be zero for the refusal.
                    if (CommonFnc.ifZero(_mCGSTAdjustable) && CommonFnc.ifZero(_mSGSTAdjustable) &&
                        CommonFnc.ifZero(_mIGSTAdjustable) && ((IsCessVisible && CommonFnc.ifZero(_mCessAdjustable)) || !IsCessVisible))
                    {
                        PopupService.Instance.FieldInvalidMsg("Can not Post Payment Voucher as no Amount is due for payment.", "Invalid data!");
                        return;
                    }
                }
                else
                {
                    if (!PopupService.Instance.AskYesNo("Adjustment Voucher is already exist for this period. Do you want to Modify Existing ?", "Modify Adjustment Voucher!"))
                        return;

                    modifyExistingGSTSummaryVch(vchDate, existingVchCode);
                    return;
                }
            }

            // Build new voucher
            var udtJV = buildGSTSummaryDTO(vchDate, false);
            if (udtJV == null) return;

            // Persist defaults for the next time the user opens this page
            saveConfigDataForAdvanceVchPosting();

            // Single-entry companies get the single-entry page for a Payment voucher, with
            // MasterName1 set to IGSTPayable, the account credited with the total; everything else
            // uses the double-entry page. Both open in new mode and quit after saving.
            Page targetPage = null;
            if (!Controller.Constants.CompSettings.DoubleEntry && udtJV.VchType == (short)TVchType.Payment)
            {
                udtJV.MasterName1 = IGSTPayable;
                var singleEntryForm = new CreateAccVchSingleEntry(udtJV.VchType, 1);
                var vm = (CreateAccVchSingleEntryViewModel)singleEntryForm.DataContext;
                vm.loadPreDefinedVchData(udtJV);
                vm.QuitAfterSaving = true;
                targetPage = singleEntryForm;
            }
            else
            {
                var newForm = new CreateAccVchDoubleEntry(udtJV.VchType, 1);
                var newVm = (CreateAccVchDoubleEntryViewModel)newForm.DataContext;
                newVm.loadPreDefinedVchData(udtJV);
                newVm.QuitAfterSaving = true;
                targetPage = newForm;
            }

            if (RequestCloseAndNavigate != null)
                RequestCloseAndNavigate(targetPage);
            else
                NavigationService.Instance.NavigateTo(targetPage);
        }

        /// <summary>
        /// Modifies existing GST Summary JV
        /// </summary>
        private void modifyExistingGSTSummaryVch(DateTime vchDate, long existingVchCode)
        {
            // On modify the payable amounts are used as the adjustable amounts (see buildGSTSummaryDTO)
            var modifyDto = buildGSTSummaryDTO(vchDate, true);
            // With vchModify set, buildGSTSummaryDTO copies the payable amounts into the
            // adjustable fields on payment pages, and those fields keep the copied values
            // afterwards.
            if (modifyDto == null) return;

            // The voucher number comes from the existing code, and the entry page opens in mode 2
            // with that same code.
            modifyDto.VchNo = _repository.getVchNoFromVchCode(existingVchCode);

            // Persist the current account selections on Modify as well
            saveConfigDataForAdvanceVchPosting();

            Page navPage = null;
            if (!Controller.Constants.CompSettings.DoubleEntry && modifyDto.VchType == (short)TVchType.Payment)
            {
                var singleEntryForm = new CreateAccVchSingleEntry(modifyDto.VchType, 2, existingVchCode);
                ((CreateAccVchSingleEntryViewModel)singleEntryForm.DataContext).loadPreDefinedVchData(modifyDto);
                navPage = singleEntryForm;
            }
            else
            {
                var modifyForm = new CreateAccVchDoubleEntry(modifyDto.VchType, 2, existingVchCode);
                ((CreateAccVchDoubleEntryViewModel)modifyForm.DataContext).loadPreDefinedVchData(modifyDto);
                navPage = modifyForm;
            }

            if (RequestCloseAndNavigate != null)
                RequestCloseAndNavigate(navPage);
            else
            {
                HasNavigatedToVoucher = true;
                NavigationService.Instance.NavigateTo(navPage);
            }
        }

        private Controller.DTOs.InvoiceDTO buildGSTSummaryDTO(DateTime vchDate, bool vchModify = false)
        {
            short vchType = (short)(VoucherTypeName == "Payment" ? TVchType.Payment : TVchType.Receipt);
            string seriesName = JournalVoucherSeries ?? "";
            int vchSeriesCode = MasterHelper.MasterName2CodeIfExist(
                MasterHelper.series2MasterName(vchType, seriesName), (int)MasterHelper.MasterTypes.ACC_SERIS);

            var dto = new InvoiceDTO
            {
                VchType = vchType,
                VchSeriesName = seriesName,
                Date = vchDate,
                AutoGeneratedType = 0,
                GSTRectype = (short)RepOptions.tmpRecType,
                tmpVchSeriesCode = vchSeriesCode,
                MasterName1 = "", MasterName2 = "",
            };

            dto.VchOtherInfoDetails.Narration1 = Narration ?? "";
            int srNo = 0;

            if (RepOptions.tmpRecType == 2) // Adjustment JV
            {
                // GST Adjustment always uses Journal type
                dto.VchType = (short)TVchType.Receipt;
                dto.tmpVchSeriesCode = vchSeriesCode;

                // Regular adjustment posts one entry per nonzero component, chosen by sign:
                // negative debits the Input Available account and positive credits the Payable
                // account, both with the absolute amount. Example: IGST -80, CGST 30, SGST 50
                // gives Dr 80 IGST input, Cr 30 CGST payable and Cr 50 SGST payable.
                if (RepOptions.tmpOrgRepID == 0) // Regular Adjustment. Single pair
                {
                    if (!CommonFnc.ifZero(_mIGSTAdjustable))
                    {
                        srNo++;
                        int amtType = _mIGSTAdjustable < -0.000000001 ? (int)TobeCreditedType.Dr : (int)TobeCreditedType.Cr;
                        string acct = _mIGSTAdjustable < -0.000000001 ? IGSTInputAvailable : IGSTPayable;
                        dto.AccEntries.Add(createAccEntry(vchDate, srNo, acct, amtType, Math.Abs(_mIGSTAdjustable), vchSeriesCode, (int)TVchType.Receipt));
                    }
                    if (!CommonFnc.ifZero(_mCGSTAdjustable))
                    {
                        srNo++;
                        int amtType = _mCGSTAdjustable < -0.000000001 ? (int)TobeCreditedType.Dr : (int)TobeCreditedType.Cr;
                        string acct = _mCGSTAdjustable < -0.000000001 ? CGSTInputAvailable : CGSTPayable;
                        dto.AccEntries.Add(createAccEntry(vchDate, srNo, acct, amtType, Math.Abs(_mCGSTAdjustable), vchSeriesCode, (int)TVchType.Receipt));
                    }
                    if (!CommonFnc.ifZero(_mSGSTAdjustable))
                    {
                        srNo++;
                        int amtType = _mSGSTAdjustable < -0.000000001 ? (int)TobeCreditedType.Dr : (int)TobeCreditedType.Cr;
                        string acct = _mSGSTAdjustable < -0.000000001 ? SGSTInputAvailable : SGSTPayable;
                        dto.AccEntries.Add(createAccEntry(vchDate, srNo, acct, amtType, Math.Abs(_mSGSTAdjustable), vchSeriesCode, (int)TVchType.Receipt));
                    }
                }
                else // Other adjustments. Double pair
                {
                    // Other adjustments post a debit to the input account and a credit to the
                    // payable account for each nonzero component's absolute amount. These calls
                    // omit the voucher type, so the entries carry VoucherConstants.JOURNAL. Cess
                    // needs the Cess setting, and Addl. Cess needs both its setting and
                    // tmpOrgRepID 1.
                    if (!CommonFnc.ifZero(_mIGSTAdjustable))
                    {
                        srNo++; dto.AccEntries.Add(createAccEntry(vchDate, srNo, IGSTInputAvailable, (int)TobeCreditedType.Dr, Math.Abs(_mIGSTAdjustable), vchSeriesCode));
                        srNo++; dto.AccEntries.Add(createAccEntry(vchDate, srNo, IGSTPayable, (int)TobeCreditedType.Cr, Math.Abs(_mIGSTAdjustable), vchSeriesCode));
                    }
                    if (!CommonFnc.ifZero(_mCGSTAdjustable))
                    {
                        srNo++; dto.AccEntries.Add(createAccEntry(vchDate, srNo, CGSTInputAvailable, (int)TobeCreditedType.Dr, Math.Abs(_mCGSTAdjustable), vchSeriesCode));
                        srNo++; dto.AccEntries.Add(createAccEntry(vchDate, srNo, CGSTPayable, (int)TobeCreditedType.Cr, Math.Abs(_mCGSTAdjustable), vchSeriesCode));
                    }
                    if (!CommonFnc.ifZero(_mSGSTAdjustable))
                    {
                        srNo++; dto.AccEntries.Add(createAccEntry(vchDate, srNo, SGSTInputAvailable, (int)TobeCreditedType.Dr, Math.Abs(_mSGSTAdjustable), vchSeriesCode));
                        srNo++; dto.AccEntries.Add(createAccEntry(vchDate, srNo, SGSTPayable, (int)TobeCreditedType.Cr, Math.Abs(_mSGSTAdjustable), vchSeriesCode));
                    }
                    if (IsCessVisible && !CommonFnc.ifZero(_mCessAdjustable))
                    {
                        srNo++; dto.AccEntries.Add(createAccEntry(vchDate, srNo, CessInputAvailable, (int)TobeCreditedType.Dr, Math.Abs(_mCessAdjustable), vchSeriesCode));
                        srNo++; dto.AccEntries.Add(createAccEntry(vchDate, srNo, CessPayable, (int)TobeCreditedType.Cr, Math.Abs(_mCessAdjustable), vchSeriesCode));
                    }
                    if (RepOptions.tmpOrgRepID == 1 && IsACessVisible && !CommonFnc.ifZero(_mACessAdjustable))
                    {
                        srNo++; dto.AccEntries.Add(createAccEntry(vchDate, srNo, ACessInputAvailable, (int)TobeCreditedType.Dr, Math.Abs(_mACessAdjustable), vchSeriesCode));
                        srNo++; dto.AccEntries.Add(createAccEntry(vchDate, srNo, ACessPayable, (int)TobeCreditedType.Cr, Math.Abs(_mACessAdjustable), vchSeriesCode));
                    }
                }
            }
            else // Payment JV
            {
                // On modify the payable amounts replace the adjustable ones, and the fields keep
                // the replaced values afterwards.
                if (vchModify)
                {
                    // On modify the payable amounts drive the entries
                    _mIGSTAdjustable = _mIGSTPayable;
                    _mCGSTAdjustable = _mCGSTPayable;
                    _mSGSTAdjustable = _mSGSTPayable;
                    _mCessAdjustable = _mCessPayable;
                    _mACessAdjustable = _mACessPayable;
                }

                // Negative amounts are clamped to 0 in the fields themselves, so no negative
                // component reaches the entries below.
                if (_mIGSTAdjustable < -0.000000001) _mIGSTAdjustable = 0;
                if (_mCGSTAdjustable < -0.000000001) _mCGSTAdjustable = 0;
                if (_mSGSTAdjustable < -0.000000001) _mSGSTAdjustable = 0;
                if (_mCessAdjustable < -0.000000001) _mCessAdjustable = 0;
                if (_mACessAdjustable < -0.000000001) _mACessAdjustable = 0;

                // The Payable side is a single positive sum across all visible tax components
                double totalPayable = Math.Abs(_mIGSTAdjustable) + Math.Abs(_mCGSTAdjustable) + Math.Abs(_mSGSTAdjustable);
                if (IsCessVisible) totalPayable += Math.Abs(_mCessAdjustable);
                if (IsACessVisible) totalPayable += Math.Abs(_mACessAdjustable);

                // The total posts as one credit on IGSTPayable, then each positive component is
                // debited to its input account. Example: IGST 100, CGST 50, SGST 50, Cess 0 gives
                // Cr 200 on IGSTPayable and Dr 100, 50 and 50 on the three input accounts. Cess
                // and Addl. Cess join both the total and the debits only when their settings are
                // on.
                if (totalPayable > 0)
                {
                    srNo++;
                    dto.AccEntries.Add(createAccEntry(vchDate, srNo, IGSTPayable, (int)TobeCreditedType.Cr, totalPayable, vchSeriesCode, vchType));
                }

                if (!CommonFnc.ifZero(_mIGSTAdjustable) && _mIGSTAdjustable > 0.000000001)
                {
                    srNo++; dto.AccEntries.Add(createAccEntry(vchDate, srNo, IGSTInputAvailable, (int)TobeCreditedType.Dr, Math.Abs(_mIGSTAdjustable), vchSeriesCode, vchType));
                }
                if (!CommonFnc.ifZero(_mCGSTAdjustable) && _mCGSTAdjustable > 0.000000001)
                {
                    srNo++; dto.AccEntries.Add(createAccEntry(vchDate, srNo, CGSTInputAvailable, (int)TobeCreditedType.Dr, Math.Abs(_mCGSTAdjustable), vchSeriesCode, vchType));
                }
                if (!CommonFnc.ifZero(_mSGSTAdjustable) && _mSGSTAdjustable > 0.000000001)
                {
                    srNo++; dto.AccEntries.Add(createAccEntry(vchDate, srNo, SGSTInputAvailable, (int)TobeCreditedType.Dr, Math.Abs(_mSGSTAdjustable), vchSeriesCode, vchType));
                }
                if (IsCessVisible && !CommonFnc.ifZero(_mCessAdjustable) && _mCessAdjustable > 0.000000001)
                {
                    srNo++; dto.AccEntries.Add(createAccEntry(vchDate, srNo, CessInputAvailable, (int)TobeCreditedType.Dr, Math.Abs(_mCessAdjustable), vchSeriesCode, vchType));
                }
                if (IsACessVisible && !CommonFnc.ifZero(_mACessAdjustable) && _mACessAdjustable > 0.000000001)
                {
                    srNo++; dto.AccEntries.Add(createAccEntry(vchDate, srNo, ACessInputAvailable, (int)TobeCreditedType.Dr, Math.Abs(_mACessAdjustable), vchSeriesCode, vchType));
                }
            }

            // Shows the same message as createGSTSummaryVch when nothing was posted; returning
            // null stops the caller.
            if (dto.AccEntries.Count == 0)
            {
                if (RepOptions.tmpRecType == 1)
                    PopupService.Instance.FieldInvalidMsg("Can not Post Payment Voucher as no Amount is due for payment.", "Invalid data!");
                else
                    PopupService.Instance.FieldInvalidMsg("Can not Post Adjustment Voucher as no Amount is available for Tax Adjustments.", "Invalid data!");
                return null;
            }

            // GSTInfo is attached only to a DTO that has entries; RecType carries tmpRecType and
            // Type carries tmpOrgRepID.
            dto.GSTInfo = new Controller.DTOs.GstJvDTO
            {
                RecType = (short)RepOptions.tmpRecType,
                Type = (short)RepOptions.tmpOrgRepID
            };

            return dto;
        }

        // -------------------------------------------------------
        // Differential ITC Adjustment JV (RepID 4042)
        // -------------------------------------------------------
        private void createITCClaimVch(System.DateTime vchDate)
        {
            // Refuses when every adjustable amount is exactly zero. The claim period selects
            // auto-generation type 18 for period 1 and 19 otherwise; the existence check uses that
            // type with the report period and the series code rather than the series group code.
            bool hasAmount = _mIGSTAdjustable != 0 || _mCGSTAdjustable != 0 ||
                             _mSGSTAdjustable != 0 || _mCessAdjustable != 0 || _mACessAdjustable != 0;
            if (!hasAmount)
            {
                PopupService.Instance.FieldInvalidMsg(
                    "Can not Post 'Differential ITC Adjustment Voucher' as no amount is available.",
                    "Invalid data!");
                return;
            }

            // mClaimFor from col1[10]: 1 = Previous Period, 2 = Next Period
            var col1 = DataCol?.Col1;
            int mClaimFor = (col1 != null && col1.Count >= 11) ? Convert.ToInt32(col1[10]) : 1;
            int autoGenType = (mClaimFor == 1) ? 18 : 19;

            int vchSeriesCode = MasterHelper.MasterName2CodeIfExist(
                MasterHelper.series2MasterName((int)TVchType.Receipt, JournalVoucherSeries ?? ""), (int)MasterHelper.MasterTypes.ACC_SERIS);

            long existingVchCode = 0;
            System.DateTime startDate = RepOptions?.StartDate ?? vchDate;
            System.DateTime endDate = RepOptions?.EndDate ?? vchDate;
            bool vchExists = _repository != null && _repository.differentialITCAdjVchExist(
                ref existingVchCode, startDate, endDate, autoGenType, vchSeriesCode);

            // Declining modify stops here; accepting continues into the common build below, which
            // then opens the existing voucher in mode 2 with its number.
            if (vchExists)
            {
                string monthName = RepOptions?.EndMonthName ?? "";
                if (!PopupService.Instance.AskYesNo(
                    $"'Differential ITC Adjustment' Voucher already exists for the month '{monthName}'. Do you want to Modify this Voucher ?",
                    "Modify Voucher!"))
                    return;
            }

            var udtJV = buildITCClaimDTO(vchDate, autoGenType);
            if (udtJV == null) return;

            // Persist the current account selections for the next launch
            saveConfigDataForAdvanceVchPosting();

            Page navPage = null;
            if (vchExists)
            {
                udtJV.VchNo = _repository.getVchNoFromVchCode(existingVchCode);
                var modifyForm = new CreateAccVchDoubleEntry((int)TVchType.Receipt, 2, existingVchCode);
                ((CreateAccVchDoubleEntryViewModel)modifyForm.DataContext).loadPreDefinedVchData(udtJV);
                navPage = modifyForm;
            }
            else
            {
                var newForm = new CreateAccVchDoubleEntry((int)TVchType.Receipt, 1);
                var newVm = (CreateAccVchDoubleEntryViewModel)newForm.DataContext;
                newVm.loadPreDefinedVchData(udtJV);
                newVm.QuitAfterSaving = true;
                navPage = newForm;
            }

            if (RequestCloseAndNavigate != null)
                RequestCloseAndNavigate(navPage);
            else
            {
                // On the direct navigation path, only the modify case sets HasNavigatedToVoucher.
                if (vchExists) HasNavigatedToVoucher = true;
                NavigationService.Instance.NavigateTo(navPage);
            }
        }

        private InvoiceDTO buildITCClaimDTO(System.DateTime vchDate, int autoGenType)
        {
            // Takes the auto-generation type from the caller, so the saved voucher matches the
            // existence check. GSTInfo comes from tmpRecType and tmpOrgRepID, each 0 without
            // RepOptions.
            string seriesName = JournalVoucherSeries ?? "";
            int vchSeriesCode = MasterHelper.MasterName2CodeIfExist(
                MasterHelper.series2MasterName((int)TVchType.Receipt, seriesName), (int)MasterHelper.MasterTypes.ACC_SERIS);

            var dto = new InvoiceDTO
            {
                VchType = (short)TVchType.Receipt,
                VchSeriesName = seriesName,
                Date = vchDate,
                AutoGeneratedType = (short)autoGenType,
                GSTRectype = (short)(RepOptions?.tmpRecType ?? 0),
                tmpVchSeriesCode = vchSeriesCode,
                MasterName1 = "", MasterName2 = "",
            };

            dto.VchOtherInfoDetails.Narration1 = Narration ?? "";
            dto.GSTInfo = new Controller.DTOs.GstJvDTO
            {
                RecType = (short)(RepOptions?.tmpRecType ?? 0),
                Type = (short)(RepOptions?.tmpOrgRepID ?? 0)
            };

            int srNo = 0;

            // Debit rows for every nonzero adjustable tax, then the matching credit rows
            var fieldAccPairs = new (string acc, double amt, int drType, bool visible)[]
            {
                (IGSTInputAvailable, _mIGSTAdjustable, (int)TobeCreditedType.Dr, true),
                (CGSTInputAvailable, _mCGSTAdjustable, (int)TobeCreditedType.Dr, true),
                (SGSTInputAvailable, _mSGSTAdjustable, (int)TobeCreditedType.Dr, true),
                (CessInputAvailable, _mCessAdjustable, (int)TobeCreditedType.Dr, IsCessVisible),
                (ACessInputAvailable, _mACessAdjustable, (int)TobeCreditedType.Dr, IsACessVisible),
                (IGSTPayable, _mIGSTAdjustable, (int)TobeCreditedType.Cr, true),
                (CGSTPayable, _mCGSTAdjustable, (int)TobeCreditedType.Cr, true),
                (SGSTPayable, _mSGSTAdjustable, (int)TobeCreditedType.Cr, true),
                (CessPayable, _mCessAdjustable, (int)TobeCreditedType.Cr, IsCessVisible),
                (ACessPayable, _mACessAdjustable, (int)TobeCreditedType.Cr, IsACessVisible),
            };
            // The tuple order puts all five debit rows before all five credit rows, so serial
            // numbers run through the debits first. Hidden Cess or Addl. Cess and zero amounts are
            // skipped, and amounts post as absolute values without changing side. Example: only
            // CGST 40 and SGST 40 give srNo 1 Dr CGST input, 2 Dr SGST input, 3 Cr CGST payable
            // and 4 Cr SGST payable.
            foreach (var (acc, amt, drType, visible) in fieldAccPairs)
            {
                if (visible && !CommonFnc.ifZero(amt))
                {
                    srNo++;
                    dto.AccEntries.Add(createAccEntry(vchDate, srNo, acc, drType, Math.Abs(amt), vchSeriesCode, (int)TVchType.Receipt));
                }
            }

            // Reached when the nonzero amounts all belong to hidden Cess or Addl. Cess, for
            // example, since createITCClaimVch has already refused the all-zero case.
            if (dto.AccEntries.Count == 0)
            {
                PopupService.Instance.FieldInvalidMsg(
                    "Can not Post 'Differential ITC Adjustment Voucher' as no amount is available.",
                    "Invalid data!");
                return null;
            }

            return dto;
        }

        /// <summary>
        /// Helper: creates an AccDetail entry for the JV forms.
        /// </summary>
        private Controller.DTOs.AccDetail createAccEntry(DateTime date, int srNo, string accountName, int amountType, double amount, int vchSeriesCode, int vchType = VoucherConstants.JOURNAL)
        {
            // Resolves the ledger code and account record from the name, and the entry keeps both
            // the name and the code; amountType decides the side. Callers that omit vchType get
            // VoucherConstants.JOURNAL.
            int accCode = MasterHelper.MasterName2CodeIfExist(accountName, (int)MasterHelper.MasterTypes.ACC_LEDG);
            var accMast = Controller.Helpers.MasterHelper.getAccountDTO(accCode);
            return new Controller.DTOs.AccDetail
            {
                Date = date,
                VchType = vchType,
                SrNo = srNo,
                AccountName = accountName,
                AmountType = amountType,
                AmtMainCur = amount,
                VchSeriesCode = vchSeriesCode,
                tmpAccCode = accCode,
                tmpAccMast = accMast
            };
        }

        /// <summary>
        /// Blanks the IGST, CGST, SGST and Cess account names and the narration, leaving the Addl.
        /// Cess accounts and the series as they are, then reruns initVars to reset the date and its
        /// read-only state.
        /// </summary>
        private void ClearForm()
        {
            // Clear all account name fields
            IGSTPayable = string.Empty;
            CGSTPayable = string.Empty;
            SGSTPayable = string.Empty;
            CessPayable = string.Empty;
            IGSTInputAvailable = string.Empty;
            CGSTInputAvailable = string.Empty;
            SGSTInputAvailable = string.Empty;
            CessInputAvailable = string.Empty;
            Narration = string.Empty;

            initVars();
        }
    }

}
