/*
 * Supplies the main window view model's private openers for utility, configuration, option and
 * licensing pages. Most of them build a page object and pass it to navigationService.NavigateTo,
 * so the new page replaces what the content area shows. A few show their page through
 * PopupService.Instance instead. Several openers check a condition first and return with a message
 * when it fails: the demo-copy flag, BLSExpired4BasicOnwardEditionInGSTIndia, checkBegFinYrGate
 * with a MasterPolicy permission test, or anotherUserWorkingInCompany. Two openers go through
 * gateBehindOtpAsync, which fetches the server date and the registered email, sends an OTP, and
 * navigates only after showRdpOtpOverlayAsync returns a verified entry.
 */
using Domain.Users.Policies;
using Presentation.Authorization;
using Presentation.Services;
using Presentation.Views;
using System;
using System.Windows;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    public partial class MainWindowViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        #region Common Fns

        private void openFrmVchConfigChild()
        {
            navigationService.NavigateTo(new FrmVchConfigChild(0, 0));
        }

        /// <summary>
        /// Builds the user profile page with 0 and an empty string as its arguments.
        /// openUserProfilePage further down builds the same page with the same arguments, so both
        /// entries lead to the same screen.
        /// </summary>
        private void openFrmUserProfile()
        {
            navigationService.NavigateTo(new FrmUserProfile(0, ""));
        }

        /// <summary>
        /// Builds the super user page with 0 and an empty string. openSuperUserPage below
        /// constructs it the same way.
        /// </summary>
        private void openFrmSuperUser()
        {
            navigationService.NavigateTo(new FrmSuperUser(0, ""));
        }

        private void openUpdateMasterBalances()
        {
            navigationService.NavigateTo(new FrmUpdateMasterBalances());
        }

        private void openOptionsGST()
        {
            navigationService.NavigateTo(new FrmOptionsGST());
        }

        private void openConfigMobileApp()
        {
            navigationService.NavigateTo(new FrmConfigMobileApp());
        }

        private void openItemHSNCode()
        {
            navigationService.NavigateTo(new FrmItemHSNCode());
        }

        private void openSelectOF()
        {
            navigationService.NavigateTo(new FrmSelectOF());
        }

        private void openUploadMobileData()
        {
            navigationService.NavigateTo(new FrmUploadMobileData());
        }

        /// <summary>
        /// Shows the summary through the popup overlay instead of calling NavigateTo, so this call
        /// does not replace the navigation service's current content.
        /// openFrmUploadMobileDataIncrSummary further down does the same.
        /// </summary>
        private void openUploadMobileDataIncrSummary()
        {
            PopupService.Instance.Show(new Views.FrmUploadMobileDataIncrSummary());
        }

        private void openBBDetailsOfOpBal()
        {
            navigationService.NavigateTo(new FrmBBDetOfOpBal(true));
        }

        /// <summary>
        /// This parameterless entry forwards to the overload below with the title "Account" and
        /// mode 1. Commands that carry no arguments can therefore still open FrmAccountOther.
        /// </summary>
        private void openAccountOthers()
        {
            openAccountOthers("Account", 1);
        }

        /// <summary>
        /// The purchase bill and export shipping bill entries share FrmPurchaseDetails. Only the
        /// BillDetailsMode value passed to the constructor differs between them.
        /// </summary>
        private void openPurchaseBillDetails()
        {
            navigationService.NavigateTo(new FrmPurchaseDetails(BillDetailsMode.PurchaseBill));
        }

        private void openExportShippingBillDetails()
        {
            navigationService.NavigateTo(new FrmPurchaseDetails(BillDetailsMode.ExportShippingBill));
        }

        private void openRepoptionPage()
        {
            // Opens the report options page on its Accounting section. Every other numeric and
            // boolean constructor argument is fixed in this call.
            navigationService.NavigateTo(new FrmRepoption(RepoptionSection.Accounting, 0, 0, 0, false, false, 1, 0));
        }

        /// <summary>
        /// Builds FrmAccountOther from the caller's title and mode, with an empty string as the
        /// third argument. The parameterless overload above calls this one with "Account" and 1.
        /// </summary>
        private void openAccountOthers(string title, int mode)
        {
            navigationService.NavigateTo(new FrmAccountOther(title, mode, ""));
        }

        private void openHSNSACDescPage()
        {
            navigationService.NavigateTo(new frmComCodeDesc());
        }

        /// <summary>
        /// The key goes through the activation screens (key check with the licence server, then its OTP);
        /// the trial opens the demo's OTP step with the mobile and pin code, and sends the OTP.
        /// </summary>
        private void openDemoActivation()
        {
            // page is declared and set to null first so that both lambdas can capture the
            // variable. They read page.DataContext only when they run later, and by then the
            // assignment on the next line has completed.
            frmDemoActivation page = null;
            page = new frmDemoActivation(
                onActivateLicense: () =>
                {
                    // The static flag on MainWindow is set before activation starts. A new
                    // frmActivateViewModel then runs its activate command with the key typed on
                    // this page. If the DataContext is not a frmDemoActivationViewModel, the
                    // as-cast with null-conditional access passes a null key.
                    MainWindow.ActivationOpenedInApp = true;
                    new frmActivateViewModel { LicenseKey = (page.DataContext as frmDemoActivationViewModel)?.ActivationKey }
                        .ActivateLicenseCommand.Execute(null);
                },
                onActivateTrial: () =>
                {
                    // This branch uses a direct cast, so a DataContext of any other type throws
                    // InvalidCastException here. The licence branch above uses an as-cast instead.
                    var form = (frmDemoActivationViewModel)page.DataContext;
                    var otpPage = new FrmDemoActivationOTP();
                    var otp = (FrmDemoActivationOTPViewModel)otpPage.DataContext;
                    // Mobile and pin code are copied onto the OTP view model before navigating, so
                    // the OTP page opens with the values entered on this page.
                    otp.Mobile = form.Mobile;
                    otp.PinCode = form.PinCode;
                    navigationService.NavigateTo(otpPage);
                    // The resend command runs after the OTP page is shown. The first OTP is
                    // therefore requested through the OTP view model's own command, not a separate
                    // call.
                    otp.ResendOTPCommand.Execute(null);
                });
            // Only this navigation runs straight away. The two callbacks run whenever the
            // activation page invokes them.
            navigationService.NavigateTo(page);
        }

        /// <summary>
        /// Opens the OTP page on its own. The mobile and pin code that the trial path of
        /// openDemoActivation copies in are not set, and no OTP is sent.
        /// </summary>
        private void openDemoActivationOTP()
        {
            navigationService.NavigateTo(new FrmDemoActivationOTP());
        }

        /// <summary>
        /// The invoice, accounting, inventory, SMS, email and notification entries all open
        /// FrmVoucherConfigPrintVch. They differ only in the integer passed: 3 here, and 1, 2, 4, 5
        /// and 6 in the entries that follow.
        /// </summary>
        private void openPrintConfigInvoice()
        {
            navigationService.NavigateTo(new FrmVoucherConfigPrintVch(3));
        }

        private void openPrintConfigAccounting()
        {
            navigationService.NavigateTo(new FrmVoucherConfigPrintVch(1));
        }

        private void openPrintConfigInventory()
        {
            navigationService.NavigateTo(new FrmVoucherConfigPrintVch(2));
        }

        private void openSMSConfig()
        {
            navigationService.NavigateTo(new FrmVoucherConfigPrintVch(4));
        }

        private void openEmailConfigVch()
        {
            navigationService.NavigateTo(new FrmVoucherConfigPrintVch(5));
        }

        private void openNotificationConfig()
        {
            navigationService.NavigateTo(new FrmVoucherConfigPrintVch(6));
        }

        private void openTDSInfoPage()
        {
            navigationService.NavigateTo(new FrmTDSInfo(false));
        }

        private void openTDSInfoExpenseAccPage()
        {
            // Opens the TDS expense-account page with false and the fixed account text "Office
            // Rent".
            navigationService.NavigateTo(new FrmTDSInfoExpenseAcc(false, "Office Rent"));
        }

        /// <summary>
        /// The page is constructed inside the callback, so it is only created after
        /// gateBehindOtpAsync has sent and verified an OTP. When any check fails, or the user
        /// cancels, nothing is opened.
        /// </summary>
        private void openManageRDPUserPage()
        {
            // The returned Task is not awaited, so this opener returns at once while the OTP flow
            // continues asynchronously.
            gateBehindOtpAsync(() => navigationService.NavigateTo(new FrmManageRDPUser()));
        }

        private void openManageCompanies()
        {
            // Uses the same OTP gate as the RDP user page. Company management opens only after a
            // verified OTP.
            gateBehindOtpAsync(() => navigationService.NavigateTo(new frmManageCompany()));
        }

        /// <summary>
        /// Sends an OTP to the email registered for the license serial number and
        /// runs <paramref name="onVerified"/> once the user has verified it.
        /// </summary>
        private async System.Threading.Tasks.Task gateBehindOtpAsync(Action onVerified)
        {
            // tokenId and email are declared outside the try so that the overlay and verify
            // callback after the finally block can read them. Every path that leaves the try
            // without assigning them returns first.
            string tokenId;
            string email;
            // A missing LicenseInfo or SerialNo becomes an empty string. The whitespace check
            // below then rejects it before any network call is made.
            string serialNo = Controller.Constants.GlobalVars.LicenseInfo?.SerialNo ?? "";
            if (string.IsNullOrWhiteSpace(serialNo))
            {
                PopupService.Instance.ShowError("License Not Active",
                    "No active license found. Please activate the product first.", null);
                return;
            }

            // One client instance serves every request in this flow, including the verify call
            // that the overlay callback captures.
            Heimdall.Licensing.LicenseApiClient api = new Heimdall.Licensing.LicenseApiClient();
            // The wait cursor covers the three server calls. The finally block resets it on every
            // early return and on exceptions.
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                // The date comes from the server, not the local clock, because the contacts lookup
                // below takes it as an argument.
                var dateResp = await api.GetServerDateAsync();
                // A network error and an unsuccessful response both stop the flow here. The
                // server's message is shown when it has one; otherwise a generic connection
                // message is shown.
                if (dateResp.IsNetworkError || !dateResp.Success)
                {
                    PopupService.Instance.ShowError("Connection Error",
                        dateResp.ErrorMessage ?? "Could not reach the server. Please check your internet connection.", null);
                    return;
                }
                // The value must match dd-MMM-yyyy exactly under the invariant culture: a
                // two-digit day, an English three-letter month abbreviation and a four-digit year,
                // separated by hyphens. Any other layout, or a null value, fails TryParseExact and
                // ends the flow.
                if (!DateTime.TryParseExact(dateResp.GetString("date"), "dd-MMM-yyyy",
                        System.Globalization.CultureInfo.InvariantCulture,
                        System.Globalization.DateTimeStyles.None, out DateTime serverDate))
                {
                    PopupService.Instance.ShowError("Server Error", "Could not read server date.", null);
                    return;
                }

                var contactsResp = await api.GetRegisteredContactsAsync(serialNo, serverDate);
                // This step reports network errors and server-side failures separately. The
                // server's message is used only for the failure case.
                if (contactsResp.IsNetworkError)
                {
                    PopupService.Instance.ShowError("Connection Error",
                        "Could not reach the server. Please check your internet connection.", null);
                    return;
                }
                if (!contactsResp.Success)
                {
                    PopupService.Instance.ShowError("Could not load contacts",
                        contactsResp.ErrorMessage ?? "Please try again in a moment.", null);
                    return;
                }

                // A missing email becomes an empty string, so the whitespace check below treats an
                // absent email and a blank one alike.
                email = contactsResp.GetString("email") ?? "";
                // mobile stays empty, so the email is the only contact passed to SendOtpAsync
                // below.
                string mobile = "";
                if (string.IsNullOrWhiteSpace(email))
                {
                    PopupService.Instance.ShowError("Email Not Registered",
                        "No SoftLock email is registered for this serial number.", null);
                    return;
                }

                var otpResp = await api.SendOtpAsync(mobile, email, false);
                // Network errors and unsuccessful OTP requests are reported separately, following
                // the same pattern as the contacts step.
                if (otpResp.IsNetworkError)
                {
                    PopupService.Instance.ShowError("Connection Error",
                        "Could not reach the server. Please check your internet connection.", null);
                    return;
                }
                if (!otpResp.Success)
                {
                    PopupService.Instance.ShowError("Could not send OTP",
                        otpResp.ErrorMessage ?? "Please try again in a moment.", null);
                    return;
                }

                // The tokenId returned with the sent OTP is kept for the VerifyOtpAsync call in
                // the overlay callback.
                tokenId = otpResp.GetString("tokenId");
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }

            // The email is masked by MaskEmailCompact before it is shown, so the full address is
            // not displayed.
            string infoText = "OTP sent on Email Id - " + Heimdall.Licensing.ActivationInputValidator.MaskEmailCompact(email);
            // The callback returns null when verification succeeds and an error message otherwise.
            // The awaited result is the entered OTP, or null if the popup closed without success.
            string enteredOtp = await showRdpOtpOverlayAsync(infoText, async otp =>
            {
                // The callback sets and clears its own wait cursor because the outer finally block
                // has already run by the time an OTP is submitted.
                Mouse.OverrideCursor = Cursors.Wait;
                try
                {
                    // Sends the stored tokenId, an empty second argument and the typed OTP.
                    var verifyResp = await api.VerifyOtpAsync(tokenId, "", otp);
                    if (verifyResp.IsNetworkError)
                        return "Could not reach the server. Please check your internet connection.";
                    if (!verifyResp.Success)
                        return verifyResp.ErrorMessage ?? "OTP is incorrect or has expired.";
                    return null;
                }
                finally
                {
                    Mouse.OverrideCursor = null;
                }
            });

            // A null result means the popup closed without success, so onVerified is skipped.
            // Otherwise the action runs; the null-conditional covers a caller that passed no
            // action.
            if (enteredOtp == null) return;
            onVerified?.Invoke();
        }

        /// <summary>
        /// Shows <c>frmRdpOtpPopup</c> in the global popup overlay and completes with
        /// the entered OTP once the popup closes successfully, or with <c>null</c> if the
        /// user cancels / closes it.
        /// </summary>
        private System.Threading.Tasks.Task<string> showRdpOtpOverlayAsync(
            string infoText,
            Func<string, System.Threading.Tasks.Task<string>> verifyAsync)
        {
            // The caller's verify callback reaches the popup through its VerifyAsync property.
            var page = new frmRdpOtpPopup(infoText) { VerifyAsync = verifyAsync };
            // The TaskCompletionSource turns the popup's Closed event into the Task<string>
            // returned to the caller.
            var tcs = new System.Threading.Tasks.TaskCompletionSource<string>();
            // onClose is declared as null first so that the lambda can refer to itself when it
            // unsubscribes.
            EventHandler<bool> onClose = null;
            onClose = (s, success) =>
            {
                // Unsubscribing first stops a later Closed event from the same page from running
                // this handler again. TrySetResult also ignores any second completion.
                page.Closed -= onClose;
                // EnteredOtp is read only when success is true. Any other close yields null, which
                // gateBehindOtpAsync treats as a cancel.
                string otp = success ? page.EnteredOtp : null;
                // The overlay is closed before the task completes, so code awaiting the result
                // resumes with the popup already dismissed.
                PopupService.Instance.Close();
                tcs.TrySetResult(otp);
            };
            // The handler is attached before Show, so it is in place before the popup can raise
            // Closed.
            page.Closed += onClose;
            PopupService.Instance.Show(page);
            return tcs.Task;
        }

        #endregion


        #region Options - Common fns

        private void open2OptionInformation()
        {
            // Frm2Option takes a message type, a title, a message, and primary and secondary
            // button captions. The warning, success and attention entries below differ only in
            // these values.
            navigationService.NavigateTo(new Frm2Option(
                MessageBoxType.Information,
                "New Feature Available",
                "We've added a new feature to help you collaborate better with your team. Would you like to learn more?",
                "Learn More",
                "Not Now"
            ));
        }

        private void open2OptionWarning()
        {
            navigationService.NavigateTo(new Frm2Option(
                MessageBoxType.Warning,
                "Unsaved Changes",
                "You have unsaved changes that will be lost if you leave this page. Are you sure you want to continue?",
                "Leave",
                "Stay"
            ));
        }

        private void open2OptionSuccess()
        {
            navigationService.NavigateTo(new Frm2Option(
                MessageBoxType.Success,
                "Congratulations!",
                "Your profile has been successfully updated. All changes are now live and visible to other users.",
                "View Profile",
                "Close"
            ));
        }

        private void open2OptionAttention()
        {
            navigationService.NavigateTo(new Frm2Option(
                MessageBoxType.Attention,
                "Delete Account",
                "Are you sure you want to delete your account? This action cannot be undone and all your data will be permanently removed.",
                "Delete",
                "Cancel"
            ));
        }

        private void open3OptionInformation()
        {
            // Frm3Option adds a third button caption after the primary and secondary ones. Its
            // other arguments follow the same order as Frm2Option.
            navigationService.NavigateTo(new Frm3Option(
                MessageBoxType.Information,
                "Team Invitation",
                "You've been invited to join the Design Team. Accept to start collaborating with your new teammates.",
                "Accept",
                "View Team",
                "Ignore"
            ));
        }

        private void openPaymentQRCode()
        {
            // The payment QR code and B2C QR code entries share frmGetText. Only the
            // GetTextFormType value selects which form it shows.
            navigationService.NavigateTo(new frmGetText(GetTextFormType.PaymentQRCode));
        }

        private void openB2CQRCode()
        {
            navigationService.NavigateTo(new frmGetText(GetTextFormType.B2CQRCode));
        }

        private void openCreateDefaultGSTMaster()
        {
            // Asks for confirmation through GetOption2 with "No" and "Yes" as captions. The code
            // then acts only on its integer result.
            int res = PopupService.Instance.GetOption2(
                "Create Default Masters required for GST ?",
                "No",
                "Yes",
                "Create Default Masters for GST !");
            // Only a result of 2 opens the GST masters page. Any other value returns without
            // navigating.
            if (res == 2)
                navigationService.NavigateTo(new frmGetText(GetTextFormType.CreateDefaultGSTMasters));
        }

        private void openConfigNoteImageAccount()
        {
            // The account and inventory note-and-image options share OptionsImagesNotes and differ
            // only in the OptionsFormType passed.
            navigationService.NavigateTo(new OptionsImagesNotes(OptionsFormType.Account));
        }

        private void openConfigNoteImageInventory()
        {
            navigationService.NavigateTo(new OptionsImagesNotes(OptionsFormType.Item));
        }

        private void openSerialNumberConfig()
        {
            navigationService.NavigateTo(new SerialNumberConfig(false));
        }

        private void openPhysicalStock()
        {
            navigationService.NavigateTo(new CreatePhysicalStock());
        }

        private void openConfigStdDoc1()
        {
            navigationService.NavigateTo(new frmConfigStdDoc1());
        }

        private void openConfigStdDoc2()
        {
            navigationService.NavigateTo(new frmConfigStdDoc2());
        }

        private void openBulkPaymentPage()
        {
            navigationService.NavigateTo(new BulkPaymentPage());
        }

        private void openBatchAtItemEntry()
        {
            navigationService.NavigateTo(new BatchAtItemEntry());
        }

        private void openWarningConfigPage()
        {
            navigationService.NavigateTo(new WarningConfigPage());
        }

        private void openMrpWiseStockPage()
        {
            navigationService.NavigateTo(new MrpWiseStockPage());
        }

        private void openBatchDetailsPage()
        {
            navigationService.NavigateTo(new BatchDetailsPage(false));
        }

        private void openMastConfigPage()
        {
            navigationService.NavigateTo(new Config_Mast());
        }

        private void openBdepConfigPage()
        {
            navigationService.NavigateTo(new Config_BdepPage());
        }

        private void open3OptionWarning()
        {
            navigationService.NavigateTo(new Frm3Option(
                MessageBoxType.Warning,
                "Payment Required",
                "Your subscription has expired. Renew now to continue accessing premium features and avoid service interruption.",
                "Update Payment",
                "Review Features",
                "Dismiss"
            ));
        }

        private void open3OptionSuccess()
        {
            navigationService.NavigateTo(new Frm3Option(
                MessageBoxType.Success,
                "Export Complete",
                "Your data has been successfully exported. You can now download the file or view the export details.",
                "Download Now",
                "View Details",
                "Close"
            ));
        }

        private void open3OptionAttention()
        {
            navigationService.NavigateTo(new Frm3Option(
                MessageBoxType.Attention,
                "Delete Project",
                "This will permanently delete the project and all associated files. Consider archiving instead to preserve your data.",
                "Delete Forever",
                "Archive Instead",
                "Cancel"
            ));
        }

        private void open3OptionsBigInformation()
        {
            // Frm3OptionsBig takes the same argument order as Frm3Option: type, title, message and
            // three captions. These entries pass longer messages.
            navigationService.NavigateTo(new Frm3OptionsBig(
                MessageBoxType.Information,
                "Important: Security Audit Results",
                "Our routine security audit has identified several recommendations to enhance your account security. While no breaches were detected, we've noticed login attempts from unusual locations and recommend enabling two-factor authentication. Additionally, some of your team members are using weak passwords that don't meet current security standards. Taking action now will significantly improve your security posture and protect sensitive data.",
                "Secure Account Now",
                "View Full Report",
                "Remind Later"
            ));
        }

        private void open3OptionsBigWarning()
        {
            navigationService.NavigateTo(new Frm3OptionsBig(
                MessageBoxType.Warning,
                "Legal Agreement Update Required",
                "Our Terms of Service and Privacy Policy have been significantly updated to comply with new regulations. You must review and accept these changes to continue using our services. The key changes include updated data processing procedures, new user rights under GDPR, and modified liability clauses. Your continued use without acceptance will result in account suspension within 30 days.",
                "Accept & Continue",
                "View Full Changes",
                "Review Later"
            ));
        }

        private void open3OptionsBigSuccess()
        {
            navigationService.NavigateTo(new Frm3OptionsBig(
                MessageBoxType.Success,
                "Major Milestone Achieved!",
                "Congratulations! Your team has successfully completed the Q4 product roadmap ahead of schedule. This achievement unlocks premium features for your entire organization, including advanced analytics, priority support, and increased storage capacity. Your dedication and hard work have set a new standard for excellence. We've also noticed a 45% increase in productivity metrics and outstanding customer satisfaction scores.",
                "Explore Features",
                "Share Achievement",
                "Dismiss"
            ));
        }

        private void open3OptionsBigAttention()
        {
            navigationService.NavigateTo(new Frm3OptionsBig(
                MessageBoxType.Attention,
                "Critical: Database Migration Required",
                "Your database structure is outdated and requires immediate migration. This process will temporarily disable your application (estimated 5-10 minutes) and cannot be reversed once started. All users will be logged out automatically. We strongly recommend creating a backup before proceeding. Any ongoing processes will be terminated and may result in data inconsistency if not handled properly.",
                "Start Migration",
                "Download Backup First",
                "Cancel"
            ));
        }

        private void openVatGstConfigPage()
        {
            navigationService.NavigateTo(new CreateVATGSTPage());
        }

        private void openPRFormatNamePage()
        {
            navigationService.NavigateTo(new Config_InvoiceDocument());
        }

        private void openImportVchFromCloudSyncPage()
        {
            // Forwards to openImportVchFromCloud without any check of its own.
            openImportVchFromCloud();
        }

        private void openImportItemMCOpStockPage()
        {
            // checkBegFinYrGate runs first. When it returns false, no permission check or
            // navigation happens.
            if (!checkBegFinYrGate())
                return;
            // UIExecutionGuard.run receives a permission test, the navigation and false. The test
            // passes when either canCreate(6) or canModify(6) allows it, since the two results are
            // joined with ||.
            UIExecutionGuard.run(
                () => MasterPolicy.canCreate(6).Invoke()
                   || MasterPolicy.canModify(6).Invoke(),
                () => navigationService.NavigateTo(new frmImportWarehouseOpStock()),
                false);
        }

        private void openAgeingSlabPage(int ageingType)
        {
            // The ageing type comes from the caller and is passed unchanged to the slabs page.
            navigationService.NavigateTo(new AgeingAnalysisTimeSlabs(ageingType));
        }

        private void openBalanceSheetOptPage()
        {
            navigationService.NavigateTo(new frmBalSheetOpts());
        }

        private void openGSTInDrCrNotePage()
        {
            navigationService.NavigateTo(new frmGSTInDrCrNote());
        }

        private void openHardwareConfigPage()
        {
            navigationService.NavigateTo(new HardwareConfiguration());
        }

        private void openConfigPrintReportsPage()
        {
            navigationService.NavigateTo(new frmConfigPrintReports(0, 0, "", ""));
        }

        private void openRestorePage()
        {
            navigationService.NavigateTo(new frmRestore());
        }

        private void openUserProfilePage()
        {
            navigationService.NavigateTo(new FrmUserProfile(0, ""));
        }

        private void openSuperUserPage()
        {
            navigationService.NavigateTo(new FrmSuperUser(0, ""));
        }

        private void openRegenDualVchPage()
        {
            navigationService.NavigateTo(new FrmRegenDualVch());
        }

        private void openGSTInfoPage()
        {
            navigationService.NavigateTo(new FrmGSTInfo());
        }

        private void openTransporterIDPage()
        {
            // The transporter and port entries share FrmTransporterID. They differ only in the
            // MasterFormType passed, with false as the second argument in both.
            navigationService.NavigateTo(new FrmTransporterID(MasterFormType.Transporter, false));
        }

        private void openValidateGSTINUtility()
        {
            // errMsg starts empty and is filled by reference by
            // BLSExpired4BasicOnwardEditionInGSTIndia. The demo check runs first, so a demo copy
            // never reaches that helper.
            string errMsg = "";
            if (Controller.Constants.GlobalVars.DEMO_COPY)
            {
                PopupService.Instance.ShowWarning("Can't proceed !!", "This service is not available in Demo Mode.");
                return;
            }
            // When the helper returns true, its message is shown in an Attention popup and the
            // choice dialog does not open.
            if (Controller.Helpers.CommonFnc.BLSExpired4BasicOnwardEditionInGSTIndia(ref errMsg))
            {
                PopupService.Instance.ShowMessageWithResult(MessageBoxType.Attention, "Can't proceed !!", errMsg);
                return;
            }

            ShowGSTINValidationDialog();
        }

        /// <summary>
        /// Shows the GSTIN validation options dialog.
        /// </summary>
        private void ShowGSTINValidationDialog()
        {
            // The caption order makes Primary mean Multiple GSTIN and Secondary mean Single GSTIN.
            // The RequestClose handler below relies on that pairing.
            var frm = new Frm2Option(
                MessageBoxType.Information,
                "Validate GSTIN !",
                "Validate GSTIN For",
                "Multiple GSTIN",
                "Single GSTIN"
            );
            // This flag is set before navigating. The RequestClose handler then navigates or
            // clears the content itself for each possible result.
            frm.DisableNavigationOnClose = true;

            // The handler is attached only when the dialog's DataContext is a Frm2OptionViewModel.
            if (frm.DataContext is Frm2OptionViewModel vm)
            {
                vm.RequestClose += (s, result) =>
                {
                    if (result == DialogResult.Primary)
                    {
                        // CurrentNodeKey is set before each navigation, with a separate key for
                        // the multiple path and the single path.
                        FavoritesService.CurrentNodeKey = "M04-03-03-Multiple";
                        navigationService.NavigateTo(new FrmValidateGSTIN());
                    }
                    else if (result == DialogResult.Secondary)
                    {
                        FavoritesService.CurrentNodeKey = "M04-03-03-Single";
                        
                        var frmSingle = new frmGSTINDet();
                      
                        // UsedForUtility is set before navigating, as openGSTINValidationSingle
                        // also does on its direct route.
                        frmSingle.UsedForUtility = true;
                        navigationService.NavigateTo(frmSingle);
                    }
                    else
                    {
                        // Any result other than Primary or Secondary clears the content area
                        // instead of leaving the dialog on screen.
                        navigationService.ClearContent();
                    }
                };
            }

            navigationService.NavigateTo(frm);
        }

        /// <summary>
        /// The two direct GSTIN entries check only the demo flag. They skip the
        /// BLSExpired4BasicOnwardEditionInGSTIndia check, the choice dialog and the CurrentNodeKey
        /// update done by openValidateGSTINUtility.
        /// </summary>
        private void openGSTINValidationSingle()
        {
            // Single GSTIN validation directly
            if (Controller.Constants.GlobalVars.DEMO_COPY)
            {
                PopupService.Instance.ShowWarning("Can't proceed !!", "This service is not available in Demo Mode.");
                return;
            }
            var frmSingle = new frmGSTINDet();
          
            frmSingle.UsedForUtility = true;
            navigationService.NavigateTo(frmSingle);
        }

        private void openGSTINValidationMultiple()
        {
            // Multiple GSTIN validation directly
            if (Controller.Constants.GlobalVars.DEMO_COPY)
            {
                PopupService.Instance.ShowWarning("Can't proceed !!", "This service is not available in Demo Mode.");
                return;
            }
            navigationService.NavigateTo(new FrmValidateGSTIN());
        }

        private void openPortDetailsPage()
        {
            navigationService.NavigateTo(new FrmTransporterID(MasterFormType.Port, false));
        }

        private void openUpdateTransportDetails()
        {
            navigationService.NavigateTo(new FrmUpdateTransportDet());
        }

        private void openCopyVouchersPage()
        {
            navigationService.NavigateTo(new FrmCopyVouchers());
        }

        private void openBackupMasterPage()
        {
            navigationService.NavigateTo(new frmBackupMaster());
        }

        private void openSubLedgerDetails()
        {
            navigationService.NavigateTo(new SubLedgerDet());
        }

        private void openGSTOnAdvance()
        {
            navigationService.NavigateTo(new GSTOnAdvance());
        }

        private void openMCOpStock()
        {
            navigationService.NavigateTo(new MCOpStock());
        }

        private void openConfigImportingBankStatement()
        {
            navigationService.NavigateTo(new BankFeedMapping());
        }

        private void openImportBankStatement()
        {
            navigationService.NavigateTo(new MultiplePymtRcpt());
        }

        private void openOptionalFields()
        {
            navigationService.NavigateTo(new OptionalFields());
        }

        private void openFrmTransportFullForm()
        {
            // The three transport entries pass different leading integers and final modes 0, 1 and
            // 2. Only the e-invoice entry also passes three fixed amount strings in place of
            // nulls.
            navigationService.NavigateTo(new FrmTransport(9, null, null, null, 0));
        }

        private void openFrmTransportBasic()
        {
            navigationService.NavigateTo(new FrmTransport(13, null, null, null, 1));
        }

        private void openFrmTransportEInvoiceOnly()
        {
            // The three amount strings are passed as text, not numbers. In this call the second
            // and third add up to the first: 8474.58 plus 1525.42 gives 10000.00.
            navigationService.NavigateTo(new FrmTransport(17, "10000.00", "8474.58", "1525.42", 2));
        }

        private void openCompConfigTDS()
        {
            navigationService.NavigateTo(new frmCompConfigTDS());
        }

        private void openConfigPRRep3()
        {
            navigationService.NavigateTo(new Config_PRRep3());
        }

        private void openGetItemMC()
        {
            navigationService.NavigateTo(new GetItemMC());
        }

        private void openConfigStockParamValues()
        {
            navigationService.NavigateTo(new Config_StockParamValues());
        }

        private void openSoftLockRegOtp()
        {
            navigationService.NavigateTo(new frmSoftLockOTPReg(null));
        }

        private void openSoftLockRegRegistration()
        {
            navigationService.NavigateTo(new frmSoftLockReg());
        }

        private void openConfigVchOF()
        {
            navigationService.NavigateTo(new Config_VchOF());
        }

        private void openConfigParamStruct()
        {

            // Opens the parameter structure page with false, an empty string and 0.
            navigationService.NavigateTo(new Config_ParamStruct(false, "", 0));

        }

        private void openFrmQuestion3()
        {
            navigationService.NavigateTo(new FrmQuestion3());
        }

        private void openFrmExportData()
        {
            navigationService.NavigateTo(new FrmExportData());
        }

        private void openFrmShortMaster()
        {
            navigationService.NavigateTo(new FrmShortMaster());
        }

        private void openConfigPRRep2()
        {
            navigationService.NavigateTo(new Config_PRRep2());
        }

        private void openFrmPrintFromGridOptions()
        {
            navigationService.NavigateTo(new FrmPrintFromGridOptions());
        }

        private void openZALSAZOBarcodeStructure()
        {
            navigationService.NavigateTo(new ZALSAZOBarcodeStructure());
        }

        private void openSelectMast()
        {
            navigationService.NavigateTo(new SelectMast());
        }

        private void openAutoBankReconciliation()
        {
            navigationService.NavigateTo(new AutoBankReconciliation());
        }

        private void openConfigVSGroup()
        {
            navigationService.NavigateTo(new Config_VSGrp(0));
        }

        private void openShowLastTran()
        {
            navigationService.NavigateTo(new ShowLastTran());
        }

        private void openFilterOptions()
        {
            navigationService.NavigateTo(new FilterOptions());
        }

        private void openPrinterCommands()
        {
            navigationService.NavigateTo(new PrinterCommands());
        }

        private void openGDriveBackupDetBONL()
        {
            navigationService.NavigateTo(new GDriveBackupDetBONL());
        }

        private void openSendSMS()
        {
            navigationService.NavigateTo(new SendSMS("", 0L, 0, 0));
        }

        private void openMobileUserPreference()
        {
            // Opens MobileUserPreference in its OutstandingAnalysisReport mode.
            navigationService.NavigateTo(new MobileUserPreference(MobileUserPreferenceMode.OutstandingAnalysisReport));
        }
        
        private void openBCFormat()
        {
            navigationService.NavigateTo(new BCFormat());
        }

        private void openGSTAdvanceRefAdjust()
        {
            navigationService.NavigateTo(new GSTAdvanceRefAdjust());
        }

        private void openConfigPRRep4()
        {
            navigationService.NavigateTo(new Config_PRRep4());
        }

        private void openChangePassBDEP()
        {
            navigationService.NavigateTo(new ChangePassBDEP());
        }

        private void openCSUserRights()
        {
            navigationService.NavigateTo(new CSUserRights());
        }

        private void openConfigStdDoc3()
        {
            navigationService.NavigateTo(new Config_StdDoc3());
        }

        private void openSelectRefNo()
        {
            navigationService.NavigateTo(new SelectRefNo(0, ""));
        }

        private void openSearchMenu()
        {
            navigationService.NavigateTo(new SearchMenu());
        }

        private void openShowPendingRefs()
        {
            navigationService.NavigateTo(new ShowPendingRefs());
        }

        private void openFrmHelpHotKeys()
        {
            navigationService.NavigateTo(new frmHelpHotKeys());
        }

        private void openFrmGetLicenseFile()
        {
            navigationService.NavigateTo(new frmGetLicenseFile());
        }

        private void openCompConfigGeneral()
        {
            navigationService.NavigateTo(new frmCompConfigGeneral());
        }

        private void openFrmRewrite()
        {
            // The rewrite page opens only when anotherUserWorkingInCompany returns false. The
            // title and message passed in are used for the case where another user is working in
            // the company.
            if (anotherUserWorkingInCompany(" Can't Rewrite Books !", "Some other user is working in this company. Can't proceed for rewriting of books."))
                return;

            navigationService.NavigateTo(new FrmRewrite());
        }

        private void openFrmBDEPID()
        {
            navigationService.NavigateTo(new FrmBDEPID());
        }

        private void openFrmUploadMobileDataIncrSummary()
        {
            // Shows the same summary popup as openUploadMobileDataIncrSummary, through the popup
            // overlay rather than navigation.
            PopupService.Instance.Show(new Views.FrmUploadMobileDataIncrSummary());
        }

        private void openFrmMultiBoolOptions()
        {
            navigationService.NavigateTo(new FrmMultiBoolOptions());
        }

        private void openFrmZALSAZOFormat()
        {
            navigationService.NavigateTo(new FrmZALSAZOFormat());
        }

        private void openConfigEPayemnt()
        {
            navigationService.NavigateTo(new Config_EPayment());
        }

        private void openConfigPRRep1()
        {
            navigationService.NavigateTo(new Config_PRRep1());
        }

        private void openFrmExportMastData()
        {
            navigationService.NavigateTo(new FrmExportMastData());
        }

        private void openConfigBackup()
        {
            navigationService.NavigateTo(new Config_Backup());
        }

        private void openFrmUploadVoucherImages()
        {
            navigationService.NavigateTo(new FrmUploadVoucherImages());
        }

        private void openFrmUploadMasterImages()
        {
            // Master images reuse FrmUploadVoucherImages with true as the argument, where the
            // voucher entry above calls the parameterless constructor.
            navigationService.NavigateTo(new FrmUploadVoucherImages(true));
        }

        private void openFrmBarcodeStructure()
        {
            navigationService.NavigateTo(new FrmBarcodeStructure());
        }

        private void openFrmGSTCreateChallan()
        {
            navigationService.NavigateTo(new FrmGSTCreateChallan());
        }

        private void openFrmDepreciation()
        {
            navigationService.NavigateTo(new FrmRateOfDepreciation());
        }

        private void openFrmCreditLimit()
        {
            navigationService.NavigateTo(new FrmCreditLimit());
        }

        private void openFrmTagSchIIIAccounts()
        {
            navigationService.NavigateTo(new FrmTaggingScheduleIIIAccounts());
        }

        private void openFrmDND()
        {
            navigationService.NavigateTo(new frmDND());
        }

        private void openBCPrintFromVchDirect()
        {
            navigationService.NavigateTo(new FrmBCPrintFromVchDirect());
        }

        private void openGenEPaymentFile()
        {
            navigationService.NavigateTo(new FrmGenEPaymentFile());
        }

        private void openIMSSummary()
        {
            navigationService.NavigateTo(new FrmIMSSummary());
        }

        private void openBrokerConfig()
        {
            navigationService.NavigateTo(new FrmBrokerConfig());
        }

        private void openIMSInvoiceTaggingPartyWise()
        {
            // The party-wise and date-wise tagging entries share FrmIMSInvoiceTagging and differ
            // only in the IMSInvoiceTaggingFormType passed.
            navigationService.NavigateTo(new FrmIMSInvoiceTagging(IMSInvoiceTaggingFormType.PartyWise));
        }

        private void openIMSInvoiceTaggingDateWise()
        {
            navigationService.NavigateTo(new FrmIMSInvoiceTagging(IMSInvoiceTaggingFormType.DateWise));
        }

        private void openMobileUserConfig()
        {
            navigationService.NavigateTo(new FrmMobileUserListing());
        }

        private void openConfigStdDoc()
        {
            navigationService.NavigateTo(new FrmConfigStdDoc());
        }

        private void openConfigGSTSum()
        {
            navigationService.NavigateTo(new Config_GSTSum());
        }

        private void openItemSNPrintDet()
        {
            navigationService.NavigateTo(new frmItemSNPrintDet());
        }

        private void openListofHolidays()
        {
            navigationService.NavigateTo(new FrmListOfHolidays());
        }

        private void openItemSNStruct()
        {
            // The item serial-number structure, quantity-in and quantity-out entries each open
            // their own page with no arguments.
            navigationService.NavigateTo(new FrmItemSNStruct());
        }

        private void openItemSNQtyIn()
        {
            navigationService.NavigateTo(new FrmItemSNQtyIn());
        }

        private void openItemSNQtyOut()
        {
            navigationService.NavigateTo(new FrmItemSNQtyOut());
        }

        private void openValidateHSN()
        {
            navigationService.NavigateTo(new FrmHSNValidation());
        }

        #endregion
    }
}
