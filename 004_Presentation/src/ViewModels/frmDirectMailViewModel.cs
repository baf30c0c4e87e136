/*
 * Backs a direct-mail form. Bound text fields describe the recipients, a party selection, the
 * message parts and an external attachment, and SendCommand turns them into one or more
 * MailService calls. Sending first gathers party addresses from the account-group and voucher
 * filters, then adds the typed To list. It builds one EmailDTO per recipient list, each with the
 * same CC, BCC, texts and attachment, and shows the collected failure reasons in one message box.
 * BrowseCommand fills ExternalAttachment from a file dialog, and the top bar's back button goes
 * back in navigation or closes the hosting window.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Controller.Constants;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Microsoft.Win32;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Views;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Navigation;

namespace Presentation.ViewModels
{
    public class frmDirectMailViewModel : INotifyPropertyChanged
    {
        #region Top Menus Properties
        
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        
        #endregion

        private string _titleText;
        public string TitleText
        {
            get => _titleText;
            set { _titleText = value; OnPropertyChanged(); }
        }

        private string _sendEmailTo;
        public string SendEmailTo
        {
            get => _sendEmailTo;
            set { _sendEmailTo = value; OnPropertyChanged(); }
        }

        private string _selectAccountGroup;
        public string SelectAccountGroup
        {
            get => _selectAccountGroup;
            set { _selectAccountGroup = value; OnPropertyChanged(); }
        }

        private string _pickEmailIdFrom;
        public string PickEmailIdFrom
        {
            get => _pickEmailIdFrom;
            set { _pickEmailIdFrom = value; OnPropertyChanged(); }
        }

        private string _voucherType;
        public string VoucherType
        {
            get => _voucherType;
            set { _voucherType = value; OnPropertyChanged(); }
        }

        private string _voucherSeries;
        public string VoucherSeries
        {
            get => _voucherSeries;
            set { _voucherSeries = value; OnPropertyChanged(); }
        }

        private string _startingDate;
        public string StartingDate
        {
            get => _startingDate;
            set { _startingDate = value; OnPropertyChanged(); }
        }

        private string _endingDate;
        public string EndingDate
        {
            get => _endingDate;
            set { _endingDate = value; OnPropertyChanged(); }
        }

        private string _sendBodyAs;
        public string SendBodyAs
        {
            get => _sendBodyAs;
            set { _sendBodyAs = value; OnPropertyChanged(); }
        }

        private string _to;
        public string To
        {
            get => _to;
            set { _to = value; OnPropertyChanged(); }
        }

        private string _cc;
        public string CC
        {
            get => _cc;
            set { _cc = value; OnPropertyChanged(); }
        }

        private string _bcc;
        public string BCC
        {
            get => _bcc;
            set { _bcc = value; OnPropertyChanged(); }
        }

        private string _subject;
        public string Subject
        {
            get => _subject;
            set { _subject = value; OnPropertyChanged(); }
        }

        private string _attachmentFileName;
        public string AttachmentFileName
        {
            get => _attachmentFileName;
            set { _attachmentFileName = value; OnPropertyChanged(); }
        }

        private string _externalAttachment;
        public string ExternalAttachment
        {
            get => _externalAttachment;
            set { _externalAttachment = value; OnPropertyChanged(); }
        }

        private string _header;
        public string Header
        {
            get => _header;
            set { _header = value; OnPropertyChanged(); }
        }

        private string _body;
        public string Body
        {
            get => _body;
            set { _body = value; OnPropertyChanged(); }
        }

        private string _footer;
        public string Footer
        {
            get => _footer;
            set { _footer = value; OnPropertyChanged(); }
        }

        public ICommand SendCommand { get; private set; }
        public ICommand BrowseCommand { get; private set; }

        public frmDirectMailViewModel()
        {
            // TitleText is set before initializeTopMenu because the top bar copies the string at
            // that moment; later changes to TitleText do not reach it.
            this.TitleText = "Direct Mail";
            this.AttachmentFileName = "File1.pdf";

            SendCommand = new RelayCommand(sendCommandExecute);
            BrowseCommand = new RelayCommand(browseCommandExecute);

            this.initializeTopMenu();
        }
        
        private void initializeTopMenu()
        {
            this.TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel()
                {
                    TitleText = this.TitleText,
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCommandExecute)
                }
            };
        }

        private void backCommandExecute(object obj)
        {
            // Only a DependencyObject parameter does anything. An element inside a navigation host
            // with history goes back; otherwise the window containing the element is closed when
            // there is one. Any other parameter is ignored.
            if (obj is DependencyObject d)
            {
                var nav = NavigationService.GetNavigationService(d);
                if (nav != null && nav.CanGoBack)
                {
                    nav.GoBack();
                    return;
                }
                // Fallback: close the window
                var win = Window.GetWindow(d);
                win?.Close();
            }
        }

        /// <summary>
        /// Sends the mail through MailService with the company's e-mail configuration: one message to the typed To, and
        /// one to each party the selection names (partyAddresses), each with the CC / BCC (';' or ',' separated), the
        /// subject, header, body and footer, and the attachment; the reason is shown when one fails.
        /// </summary>
        private void sendCommandExecute(object obj)
        {
            string error = send();
            // Any non-empty reason text means at least one message failed, and the success box is
            // then skipped, even when other messages went out.
            if (!string.IsNullOrEmpty(error))
            {
                MessageBox.Show(error, "Direct Mail", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            MessageBox.Show("Email sent successfully!", "Direct Mail", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Splits on semicolons or commas, trims and drops empty pieces; null gives an empty list.
        /// For example " a; ,b " gives ["a", "b"].
        /// </summary>
        private static List<string> addresses(string text) => (text ?? "").Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries)
            .Select(a => a.Trim()).Where(a => a.Length > 0).ToList();

        /// <summary>Sends the messages; the reasons of those that failed, one a line ("" when all went out).</summary>
        private string send()
        {
            // Each party's address string is split as well, so an account address holding "a;b"
            // becomes one message to two recipients.
            var recipients = partyAddresses().Select(addresses).ToList();
            // The typed To goes first when it holds any address, or when no party matched, so at
            // least one message is always attempted; with To blank and no parties, that message
            // has an empty recipient list. For example, To blank and three party addresses give
            // three messages, and To "a" plus three party addresses give four.
            if (addresses(To).Count > 0 || recipients.Count == 0) recipients.Insert(0, addresses(To));
            var errors = new List<string>();
            foreach (var to in recipients)
            {
                // CC and BCC are parsed again for every message, so each party's message carries
                // the same copies.
                var mail = new Controller.DTOs.EmailDTO
                {
                    recipientEmailList = to, ccAddressList = addresses(CC), bccAddressList = addresses(BCC),
                    subject = Subject ?? "", emailHeader = Header ?? "", emailBody = Body ?? "", emailFooter = Footer ?? "",
                    pdfAttachmentList = string.IsNullOrWhiteSpace(ExternalAttachment) ? new List<string>() : new List<string> { ExternalAttachment }
                };
                string error = "";
                new Controller.Services.MailService().sendMail(mail, ref error);
                // Each reason is prefixed with that message's recipients so the user can tell
                // which one failed; a message with no recipients gets the bare reason.
                if (!string.IsNullOrEmpty(error)) errors.Add((to.Count > 0 ? string.Join(", ", to) + ": " : "") + error);
            }
            // Identical lines appear only once, for example when two parties share one address and
            // both messages fail the same way.
            return string.Join(Environment.NewLine, errors.Distinct());
        }

        /// <summary>
        /// The addresses of the parties the selection names, one entry a party, none when "Send Email To" is blank or
        /// "As Specified Below": the accounts under "Account Group" (every account when it is blank); with a voucher type,
        /// only the parties of its vouchers of the series (when named) between the dates (when given). The address is the
        /// account's, or with "Pick Email Id From" naming the billing details, the latest one its vouchers' billing
        /// details hold. Parties without one, and a group or voucher type that is not found, give none.
        /// </summary>
        private List<string> partyAddresses()
        {
            // Local comparer that treats null as "" and ignores surrounding spaces and letter
            // case.
            bool same(string a, string b) => string.Equals((a ?? "").Trim(), (b ?? "").Trim(), StringComparison.OrdinalIgnoreCase);
            var result = new List<string>();
            if (string.IsNullOrWhiteSpace(SendEmailTo) || same(SendEmailTo, "As Specified Below")) return result;
            // A blank group gives 0, meaning no group filter. A named group that does not resolve
            // also gives 0, and the next check tells the two apart by looking at the text.
            long group = string.IsNullOrWhiteSpace(SelectAccountGroup) ? 0 : MasterHelper.masterName2CodeIfExist(SelectAccountGroup.Trim(), MasterConstants.AGRP_MAST);
            // Scans voucher type codes 1 to 99 for the first whose full name matches; when none
            // matches, FirstOrDefault yields 0.
            int vchType = string.IsNullOrWhiteSpace(VoucherType) ? 0 : Enumerable.Range(1, 99).FirstOrDefault(t => same(CommonFnc.vchType2FullName(t), VoucherType));
            if ((group == 0 && !string.IsNullOrWhiteSpace(SelectAccountGroup)) || (vchType == 0 && !string.IsNullOrWhiteSpace(VoucherType))) return result;

            // Each party with its vouchers (oldest first).
            var parties = ServiceRegistry.Resolve<IMasterServiceRepository>().getAllMasterCode(MasterConstants.ACC_MAST, group).ToDictionary(c => c, c => new List<long>());
            // Without a voucher type every account of the group stays a key with an empty list and
            // is mailed at its account address. With one, the dictionary is rebuilt from vouchers
            // below.
            if (vchType > 0)
            {
                // A date that str2Date returns as DateTime.MinValue is passed as null, which
                // leaves that side of the range open.
                DateTime from = CommonFnc.str2Date(StartingDate), till = CommonFnc.str2Date(EndingDate);
                // A voucher is kept only when its party (null read as 0) is among the group's
                // accounts and, when a series is named, its series name matches. Sorting by date
                // before grouping makes each party's list oldest first. Parties with no matching
                // voucher drop out of the dictionary.
                parties = ServiceRegistry.Resolve<IVchListingRepository>().getVchList4VchWise(vchType, from == DateTime.MinValue ? (DateTime?)null : from, till == DateTime.MinValue ? (DateTime?)null : till)
                    .Where(t => parties.ContainsKey(t.MasterCode1 ?? 0) && (string.IsNullOrWhiteSpace(VoucherSeries) || same(MasterHelper.masterCode2NameIfExist(t.VchSeriesCode ?? 0), VoucherSeries)))
                    .OrderBy(t => t.Date).GroupBy(t => (long)t.MasterCode1.Value).ToDictionary(g => g.Key, g => g.Select(t => (long)t.VchCode).ToList());
            }
            // Billing details are used only with a voucher type, since only then are there
            // vouchers. Any text containing "Billing" in any letter case selects them.
            bool fromBilling = vchType > 0 && (PickEmailIdFrom ?? "").IndexOf("Billing", StringComparison.OrdinalIgnoreCase) >= 0;
            foreach (var party in parties)
            {
                // Loads each voucher's billing details. Because the list is oldest first,
                // LastOrDefault picks the newest voucher whose details have a non-blank email.
                string address = fromBilling
                    ? party.Value.Select(v => ServiceRegistry.Resolve<IInvoiceRepository>().loadBillingDet(v)?.Email).LastOrDefault(e => !string.IsNullOrWhiteSpace(e))
                    : ServiceRegistry.Resolve<IAccountRepository>().getEmailByMasterCode((int)party.Key);
                // Blank addresses are skipped, so a party without one adds no message.
                if (!string.IsNullOrWhiteSpace(address)) result.Add(address.Trim());
            }
            return result;
        }

        private void browseCommandExecute(object obj)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "All Files (*.*)|*.*";
            // Only a true result sets the path; cancelling keeps the previous attachment.
            if (openFileDialog.ShowDialog() == true)
            {
                ExternalAttachment = openFileDialog.FileName;
            }
        }

        #region INotifyPropertyChanged Implementation

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling property's name, so the setters above need not
        /// pass it.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        #endregion
    }
}
