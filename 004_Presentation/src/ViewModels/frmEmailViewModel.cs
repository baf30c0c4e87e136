/*
 * Drives an email-send screen. The constructor fills the form from a voucher code, a PDF path and
 * report settings, loads the saved mail configuration with any remembered CC and BCC, and fills
 * the To field from the voucher's party accounts or from a single account. The user can attach
 * extra files and press send. SendEmail validates the form, may first walk the user through
 * entering missing party emails, builds the message in the reused configuration object and sends
 * it on a background thread. The start and complete events fire around that send. The party email
 * lists filled at load time are read later by SendEmail and the ask-email sequence, which calls
 * SendEmail again once the list of missing parties is cleared.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Controller.Helpers;
using Controller.Registry;
using Controller.Services;
using Controller.DTOs;
using Domain.Constants;
using Domain.Entities;
using Microsoft.Win32;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.Views;
using Controller.Interfaces;
using System.Text.RegularExpressions;

namespace Presentation.ViewModels
{
   /// <summary>
   /// Holds the form state bound by the email view, plus its commands and the send workflow.
   /// </summary>
   public class frmEmailViewModel : ViewModelBase
   {
      /// <summary>
      /// Created in the constructor; serves config loading, remembered CC/BCC and folder storage,
      /// and the actual send.
      /// </summary>
      private readonly MailService mailService;
      /// <summary>
      /// Null if loading failed. SendEmail refuses to send while it is null or its emailSendMode is
      /// 0, and otherwise mutates this same object into the outgoing message.
      /// </summary>
      private EmailDTO loadedEmailConfig;
      /// <summary>
      /// True only while the background send runs, so the view can react to it.
      /// </summary>
      private bool _isSending;
      public bool IsSending
      {
         get => _isSending;
         set => SetProperty(ref _isSending, value);
      }

      /// <summary>
      /// Raised just before the background send starts; CompleteSendingRequested is raised in the
      /// send's finally block, or in the outer catch if IsSending is still true.
      /// </summary>
      public event System.Action StartSendingRequested;
      public event System.Action CompleteSendingRequested;

      private string _titleText;
      private string _shareAs;
      private bool _showToPartySection;
      private bool _showToSelfToggle;
      private bool _showShareBasis;

      private bool _toParty;
      private bool _toSelf;
      private string _shareBasis;
      private string _cc;
      private readonly long _vchCode;
      private string _to;
      private string _subject;
      private string _bcc;
      private string _attachLink;
      private string _fileName;
      private string _fileNameDisplay;

      /// <summary>
      /// Party emails found for the voucher, plus addresses typed into the ask-email dialog; stays
      /// null unless voucher loading reaches the party lookup.
      /// </summary>
      private List<string> _collectedEmails;
      /// <summary>
      /// Parties that have no stored email. While non-empty, SendEmail detours into the prompt
      /// sequence, unless the share basis is "As Specified Below".
      /// </summary>
      private List<(int MasterCode, string MasterName)> _missingEmailMasters;
      private string _header;
      private string _footer;
      /// <summary>
      /// The PDF path passed in. SendEmail compares its folder with fileName's folder to decide
      /// whether to move the PDF, then replaces it with fileName.
      /// </summary>
      private string _sourcePdfFilePath;

      public string TitleText
      {
         get => _titleText;
         set => SetProperty(ref _titleText, value);
      }

      public string shareAs
      {
         get => _shareAs;
         set => SetProperty(ref _shareAs, value);
      }

      public bool showToPartySection
      {
         get => _showToPartySection;
         set => SetProperty(ref _showToPartySection, value);
      }

      public bool showToSelfToggle
      {
         get => _showToSelfToggle;
         set => SetProperty(ref _showToSelfToggle, value);
      }

      public bool showShareBasis
      {
         get => _showShareBasis;
         set => SetProperty(ref _showShareBasis, value);
      }

      public bool toParty
      {
         get => _toParty;
         set => SetProperty(ref _toParty, value);
      }

      public bool toSelf
      {
         get => _toSelf;
         set => SetProperty(ref _toSelf, value);
      }

      public string shareBasis
      {
         get => _shareBasis;
         set => SetProperty(ref _shareBasis, value);
      }

      public string cc
      {
         get => _cc;
         set => SetProperty(ref _cc, value?.ToLowerInvariant());
      }

      public string to
      {
         get => _to;
         set => SetProperty(ref _to, value?.ToLowerInvariant());
      }

      public string subject
      {
         get => _subject;
         set => SetProperty(ref _subject, value);
      }

      public string bcc
      {
         get => _bcc;
         set => SetProperty(ref _bcc, value?.ToLowerInvariant());
      }

      public string attachLink
      {
         get => _attachLink;
         set => SetProperty(ref _attachLink, value);
      }

      /// <summary>
      /// Also refreshes the display name, so "C:\Docs\Inv_1.pdf" shows as "Inv_1.pdf"; a null or
      /// empty value gives "".
      /// </summary>
      public string fileName
      {
         get => _fileName;
         set
         {
            SetProperty(ref _fileName, value);
            fileNameDisplay = string.IsNullOrEmpty(value) ? "" : Path.GetFileName(value);
         }
      }

      public string fileNameDisplay
      {
         get => _fileNameDisplay;
         set => SetProperty(ref _fileNameDisplay, value);
      }

      /// <summary>
      /// Extra attachments. BrowseFile adds paths that are not already present, RemoveFile drops
      /// one by path, and SendEmail appends all of them after fileName.
      /// </summary>
      public ObservableCollection<string> ExternalFiles { get; set; } = new ObservableCollection<string>();

      public string header
      {
         get => _header;
         set => SetProperty(ref _header, value);

      }

      public string footer
      {
         get => _footer;
         set => SetProperty(ref _footer, value);

      }

      public ICommand browseFileCommand { get; }
      public ICommand sendCommand { get; }
      public ICommand removeFileCommand { get; }
      public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
      /// <summary>
      /// A positive vchCode means a voucher email: it shows the share basis and derives the subject
      /// and recipients from the voucher. With vchCode 0, the subject comes from the PDF name and
      /// the basis is fixed to "As Specified Below".
      /// </summary>
      public frmEmailViewModel(long vchCode = 0, string pdfFilePath = "", int repId = 0, int accPrintStyle = 0, bool isFromReport = false, int singleAccCode = 0)
      {
         mailService = new MailService();
         _sourcePdfFilePath = pdfFilePath;
         TitleText = "Send Email";
         TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
               new TopBarMenuMasterViewModel
               {
                  TitleText = TitleText,

                  UsedForListing = false,
                  ShowStarButton = false,
                  StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                  BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                  SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                  BackCommand = new RelayCommand(_ => backCmdExecute())
               }
            };

         // The party section appears only for the listed report ids combined with print style 2.
         showToPartySection = (repId == 12 || repId == 3 || repId == 5 || repId == 4) && accPrintStyle == 2;
         showToSelfToggle = false;

         showShareBasis = vchCode > 0;

         shareAs = isFromReport ? "PDF" : "";
         toParty = true;
         toSelf = true;
         // "As Specified Below" makes SendEmail ignore collected party emails and missing-email
         // prompts. The empty value used for vouchers counts as not specified below.
         shareBasis = vchCode == 0 ? "As Specified Below" : "";
         cc = "";
         to = "";
         subject = "";
         bcc = "";
         attachLink = "";
         fileName = pdfFilePath;
         ExternalFiles.Clear();
         header = "";
         footer = "";

         if (vchCode > 0)
         {

            int vchType = 0;
            string vchNo = "";
            DateTime vchDate = DateTime.MinValue;
            // Fills vchType, vchNo and vchDate by ref. The subject becomes "name - number", or
            // just the name when the number is empty.
            if (VchHelper.getVchTypeNoDateFromVchCode(vchCode, ref vchType, ref vchNo, ref vchDate))
            {
               string vchName = VchHelper.getVchNameFromVchType(vchType);
               subject = !string.IsNullOrEmpty(vchNo) ? vchName + " - " + vchNo : vchName;
            }
         }
         else if (vchCode == 0 && !string.IsNullOrEmpty(pdfFilePath))
         {
            // For example, "Sales_Register.pdf" gives the subject "Sales Register".
            subject = Path.GetFileNameWithoutExtension(pdfFilePath).Replace("_", " ");
         }

         browseFileCommand = new RelayCommand(_ => BrowseFile());
         sendCommand = new RelayCommand(_ => SendEmail());
         removeFileCommand = new RelayCommand(parameter => RemoveFile(parameter));

         // Runs after the defaults are set, so remembered CC/BCC and the configured header and
         // footer overwrite the empty values above.
         loadEmailConfig();

         this._vchCode = vchCode;

         // A voucher takes precedence; singleAccCode is used only when vchCode is not positive.
         if (vchCode > 0)
         {
            loadPartyEmailsFromVoucher(vchCode);
         }
         else if (singleAccCode > 0)
         {
            loadPartyEmailFromMaster(singleAccCode);
         }
      }
      /// <summary>
      /// Does nothing when there is no page to return to; also used after a successful send.
      /// </summary>
      private void backCmdExecute()
      {
         if (NavigationService.Instance.CanGoBack)
         {
            NavigationService.Instance.GoBack();
         }
      }
      /// <summary>
      /// The remembered CC and BCC are read before the null check, each only when the config exists
      /// and its flag is set. Any exception is swallowed, which leaves whatever fields were already
      /// set and possibly a null config.
      /// </summary>
      private void loadEmailConfig()
      {
         try
         {
            string message = string.Empty;
            loadedEmailConfig = mailService.getEmailConfig(out message);

            if (loadedEmailConfig != null && loadedEmailConfig.rememberCC)
            {
               string ccEmail = mailService.getEmailFromHelp2(true, ref message);
               cc = ccEmail ?? "";
            }

            if (loadedEmailConfig != null && loadedEmailConfig.rememberBCC)
            {
               string bccEmail = mailService.getEmailFromHelp2(false, ref message);
               bcc = bccEmail ?? "";
            }

            if (loadedEmailConfig == null)
               return;

            // Normalizes line breaks to CRLF: both "a\nb" and "a\r\nb" become "a\r\nb". The first
            // Replace keeps an existing CRLF from turning into "\r\r\n".
            if (!string.IsNullOrEmpty(loadedEmailConfig.emailHeader))
               header = loadedEmailConfig.emailHeader.Replace("\r\n", "\n").Replace("\n", "\r\n");

            if (!string.IsNullOrEmpty(loadedEmailConfig.emailFooter))
               footer = loadedEmailConfig.emailFooter.Replace("\r\n", "\n").Replace("\n", "\r\n");
         }
         catch (Exception)
         {
         }
      }
      /// <summary>
      /// Reads the voucher's transaction rows, takes the distinct non-zero MasterCode1 values (for
      /// example [5, null, 5, 9] gives [5, 9]), and keeps those that getPartyList returns. Each
      /// party's email then goes either to _collectedEmails or to _missingEmailMasters. Early
      /// returns and swallowed exceptions leave both lists as they were.
      /// </summary>
      private void loadPartyEmailsFromVoucher(long vchCode)
      {
         try
         {
            var vchListingRepo = ServiceRegistry.Resolve<IVchListingRepository>();
            var printRepo = ServiceRegistry.Resolve<IPrintRepository>();
            var accountRepo = ServiceRegistry.Resolve<IAccountRepository>();

            var tran2ByVchCode = vchListingRepo.getTran2ByVchCodes4SingleEntry(new List<int> { (int)vchCode });
            if (tran2ByVchCode == null || !tran2ByVchCode.ContainsKey((int)vchCode))
               return;

            var tran2 = tran2ByVchCode[(int)vchCode];
            if (tran2 == null || tran2.Count == 0)
               return;

            var masterCodes = tran2.Select(t2 => t2.MasterCode1 ?? 0).Distinct().Where(code => code != 0).ToList();
            if (masterCodes.Count == 0)
               return;

            var partyCodes = printRepo.getPartyList(masterCodes);

            _collectedEmails = new List<string>();
            _missingEmailMasters = new List<(int, string)>();

            foreach (var masterCode in partyCodes)
            {
               string email = accountRepo.getEmailByMasterCode(masterCode);
               if (!string.IsNullOrWhiteSpace(email))
               {
                  _collectedEmails.Add(email);
               }
               else
               {
                  string masterName = MasterHelper.masterCode2NameIfExist(masterCode);
                  _missingEmailMasters.Add((masterCode, masterName));
               }
            }

            if (_collectedEmails.Count > 0)
               to = string.Join(",", _collectedEmails);
         }
         catch (Exception)
         {
         }
      }
      /// <summary>
      /// Sets To only when the account has a non-blank email; errors are swallowed and To stays as
      /// it was.
      /// </summary>
      private void loadPartyEmailFromMaster(int masterCode)
      {
         try
         {
            var accountRepo = ServiceRegistry.Resolve<IAccountRepository>();
            string email = accountRepo.getEmailByMasterCode(masterCode);
            if (!string.IsNullOrWhiteSpace(email))
            {
               to = email;
            }
         }
         catch (Exception)
         {
         }
      }
      /// <summary>
      /// Multi-select dialog starting in the user's documents folder. Paths are compared as exact
      /// strings, so a file already listed is not added twice.
      /// </summary>
      private void BrowseFile()
      {
         try
         {
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
               Filter = "All Files (*.*)|*.*|PDF Files (*.pdf)|*.pdf|Excel Files (*.xlsx;*.xls)|*.xlsx;*.xls|Word Files (*.docx;*.doc)|*.docx;*.doc",
               Title = "Select External File",
               Multiselect = true,
               InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal)
            };

            if (openFileDialog.ShowDialog() == true)
            {
               foreach (string filePath in openFileDialog.FileNames)
               {
                  if (!ExternalFiles.Contains(filePath))
                  {
                     ExternalFiles.Add(filePath);
                  }
               }
            }
         }
         catch (Exception ex)
         {
            PopupService.Instance.ShowError("Error", "Error selecting file: " + ex.Message);
         }
      }

      /// <summary>
      /// The command parameter is the path bound to the clicked item; any non-string parameter is
      /// ignored.
      /// </summary>
      private void RemoveFile(object parameter)
      {
         if (parameter is string path)
         {
            ExternalFiles.Remove(path);
         }
      }

      /// <summary>
      /// Accepts both spellings in any case. When true, To may be empty and is not format-checked,
      /// because recipients come from the parties.
      /// </summary>
      private bool isPartyWise()
      {
         return !string.IsNullOrEmpty(shareBasis) && (shareBasis.Equals("Partywise", StringComparison.OrdinalIgnoreCase) || shareBasis.Equals("Party Wise", StringComparison.OrdinalIgnoreCase));
      }

      /// <summary>
      /// Lists the names of parties that have no email. After the warning is acknowledged, it
      /// starts the per-party dialog at index 0.
      /// </summary>
      public void promptForMissingEmails()
      {
         if (_missingEmailMasters == null || _missingEmailMasters.Count == 0) return;

         var missingNames = _missingEmailMasters.Select(m => m.MasterName).ToList();
         string warningMessage = "Email IDs are not present for:\n" + string.Join(", ", missingNames);

         PopupService.Instance.ShowWarning("Missing Email IDs", warningMessage, () =>
         {
            showAskEmailSequence(0);
         });
      }

      /// <summary>
      /// Shows one ask-email dialog per missing party; each dialog close advances the index. Past
      /// the last entry, the list is cleared and SendEmail runs again, which now passes the
      /// missing-email check. Cancel stops without clearing, so the next send prompts again.
      /// </summary>
      private void showAskEmailSequence(int index)
      {
         if (index >= _missingEmailMasters.Count)
         {
            _missingEmailMasters.Clear();
            SendEmail();
            return;
         }

         var (masterCode, masterName) = _missingEmailMasters[index];
         var dlg = new frmAskEmail(masterName, true);
         var askEmailVm = dlg.DataContext as frmAskEmailViewModel;

         // If the dialog's DataContext is not the expected view model, the sequence stops without
         // sending.
         if (askEmailVm == null) return;

         askEmailVm.CloseRequested += (sender, args) =>
         {
            PopupService.Instance.Close();

            if (askEmailVm.wasCancelled)
               return;

            // Skip-all clears every remaining entry and sends at once, without asking for the
            // rest.
            if (askEmailVm.skipAllBlankIds)
            {
               _missingEmailMasters.Clear();
               SendEmail();
               return;
            }

            if (askEmailVm.wasSkipped)
            {
               showAskEmailSequence(index + 1);
               return;
            }

            // OK with a blank entry still moves on without adding an address. _collectedEmails is
            // non-null here because it is created alongside _missingEmailMasters.
            if (askEmailVm.wasOk)
            {
               var enteredEmail = askEmailVm.emailId?.Trim();
               if (!string.IsNullOrWhiteSpace(enteredEmail))
               {
                  _collectedEmails.Add(enteredEmail);

                  // A failed save to the master is reported, but the typed address is still used
                  // and the sequence continues.
                  if (askEmailVm.updateEmailInMaster)
                  {
                     try
                     {
                        var accountRepo = ServiceRegistry.Resolve<IAccountRepository>();
                        if (!accountRepo.updateEmailByMasterCode(masterCode, enteredEmail))
                        {
                           PopupService.Instance.ShowError("Error", "Failed to save email to master.");
                        }
                     }
                     catch (Exception ex)
                     {
                        PopupService.Instance.ShowError("Error", "Error saving email to master: " + ex.Message);
                     }
                  }
               }
               showAskEmailSequence(index + 1);
            }
         };

         PopupService.Instance.Show(dlg);
      }

      private bool isValidEmail(string email)
      {
         if (string.IsNullOrWhiteSpace(email))
            return false;

         string pattern = @"^[a-zA-Z0-9._%+-]+@[a-zA-Z0-9.-]+\.[a-zA-Z]{2,}$";
         var regex = new Regex(pattern, RegexOptions.IgnoreCase);
         return regex.IsMatch(email.Trim());
      }

      /// <summary>
      /// Splits each field on ';' and ','. It returns null when all are valid, or a message naming
      /// the bad fields, such as "Please enter a valid email address in: To, BCC".
      /// </summary>
      private string validateEmailFields()
      {
         var invalidFields = new List<string>();

         if (!isPartyWise() && !string.IsNullOrWhiteSpace(to))
         {
            var toEmails = to.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (toEmails.Any(email => !isValidEmail(email)))
               invalidFields.Add("To");
         }

         if (!string.IsNullOrWhiteSpace(cc))
         {
            var ccEmails = cc.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (ccEmails.Any(email => !isValidEmail(email)))
               invalidFields.Add("CC");
         }

         if (!string.IsNullOrWhiteSpace(bcc))
         {
            var bccEmails = bcc.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (bccEmails.Any(email => !isValidEmail(email)))
               invalidFields.Add("BCC");
         }

         if (invalidFields.Count > 0)
            return "Please enter a valid email address in: " + string.Join(", ", invalidFields);

         return null;
      }
      /// <summary>
      /// The checks run in this order: configuration, missing party emails, required fields,
      /// address format, PDF folder move, then message building and the background send. The first
      /// failing check shows a popup and stops the send.
      /// </summary>
      private async void SendEmail()
      {
         if (loadedEmailConfig == null || loadedEmailConfig.emailSendMode == 0)
         {
            if (PopupService.Instance.AskYesNo("Email configuration is not set up. Do you like to set it up now?", "Confirm"))
               NavigationService.Instance.NavigateTo(new Config_Email());
            return;
         }

         // Evaluated before the try block; this flag decides both the missing-email detour and
         // whether party emails are added to the recipients.
         bool notSpecifiedBelow = !this.shareBasis.Equals("As Specified Below", StringComparison.OrdinalIgnoreCase);
         if (notSpecifiedBelow && _missingEmailMasters != null && _missingEmailMasters.Count > 0)
         {
            promptForMissingEmails();
            return;
         }

         try
         {
            if (!isPartyWise() && string.IsNullOrWhiteSpace(this.to))
            {
               PopupService.Instance.ShowError("Validation Error", "'To' email address cannot be empty.");
               return;
            }

            if (string.IsNullOrWhiteSpace(this.subject))
            {
               PopupService.Instance.ShowError("Validation Error", "Subject cannot be empty.");
               return;
            }

            if (string.IsNullOrWhiteSpace(this.shareAs))
            {
               PopupService.Instance.ShowError("Validation Error", "Please select a share type.");
               return;
            }

            string validationError = validateEmailFields();
            if (validationError != null)
            {
               PopupService.Instance.ShowError("Validation Error", validationError);
               return;
            }
            // Only folder changes count. For example, a source of "C:\A\r.pdf" with fileName
            // "D:\B\r.pdf" calls movePdf with "C:\A", "D:\B", "r.pdf" and false, while a rename
            // inside the same folder does not.
            bool pathChanged = !string.IsNullOrEmpty(_sourcePdfFilePath) && !string.IsNullOrEmpty(this.fileName) && !Path.GetDirectoryName(_sourcePdfFilePath).Equals(Path.GetDirectoryName(this.fileName));
            if (pathChanged)
            {
               CommonFnc.movePdf(Path.GetDirectoryName(_sourcePdfFilePath),Path.GetDirectoryName(this.fileName),Path.GetFileName(_sourcePdfFilePath), false);
               _sourcePdfFilePath = this.fileName;
            }
            
            // Stores the attachment's folder through the mail service on every send that has a
            // file.
            if (!string.IsNullOrEmpty(this.fileName))
               mailService.savePdfFolderPathToHelp2(Path.GetDirectoryName(this.fileName));
            EmailDTO messageToSend;
            if (loadedEmailConfig != null)
            {
               // The loaded config object is reused and mutated. CC/BCC and attachment lists are
               // reset on each send from this screen.
               messageToSend = loadedEmailConfig;
            }
            else
            {
               messageToSend = new EmailDTO();
            }

            // Split to field
            var toList = (this.to ?? "").Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries)
                  .Select(e => e.Trim()).Where(e => !string.IsNullOrWhiteSpace(e)).ToList();
            messageToSend.recipientEmail = toList.FirstOrDefault() ?? "";

            // Append collected party emails for primary recipients unless 'As Specified Below' is selected
            var allToEmails = new List<string>(toList);
            if (_collectedEmails != null && _collectedEmails.Count > 0 && notSpecifiedBelow)
            {
               allToEmails.AddRange(_collectedEmails);
            }
            // Typed addresses come first, then party emails; Distinct removes exact duplicate
            // strings.
            messageToSend.recipientEmailList = allToEmails.Distinct().ToList();
            
            messageToSend.subject = this.subject ?? "";
            messageToSend.emailHeader = this.header ?? "";
            messageToSend.emailFooter = this.footer ?? "";
            messageToSend.emailBody = "";

            if (!string.IsNullOrWhiteSpace(this.cc))
            {
               if (messageToSend.ccAddressList == null)
                  messageToSend.ccAddressList = new List<string>();
               // The CC list replaces any earlier list, and ccAddress keeps its first entry; the
               // BCC block below works the same way.
               messageToSend.ccAddressList = this.cc.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(e => e.Trim()).Where(e => !string.IsNullOrWhiteSpace(e)).ToList();
               messageToSend.ccAddress = messageToSend.ccAddressList.First();
            }
            else
            {
               messageToSend.ccAddressList = new List<string>();
               messageToSend.ccAddress = "";
            }

            if (!string.IsNullOrWhiteSpace(this.bcc))
            {
               if (messageToSend.bccAddressList == null)
                  messageToSend.bccAddressList = new List<string>();
               messageToSend.bccAddressList = this.bcc.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(e => e.Trim()).Where(e => !string.IsNullOrWhiteSpace(e)).ToList();
               messageToSend.bccAddress = messageToSend.bccAddressList.First();
            }
            else
            {
               messageToSend.bccAddressList = new List<string>();
               messageToSend.bccAddress = "";
            }

            // Cleared because the config object is reused, so attachments from an earlier send on
            // this screen must not carry over.
            if (messageToSend.pdfAttachmentList == null)
               messageToSend.pdfAttachmentList = new List<string>();
            else
               messageToSend.pdfAttachmentList.Clear();
            
            if (!string.IsNullOrWhiteSpace(this.fileName))
               messageToSend.pdfAttachmentList.Add(this.fileName);

            // With fileName "r.pdf" and external files [x, y], the list becomes [r.pdf, x, y] and
            // pdfAttachmentPath becomes x.
            if (this.ExternalFiles != null && this.ExternalFiles.Count > 0)
            {
               messageToSend.pdfAttachmentPath = this.ExternalFiles[0];
               messageToSend.pdfAttachmentList.AddRange(this.ExternalFiles);
            }

            string message = string.Empty;
            if (loadedEmailConfig != null)
            {
               if (loadedEmailConfig.rememberCC && !string.IsNullOrWhiteSpace(this.cc))
               {
                  mailService.saveEmailToHelp2(messageToSend.ccAddress, true, ref message);
               }
               if (loadedEmailConfig.rememberBCC && !string.IsNullOrWhiteSpace(this.bcc))
               {
                  mailService.saveEmailToHelp2(messageToSend.bccAddress, false, ref message);
               }
            }
            IsSending = true;
            StartSendingRequested?.Invoke();

            string sendError = null;
            try
            {
               // The send runs on a thread pool thread. A non-empty sendMessage or a thrown
               // exception both count as failure through sendError.
               await Task.Run(() =>
               {
                  string sendMessage = string.Empty;
                  mailService.sendMail(messageToSend, ref sendMessage);
                  sendError = sendMessage;
               });
            }
            catch (Exception exInner)
            {
               sendError = exInner.Message;
            }
            finally
            {
               // Runs whether or not the send failed, so the view always leaves its sending state
               // before any result popup.
               CompleteSendingRequested?.Invoke();
               IsSending = false;
            }

            // Process result of sending
            if (string.IsNullOrEmpty(sendError))
            {
               // The success popup navigates back once it is closed.
               PopupService.Instance.ShowSuccess("Success", "Email sent successfully!", () =>
               {
                  backCmdExecute();
               });
            }
            else
            {
               PopupService.Instance.ShowError("Error", "Error sending email: " + sendError);
            }
         }
         catch (Exception ex)
         {
            // Catches failures from validation through message building. The sending state is
            // reset only if it was entered.
            if (IsSending)
            {
               CompleteSendingRequested?.Invoke();
               IsSending = false;
            }
            PopupService.Instance.ShowError("Error", "Error sending email: " + ex.Message);
         }
      }
      /// <summary>
      /// Blanks the text fields and the external file list; the toggles, loaded configuration and
      /// party email lists are left unchanged.
      /// </summary>
      private void ClearForm()
      {
         shareAs = "";
         shareBasis = "";
         cc = "";
         to = "";
         subject = "";
         bcc = "";
         attachLink = "";
         fileName = "";
         ExternalFiles.Clear();
         header = "";
         footer = "";
      }
   }
}
