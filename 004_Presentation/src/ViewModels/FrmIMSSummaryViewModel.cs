/*
 * Shows the IMS summary for inward supplies as 32 text counts: four statuses (no action, accept,
 * reject, pending) for each of eight transaction kinds, all starting at "0". The constructor
 * resolves IGSTRepository from ServiceRegistry and builds the top bar; until SetReportOptions is
 * called every count stays "0". SetReportOptions turns the report options into an
 * IMSSummaryInputDTO and asks the repository for summary rows under the company GST number. It
 * then copies each row's counts into the group chosen by its TranType. Failures are swallowed
 * without a message, and counts not yet assigned keep their previous values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Navigation;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;
using Presentation.Commands;
using Presentation.Helpers;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Setters here raise PropertyChanged on every assignment, even when the text is unchanged.
    /// </summary>
    public class FrmIMSSummaryViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Resolved once in the constructor; if Resolve yields null, SetReportOptions returns
        /// without loading anything.
        /// </summary>
        private readonly IGSTRepository _gstRepository;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised by the back command in every case except a successful page GoBack, so a
        /// subscriber can close the view.
        /// </summary>
        public event EventHandler RequestClose;

        private TopBarMenuMasterViewModel _topMenu;
        public TopBarMenuMasterViewModel TopMenu
        {
            get => _topMenu;
            set { _topMenu = value; onPropertyChanged(nameof(TopMenu)); }
        }

        /// <summary>
        /// The counts are strings so they bind directly as text. Each group of four is named by
        /// transaction kind, with an A after the kind for the amended variant, as in
        /// B2BInvoiceAAccept.
        /// </summary>
        private string _b2bInvoiceNoAction = "0";
        public string B2BInvoiceNoAction
        {
            get => _b2bInvoiceNoAction;
            set { _b2bInvoiceNoAction = value; onPropertyChanged(nameof(B2BInvoiceNoAction)); }
        }

        private string _b2bInvoiceAccept = "0";
        public string B2BInvoiceAccept
        {
            get => _b2bInvoiceAccept;
            set { _b2bInvoiceAccept = value; onPropertyChanged(nameof(B2BInvoiceAccept)); }
        }

        private string _b2bInvoiceReject = "0";
        public string B2BInvoiceReject
        {
            get => _b2bInvoiceReject;
            set { _b2bInvoiceReject = value; onPropertyChanged(nameof(B2BInvoiceReject)); }
        }

        private string _b2bInvoicePending = "0";
        public string B2BInvoicePending
        {
            get => _b2bInvoicePending;
            set { _b2bInvoicePending = value; onPropertyChanged(nameof(B2BInvoicePending)); }
        }

        private string _b2bInvoiceANoAction = "0";
        public string B2BInvoiceANoAction
        {
            get => _b2bInvoiceANoAction;
            set { _b2bInvoiceANoAction = value; onPropertyChanged(nameof(B2BInvoiceANoAction)); }
        }

        private string _b2bInvoiceAAccept = "0";
        public string B2BInvoiceAAccept
        {
            get => _b2bInvoiceAAccept;
            set { _b2bInvoiceAAccept = value; onPropertyChanged(nameof(B2BInvoiceAAccept)); }
        }

        private string _b2bInvoiceAReject = "0";
        public string B2BInvoiceAReject
        {
            get => _b2bInvoiceAReject;
            set { _b2bInvoiceAReject = value; onPropertyChanged(nameof(B2BInvoiceAReject)); }
        }

        private string _b2bInvoiceAPending = "0";
        public string B2BInvoiceAPending
        {
            get => _b2bInvoiceAPending;
            set { _b2bInvoiceAPending = value; onPropertyChanged(nameof(B2BInvoiceAPending)); }
        }

        private string _b2bDebitNoteNoAction = "0";
        public string B2BDebitNoteNoAction
        {
            get => _b2bDebitNoteNoAction;
            set { _b2bDebitNoteNoAction = value; onPropertyChanged(nameof(B2BDebitNoteNoAction)); }
        }

        private string _b2bDebitNoteAccept = "0";
        public string B2BDebitNoteAccept
        {
            get => _b2bDebitNoteAccept;
            set { _b2bDebitNoteAccept = value; onPropertyChanged(nameof(B2BDebitNoteAccept)); }
        }

        private string _b2bDebitNoteReject = "0";
        public string B2BDebitNoteReject
        {
            get => _b2bDebitNoteReject;
            set { _b2bDebitNoteReject = value; onPropertyChanged(nameof(B2BDebitNoteReject)); }
        }

        private string _b2bDebitNotePending = "0";
        public string B2BDebitNotePending
        {
            get => _b2bDebitNotePending;
            set { _b2bDebitNotePending = value; onPropertyChanged(nameof(B2BDebitNotePending)); }
        }

        private string _b2bDebitNoteANoAction = "0";
        public string B2BDebitNoteANoAction
        {
            get => _b2bDebitNoteANoAction;
            set { _b2bDebitNoteANoAction = value; onPropertyChanged(nameof(B2BDebitNoteANoAction)); }
        }

        private string _b2bDebitNoteAAccept = "0";
        public string B2BDebitNoteAAccept
        {
            get => _b2bDebitNoteAAccept;
            set { _b2bDebitNoteAAccept = value; onPropertyChanged(nameof(B2BDebitNoteAAccept)); }
        }

        private string _b2bDebitNoteAReject = "0";
        public string B2BDebitNoteAReject
        {
            get => _b2bDebitNoteAReject;
            set { _b2bDebitNoteAReject = value; onPropertyChanged(nameof(B2BDebitNoteAReject)); }
        }

        private string _b2bDebitNoteAPending = "0";
        public string B2BDebitNoteAPending
        {
            get => _b2bDebitNoteAPending;
            set { _b2bDebitNoteAPending = value; onPropertyChanged(nameof(B2BDebitNoteAPending)); }
        }

        private string _b2bCreditNoteNoAction = "0";
        public string B2BCreditNoteNoAction
        {
            get => _b2bCreditNoteNoAction;
            set { _b2bCreditNoteNoAction = value; onPropertyChanged(nameof(B2BCreditNoteNoAction)); }
        }

        private string _b2bCreditNoteAccept = "0";
        public string B2BCreditNoteAccept
        {
            get => _b2bCreditNoteAccept;
            set { _b2bCreditNoteAccept = value; onPropertyChanged(nameof(B2BCreditNoteAccept)); }
        }

        private string _b2bCreditNoteReject = "0";
        public string B2BCreditNoteReject
        {
            get => _b2bCreditNoteReject;
            set { _b2bCreditNoteReject = value; onPropertyChanged(nameof(B2BCreditNoteReject)); }
        }

        private string _b2bCreditNotePending = "0";
        public string B2BCreditNotePending
        {
            get => _b2bCreditNotePending;
            set { _b2bCreditNotePending = value; onPropertyChanged(nameof(B2BCreditNotePending)); }
        }

        private string _b2bCreditNoteANoAction = "0";
        public string B2BCreditNoteANoAction
        {
            get => _b2bCreditNoteANoAction;
            set { _b2bCreditNoteANoAction = value; onPropertyChanged(nameof(B2BCreditNoteANoAction)); }
        }

        private string _b2bCreditNoteAAccept = "0";
        public string B2BCreditNoteAAccept
        {
            get => _b2bCreditNoteAAccept;
            set { _b2bCreditNoteAAccept = value; onPropertyChanged(nameof(B2BCreditNoteAAccept)); }
        }

        private string _b2bCreditNoteAReject = "0";
        public string B2BCreditNoteAReject
        {
            get => _b2bCreditNoteAReject;
            set { _b2bCreditNoteAReject = value; onPropertyChanged(nameof(B2BCreditNoteAReject)); }
        }

        private string _b2bCreditNoteAPending = "0";
        public string B2BCreditNoteAPending
        {
            get => _b2bCreditNoteAPending;
            set { _b2bCreditNoteAPending = value; onPropertyChanged(nameof(B2BCreditNoteAPending)); }
        }

        private string _ecoInvoiceNoAction = "0";
        public string EcoInvoiceNoAction
        {
            get => _ecoInvoiceNoAction;
            set { _ecoInvoiceNoAction = value; onPropertyChanged(nameof(EcoInvoiceNoAction)); }
        }

        private string _ecoInvoiceAccept = "0";
        public string EcoInvoiceAccept
        {
            get => _ecoInvoiceAccept;
            set { _ecoInvoiceAccept = value; onPropertyChanged(nameof(EcoInvoiceAccept)); }
        }

        private string _ecoInvoiceReject = "0";
        public string EcoInvoiceReject
        {
            get => _ecoInvoiceReject;
            set { _ecoInvoiceReject = value; onPropertyChanged(nameof(EcoInvoiceReject)); }
        }

        private string _ecoInvoicePending = "0";
        public string EcoInvoicePending
        {
            get => _ecoInvoicePending;
            set { _ecoInvoicePending = value; onPropertyChanged(nameof(EcoInvoicePending)); }
        }

        private string _ecoInvoiceANoAction = "0";
        public string EcoInvoiceANoAction
        {
            get => _ecoInvoiceANoAction;
            set { _ecoInvoiceANoAction = value; onPropertyChanged(nameof(EcoInvoiceANoAction)); }
        }

        private string _ecoInvoiceAAccept = "0";
        public string EcoInvoiceAAccept
        {
            get => _ecoInvoiceAAccept;
            set { _ecoInvoiceAAccept = value; onPropertyChanged(nameof(EcoInvoiceAAccept)); }
        }

        private string _ecoInvoiceAReject = "0";
        public string EcoInvoiceAReject
        {
            get => _ecoInvoiceAReject;
            set { _ecoInvoiceAReject = value; onPropertyChanged(nameof(EcoInvoiceAReject)); }
        }

        private string _ecoInvoiceAPending = "0";
        public string EcoInvoiceAPending
        {
            get => _ecoInvoiceAPending;
            set { _ecoInvoiceAPending = value; onPropertyChanged(nameof(EcoInvoiceAPending)); }
        }

        public FrmIMSSummaryViewModel()
        {
            _gstRepository = ServiceRegistry.Resolve<IGSTRepository>();
            // Written to the field rather than the property, so no PropertyChanged is raised
            // during construction.
            _topMenu = new TopBarMenuMasterViewModel
            {
                TitleText = "IMS Summary-Inward Supplies",
                BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                BackCommand = new RelayCommand(backCmdExecute),
                UsedForListing = false
            };
        }

        /// <summary>
        /// Navigates back when the page can go back; otherwise closes the hosting window, but only
        /// when that window is not the application's main window, so this command never closes the
        /// main window. RequestClose follows in every case but the successful GoBack.
        /// </summary>
        private void backCmdExecute(object obj)
        {
            if (obj is DependencyObject dep)
            {
                NavigationService nav = NavigationService.GetNavigationService(dep);
                if (nav != null && nav.CanGoBack)
                {
                    nav.GoBack();
                    return;
                }

                Window window = Window.GetWindow(dep);
                if (window != Application.Current?.MainWindow) window?.Close();
            }
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Loads summary data from RepOptionsDTO
        /// </summary>
        public void SetReportOptions(RepOptionsDTO repOpt)
        {
            // A null options object leaves every count untouched; the same holds for a missing
            // repository below.
            if (repOpt == null) return;

            // The outer catch swallows anything else, including exceptions from PropertyChanged
            // handlers during the assignments, so a failure partway through leaves earlier groups
            // updated and later ones not.
            try
            {
                if (_gstRepository == null) return;

                // tmpGeneralList1Pos is 1-based. With three entries in GeneralList1Col, position 2
                // picks index 1. Position 0, a negative value, one above the count, a null list or
                // a null entry all give "All".
                string section = "All";
                if (repOpt.GeneralList1Col != null && repOpt.tmpGeneralList1Pos > 0
                    && repOpt.tmpGeneralList1Pos <= repOpt.GeneralList1Col.Count)
                {
                    section = repOpt.GeneralList1Col[repOpt.tmpGeneralList1Pos - 1]?.ToString() ?? "All";
                }

                // ReportDateMode 1 sends FinMonthNo in ReturnPrdMonth and any other mode sends
                // QuarterNo in the same field, with the mode passed alongside. A null status
                // filter becomes "All", and the party code is cast to int.
                var dto = new IMSSummaryInputDTO
                {
                    ReturnPrdMonth = repOpt.ReportDateMode == 1 ? repOpt.FinMonthNo : repOpt.QuarterNo,
                    ShowNextPeriodData = repOpt.Bool3,
                    ReportDateMode = repOpt.ReportDateMode,
                    IMSStatusStr = repOpt.tmpGeneralList ?? "All",
                    SectionStr = section,
                    FilterOnParty = repOpt.IncludeMaster1,
                    PartyCode = (int)repOpt.tmpMasterCode1
                };

                // An unset GST number is passed as an empty string rather than null.
                string buyerId = Controller.Constants.CompSettings.GSTNo ?? "";
                List<IMSSummaryDTO> results;
                try
                {
                    // Either catch below turns a repository failure into an empty list, so the
                    // loop assigns nothing and the previous counts stay in place.
                    results = _gstRepository.getIMSSummaryData(dto, buyerId);
                }
                catch (AccessViolationException)
                {
                    results = new List<IMSSummaryDTO>();
                }
                catch (Exception)
                {
                    results = new List<IMSSummaryDTO>();
                }

                // Counts are not cleared before the loop, so a transaction kind with no row keeps
                // its earlier value, which is "0" on the first call. If two rows share a TranType,
                // the later one wins; codes outside 1 to 8 are ignored.
                foreach (var r in results)
                {
                    // Codes do not follow display grouping: 2 and 4 are credit notes, 5 and 6 are
                    // debit notes, and 1, 3, 7 and 8 are invoices.
                    switch (r.TranType)
                    {
                        case 1: // Regular Invoice
                            B2BInvoiceNoAction = r.NoActionCount.ToString();
                            B2BInvoiceAccept = r.AcceptCount.ToString();
                            B2BInvoiceReject = r.RejectCount.ToString();
                            B2BInvoicePending = r.PendingCount.ToString();
                            break;
                        case 2: // Cr.Note
                            B2BCreditNoteNoAction = r.NoActionCount.ToString();
                            B2BCreditNoteAccept = r.AcceptCount.ToString();
                            B2BCreditNoteReject = r.RejectCount.ToString();
                            B2BCreditNotePending = r.PendingCount.ToString();
                            break;
                        case 3: // Regular Invoice(Amended)
                            B2BInvoiceANoAction = r.NoActionCount.ToString();
                            B2BInvoiceAAccept = r.AcceptCount.ToString();
                            B2BInvoiceAReject = r.RejectCount.ToString();
                            B2BInvoiceAPending = r.PendingCount.ToString();
                            break;
                        case 4: // Cr.Note(Amended)
                            B2BCreditNoteANoAction = r.NoActionCount.ToString();
                            B2BCreditNoteAAccept = r.AcceptCount.ToString();
                            B2BCreditNoteAReject = r.RejectCount.ToString();
                            B2BCreditNoteAPending = r.PendingCount.ToString();
                            break;
                        case 5: // Dr.Note
                            B2BDebitNoteNoAction = r.NoActionCount.ToString();
                            B2BDebitNoteAccept = r.AcceptCount.ToString();
                            B2BDebitNoteReject = r.RejectCount.ToString();
                            B2BDebitNotePending = r.PendingCount.ToString();
                            break;
                        case 6: // Dr.Note(Amended)
                            B2BDebitNoteANoAction = r.NoActionCount.ToString();
                            B2BDebitNoteAAccept = r.AcceptCount.ToString();
                            B2BDebitNoteAReject = r.RejectCount.ToString();
                            B2BDebitNoteAPending = r.PendingCount.ToString();
                            break;
                        case 7: // Regular Invoice (Eco)
                            EcoInvoiceNoAction = r.NoActionCount.ToString();
                            EcoInvoiceAccept = r.AcceptCount.ToString();
                            EcoInvoiceReject = r.RejectCount.ToString();
                            EcoInvoicePending = r.PendingCount.ToString();
                            break;
                        case 8: // Regular Invoice (Eco) - Amended
                            EcoInvoiceANoAction = r.NoActionCount.ToString();
                            EcoInvoiceAAccept = r.AcceptCount.ToString();
                            EcoInvoiceAReject = r.RejectCount.ToString();
                            EcoInvoiceAPending = r.PendingCount.ToString();
                            break;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Takes the name explicitly, so each setter must pass its own property name for bindings
        /// to refresh.
        /// </summary>
        private void onPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
