using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Presentation.Commands;
using Controller;
using Controller.Interfaces;
using Controller.Registry;
using Domain.Entities;
using Presentation.Views;
using Presentation.Services;
using Presentation.Helpers;
using Controller.Constants;

namespace Presentation.ViewModels
{
    /// <summary>
    /// ViewModel for SendSMS.xaml.
    ///
    /// Core SMS/WhatsApp sending logic:
    ///   - API selection with parameter field visibility
    ///   - Parameter value overrides (up to 3 per API definition)
    ///   - SMS length trimming & line-feed removal
    ///   - Mobile number formatting per API formattingChoice
    ///   - Multi-party send loop (doesn't exit on first failure)
    /// </summary>
    public class SendSMSViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        private ISmsApiConfigRepository _smsApiRepo;

        // ── Voucher context ───────────────────────────────────────────────────
        private long _vchCode;
        private int _repId;
        private int _accPrintStyle;

        // ── Properties ────────────────────────────────────────────────────────

        /// <summary>Top bar menu shown on the SendSMS screen.</summary>
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        private string pdfFilePath = "";
        private bool _isWhatsApp;                                          // set when loading numbers; used when saving entered numbers back to the master
        private List<(int MasterCode, string Name)> _missingMobileMasters;  // masters with blank mobile
        private Dictionary<string, int> _mobileToMasterCode;  // reverse lookup: mobile number → party MasterCode

        private string _smsApi;
        public ObservableCollection<string> SmsApiList { get; set; }

        public string SmsApi
        {
            get => _smsApi;
            set
            {
                _smsApi = value;
                onPropertyChanged(nameof(SmsApi));
                validateProperty(nameof(SmsApi));
            }
        }

        /// <summary>
        /// Called when SMS API is selected. Loads the API configuration and updates UI.
        /// </summary>
        public void onSmsApiSelected()
        {
            updateParameterVisibility();
        }

        // ── Parameter field visibility & enable control ──────────────────────

        private bool _showParameterFields;
        private bool _showParam1;
        private bool _showParam2;
        private bool _showParam3;
        private bool _messageBodyEnabled = true;
        private bool _whatsappNoEnabled = true;
        private bool _paramValue1Enabled;
        private bool _paramValue2Enabled;
        private bool _paramValue3Enabled;

        /// <summary>
        /// True when the selected API is not a WhatsApp API.
        /// </summary>
        public bool ShowParameterFields
        {
            get => _showParameterFields;
            set { _showParameterFields = value; onPropertyChanged(); }
        }

        public bool MessageBodyEnabled
        {
            get => _messageBodyEnabled;
            set { _messageBodyEnabled = value; onPropertyChanged(); }
        }

        public bool WhatsappNoEnabled
        {
            get => _whatsappNoEnabled;
            set { _whatsappNoEnabled = value; onPropertyChanged(); }
        }

        public bool ShowParam1
        {
            get => _showParam1;
            set { _showParam1 = value; onPropertyChanged(); }
        }

        public bool ShowParam2
        {
            get => _showParam2;
            set { _showParam2 = value; onPropertyChanged(); }
        }

        public bool ShowParam3
        {
            get => _showParam3;
            set { _showParam3 = value; onPropertyChanged(); }
        }

        public bool ParamValue1Enabled { get => _paramValue1Enabled; set { _paramValue1Enabled = value; onPropertyChanged(); } }
        public bool ParamValue2Enabled { get => _paramValue2Enabled; set { _paramValue2Enabled = value; onPropertyChanged(); } }
        public bool ParamValue3Enabled { get => _paramValue3Enabled; set { _paramValue3Enabled = value; onPropertyChanged(); } }

        /// <summary>
        /// Updates parameter field visibility and enable state based on selected SMS API config.
        ///
        ///   changeAtRunTime == true  → user enters value, editable
        ///   changeAtRunTime == false → configured value, readonly
        /// </summary>
        private void updateParameterVisibility()
        {
            if (string.IsNullOrWhiteSpace(SmsApi))
            {
                ShowParameterFields = false;
                ShowParam1 = false;
                ShowParam2 = false;
                ShowParam3 = false;
                return;
            }

            try
            {
                var smsInfo = _smsApiRepo.LoadSmsApiConfig(SmsApi);
                if (smsInfo != null)
                {
                    bool isWhatsApp = Controller.Helpers.CommonFnc.checkIfWhatsAppAPI(smsInfo.smsApi);

                    // Manual vouchers: message body and number are not editable
                    bool hasManualVoucher = ((_repId == 12 || _repId == 3) && _accPrintStyle == 2);

                    // Parameter fields are shown only for non-WhatsApp APIs
                    ShowParameterFields = !isWhatsApp;

                    if (hasManualVoucher)
                    {
                        MessageBodyText = "";

                        MessageBodyEnabled = false;
                        WhatsappNoEnabled = false;
                    }
                    else
                    {
                        MessageBodyEnabled = true;
                        WhatsappNoEnabled = true;
                    }

                    if (!hasManualVoucher)
                    {
                        // WhatsApp and upload APIs get a generated message for the voucher type.
                        // Plain template APIs start blank, so the user must type the message.
                        if (isWhatsApp || smsInfo.uploadFileToServer != 0)
                        {
                            // WhatsApp and file upload APIs use voucher-type-aware generation
                            loadDefaultMessage();
                        }
                        else
                        {
                            // SMS template APIs: the message body starts empty
                            loadSmsTemplateMessage();
                        }
                    }

                    // If no number is entered yet, look up the party's number from the voucher
                    if (string.IsNullOrWhiteSpace(WhatsappNo))
                    {
                        loadPartyMobileFromVoucher(isWhatsApp);
                    }

                    // Only configure parameters if SMS API (non-WhatsApp)
                    int noOfParams = smsInfo.noOfOthersParameter;

                    // ── Parameter 1 ──
                    bool hasParam1 = !isWhatsApp && noOfParams > 0
                        && smsInfo.parameterInfo != null && smsInfo.parameterInfo.Length > 0;
                    // Parameter 1 is shown only for a runtime parameter. Fixed values are still
                    // loaded into ParamValue1 below, but stay hidden and read-only.
                    ShowParam1 = hasParam1 && (smsInfo.parameterInfo[0]?.changeAtRunTime ?? false);

                    // ── Parameter 2 ──
                    ShowParam2 = !isWhatsApp && noOfParams > 1
                        && smsInfo.parameterInfo?.Length > 1
                        && (smsInfo.parameterInfo[1]?.changeAtRunTime ?? false);

                    // ── Parameter 3 ──
                    ShowParam3 = !isWhatsApp && noOfParams > 2
                        && smsInfo.parameterInfo?.Length > 2
                        && (smsInfo.parameterInfo[2]?.changeAtRunTime ?? false);

                    // ── Parameter names and values ──
                    //   runTime == true  → user enters value → editable
                    //   runTime == false → configured value  → readonly
                    if (smsInfo.parameterInfo != null)
                    {
                        if (noOfParams > 0 && smsInfo.parameterInfo.Length > 0 && smsInfo.parameterInfo[0] != null)
                        {
                            ParamName1 = smsInfo.parameterInfo[0].parameterName ?? "";
                            ParamValue1Enabled = smsInfo.parameterInfo[0].changeAtRunTime;
                            ParamValue1 = smsInfo.parameterInfo[0].changeAtRunTime
                                ? ""  // runtime: user will enter
                                : (smsInfo.parameterInfo[0].parameterValue ?? "");  // configured: fill & readonly
                        }

                        if (noOfParams > 1 && smsInfo.parameterInfo.Length > 1 && smsInfo.parameterInfo[1] != null)
                        {
                            ParamName2 = smsInfo.parameterInfo[1].parameterName ?? "";
                            ParamValue2Enabled = smsInfo.parameterInfo[1].changeAtRunTime;
                            ParamValue2 = smsInfo.parameterInfo[1].changeAtRunTime
                                ? ""
                                : (smsInfo.parameterInfo[1].parameterValue ?? "");
                        }

                        if (noOfParams > 2 && smsInfo.parameterInfo.Length > 2 && smsInfo.parameterInfo[2] != null)
                        {
                            ParamName3 = smsInfo.parameterInfo[2].parameterName ?? "";
                            ParamValue3Enabled = smsInfo.parameterInfo[2].changeAtRunTime;
                            ParamValue3 = smsInfo.parameterInfo[2].changeAtRunTime
                                ? ""
                                : (smsInfo.parameterInfo[2].parameterValue ?? "");
                        }
                    }

                }
                else
                {
                    ShowParameterFields = false;
                    ShowParam1 = false;
                    ShowParam2 = false;
                    ShowParam3 = false;
                }
            }
            catch
            {
                ShowParameterFields = false;
                ShowParam1 = false;
                ShowParam2 = false;
                ShowParam3 = false;
            }
        }

        /// <summary>
        /// Loads party mobile (or WhatsApp) numbers for the voucher into WhatsappNo.
        ///
        ///   1. _repId 12 || 3 → parties from Tran2
        ///      • print style 2 → all mapped parties; parties without a number are collected as missing
        ///      • otherwise     → index 0 with double entry, index 1 without
        ///   2. Other voucher types → MasterCode1 of Tran1, plus the billing details number
        ///      when the voucher series keeps separate billing details.
        /// </summary>
        private void loadPartyMobileFromVoucher(bool isWhatsApp)
        {
            // A voucher code of zero means there is no voucher, so the box is left for manual
            // entry.
            if (_vchCode == 0) return;

            try
            {
                var phoneNumbers = new List<string>();
                // These are rebuilt on every lookup. This drops missing parties and mappings left
                // over from a previous API selection.
                _missingMobileMasters = new List<(int, string)>();
                // Lookup is case-insensitive and keyed by the exact trimmed text.
                // lookupMasterCodeByMobile falls back to comparing normalized numbers.
                _mobileToMasterCode = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
                _isWhatsApp = isWhatsApp;

                var vchListingRepo = ServiceRegistry.Resolve<IVchListingRepository>();
                var accRepo = ServiceRegistry.Resolve<IAccountRepository>();

                // ── Determine MasterCode1 ──────────────────────────────────────
                if (_repId == 12 || _repId == 3)
                {
                    // Get parties from Tran2 using single-entry filtering
                    var dict = vchListingRepo.getTran2ByVchCodes4SingleEntry(new List<int> { (int)_vchCode });

                    if (dict != null && dict.ContainsKey((int)_vchCode))
                    {
                        var tran2s = dict[(int)_vchCode];
                        if (tran2s != null && tran2s.Count > 0)
                        {
                            if (_accPrintStyle == 2)
                            {
                                // Get MasterCode1 from printing repository directly
                                var printRepo = ServiceRegistry.Resolve<Controller.Interfaces.IPrintRepository>();
                                
                                // Collect MasterCode1 from all tran2s
                                var masterCodes = tran2s.Select(t2 => t2.MasterCode1 ?? 0).Where(code => code != 0).Distinct().ToList();
                                
                                // Map them to parties
                                var mappedPartyCodes = printRepo.getPartyList(masterCodes);

                                foreach (var pCode in mappedPartyCodes)
                                {
                                    var mobVal = accRepo.getWhatsAppOrMobileByMasterCode(pCode, isWhatsApp);
                                    if (!string.IsNullOrWhiteSpace(mobVal))
                                    {
                                        // The whole stored value goes in, and addUniqueNumbers
                                        // splits it on ';' and ','. The loop below maps each piece
                                        // to this party, and the first party to claim a number
                                        // keeps it.
                                        addUniqueNumbers(phoneNumbers, mobVal.Trim());
                                        foreach (var split in mobVal.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
                                        {
                                            var mobileNo = split.Trim();
                                            if (!string.IsNullOrWhiteSpace(mobileNo) && !_mobileToMasterCode.ContainsKey(mobileNo))
                                            {
                                                _mobileToMasterCode[mobileNo] = pCode;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        var masterName = Controller.Helpers.MasterHelper.masterCode2NameIfExist((long)pCode);
                                        // A party with no number is queued for
                                        // promptForMissingMobiles. A name that cannot be found is
                                        // shown as an empty string.
                                        _missingMobileMasters.Add((pCode, masterName ?? ""));
                                    }
                                }
                            }
                            else
                            {
                                // The party's Tran2 row is at index 0 with double entry and at
                                // index 1 otherwise. A voucher with too few rows leaves the number
                                // box unchanged.
                                int pIdx = Controller.Constants.CompSettings.DoubleEntry ? 0 : 1;
                                if (pIdx >= tran2s.Count) return;

                                int partyMasterCode = tran2s[pIdx].MasterCode1 ?? 0;
                                if (partyMasterCode != 0)
                                {
                                    var mobVal = accRepo.getWhatsAppOrMobileByMasterCode(partyMasterCode, isWhatsApp);
                                    if (!string.IsNullOrWhiteSpace(mobVal)) addUniqueNumbers(phoneNumbers, mobVal.Trim());
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Other voucher types: use MasterCode1 from Tran1
                    var tran1 = vchListingRepo.getTran1ByVchCode((int)_vchCode);
                    if (tran1 != null)
                    {
                        if (tran1.MasterCode1.HasValue && tran1.MasterCode1.Value != 0)
                        {
                            int partyMasterCode = tran1.MasterCode1.Value;
                            var mobVal = accRepo.getWhatsAppOrMobileByMasterCode(partyMasterCode, isWhatsApp);

                            bool seperateBillingDetails = false;
                            if (tran1.VchSeriesCode.HasValue && tran1.VchSeriesCode.Value != 0)
                            {
                                var vchSeriesRepo = Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IVchSeriesConfigRepository>();
                                var vchCfg = vchSeriesRepo.loadConfig(tran1.VchSeriesCode.Value);
                                if (vchCfg != null)
                                {
                                    seperateBillingDetails = vchCfg.SeperateBillingDetails;
                                }
                            }

                            if (seperateBillingDetails)
                            {
                                var invRepo = ServiceRegistry.Resolve<IInvoiceRepository>();
                                var bilDetDto = invRepo.loadBillingDet(_vchCode);
                                var dNos = bilDetDto?.MobileNo?.Trim();

                                if (string.IsNullOrWhiteSpace(dNos))
                                {
                                    // No billing details number → use the party's number
                                    if (!string.IsNullOrWhiteSpace(mobVal)) addUniqueNumbers(phoneNumbers, mobVal.Trim());
                                }
                                else
                                {
                                    // Billing details number first, then the party's number without duplicates
                                    addUniqueNumbers(phoneNumbers, dNos);
                                    if (!string.IsNullOrWhiteSpace(mobVal)) addUniqueNumbers(phoneNumbers, mobVal.Trim());
                                }
                            }
                            else
                            {
                                // Default: use the party's number if present
                                if (!string.IsNullOrWhiteSpace(mobVal)) addUniqueNumbers(phoneNumbers, mobVal.Trim());
                            }
                        }
                    }
                }

                if (phoneNumbers.Count > 0)
                {
                    // Numbers are joined with ';', the same separator used when splitting and when
                    // appending numbers typed in the prompts.
                    WhatsappNo = string.Join(";", phoneNumbers);
                }

                // The Send SMS To list offers the numbers found for the voucher's parties.
                SendSmsToList.Clear();
                foreach (var mobileNo in phoneNumbers)
                    SendSmsToList.Add(mobileNo);
            }
            catch (Exception)
            {
                // Silently ignore — user can enter manually
            }
        }


        /// <summary>
        /// Prompts for missing mobile numbers.
        /// Iterates through each party and shows frmAskEmail (reused for mobiles).
        /// </summary>
        public void promptForMissingMobiles()
        {
            if (_missingMobileMasters == null || _missingMobileMasters.Count == 0) return;

            // Show a warning with all missing party names first
            var missingNames = _missingMobileMasters.Select(m => m.Name).ToList();
            var warningMsg = $"Mobile numbers are not present for:\n{string.Join(", ", missingNames)}";
            
            // Show popup warning and start the prompt sequence when acknowledged
            PopupService.Instance.ShowWarning(
                "Missing Mobile Numbers",
                warningMsg,
                () => showAskMobileSequence(0));
        }

        private void showAskMobileSequence(int index)
        {
            // Once every missing party has been handled, sending continues without pressing Send
            // again. This skips executeSendCommand's checks for the internet connection, field
            // validation and company short name.
            if (index >= _missingMobileMasters.Count)
            {
                // All prompted — clear and send automatically
                _missingMobileMasters.Clear();
                sendSms();
                return;
            }

            var (masterCode, masterName) = _missingMobileMasters[index];
            // The email prompt is reused here. Passing false makes it ask for a mobile number, so
            // its emailId holds the phone number.
            var askVw = new frmAskEmail(masterName, false); // isEmail=false -> label "Mobile Number"
            var askVm = askVw.DataContext as frmAskEmailViewModel;
            if (askVm == null) return;

            askVm.CloseRequested += (s, args) =>
            {
                Presentation.Services.PopupService.Instance.Close();

                // Cancel stops the sequence and leaves the list in place, so the next Send starts
                // the prompts again from the first party.
                if (askVm.wasCancelled) return;
                // Skip-all clears the list and sends to the numbers already gathered. Parties
                // without a number get nothing.
                if (askVm.skipAllBlankIds) { _missingMobileMasters.Clear(); sendSms(); return; }
                if (askVm.wasSkipped) { showAskMobileSequence(index + 1); return; }
                if (askVm.wasOk)
                {
                    var phone = askVm.emailId?.Trim();
                    if (!string.IsNullOrWhiteSpace(phone))
                    {
                        // Append new number to the existing numbers
                        var currentNos = WhatsappNo ?? "";
                        if (!string.IsNullOrWhiteSpace(currentNos))
                            WhatsappNo = currentNos + ";" + phone;
                        else
                            WhatsappNo = phone;

                        // Populate reverse mapping so the message can be built for this party
                        if (_mobileToMasterCode != null && !_mobileToMasterCode.ContainsKey(phone))
                            _mobileToMasterCode[phone] = masterCode;

                        // Save the provided mobile number to master
                        if (askVm.updateEmailInMaster)
                        {
                            try
                            {
                                var accRepo = ServiceRegistry.Resolve<Controller.Interfaces.IAccountRepository>();
                                // A failed save only shows an error. The number stays in the
                                // recipient list and the sequence goes on.
                                bool success = accRepo.updateMobileByMasterCode(masterCode, phone, _isWhatsApp);
                                if (!success)
                                {
                                    Presentation.Services.PopupService.Instance.ShowError("Error", "Failed to save mobile number to master.");
                                }
                            }
                            catch (Exception ex)
                            {
                                Presentation.Services.PopupService.Instance.ShowError("Error", $"Error saving mobile to master: {ex.Message}");
                            }
                        }
                    }

                    // Ask for next missing mobile
                    showAskMobileSequence(index + 1);
                }
            };

            Presentation.Services.PopupService.Instance.Show(askVw);
        }

        /// <summary>
        /// Adds number to list if it's not already present, with normalized Indian mobile comparison.
        /// </summary>
        private void addUniqueNumbers(List<string> list, string source)
        {
            // A null or blank source adds nothing.
            if (string.IsNullOrWhiteSpace(source)) return;

            var splits = source.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var split in splits)
            {
                var mobileNo = split.Trim();
                if (string.IsNullOrWhiteSpace(mobileNo)) continue;

                var normalizedNum = normalizeIndianMobile(mobileNo);

                bool alreadyExists = false;
                foreach (var existing in list)
                {
                    // Two numbers are duplicates when they match after removing a leading 91 from
                    // 12-character values. For example, "919876543210" and "9876543210" are the
                    // same, and the first form seen is kept.
                    if (string.Equals(normalizeIndianMobile(existing), normalizedNum, StringComparison.OrdinalIgnoreCase))
                    {
                        alreadyExists = true;
                        break;
                    }
                }

                if (!alreadyExists)
                    list.Add(mobileNo);
            }
        }

        /// <summary>
        /// Normalizes Indian mobile numbers by stripping the '91' prefix (e.g. '91xxxxxxxxxx' → 'xxxxxxxxxx').
        /// </summary>
        private string normalizeIndianMobile(string num)
        {
            // Only 12-character strings starting with 91 are shortened. "+919876543210" (13
            // characters) and numbers with spaces pass through unchanged.
            if (num.Length == 12 && num.StartsWith("91"))
            {
                return num.Substring(2);
            }
            return num;
        }

        /// <summary>
        /// Loads SMS API names.
        /// Uses ISmsApiConfigRepository.
        /// </summary>
        public void loadSmsApiNames()
        {
            // 1. SMS API names
            var apis = _smsApiRepo.GetAllSmsApiNames();

            // 2. Populate SMS API dropdown (unfiltered)
            SmsApiList.Clear();
            foreach (var name in apis)
                SmsApiList.Add(name);

            // 3. Auto-select first item if available
            if (SmsApiList.Count >= 1 && string.IsNullOrWhiteSpace(SmsApi))
            {
                SmsApi = SmsApiList[0];
                onSmsApiSelected();
            }
        }

        /// <summary>
        /// Loads the voucher-type-specific default message for WhatsApp and file upload APIs.
        /// For vchType 19/14 the party is taken from Tran2 and, with print style 2, the amount is zero.
        /// </summary>
        private void loadDefaultMessage()
        {
            if (_vchCode <= 0) return;

            try
            {
                var vchListingRepo = ServiceRegistry.Resolve<IVchListingRepository>();
                var tran1 = vchListingRepo.getTran1ByVchCode((int)_vchCode);
                if (tran1 == null) return;

                // A missing voucher type defaults to 9. The amount is shown as a positive number
                // whatever its sign.
                int vchType = tran1.VchType ?? 9;
                double totalAmount = Math.Abs(tran1.VchAmtBaseCur ?? 0);

                // Here the manual-voucher test uses voucher types 19 and 14, while elsewhere it
                // uses report ids 12 and 3. With print style 2 the amount shown is zero.
                bool hasManualVoucher = (vchType == VoucherConstants.PAYMENT || vchType == VoucherConstants.RECEIPT);
                if (hasManualVoucher && _accPrintStyle == 2)
                {
                    totalAmount = 0;
                }

                int prID = Controller.Helpers.CommonFnc.vchType2PRID(vchType);

                // Fetch party name
                string partyName = "";
                if (hasManualVoucher)
                {
                    var dict = vchListingRepo.getTran2ByVchCodes4SingleEntry(new List<int> { (int)_vchCode });
                    if (dict != null && dict.ContainsKey((int)_vchCode))
                    {
                        var tran2s = dict[(int)_vchCode];
                        if (tran2s != null && tran2s.Count > 0)
                        {
                            int pIdx = Controller.Constants.CompSettings.DoubleEntry ? 0 : 1;
                            if (pIdx < tran2s.Count)
                            {
                                int partyMasterCode = tran2s[pIdx].MasterCode1 ?? 0;
                                if (partyMasterCode != 0)
                                {
                                    partyName = Controller.Helpers.MasterHelper.masterCode2NameIfExist(partyMasterCode) ?? "";
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (tran1.MasterCode1.HasValue && tran1.MasterCode1.Value != 0)
                    {
                        partyName = Controller.Helpers.MasterHelper.masterCode2NameIfExist(tran1.MasterCode1.Value) ?? "";
                    }
                }

                var dto = new Controller.DTOs.SmsNotificationDTO { BusyAppThruVouchers = true, tmpVchtype = vchType };
                MessageBodyText = Controller.Helpers.CommonFnc.generateNotificationMsgVchtypeWise(
                    partyName, totalAmount, vchType, prID, _vchCode, dto);
            }
            catch (Exception)
            {
                // Silently fail — user can type message manually
            }
        }

        /// <summary>
        /// Sets the message body for SMS template APIs; it starts empty.
        /// </summary>
        private void loadSmsTemplateMessage()
        {
            MessageBodyText = "";
        }

        /// <summary>
        /// Generates vchtype-specific notification message for a particular party master code.
        /// </summary>
        private string generateMessageForParty(int partyMasterCode)
        {
            try
            {
                var vchListingRepo = ServiceRegistry.Resolve<IVchListingRepository>();
                var tran1 = vchListingRepo.getTran1ByVchCode((int)_vchCode);
                if (tran1 == null) return "";

                int vchType = tran1.VchType ?? 9;
                // Messages built per party always carry a zero amount, because one voucher total
                // does not belong to any single party.
                double totalAmount = 0;
                int prID = Controller.Helpers.CommonFnc.vchType2PRID(vchType);

                string partyName = "";
                if (partyMasterCode != 0)
                {
                    partyName = Controller.Helpers.MasterHelper.masterCode2NameIfExist(partyMasterCode) ?? "";
                }

                var dto = new Controller.DTOs.SmsNotificationDTO { BusyAppThruVouchers = true, tmpVchtype = vchType };
                return Controller.Helpers.CommonFnc.generateNotificationMsgVchtypeWise(
                    partyName, totalAmount, vchType, prID, _vchCode, dto);
            }
            catch (Exception)
            {
                // Any failure gives an empty message, and the send loop still sends it.
                return "";
            }
        }

        /// <summary>
        /// Reverse lookup: find the party MasterCode for a given mobile/whatsapp number.
        /// Used when iterating over multiple recipients so each gets their own message.
        /// </summary>
        private int lookupMasterCodeByMobile(string phone)
        {
            if (_mobileToMasterCode == null || string.IsNullOrWhiteSpace(phone))
                return 0;

            // First try exact map lookup
            if (_mobileToMasterCode.TryGetValue(phone, out var code))
                return code;

            // Try normalized matching (10-digit numbers vs 12-digit with 91 prefix)
            string normalizedPhone = normalizeIndianMobile(phone);
            // This is a linear scan comparing normalized forms, so a 10-digit number matches a
            // stored 12-digit one with the 91 prefix, and the other way round.
            foreach (var kvp in _mobileToMasterCode)
            {
                string normalizedMapKey = normalizeIndianMobile(kvp.Key);
                if (string.Equals(normalizedMapKey, normalizedPhone, StringComparison.OrdinalIgnoreCase))
                    return kvp.Value;
            }

            // Zero means no party is known for this number.
            return 0;
        }

        // ── Parameter names (shown as labels above each TextBox) ─────────────

        private string _paramName1 = "";
        private string _paramName2 = "";
        private string _paramName3 = "";

        public string ParamName1
        {
            get => _paramName1;
            set { _paramName1 = value; onPropertyChanged(); }
        }
        public string ParamName2
        {
            get => _paramName2;
            set { _paramName2 = value; onPropertyChanged(); }
        }
        public string ParamName3
        {
            get => _paramName3;
            set { _paramName3 = value; onPropertyChanged(); }
        }

        private string _paramValue1;
        private string _paramValue2;
        private string _paramValue3;

        public string ParamValue1
        {
            get => _paramValue1;
            set { _paramValue1 = value; onPropertyChanged(); validateProperty(nameof(ParamValue1)); }
        }

        public string ParamValue2
        {
            get => _paramValue2;
            set { _paramValue2 = value; onPropertyChanged(); validateProperty(nameof(ParamValue2)); }
        }

        public string ParamValue3
        {
            get => _paramValue3;
            set { _paramValue3 = value; onPropertyChanged(); validateProperty(nameof(ParamValue3)); }
        }

        private string _sendSmsTo;
        private string _messageBodyText;
        private string _whatsappNo;

        public string SendSmsTo
        {
            get => _sendSmsTo;
            set { _sendSmsTo = value; onPropertyChanged(); validateProperty(nameof(SendSmsTo)); }
        }

        public string MessageBodyText
        {
            get => _messageBodyText;
            set { _messageBodyText = value; onPropertyChanged(); validateProperty(nameof(MessageBodyText)); }
        }

        public string WhatsappNo
        {
            get => _whatsappNo;
            set { _whatsappNo = value; onPropertyChanged(); validateProperty(nameof(WhatsappNo)); }
        }

        private string _error;
        public string Error => _error;

        public event PropertyChangedEventHandler PropertyChanged;

        private void onPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        // ── Commands ──────────────────────────────────────────────────────────
        public ICommand ConfigCommand { get; }
        public ICommand SendCommand { get; }

        // ── Constructor ───────────────────────────────────────────────────────
        public SendSMSViewModel(string pdfPath = "", long vchCode = 0, int repId = 0, int accPrintStyle = 0)
        {
            _vchCode = vchCode;
            _repId = repId;
            _accPrintStyle = accPrintStyle;

            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Send SMS",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(executeBackCommand)
                }
            };

            _smsApiRepo = ServiceRegistry.Resolve<ISmsApiConfigRepository>();
            ConfigCommand = new RelayCommand(executeConfigCommand);
            SendCommand = new RelayCommand(executeSendCommand);

            initializeCollections();
            pdfFilePath = pdfPath;
        }

        // ── Data Loading ──────────────────────────────────────────────────────

        private void initializeCollections()
        {
            SmsApiList = new ObservableCollection<string>();
            SendSmsToList = new ObservableCollection<string>();
        }

        public ObservableCollection<string> SendSmsToList { get; set; }

        // ── Button Handlers ──────────────────────────────────────────────────

        /// <summary>
        /// Opens the SMS configuration screen.
        /// </summary>
        private void executeConfigCommand(object obj)
        {
            var configVw = new FrmConfigSMS();
            NavigationService.Instance.NavigateTo(configVw);
        }

        /// <summary>
        /// Validates and sends SMS/WhatsApp.
        /// </summary>
        private void executeSendCommand(object obj)
        {
            // Check the internet connection first
            var isAvailable = Task.Run(async () => await Controller.Services.BWSService.Instance.isInternetAvailable()).GetAwaiter().GetResult();
            if (!isAvailable)
            {
                PopupService.Instance.FieldInvalidMsg("It seems that Internet Connection is not available on your machine.", "Internet Connection Error !");
                return;
            }

            // Ask for missing mobile numbers before sending
            if (_missingMobileMasters != null && _missingMobileMasters.Count > 0)
            {
                promptForMissingMobiles();
                return;
            }

            if (string.IsNullOrWhiteSpace(WhatsappNo))
            {
                PopupService.Instance.FieldInvalidMsg("Mobile No. not Specified.", "Invalid Mobile No. !!");
                return;
            }

            // Field errors are not shown as a popup here. Only an API config error is, so a failed
            // field check returns without any message.
            if (!validateAll()) return;

            // The company short name is required before sending
            if (string.IsNullOrWhiteSpace(Controller.Constants.CompSettings.CompanyShortName))
            {
                promptForCompShortName();
                return;
            }

            sendSms();
        }

        /// <summary>
        /// Asks for the company short name.
        /// After the user provides and saves the short name, the SendSMS operation resumes automatically.
        /// </summary>
        private void promptForCompShortName()
        {
            var vw = new frmGetText(GetTextFormType.CompShortName, true);
            var vm = vw.ViewModel;
            if (vm == null) return;

            vm.RequestClose += (s, success) =>
            {
                Presentation.Services.PopupService.Instance.Close();

                if (!success) return;

                var enteredName = vm.GetResultValue()?.Trim() ?? "";
                if (string.IsNullOrWhiteSpace(enteredName)) return;

                // Save short name to config
                string err = "";
                var compService = new Controller.Services.CompanyService();
                if (!compService.saveCompanyShortName(enteredName, ref err))
                {
                    Presentation.Services.PopupService.Instance.ShowError("Error",
                        $"Failed to save Short Name{(string.IsNullOrWhiteSpace(err) ? "." : ": " + err)}");
                    return;
                }

                // Regenerate default message now that the short name is configured
                loadDefaultMessage();

                // Resume the SendSMS operation
                sendSms();
            };

            Presentation.Services.PopupService.Instance.Show(vw);
        }

        // ── Main Send Logic ───────────────────────────────────────────────────

        private void executeBackCommand(object obj)
        {
            if (obj is DependencyObject dependencyObject)
            {
                // This goes back inside a navigation frame when possible. Otherwise it closes the
                // window that hosts the view.
                if (System.Windows.Navigation.NavigationService.GetNavigationService(dependencyObject) is System.Windows.Navigation.NavigationService navigationService
                    && navigationService.CanGoBack)
                {
                    navigationService.GoBack();
                    return;
                }

                var window = Window.GetWindow(dependencyObject);
                window?.Close();
            }
        }

        /// <summary>
        /// Executes the main SMS/WhatsApp send sequence.
        /// When multiple recipients are present, each call gets only its own number.
        /// </summary>
        private void sendSms()
        {
            // ── 1. Basic validation ──────────────────────────────────────────
            if (string.IsNullOrWhiteSpace(SmsApi))
            {
                PopupService.Instance.FieldInvalidMsg("Please select an SMS API.", "Validation Error");
                return;
            }

            var phoneStr = WhatsappNo ?? "";
            // Plus signs are removed before validation and formatting, so a number like
            // "+919876543210" is treated as "919876543210".
            phoneStr = phoneStr.Trim().Replace("+", "");

            if (string.IsNullOrWhiteSpace(phoneStr))
            {
                PopupService.Instance.FieldInvalidMsg("Please enter a mobile number.", "Validation Error");
                return;
            }

            // ── 2. Validate mobile no. at client side ───────────────────────
            var smsStub = new Controller.Services.SmsService();
            string phoneValidationErr = "";
            if (!smsStub.validMobileNosForSMS(phoneStr, ref phoneValidationErr))
            {
                PopupService.Instance.FieldInvalidMsg(phoneValidationErr, "Validation Error");
                return;
            }

            string sendingError = "";
            var sendSmsMsg = MessageBodyText ?? "";
            // This is the same manual-voucher rule as in updateParameterVisibility. It decides
            // whether the loop builds a message for each party.
            bool hasManualVoucher = ((_repId == 12 || _repId == 3) && _accPrintStyle == 2);

            // ── 3. Load SMS API config ───────────────────────────────────────
            var smsInfo = _smsApiRepo.LoadSmsApiConfig(SmsApi);
            if (smsInfo == null)
            {
                PopupService.Instance.ShowError("Error", "SMS API config not found.");
                return;
            }

            bool isWhatsApp = Controller.Helpers.CommonFnc.checkIfWhatsAppAPI(smsInfo.smsApi);

            // WhatsApp APIs never use the raw file URL mode
            if (isWhatsApp && smsInfo.uploadFileToServer == 2)
            {
                smsInfo.uploadFileToServer = 1;
            }

            // ── 4. SMS message length trimming ───────────────────────────────
            if (smsInfo.removeLineFeed)
            {
                var tmpSmsSender = new Controller.Services.SmsService();
                sendSmsMsg = tmpSmsSender.removeLineFeedFromStringLast(sendSmsMsg);
            }
            // The message is cut to smsLength characters, and a length of zero or less means no
            // limit. For example, with smsLength 160 a 200-character message keeps its first 160
            // characters.
            if (smsInfo.smsLength > 0 && sendSmsMsg.Length > smsInfo.smsLength)
                sendSmsMsg = sendSmsMsg.Substring(0, smsInfo.smsLength);

            // ── 5. Mobile no. formatting ─────────────────────────────────────
            var mobArray = phoneStr.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < mobArray.Length; i++)
            {
                var mob = mobArray[i].Trim();

                // Add 91 prefix for 10-digit numbers (a 12-digit 91... number already has it)
                if (mob.Length == 10)
                {
                    mob = "91" + mob;
                }

                mobArray[i] = formatMobileNo(mob, smsInfo);
            }
            phoneStr = string.Join(";", mobArray);

            // Update smsInfo with validated/formatted mobile numbers
            smsInfo.mobileParameterValue = phoneStr;
            // This holds the whole joined list and the trimmed message, before any link is added.
            // The loop then overwrites mobileParameterValue with one number per call.
            smsInfo.messageParameterValue = sendSmsMsg;

            // ── 4b. PDF/File upload to server + URL embedding ───────────────
            // Upload the PDF and include the download link in the message before sending
            string smsFileURL = "";
            if (smsInfo.uploadFileToServer == 1 && !string.IsNullOrWhiteSpace(pdfFilePath))
            {
                var uploadErr = "";
                bool uploadSuccess = Controller.Helpers.CommonFnc.uploadSMSFileThroughAWS(
                    Path.GetFileName(pdfFilePath), pdfFilePath, ref smsFileURL, ref uploadErr);

                // Remove the local PDF after a successful upload; a failed one keeps it for the next Send
                try { if (uploadSuccess && !string.IsNullOrWhiteSpace(smsFileURL) && File.Exists(pdfFilePath)) File.Delete(pdfFilePath); } catch { }

                // A failed upload stops the whole send before any recipient is contacted, instead
                // of sending messages without the link.
                if (uploadSuccess && !string.IsNullOrWhiteSpace(smsFileURL))
                {
                    // Append link to message text so the recipient gets the download URL
                    sendSmsMsg += "\n\nDownload PDF: " + smsFileURL;
                }
                else
                {
                    PopupService.Instance.ShowError("PDF Upload Failed",
                        !string.IsNullOrWhiteSpace(uploadErr) ? uploadErr : "Failed to upload PDF to server.");
                    return;
                }
            }

            string SMS_outpath = "";
            bool terminateSend = false;

            // ── 6. Multi-party send loop ────────────────────────────────────
            // Without separate calls (non-WhatsApp) all numbers go out in one joined request.
            if (!smsInfo.makeSeperateCall && !isWhatsApp)
            {
                // The number is formatted and prefixed before this point, so the joined string
                // already holds the final forms. For example, "9876543210,919876543210" becomes
                // "919876543210;919876543210" when no formatting choice is set.
                mobArray = new[] { phoneStr };
            }

            // Success if any recipient was sent; the last failure message is reported otherwise.
            bool sentAny = false;
            string lastError = "";

            // Each recipient starts from the configured API URL
            var originalSmsApi = smsInfo.smsApi;

            // Each recipient gets its own call, but with makeSeperateCall off on a non-WhatsApp
            // API, mobArray holds the single joined string, so this loop runs once and the whole
            // semicolon-separated list goes into one request.
            foreach (var rawMob in mobArray)
            {
                var mob = rawMob.Trim();
                if (string.IsNullOrWhiteSpace(mob)) continue;

                // ── Manual vouchers without a typed message: build the message per recipient ──
                if (hasManualVoucher && string.IsNullOrWhiteSpace(MessageBodyText)
                    && _vchCode > 0)
                {
                    var partyMasterCode = lookupMasterCodeByMobile(mob);
                    sendSmsMsg = generateMessageForParty(partyMasterCode);
                    // The party's message gets the same line-feed removal and length cut as a typed one (step 4).
                    if (smsInfo.removeLineFeed)
                        sendSmsMsg = smsStub.removeLineFeedFromStringLast(sendSmsMsg);
                    if (smsInfo.smsLength > 0 && sendSmsMsg.Length > smsInfo.smsLength)
                        sendSmsMsg = sendSmsMsg.Substring(0, smsInfo.smsLength);

                    // Re-append file URL if uploaded
                    if (!string.IsNullOrWhiteSpace(smsFileURL))
                        sendSmsMsg += "\n\nDownload PDF: " + smsFileURL;
                }

                // Restore a clean API URL so each recipient gets proper placeholder replacement
                smsInfo.smsApi = originalSmsApi;

                // Each call gets only its own recipient
                smsInfo.mobileParameterValue = mob;

                // ── Resolve parameter values ──
                //   runtime parameter → value typed by the user, else the configured value
                //   fixed parameter   → configured value
                var parameterVals = new string[3];
                if (smsInfo.parameterInfo != null)
                {
                    for (int pi = 0; pi < smsInfo.parameterInfo.Length && pi < 3; pi++)
                    {
                        var cfgDefault = smsInfo.parameterInfo[pi]?.parameterValue ?? "";
                        bool isRuntime = smsInfo.parameterInfo[pi]?.changeAtRunTime ?? false;

                        if (isRuntime)
                        {
                            var currentUI = pi == 0 ? ParamValue1
                                : pi == 1 ? ParamValue2
                                : ParamValue3;
                            // A runtime parameter left blank on screen falls back to the
                            // configured value instead of being sent empty.
                            parameterVals[pi] = !string.IsNullOrWhiteSpace(currentUI) ? currentUI : cfgDefault;
                        }
                        else
                        {
                            // Fixed API config — same for every recipient
                            parameterVals[pi] = cfgDefault;
                        }
                    }
                }

                // The user name, password and sender ID go into the URL, where the API check
                // requires their names (a JSON API sends user name and password as its sign-in).
                if (smsInfo.uploadFileToServer != 2)
                    foreach (var login in new[] { smsInfo.uid, smsInfo.pwd, smsInfo.senderId })
                        if (!string.IsNullOrEmpty(login?.parameterName))
                            smsInfo.smsApi = smsInfo.smsApi.Replace(login.parameterName, login.parameterValue ?? "");

                // ── Per-recipient SMS call ──────────────────────────────────
                bool result;
                if (Controller.Helpers.CommonFnc.checkIfWhatsAppAPI(smsInfo.smsApi))
                {
                    // WhatsApp via desktop — URL-encode message per recipient
                    var encodedMsgPerMob = Controller.Helpers.CommonFnc.urlEncodeForWhatsApp(sendSmsMsg);
                    smsInfo.smsApi = @"whatsapp://send?phone=" + mob + "&text=" + encodedMsgPerMob;
                    smsInfo.avoidDuplicateWhatsAppMsgs = true;
                    result = Controller.Helpers.CommonFnc.sendSMSThroughInternet(smsInfo, ref SMS_outpath, ref sendingError);
                }
                else if (smsInfo.uploadFileToServer == 2)
                {
                    // JSON API: "url|||body" — replace placeholders in the body
                    if (smsInfo.smsApi.Contains("|||"))
                    {
                        // The template is split at the first "|||" only, so a "|||" inside the
                        // body stays in the body. parts[1] always exists because of the Contains
                        // check above.
                        var parts = smsInfo.smsApi.Split(new[] { "|||" }, 2, StringSplitOptions.None);
                        var rawUrl = parts[0].Trim();
                        var originalBody = parts[1].Trim();

                        // The mobile and message placeholders are replaced before the other
                        // parameters. Any parameter name that appears inside the inserted message
                        // text is therefore replaced too.
                        if (!string.IsNullOrEmpty(smsInfo.mobileParameter))
                            originalBody = originalBody.Replace(smsInfo.mobileParameter, mob);
                        // The message goes in JSON-escaped (quotes, backslashes, line breaks), without its outer quotes.
                        var jsonMsg = Newtonsoft.Json.JsonConvert.ToString(sendSmsMsg);
                        if (!string.IsNullOrEmpty(smsInfo.messageParameter))
                            originalBody = originalBody.Replace(smsInfo.messageParameter, jsonMsg.Substring(1, jsonMsg.Length - 2));
                        if (smsInfo.parameterInfo != null)
                        {
                            for (int pi = 0; pi < smsInfo.parameterInfo.Length && pi < 3; pi++)
                            {
                                var paramName = smsInfo.parameterInfo[pi]?.parameterName ?? "";
                                if (!string.IsNullOrEmpty(paramName))
                                    originalBody = originalBody.Replace(paramName, parameterVals[pi] ?? "");
                            }
                        }

                        var smsService = new Controller.Services.SmsService();
                        result = smsService.sendSMSThroughInternetAsJson(rawUrl, originalBody,
                            smsInfo.uid?.parameterValue ?? "", smsInfo.pwd?.parameterValue ?? "",
                            ref SMS_outpath, ref sendingError, ref terminateSend);
                    }
                    else
                    {
                        // Plain URL with file
                        result = Controller.Helpers.CommonFnc.sendSMSThroughInternetWithFile(smsInfo, sendSmsMsg,
                            pdfFilePath ?? "", ref SMS_outpath, ref sendingError, ref terminateSend);
                    }
                }
                else
                {
                    // Standard URL option — replace placeholders
                    smsInfo.smsApi = smsInfo.smsApi.Replace(smsInfo.mobileParameter ?? "", mob);
                    smsInfo.smsApi = Controller.Helpers.CommonFnc.fillSmsMessage(smsInfo.smsApi, smsInfo.messageParameter, sendSmsMsg);
                    if (smsInfo.parameterInfo != null)
                    {
                        for (int pi = 0; pi < smsInfo.parameterInfo.Length && pi < 3; pi++)
                        {
                            var paramName = smsInfo.parameterInfo[pi]?.parameterName ?? "";
                            if (!string.IsNullOrEmpty(paramName))
                                smsInfo.smsApi = smsInfo.smsApi.Replace(paramName, parameterVals[pi] ?? "");
                        }
                    }
                    result = Controller.Helpers.CommonFnc.sendSMSThroughInternet(smsInfo, ref SMS_outpath, ref sendingError);
                }

                if (result)
                {
                    sentAny = true;

                    // Several WhatsApp recipients: confirm before moving on to the next one
                    if (isWhatsApp && mobArray.Length > 1 && mob != mobArray[mobArray.Length - 1].Trim())
                    {
                        bool proceed = PopupService.Instance.AskYesNo("Proceed to next Message ?", "Proceed ?");
                        if (!proceed)
                        {
                            PopupService.Instance.ShowError("SMS Stopped", "Operation Cancelled by User.");
                            // Breaking here keeps sentAny true for the numbers already sent, so
                            // the success path below still runs after this error popup.
                            break;
                        }
                    }
                }
                else
                {
                    // Only the most recent failure is kept. If any recipient succeeded, every
                    // failure message is dropped and the screen reports success.
                    lastError = sendingError;
                }
            }

            // ── 8. Result ────────────────────────────────────────────────────
            if (sentAny)
            {
                if (isWhatsApp)
                {
                    // Check if the WhatsApp desktop app is installed
                    if (checkIfWhatsAppInstalled())
                    {
                        PopupService.Instance.ShowSuccess("Success", "Message sent successfully!");
                    }
                    else
                    {
                        PopupService.Instance.ShowWarning("Whatsapp Not Installed!", "Kindly install the WhatsApp desktop application on your system in order to send message seamlessly.");
                    }
                }
                else
                {
                    PopupService.Instance.ShowSuccess("Success", "Message sent successfully!");
                }
                // Leave the screen after sending
                NavigationService.Instance.GoBack();
            }
            else
            {
                PopupService.Instance.ShowError("Error", $"Failed: {lastError}");
            }
        }

        /// <summary>Checks whether the WhatsApp desktop app is running or installed.</summary>
        private static bool checkIfWhatsAppInstalled()
        {
            try
            {
                // Check if WhatsApp desktop process is currently running
                if (System.Diagnostics.Process.GetProcessesByName("WhatsApp").Length > 0)
                {
                    return true;
                }
                
                // Also look for a "whatsapp" directory under the local Packages folder
                var localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                var packagesPath = Path.Combine(localAppData, "Packages");
                if (!Directory.Exists(packagesPath)) return false;

                foreach (var dir in Directory.GetDirectories(packagesPath))
                {
                    if (Path.GetFileName(dir).ToLower().Contains("whatsapp"))
                        return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        // ── Helper: Format mobile number at client side ──────────────────────

        /// <summary>
        /// Formats a mobile number based on SMS API settings:
        ///   formattingChoice = 1 or 2: trim to the last numberLength digits
        ///   formattingChoice = 2: add prefix at beginning
        /// </summary>
        private string formatMobileNo(string mobNo, Controller.DTOs.SmsApiDTO smsInfo)
        {
            // formattingChoice 1 keeps only the last numberLength characters. formattingChoice 2
            // does the same and then adds the prefix if it is missing. For example, with
            // numberLength 10 and prefix "+91", "919876543210" becomes "9876543210" and then
            // "+919876543210".
            var formatted = mobNo.Trim();

            if (smsInfo.formattingChoice == 1 || smsInfo.formattingChoice == 2)
            {
                if (smsInfo.numberLength > 0 && formatted.Length > smsInfo.numberLength)
                {
                    // Take last N digits
                    formatted = formatted.Substring(formatted.Length - smsInfo.numberLength);
                }
            }

            if (smsInfo.formattingChoice == 2 && !string.IsNullOrWhiteSpace(smsInfo.prefix))
            {
                // The check is case-sensitive, so the prefix is never doubled when the number
                // already begins with it.
                if (!formatted.StartsWith(smsInfo.prefix))
                    formatted = smsInfo.prefix + formatted;
            }

            return formatted;
        }

        private void clearForm()
        {
            SmsApi = "";
            ParamValue1 = "";
            ParamValue2 = "";
            ParamValue3 = "";
            SendSmsTo = "";
            MessageBodyText = "";
            WhatsappNo = "";
        }

        // ── Field-level validation (IDataErrorInfo) ─────────────────────────
        public string this[string columnName]
        {
            get
            {
                // A null result means the field is valid, and validateAll treats null and empty
                // the same way.
                string result = null;

                switch (columnName)
                {
                    case nameof(SmsApi):
                        if (string.IsNullOrWhiteSpace(SmsApi))
                            result = "SMS API is required.";
                        break;

                    case nameof(ParamValue1):
                        if (ShowParam1 && string.IsNullOrWhiteSpace(ParamValue1))
                            result = "Parameter value cannot be blank.";
                        break;

                    case nameof(ParamValue2):
                        if (ShowParam2 && string.IsNullOrWhiteSpace(ParamValue2))
                            result = "Parameter value cannot be blank.";
                        break;

                    case nameof(ParamValue3):
                        if (ShowParam3 && string.IsNullOrWhiteSpace(ParamValue3))
                            result = "Parameter value cannot be blank.";
                        break;

                    case nameof(WhatsappNo):
                        if (string.IsNullOrWhiteSpace(WhatsappNo))
                            result = "Mobile number is required.";
                        else if (WhatsappNo.Length < 10)
                            result = "Whatsapp No. must be at least 10 digits.";
                        break;

                    case nameof(MessageBodyText):
                        // A locked message body (manual vouchers) is never checked, which lets an
                        // empty body through.
                        if (MessageBodyEnabled)
                        {
                            if (string.IsNullOrWhiteSpace(MessageBodyText))
                                result = "Message Body Text is required.";
                            else if (MessageBodyText.Length > 500)
                                result = "Message Body Text should be less than 500 characters.";
                        }
                        break;
                }

                return result;
            }
        }

        private void validateProperty(string propertyName)
        {
            var err = this[propertyName];
            // Error holds only the result of the last property checked. A valid property clears an
            // error left by another one.
            _error = err;
        }

        // ── API configuration validation ─────────────────────────────────────

        /// <summary>
        /// Validates API parameter configuration:
        ///   1. SMS API config must exist and have a defined API URL
        ///   2. Defined parameterUid must exist in the API URL
        ///   3. Defined parameterPwd must exist in the API URL
        ///   4. Defined SmsSender must exist in the API URL
        ///   5. Defined other parameters must exist in the API URL
        /// </summary>
        private (bool valid, string errorMessage) validateApiConfig()
        {
            if (string.IsNullOrWhiteSpace(SmsApi))
                return (false, "SMS API is required.");

            var smsInfo = _smsApiRepo.LoadSmsApiConfig(SmsApi);
            if (smsInfo == null)
                return (false, "SMS API config not found.");

            if (string.IsNullOrWhiteSpace(smsInfo.smsApi))
                return (false, "HTTP API is not defined for this Format. (Improper Configuration)");

            // Skip parameter checks for the raw file URL type (uploadFileToServer == 2)
            if (smsInfo.uploadFileToServer != 2)
            {
                if (!string.IsNullOrEmpty(smsInfo.uid?.parameterName) && !smsInfo.smsApi.Contains(smsInfo.uid.parameterName))
                    return (false, $"Defined Parameter '{smsInfo.uid.parameterName}' does not exist in API. (Improper Configuration)");

                if (!string.IsNullOrEmpty(smsInfo.pwd?.parameterName) && !smsInfo.smsApi.Contains(smsInfo.pwd.parameterName))
                    return (false, $"Defined Parameter '{smsInfo.pwd.parameterName}' does not exist in API. (Improper Configuration)");

                if (!string.IsNullOrEmpty(smsInfo.senderId?.parameterName) && !smsInfo.smsApi.Contains(smsInfo.senderId.parameterName))
                    return (false, $"Defined Parameter '{smsInfo.senderId.parameterName}' does not exist in API. (Improper Configuration)");

                if (smsInfo.parameterInfo != null)
                {
                    // Only the first noOfOthersParameter entries are checked, and empty names are
                    // ignored.
                    for (int i = 0; i < smsInfo.noOfOthersParameter && i < smsInfo.parameterInfo.Length; i++)
                    {
                        if (!string.IsNullOrEmpty(smsInfo.parameterInfo[i]?.parameterName) && !smsInfo.smsApi.Contains(smsInfo.parameterInfo[i].parameterName))
                            return (false, $"Defined Parameter '{smsInfo.parameterInfo[i].parameterName}' does not exist in API. (Improper Configuration)");
                    }
                }
            }

            return (true, null);
        }

        /// <summary>
        /// Validates all fields before sending SMS.
        /// </summary>
        private bool validateAll()
        {
            bool valid = true;

            if (!string.IsNullOrEmpty(this[nameof(SmsApi)])) valid = false;
            if (!string.IsNullOrEmpty(this[nameof(WhatsappNo)])) valid = false;
            if (!string.IsNullOrEmpty(this[nameof(MessageBodyText)])) valid = false;

            // Param fields report errors only when visible
            if (!string.IsNullOrEmpty(this[nameof(ParamValue1)])) valid = false;
            if (!string.IsNullOrEmpty(this[nameof(ParamValue2)])) valid = false;
            if (!string.IsNullOrEmpty(this[nameof(ParamValue3)])) valid = false;

            // Only validate API config if no field errors
            if (valid)
            {
                var apiResult = validateApiConfig();
                if (!apiResult.valid)
                {
                    PopupService.Instance.FieldInvalidMsg(apiResult.errorMessage, "Validation Error");
                    valid = false;
                }
            }

            return valid;
        }
    }
}
