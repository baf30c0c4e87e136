/*
 * Drives a dialog that moves price, discount and markup structures (PIR data) and party-item code
 * files in and out of the company, either through local DAT/ZIP files or through a late-bound
 * data-sync object. The constructor fixes the mode from its arguments, picks a default radio
 * button, sets the titles and, for data sync, fills the branch list. ExecuteCommand runs
 * executeClicked, which picks one of six paths from ForDataSync, ForPartyCodes and IsExport. File
 * export resolves a party scope, writes XML into a .DAT file and can zip it. File import reads
 * PIRDet rows, creates missing masters and saves the rows in batches by consecutive party name.
 * IsProcessing is raised for each run and gates the commands and quitting.
 */
namespace Presentation.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Windows.Input;
    using System.Xml;
    using System.Xml.Linq;
    using Presentation.Commands;
    using Presentation.Services;
    using Controller.BusyObjects;
    using Controller.Constants;
    using Controller.DTOs;
    using Controller.Helpers;
    using Controller.Services;
    using Microsoft.CSharp.RuntimeBinder;
    using Microsoft.VisualBasic;

    public partial class frmPIRXMLViewModel : INotifyPropertyChanged
    {
        // ---- State ----
        private readonly Controller.Helpers.OtherServices _otherServices = new Controller.Helpers.OtherServices();
        /// <summary>
        /// Lists master codes and branch names, and creates default party and item masters for
        /// names that are not found during import.
        /// </summary>
        private readonly MasterService _masterService = new MasterService();

        // ---- Mode ----
        public int VchType { get; }   // 9 = Sales, else Purchase
        public int RecType { get; }   // 4=PartyItem, 3=PartyItemGroup, 2=PGPI, 1=PGPIG, 0=All
        public bool IsExport { get; }
        public DateTime PIRDate { get; }
        public long BranchCode { get; }
        public bool ForDataSync { get; }
        public bool ForPartyCodes { get; }
        /// <summary>
        /// Group mode hides the One Party radio, relabels the other radios, and makes the group
        /// field resolve against account groups.
        /// </summary>
        public bool IsGroupMode { get; } // recType 2 or 1

        // ---- UI visibility ----
        public bool ShowExportPanel => IsExport && !ForDataSync;
        public bool ShowImportPanel => !IsExport && !ForDataSync;
        public bool ShowDataSyncPanel => ForDataSync;

        // ---- TopMenuMaster menu ----
        public TopBarMenuMasterViewModel TopMenu { get; set; }

        // ---- Labels ----
        private string _formTitle;
        public string FormTitle { get => _formTitle; set { _formTitle = value; OnPropertyChanged(); } }

        private string _modeLabel;
        public string ModeLabel { get => _modeLabel; set { _modeLabel = value; OnPropertyChanged(); } }

        /// <summary>
        /// Built only from values fixed in the constructor, so it never needs a change
        /// notification.
        /// </summary>
        public string ExecuteButtonCaption
        {
            get
            {
                if (ForDataSync) return IsExport ? "Send" : "Receive";
                return IsExport ? "Export" : "Import";
            }
        }

        public string PartyFrameCaption
        {
            get
            {
                if (ForPartyCodes) return "Party - Item Codes to be exported for";
                return VchType == VoucherConstants.SALE
                    ? " Sales Price / Discount Structure to be exported for "
                    : " Purchase Price / Discount Structure to be exported for ";
            }
        }

        // ---- Radio button state ----
        private bool _isOneParty;
        /// <summary>
        /// The setter also raises ShowPartyField and ShowPartyGroupField because those computed
        /// properties read this flag. The view model does not clear the other two radio flags
        /// itself.
        /// </summary>
        public bool IsOneParty { get => _isOneParty; set { _isOneParty = value; OnPropertyChanged(); OnPropertyChanged(nameof(ShowPartyField)); OnPropertyChanged(nameof(ShowPartyGroupField)); } }

        private bool _isGroupOfParties;
        public bool IsGroupOfParties { get => _isGroupOfParties; set { _isGroupOfParties = value; OnPropertyChanged(); OnPropertyChanged(nameof(ShowPartyField)); OnPropertyChanged(nameof(ShowPartyGroupField)); } }

        private bool _isAllParties;
        public bool IsAllParties { get => _isAllParties; set { _isAllParties = value; OnPropertyChanged(); OnPropertyChanged(nameof(ShowPartyField)); OnPropertyChanged(nameof(ShowPartyGroupField)); } }

        // ---- Radio labels (change by mode) ----
        public bool ShowOnePartyRadio => !IsGroupMode;
        public string OnePartyLabel => IsGroupMode ? "One Party Group" : "One Party";
        public string GroupLabel => IsGroupMode ? "One Party Group" : "Group of Parties";
        public string AllLabel => IsGroupMode ? "All Party Groups" : "All Parties";

        // ---- Text field visibility ----
        public bool ShowPartyField => (IsOneParty && !IsGroupMode);
        // For recType 4 or 3, "Group of Parties" maps to an account-group field.
        public bool ShowPartyGroupField =>
            (!IsGroupMode && IsGroupOfParties) ||
            (IsGroupMode && IsGroupOfParties);

        // ---- Text fields ----
        private string _partyText = "";
        public string PartyText { get => _partyText; set { _partyText = value; OnPropertyChanged(); } }

        private string _partyGroupText = "";
        public string PartyGroupText { get => _partyGroupText; set { _partyGroupText = value; OnPropertyChanged(); } }

        // ---- File path fields ----
        private string _exportFilePath = "";
        public string ExportFilePath { get => _exportFilePath; set { _exportFilePath = value; OnPropertyChanged(); } }

        private string _importFilePath = "";
        public string ImportFilePath { get => _importFilePath; set { _importFilePath = value; OnPropertyChanged(); } }

        // ---- Options ----
        private bool _compressFile;
        public bool CompressFile { get => _compressFile; set { _compressFile = value; OnPropertyChanged(); } }

        // ---- Status ----
        private bool _isProcessing;
        public bool IsProcessing { get => _isProcessing; set { _isProcessing = value; OnPropertyChanged(); } }

        private string _statusText = "";
        public string StatusText { get => _statusText; set { _statusText = value; OnPropertyChanged(); } }

        private string _modeStatusText = "";
        public string ModeStatusText { get => _modeStatusText; set { _modeStatusText = value; OnPropertyChanged(); } }

        // ---- Branch list for Send Data ----
        public System.Collections.ObjectModel.ObservableCollection<string> BranchList { get; } =
            new System.Collections.ObjectModel.ObservableCollection<string>();

        /// <summary>
        /// SetSelectedBranches replaces this list. exportDataForDataSync reads it only when HO sync
        /// is off and BranchCode is 0.
        /// </summary>
        private List<string> _selectedBranchNames = new List<string>();

        /// <summary>
        /// Reads CompSettings at the moment it is evaluated. populateBranchList checks it once, in
        /// the constructor.
        /// </summary>
        public bool ShowBranchList =>
            ForDataSync && CompSettings.EnableDataSyncToBO && BranchCode == 0 && IsExport;

        // ---- Commands ----
        public ICommand ExecuteCommand { get; }
        public ICommand QuitCommand { get; }

        // Browse command: delegates to the View's file-dialog
        private RelayCommand _browseCommand;
        public event Action BrowseRequested;
        /// <summary>
        /// Created on first access. The view subscribes to BrowseRequested to open its file dialog,
        /// and the command cannot run while a job is processing.
        /// </summary>
        public ICommand BrowseCommand => _browseCommand ?? (_browseCommand = new RelayCommand(
            () => BrowseRequested?.Invoke(),
            () => !IsProcessing));

        // Close event
        public event Action RequestClose;

        /// <summary>
        /// The mode properties are get-only, so they must all be set before the label, radio and
        /// branch-list helpers run. setModeLabel needs RecType and BranchCode, and
        /// populateBranchList needs ForDataSync, IsExport and BranchCode through ShowBranchList.
        /// </summary>
        public frmPIRXMLViewModel(int vchType, int recType, bool isExport, DateTime date, long branchCode,
            bool forDataSync = false, bool forPartyCodes = false)
        {
            VchType = vchType;
            RecType = recType;
            IsExport = isExport;
            PIRDate = date;
            BranchCode = branchCode;
            ForDataSync = forDataSync;
            ForPartyCodes = forPartyCodes;
            IsGroupMode = (recType == 2 || recType == 1);

            // Default radio selection
            if (IsGroupMode) IsGroupOfParties = true;
            else IsOneParty = true;

            setFormTitle();
            setModeLabel();

            if (forDataSync)
                populateBranchList();

            // CanExecute reads IsProcessing, so Execute and Quit are disabled for the length of
            // any job.
            ExecuteCommand = new RelayCommand(executeClicked, () => !IsProcessing);
            QuitCommand = new RelayCommand(quit, () => !IsProcessing);
        }

        // ---- Execute: dispatches to the matching import/export ----
        private void executeClicked()
        {
            // ForDataSync is checked first, so when both flags are true the party-code path never
            // runs.
            if (ForDataSync)
            {
                if (IsExport) exportDataForDataSync();
                else importDataForDataSync();
                return;
            }

            if (ForPartyCodes)
            {
                if (IsExport) exportPartyItemCodeData();
                else importPartyItemCodeData();
                return;
            }

            if (IsExport) exportData();
            else importData();
        }

        private void quit()
        {
            // Refuses to close during a job, so the dialog cannot be dismissed while a file or
            // sync run is still using it.
            if (IsProcessing)
            {
                PopupService.Instance.ShowInfo("Can't Quit", "Please wait while data is being processed.");
                return;
            }
            RequestClose?.Invoke();
        }

        #region ---------------- Export Methods ----------------

        /// <summary>
        /// The order is: validate and normalise the path, resolve the party, confirm, then write.
        /// Any step that fails returns before IsProcessing is raised.
        /// </summary>
        private void exportData()
        {
            var filePath = ExportFilePath?.Trim() ?? "";
            if (!validateExportFile(ref filePath)) return;
            // validateExportFile may have rewritten the extension, so the final name is written
            // back for the user to see.
            ExportFilePath = filePath;

            long partyCode;
            if (!tryResolvePartyForExport(out partyCode))
                return;

            if (!PopupService.Instance.AskYesNo("Export process is going to start. Do you wish to continue ?", "Start Data Export ?"))
            {
                PopupService.Instance.ShowError("Could not Export Data !", "Data Export stopped by user.");
                return;
            }

            IsProcessing = true;
            try
            {
                // When compressing, the validated path ends in .ZIP. The XML is written to the
                // sibling DAT first, for example C:\out\p.ZIP becomes C:\out\p.DAT, and that DAT
                // is then zipped and deleted.
                var datPath = ensureDatExtension(filePath);
                exportPIRData2XML(datPath, partyCode, RecType, VchType, PIRDate, BranchCode);

                if (CompressFile)
                {
                    var zipPath = Path.ChangeExtension(datPath, ".ZIP");
                    compressFile(datPath, zipPath);
                    // A failed delete is swallowed, so a leftover DAT does not turn a completed
                    // export into an error.
                    try { File.Delete(datPath); } catch { }
                }

                PopupService.Instance.ShowInfo("Data Exported !", "Data Exported Successfully !!!");
            }
            catch (Exception ex)
            {
                // Any failure while writing or zipping is reported here. A partly written file is
                // left on disk.
                PopupService.Instance.ShowError("Could not Export Data", ex.Message);
            }
            finally
            {
                IsProcessing = false;
            }
        }

        /// <summary>
        /// Core export: writes PIR data to an encoding-aware XML file.
        /// </summary>
        private void exportPIRData2XML(string filePath, long partyCode, int recType, int vchType,
            DateTime date, long branchCode)
        {
            using (var sw = new StreamWriter(filePath, false, Encoding.GetEncoding("iso-8859-1")))
            {
                sw.Write("<?xml version=\"1.0\" encoding=\"iso8859-1\"?>");
                sw.Write(string.Format("<BusyData FinYear=\"{0:dd-MM-yyyy}\">", CompSettings.CurFY));

                var pirNode = new XElement("PIR");
                pirNode.Add(new XElement("Type", recType));
                pirNode.Add(new XElement("VchType", vchType));
                // PartyGroup is written only for record types 4 and 3, when a specific code was
                // chosen and that code's master type is 1.
                if ((recType == 4 || recType == 3) && partyCode != 0 &&
                    Controller.Helpers.OtherServices.getMasterTypeFromCode(partyCode) == 1)
                {
                    pirNode.Add(new XElement("PartyGroup", MasterHelper.masterCode2NameIfExist(partyCode)));
                }

                // Each party in the scope is loaded and appended separately, so the rows are
                // grouped by party in file order. The import batching relies on that grouping.
                var partyCollection = getPartyScopeList(partyCode, recType);
                foreach (var pc in partyCollection)
                    exportPartyPIR2XML(pirNode, recType, pc, vchType, date, branchCode);

                // DisableFormatting writes the whole PIR element on one line, with no indentation.
                sw.Write(pirNode.ToString(SaveOptions.DisableFormatting));
                sw.Write("</BusyData>");
            }
        }

        /// <summary>
        /// Appends one PIRDet element per stored row for one party. A party with no rows adds
        /// nothing. Party, item and branch are written by name, and the importer turns those names
        /// back into codes.
        /// </summary>
        private void exportPartyPIR2XML(XElement pirNode, int recType, long partyCode,
            int vchType, DateTime date, long branchCode)
        {
            var pirData = _otherServices.loadPIR(recType, partyCode, vchType, date, branchCode);
            if (pirData == null || pirData.Count == 0)
                return;

            var partyName = MasterHelper.masterCode2NameIfExist(partyCode);

            foreach (var dto in pirData)
            {
                var itemName = MasterHelper.masterCode2NameIfExist(dto.MasterCode);
                // Depending on the record type, the row's master is an item or an item group. Only
                // items get a MainUnit element.
                var mastType = Controller.Helpers.OtherServices.getMasterTypeFromCode(dto.MasterCode);

                var node = new XElement("PIRDet");
                node.Add(new XElement("Date", dto.PIRWEF.ToString("dd-MM-yyyy")));
                node.Add(new XElement("Party", partyName));
                node.Add(new XElement("Item", itemName));
                node.Add(new XElement("Branch", MasterHelper.masterCode2NameIfExist(dto.BranchCode)));

                if (mastType == MasterConstants.ITEM_MAST)
                    node.Add(new XElement("MainUnit", getItemMainUnitName(itemName)));

                node.Add(new XElement("MRP", dto.MRP));
                node.Add(new XElement("Price", dto.Price));
                node.Add(new XElement("PriceDU", dto.PriceDU));
                node.Add(new XElement("PricePacking", dto.PricePU));
                node.Add(new XElement("DiscountPercent", dto.DiscPerc));
                node.Add(new XElement("DiscountAmount", dto.DiscAmt));
                node.Add(new XElement("CompoundDiscount", dto.CompoundDiscount ?? ""));
                node.Add(new XElement("MarkUpPercent", dto.MarkUpPerc));
                node.Add(new XElement("MarkUpAmount", dto.MarkupAmt));
                node.Add(new XElement("CompoundMarkUp", dto.CompoundMarkup ?? ""));

                // Drops every child whose text is empty or exactly "0". For example, a zero
                // DiscountAmount or an empty CompoundDiscount is omitted, and the importer then
                // reads the missing element back as 0 or an empty string.
                removeBlankNodes(node);
                pirNode.Add(node);
            }
        }

        #endregion

        #region ---------------- Import Methods ----------------

        /// <summary>
        /// The file type is chosen by extension. A ZIP is first expanded into its own folder, and
        /// the extracted DAT is what gets imported.
        /// </summary>
        private void importData()
        {
            var filePath = ImportFilePath?.Trim() ?? "";
            string datPath;

            if (filePath.EndsWith(".zip", StringComparison.OrdinalIgnoreCase) ||
                filePath.EndsWith(".ZIP", StringComparison.OrdinalIgnoreCase))
            {
                // On failure datPath is left empty. The same message covers a corrupt archive and
                // an archive with no DAT.
                if (!expandZipFile(filePath, out datPath))
                {
                    PopupService.Instance.ShowError("Invalid File", "Please specify a valid DAT/ZIP file.");
                    return;
                }
            }
            else if (filePath.EndsWith(".DAT", StringComparison.OrdinalIgnoreCase) ||
                     filePath.EndsWith(".dat", StringComparison.OrdinalIgnoreCase))
            {
                datPath = filePath;
                if (!File.Exists(datPath))
                {
                    PopupService.Instance.ShowError("Invalid File", "The source file to import data does not exist.");
                    return;
                }
            }
            else
            {
                PopupService.Instance.ShowError("Invalid File", "Please specify a valid DAT/ZIP file.");
                return;
            }

            IsProcessing = true;
            try
            {
                // Runs the import, which may ask Yes/No questions about a type or voucher mismatch
                // before it saves anything.
                importPIRDataFromXML(datPath, VchType, RecType, PIRDate);
                PopupService.Instance.ShowInfo("Data Imported !", "Data Imported Successfully !");
                // The dialog closes only after a run without exceptions. After an error it stays
                // open so the user can retry.
                RequestClose?.Invoke();
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Could not Import Data", ex.Message);
            }
            finally
            {
                IsProcessing = false;
            }
        }

        /// <summary>
        /// Reads the header from the first PIR element, confirms any mismatch with the user, then
        /// walks every PIRDet in the document, creating missing masters and saving rows party by
        /// party.
        /// </summary>
        private void importPIRDataFromXML(string filePath, int vchType, int recType, DateTime date)
        {
            XDocument xDoc;
            // With these settings the reader neither processes a DTD nor resolves external
            // resources while loading the file.
            var readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
            using (var reader = XmlReader.Create(filePath, readerSettings))
                xDoc = XDocument.Load(reader);
            var firstNode = xDoc.Descendants("PIR").FirstOrDefault();
            if (firstNode == null)
                throw new InvalidOperationException("The file is not a valid PIR data file.");

            // A missing or non-numeric Type or VchType leaves 0, which then counts as a mismatch
            // for any dialog value from 1 to 4.
            int.TryParse(firstNode.Element("Type")?.Value, out int docType);
            int.TryParse(firstNode.Element("VchType")?.Value, out int docVchType);

            if (docType != recType)
            {
                // If the user accepts, the rest of the import uses the document's type, not the
                // dialog's, for both master lookups and savePIR.
                if (!PopupService.Instance.AskYesNo($"XML Data belongs to {pirMode2Str(docType)}. Do you want to Import? ", pirMode2Str(recType)))
                    return;
            }

            if (docVchType != vchType)
            {
                // The wording assumes only two voucher kinds: any VchType other than SALE is
                // treated as Purchase.
                var msg = vchType == VoucherConstants.SALE
                    ? "Data belongs to Purchase. Do you want to Import Purchase Price Structure in Sales ? "
                    : "Data belongs to Sales. Do you want to Import Sales Price Structure in Purchase ? ";
                var title = vchType == VoucherConstants.SALE ? "Sales Type" : "Purchase Type";
                if (!PopupService.Instance.AskYesNo(msg, title))
                    return;
            }

            // A document type outside 1–4 falls back to the same account and item pairing as type
            // 4.
            getMasterTypesFromRecType(docType, out int mastType1, out int mastType2);

            var rowNodes = xDoc.Descendants("PIRDet").ToList();
            if (rowNodes.Count == 0) return;

            // Rows are batched while the Party name repeats, compared case-insensitively. Each
            // name change saves the previous batch. Parties A, A, B, A give three saves: A with
            // two rows, B with one, A with one. Rows before the first non-empty party collect
            // under an empty name and are never saved.
            var partyName = "";
            var pirColl = new List<PIRData>();

            foreach (var reqNode in rowNodes)
            {
                var partyNameNode = reqNode.Element("Party")?.Value ?? "";

                // A party name that cannot be resolved is created under the PartyAccounts parent.
                // Its code is not kept here; it is looked up again by name when the batch is
                // saved.
                if (MasterHelper.masterName2CodeIfExist(partyNameNode, mastType1) == 0 &&
                    !string.IsNullOrEmpty(partyNameNode))
                {
                    _masterService.createDefaultMaster(mastType1, partyNameNode, (int)MasterCodes.PartyAccounts);
                }

                var itemName = reqNode.Element("Item")?.Value ?? "";
                var itemCode = MasterHelper.masterName2CodeIfExist(itemName, mastType2);
                // A missing item is created under ItemParent1. MainUnit is passed only when the
                // master type is an item, and the returned code is narrowed to int.
                if (itemCode == 0 && !string.IsNullOrEmpty(itemName))
                {
                    var mainUnit = mastType2 == MasterConstants.ITEM_MAST ? reqNode.Element("MainUnit")?.Value ?? "" : "";
                    itemCode = (int)_masterService.createDefaultMaster(mastType2, itemName, (int)MasterCodes.ItemParent1, 0, mainUnit);
                }

                // Missing elements become MinValue, 0 or an empty string. Unlike party and item,
                // an unknown branch name is not created.
                var pirData = new PIRData
                {
                    PIRWEF = parseDate(reqNode.Element("Date")?.Value),
                    MasterCode = itemCode,
                    BranchCode = MasterHelper.masterName2CodeIfExist(reqNode.Element("Branch")?.Value ?? "", Controller.Constants.MasterConstants.BRANCH_MAST),
                    MRP = parseDouble(reqNode.Element("MRP")?.Value),
                    Price = parseDouble(reqNode.Element("Price")?.Value),
                    PriceDU = parseDouble(reqNode.Element("PriceDU")?.Value),
                    PricePU = parseDouble(reqNode.Element("PricePacking")?.Value),
                    DiscPerc = parseDouble(reqNode.Element("DiscountPercent")?.Value),
                    DiscAmt = parseDouble(reqNode.Element("DiscountAmount")?.Value),
                    CompoundDiscount = reqNode.Element("CompoundDiscount")?.Value ?? "",
                    MarkUpPerc = parseDouble(reqNode.Element("MarkUpPercent")?.Value),
                    MarkupAmt = parseDouble(reqNode.Element("MarkUpAmount")?.Value),
                    CompoundMarkup = reqNode.Element("CompoundMarkUp")?.Value ?? ""
                };

                if (string.Equals(partyNameNode, partyName, StringComparison.OrdinalIgnoreCase))
                {
                    pirColl.Add(pirData);
                }
                else
                {
                    // The empty-name check stops the initial placeholder batch from being saved on
                    // the first real party change.
                    if (pirColl.Count > 0 && !string.IsNullOrEmpty(partyName))
                    {
                        // Resolved again by name so that a master created earlier in this loop is
                        // found.
                        var partyCode = MasterHelper.masterName2CodeIfExist(partyName, mastType1);
                        _otherServices.savePIR(docType, partyCode, 0,
                            pirColl, vchType, 0, null, 0, date);
                    }
                    pirColl = new List<PIRData> { pirData };
                    partyName = partyNameNode;
                }
            }

            // Save the last group
            if (pirColl.Count > 0 && !string.IsNullOrEmpty(partyName))
            {
                var partyCode = MasterHelper.masterName2CodeIfExist(partyName, mastType1);
                _otherServices.savePIR(docType, partyCode, 0,
                    pirColl, vchType, 0, null, 0, date);
            }
        }

        #endregion

        #region ---------------- Data Sync Export ----------------

        /// <summary>
        /// Sends data through a late-bound object created by ProgID. Member names are resolved at
        /// run time, so a misnamed member surfaces as an exception in the catch below. The path
        /// taken depends on EnableDataSyncToHO and on BranchCode.
        /// </summary>
        private void exportDataForDataSync()
        {
            IsProcessing = true;
            dynamic cDataSync = null;
            try
            {
                cDataSync = BusyObj.createObject("BM2L.CDataSyncNew");

                var recTypeCollection = getRecTypeCollection();
                bool dataFileFound = false;

                // This path connects first, asks the user, sends each record type with branch code
                // 0, then disconnects.
                if (CompSettings.EnableDataSyncToHO)
                {
                    cDataSync.SyncStart = false;
                    cDataSync.Connect2Server();

                    if (!(bool)cDataSync.Connected)
                    {
                        // Returning inside the try still runs the finally, which resets
                        // IsProcessing and releases the object.
                        PopupService.Instance.ShowError("Connection Failed", "Could not connect to central server.");
                        return;
                    }

                    if (!PopupService.Instance.AskYesNo("Synchronization process is going to start. Do you wish to continue ?", "Start Data Sync !"))
                    {
                        cDataSync.DisconnectFromServer();
                        return;
                    }

                    StatusText = "Synchronizing Data !";
                    foreach (var recType in recTypeCollection)
                    {
                        updateModeStatusText(recType);
                        cDataSync.RecType = getDataSyncRectype(recType, false);
                        bool fileFound = false;
                        // fileFound is set by reference. Reporting success for any single call is
                        // enough for the success message at the end.
                        if ((bool)cDataSync.ExportPIRData2XML(recType, VchType, 0, false, ref fileFound))
                        {
                            if (fileFound) dataFileFound = true;
                        }
                    }

                    cDataSync.DisconnectFromServer();
                }
                else
                {
                    // With a fixed branch, no connection is opened and every record type is sent
                    // for that branch.
                    if (BranchCode != 0)
                    {
                        StatusText = "Synchronizing Data !";
                        foreach (var recType in recTypeCollection)
                        {
                            updateModeStatusText(recType);
                            cDataSync.RecType = getDataSyncRectype(recType, true);
                            bool fileFound = false;
                            if ((bool)cDataSync.ExportPIRData2XML(recType, VchType, BranchCode, false, ref fileFound))
                            {
                                if (fileFound) dataFileFound = true;
                            }
                        }
                    }
                    else
                    {
                        // With no fixed branch, each record type is sent once per selected branch
                        // name. An empty selection makes no calls and ends with the "No Data
                        // found" message.
                        StatusText = "Synchronizing Data !";
                        var selectedBranches = getSelectedBranches();
                        foreach (var recType in recTypeCollection)
                        {
                            updateModeStatusText(recType);
                            foreach (var branchName in selectedBranches)
                            {
                                var branchCode = MasterHelper.masterName2CodeIfExist(branchName, Controller.Constants.MasterConstants.BRANCH_MAST);
                                cDataSync.RecType = getDataSyncRectype(recType, true);
                                bool fileFound = false;
                                if ((bool)cDataSync.ExportPIRData2XML(recType, VchType, branchCode, true, ref fileFound))
                                {
                                    if (fileFound) dataFileFound = true;
                                }
                            }
                        }
                    }
                }

                if (dataFileFound)
                    PopupService.Instance.ShowInfo("Send Data !", "Data Sent Successfully !");
                else
                    PopupService.Instance.ShowError("Send Data !", "No Data found to be Send.");
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Could not Export Data", ex.Message);
            }
            finally
            {
                IsProcessing = false;
                StatusText = "";
                // Runs on every exit path, including the early returns, so the object is released
                // once per run.
                releaseCom(cDataSync);
            }
        }

        /// <summary>
        /// Receives data. The branch test uses EnableDataSyncToBO, while sending uses
        /// EnableDataSyncToHO. The BO path needs no connection and asks for collections with the
        /// direction flag false; the other path connects and uses true.
        /// </summary>
        private void importDataForDataSync()
        {
            IsProcessing = true;
            dynamic cDataSync = null;
            try
            {
                cDataSync = BusyObj.createObject("BM2L.CDataSyncNew");

                var recTypeCollection = getRecTypeCollection();
                bool dataFileFound = false;

                if (CompSettings.EnableDataSyncToBO)
                {
                    foreach (var recType in recTypeCollection)
                    {
                        updateModeStatusText(recType);
                        var docRecType = getDataSyncRectype(recType, false);
                        string errStr = "";
                        var boColl = cDataSync.GetSyncPIRXMLColFromHO(VchType, docRecType, ref errStr);
                        // The collection is indexed from 1 to Count inclusive.
                        var cnt = (int)boColl.Count;
                        for (int i = 1; i <= cnt; i++)
                        {
                            var boObj = boColl[i];
                            var xmlStr = (string)boObj.XmlStr;
                            var branchCode = (long)boObj.BranchCode;
                            bool fileFound = false;
                            // Only entries that import successfully are passed to
                            // DeletePIRSyncedData. Entries that fail are left untouched. errStr is
                            // shared by all entries of one record type.
                            if ((bool)cDataSync.ImportPIRDatafromXML(xmlStr, ref errStr, VchType, recType, PIRDate, branchCode, ref fileFound))
                            {
                                cDataSync.DeletePIRSyncedData(boObj, "");
                                if (fileFound) dataFileFound = true;
                            }
                        }
                    }
                }
                else
                {
                    cDataSync.SyncStart = false;
                    cDataSync.Connect2Server();

                    if (!(bool)cDataSync.Connected)
                    {
                        PopupService.Instance.ShowError("Connection Failed", "Could not connect to central server.");
                        return;
                    }

                    if (!PopupService.Instance.AskYesNo("Synchronization process is going to start. Do you wish to continue ?", "Start Data Sync !"))
                    {
                        cDataSync.DisconnectFromServer();
                        return;
                    }

                    foreach (var recType in recTypeCollection)
                    {
                        updateModeStatusText(recType);
                        var docRecType = getDataSyncRectype(recType, true);
                        string errStr = "";
                        var boColl = cDataSync.GetSyncPIRXMLColFromHO(VchType, docRecType, ref errStr);
                        var cnt = (int)boColl.Count;
                        for (int i = 1; i <= cnt; i++)
                        {
                            var boObj = boColl[i];
                            var xmlStr = (string)boObj.XmlStr;
                            var branchCode = (long)boObj.BranchCode;
                            bool fileFound = false;
                            if ((bool)cDataSync.ImportPIRDatafromXML(xmlStr, ref errStr, VchType, recType, PIRDate, branchCode, ref fileFound))
                            {
                                // Same loop as the BO path, but successful entries go to
                                // DeletePIRSyncedDataForHo.
                                cDataSync.DeletePIRSyncedDataForHo(boObj, "");
                                if (fileFound) dataFileFound = true;
                            }
                        }
                    }

                    cDataSync.DisconnectFromServer();
                }

                if (dataFileFound)
                    PopupService.Instance.ShowInfo("Receive Data !", "Data Received Successfully !");
                else
                    PopupService.Instance.ShowError("Receive Data !", "No Data found to be Received !");

                // The dialog closes after any run without exceptions, including one where nothing
                // was received.
                RequestClose?.Invoke();
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Could not Import Data", ex.Message);
            }
            finally
            {
                IsProcessing = false;
                StatusText = "";
                releaseCom(cDataSync);
            }
        }

        /// <summary>
        /// FinalReleaseComObject drops every runtime reference to the object at once. Null and
        /// non-COM objects are ignored, and errors are swallowed so cleanup inside a finally cannot
        /// replace the real outcome.
        /// </summary>
        private static void releaseCom(object comObj)
        {
            if (comObj == null) return;
            try
            {
                if (Marshal.IsComObject(comObj))
                    Marshal.FinalReleaseComObject(comObj);
            }
            catch { }
        }

        /// <summary>
        /// Turns a PIR record type into the sync record code: 4 gives 52 with forHOtoBO and 51
        /// without, 1 gives 58 or 57. Any other value, 0 included, gives 0. RecType 0 never reaches
        /// here because getRecTypeCollection expands it first.
        /// </summary>
        private static int getDataSyncRectype(int pirRecType, bool forHOtoBO)
        {
            if (forHOtoBO)
            {
                switch (pirRecType)
                {
                    case 4: return 52;
                    case 3: return 54;
                    case 2: return 56;
                    case 1: return 58;
                }
            }
            else
            {
                switch (pirRecType)
                {
                    case 4: return 51;
                    case 3: return 53;
                    case 2: return 55;
                    case 1: return 57;
                }
            }
            return 0;
        }

        #endregion

        #region ---------------- Party Item Code Export/Import ----------------

        /// <summary>
        /// Same validation, party resolution, confirmation and compression steps as exportData, but
        /// the DAT is written by BusyObj.cPWE.
        /// </summary>
        private void exportPartyItemCodeData()
        {
            var filePath = ExportFilePath?.Trim() ?? "";
            if (!validateExportFile(ref filePath)) return;
            ExportFilePath = filePath;

            long partyCode;
            if (!tryResolvePartyForExport(out partyCode))
                return;

            if (!PopupService.Instance.AskYesNo("Export process is going to start. Do you wish to continue ?", "Start Data Export ?"))
            {
                PopupService.Instance.ShowError("Could not Export Data !", "Data Export stopped by user.");
                return;
            }

            IsProcessing = true;
            try
            {
                var datPath = ensureDatExtension(filePath);
                dynamic pwe = BusyObj.cPWE;
                bool ok = (bool)pwe.ExportPartyItemCode(datPath, partyCode);
                // A false result becomes an exception, so it reaches the same error popup as any
                // other failure.
                if (!ok)
                    throw new InvalidOperationException("Export failed.");

                if (CompressFile)
                {
                    var zipPath = Path.ChangeExtension(datPath, ".ZIP");
                    compressFile(datPath, zipPath);
                    try { File.Delete(datPath); } catch { }
                }

                PopupService.Instance.ShowInfo("Data Exported !", "Data Exported Successfully !!!");
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Could not Export Data", ex.Message);
            }
            finally
            {
                IsProcessing = false;
            }
        }

        /// <summary>
        /// Same file selection as importData. The file is read by BusyObj.cPWE, and a DAT extracted
        /// from a ZIP is deleted afterwards.
        /// </summary>
        private void importPartyItemCodeData()
        {
            var filePath = ImportFilePath?.Trim() ?? "";
            string datPath;
            bool tempFile = false;

            if (filePath.EndsWith(".zip", StringComparison.OrdinalIgnoreCase) ||
                filePath.EndsWith(".ZIP", StringComparison.OrdinalIgnoreCase))
            {
                if (!expandZipFile(filePath, out datPath))
                {
                    PopupService.Instance.ShowError("Invalid File", "Please specify a valid DAT/ZIP file.");
                    return;
                }
                tempFile = true; // expanded copy lives in the same folder; clean it up afterwards
            }
            else if (filePath.EndsWith(".DAT", StringComparison.OrdinalIgnoreCase) ||
                     filePath.EndsWith(".dat", StringComparison.OrdinalIgnoreCase))
            {
                datPath = filePath;
                if (!File.Exists(datPath))
                {
                    PopupService.Instance.ShowError("Invalid File", "The source file to import data does not exist.");
                    return;
                }
            }
            else
            {
                PopupService.Instance.ShowError("Invalid File", "Please specify a valid DAT/ZIP file.");
                return;
            }

            IsProcessing = true;
            try
            {
                dynamic pwe = BusyObj.cPWE;
                string errorInImport = "";
                // On failure errorInImport is filled by reference and shown as the error text.
                bool ok = (bool)pwe.ImportPartyItemCodeDatafromXML(datPath, ref errorInImport);

                if (tempFile)
                {
                    // Only the chosen DAT is deleted. Any other entries extracted from the archive
                    // stay in the folder.
                    try { File.Delete(datPath); } catch { }
                }

                if (ok)
                {
                    PopupService.Instance.ShowInfo("Data Imported !", "Data Imported Successfully !");
                    RequestClose?.Invoke();
                }
                else
                {
                    PopupService.Instance.ShowError("Import Failed", errorInImport);
                }
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Could not Import Data", ex.Message);
            }
            finally
            {
                IsProcessing = false;
            }
        }

        #endregion

        #region ---------------- Helpers ----------------

        /// <summary>
        /// Returns the code of the typed account or account group. It returns 0 for All Parties,
        /// for a name that does not resolve, and for One Party while in group mode.
        /// </summary>
        private long resolvePartyCode()
        {
            if (IsOneParty && !IsGroupMode)
                return MasterHelper.masterName2CodeIfExist(PartyText, Controller.Constants.MasterConstants.ACC_MAST);
            if (IsGroupOfParties && !IsGroupMode)
                return MasterHelper.masterName2CodeIfExist(PartyGroupText, Controller.Constants.MasterConstants.AGRP_MAST);
            // Group mode radio "group of parties" -> account-group name in PartyGroupText
            if (IsGroupOfParties && IsGroupMode)
                return MasterHelper.masterName2CodeIfExist(PartyGroupText, Controller.Constants.MasterConstants.AGRP_MAST);
            return 0; // IsAllParties
        }

        /// <summary>
        /// Resolves the selected party and, when the user picked "One Party" or "Group of Parties"
        /// but typed a name that could not be resolved, shows an error and returns false.
        /// </summary>
        private bool tryResolvePartyForExport(out long partyCode)
        {
            // Both All Parties and an unresolved name give 0, so the radio flags decide whether a
            // 0 is an error.
            partyCode = resolvePartyCode();
            if (partyCode == 0 && (IsOneParty || IsGroupOfParties))
            {
                PopupService.Instance.ShowError("Could Not Export !!",
                    IsGroupOfParties ? "Please specify a valid Account Group." : "Please specify a valid Account.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Turns the chosen code into the list of party codes to export. Code 0 means every party:
        /// party/cash/bank accounts for types 4 and 3, account groups otherwise. For types 4 and 3,
        /// a code of master type 1 expands to every account under it.
        /// </summary>
        private List<long> getPartyScopeList(long partyCode, int recType)
        {
            if (partyCode == 0)
            {
                // All parties
                if (recType == 4 || recType == 3)
                    return getAllPartyCashBankCodes();
                else
                    return getAllPartyGroupCodes();
            }
            else
            {
                if (recType == 2 || recType == 1)
                    return new List<long> { partyCode };

                // recType 4/3: partyCode could be a party group
                if (Controller.Helpers.OtherServices.getMasterTypeFromCode(partyCode) == 1) // PartyAccGroup
                    return _masterService.getAllMasterCode(Controller.Constants.MasterConstants.ACC_MAST, partyCode);
                else
                    return new List<long> { partyCode };
            }
        }

        /// <summary>
        /// Used for an all-parties export of record types 4 and 3.
        /// </summary>
        private List<long> getAllPartyCashBankCodes()
        {
            return _masterService.getPartyCashBankCol();
        }

        /// <summary>
        /// Parent 0 asks for account groups without restricting the parent.
        /// </summary>
        private List<long> getAllPartyGroupCodes()
        {
            return _masterService.getAllMasterCode(Controller.Constants.MasterConstants.AGRP_MAST, 0);
        }

        /// <summary>
        /// Gives the party-side and item-side master types for a record type, used to resolve or
        /// create names on import.
        /// </summary>
        private static void getMasterTypesFromRecType(int recType, out int mastType1, out int mastType2)
        {
            switch (recType)
            {
                case 4: mastType1 = MasterConstants.ACC_MAST; mastType2 = MasterConstants.ITEM_MAST; break; // PartyAcc, ItemCode
                case 3: mastType1 = MasterConstants.ACC_MAST; mastType2 = MasterConstants.IGRP_MAST; break; // PartyAcc, Item
                case 2: mastType1 = MasterConstants.AGRP_MAST; mastType2 = MasterConstants.ITEM_MAST; break; // PartyAccGroup, ItemCode
                case 1: mastType1 = MasterConstants.AGRP_MAST; mastType2 = MasterConstants.IGRP_MAST; break; // PartyAccGroup, Item
                default: mastType1 = MasterConstants.ACC_MAST; mastType2 = MasterConstants.ITEM_MAST; break;
            }
        }

        /// <summary>
        /// Builds the wording of the type-mismatch prompt. Any other value gives an empty string.
        /// </summary>
        private static string pirMode2Str(int mode)
        {
            switch (mode)
            {
                case 4: return "Party-Item-wise";
                case 3: return "Party-Item Group-wise";
                case 2: return "Party Group-Item-wise";
                case 1: return "Party Group-Item Group-wise";
                default: return "";
            }
        }

        /// <summary>
        /// Normalises the path through ref and checks that its folder exists. For example,
        /// C:\out\prices with CompressFile becomes C:\out\prices.ZIP, and C:\out\prices.txt without
        /// it becomes C:\out\prices.DAT. A bare file name has no directory and is rejected. An
        /// existing file needs the user's consent to overwrite.
        /// </summary>
        private bool validateExportFile(ref string filePath)
        {
            if (string.IsNullOrWhiteSpace(filePath))
            {
                PopupService.Instance.ShowError("Could Not Export !!", "Please specify a valid file name.");
                return false;
            }

            if (!Path.HasExtension(filePath))
                filePath = filePath + (CompressFile ? ".ZIP" : ".DAT");

            if (CompressFile && !filePath.EndsWith(".ZIP", StringComparison.OrdinalIgnoreCase))
                filePath = Path.ChangeExtension(filePath, ".ZIP");
            else if (!CompressFile && !filePath.EndsWith(".DAT", StringComparison.OrdinalIgnoreCase))
                filePath = Path.ChangeExtension(filePath, ".DAT");

            var dir = Path.GetDirectoryName(filePath);
            if (string.IsNullOrEmpty(dir) || !Directory.Exists(dir))
            {
                PopupService.Instance.ShowError("Invalid File Path", "Please specify a valid file path.");
                return false;
            }

            if (File.Exists(filePath))
            {
                if (!PopupService.Instance.AskYesNo("The specified file already exists. If you continue, the file will be overwritten. Would you like to continue?", "File Already Exists"))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// C:\out\p.ZIP becomes C:\out\p.DAT, C:\out\p.DAT is unchanged, and C:\out\p.txt becomes
        /// C:\out\p.txt.DAT.
        /// </summary>
        private static string ensureDatExtension(string filePath)
        {
            var ext = Path.GetExtension(filePath);
            if (ext.Equals(".ZIP", StringComparison.OrdinalIgnoreCase))
                return Path.ChangeExtension(filePath, ".DAT");
            if (!ext.Equals(".DAT", StringComparison.OrdinalIgnoreCase))
                return filePath + ".DAT";
            return filePath;
        }

        /// <summary>
        /// Creates a ZIP holding the DAT file, built from a temporary folder.
        /// </summary>
        private static void compressFile(string datPath, string zipPath)
        {
            // An existing archive is deleted first because ZipFile.CreateFromDirectory throws when
            // the destination file exists.
            if (File.Exists(zipPath))
                File.Delete(zipPath);

            // A folder unique to this call, so the archive holds only this DAT at its root.
            var tempDir = Path.Combine(Path.GetTempPath(), "PIRExport_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(tempDir);
            try
            {
                File.Copy(datPath, Path.Combine(tempDir, Path.GetFileName(datPath)));
                ZipFile.CreateFromDirectory(tempDir, zipPath);
            }
            finally
            {
                try { Directory.Delete(tempDir, recursive: true); } catch { }
            }
        }

        /// <summary>
        /// Extracts every named entry into the ZIP's own folder, overwriting files with the same
        /// name, and returns the extracted DAT whose base name matches the ZIP, else the first
        /// extracted DAT. Returns false when the archive holds no DAT, or on any error.
        /// </summary>
        private static bool expandZipFile(string zipPath, out string datPath)
        {
            datPath = "";
            try
            {
                var dir = Path.GetDirectoryName(zipPath);
                var extractedFiles = new List<string>();
                using (var archive = ZipFile.OpenRead(zipPath))
                {
                    foreach (var entry in archive.Entries)
                    {
                        // Entries with an empty Name are directory entries and are skipped. Only
                        // the file name is used, so folder paths are flattened, and a later entry
                        // with the same name overwrites an earlier one.
                        if (!string.IsNullOrEmpty(entry.Name))
                        {
                            var target = Path.Combine(dir, entry.Name);
                            entry.ExtractToFile(target, overwrite: true);
                            extractedFiles.Add(target);
                        }
                    }
                }

                // Every entry is extracted before this check, so non-DAT files stay in the folder
                // even when false is returned.
                var baseName = Path.GetFileNameWithoutExtension(zipPath);
                datPath = Path.Combine(dir, baseName + ".DAT");
                if (extractedFiles.Contains(datPath, StringComparer.OrdinalIgnoreCase))
                    return true;

                // Fall back to any DAT file extracted from the archive.
                var datFiles = extractedFiles.Where(f => f.EndsWith(".DAT", StringComparison.OrdinalIgnoreCase)).ToArray();
                if (datFiles.Length > 0)
                {
                    datPath = datFiles[0];
                    return true;
                }

                return false;
            }
            catch
            {
                return false;
            }
        }

        private static void removeBlankNodes(XElement parent)
        {
            // Checks direct children only. The matches are copied to a list first so that removing
            // them does not disturb the enumeration. A value such as "0.5" or "00" is kept.
            foreach (var el in parent.Elements().Where(e => string.IsNullOrEmpty(e.Value) || e.Value == "0").ToList())
                el.Remove();
        }

        private static DateTime parseDate(string val)
        {
            if (string.IsNullOrEmpty(val)) return DateTime.MinValue;
            DateTime d;
            // The exporter's dd-MM-yyyy format is tried first. A second, culture-dependent parse
            // is tried next, and anything unreadable becomes DateTime.MinValue.
            if (DateTime.TryParseExact(val, "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture,
                System.Globalization.DateTimeStyles.None, out d))
                return d;
            if (DateTime.TryParse(val, out d)) return d;
            return DateTime.MinValue;
        }

        private static double parseDouble(string val)
        {
            if (string.IsNullOrEmpty(val)) return 0;
            double d;
            // Uses the invariant culture, so "12.5" reads the same on any machine. A failed parse
            // leaves 0.
            double.TryParse(val, System.Globalization.NumberStyles.Any,
                System.Globalization.CultureInfo.InvariantCulture, out d);
            return d;
        }

        private static string getItemMainUnitName(string itemName)
        {
            // BusyObj.ms is runtime-bound, so the call is routed through `dynamic`.
            try
            {
                dynamic dyn = BusyObj.ms;
                // Any failure returns an empty string, and removeBlankNodes then drops the
                // MainUnit element from that row.
                return (string)dyn.GetItemMainUnitName(itemName);
            }
            catch { return ""; }
        }

        private void setFormTitle()
        {
            // Party-code mode takes priority, then data sync, then plain file transfer.
            if (ForPartyCodes)
            {
                FormTitle = IsExport ? "Export Party - Item Codes" : "Import Party-Item Codes";
                return;
            }
            if (ForDataSync)
            {
                FormTitle = IsExport
                    ? (VchType == VoucherConstants.SALE ? "Sales Price / Discount Structure - Send Data" : "Purchase Price / Discount Structure - Send Data")
                    : (VchType == VoucherConstants.SALE ? "Sales Price / Discount Structure - Receive Data" : "Purchase Price / Discount Structure - Receive Data");
                return;
            }
            if (IsExport)
                FormTitle = VchType == VoucherConstants.SALE ? "Export Sales Price / Discount Structure" : "Export Purchase Price / Discount Structure";
            else
                FormTitle = VchType == VoucherConstants.SALE ? "Import Party-Item-wise Sales Price/Discount Structure" : "Import Party-Item-wise Purchase Price/Discount Structure";
        }

        private void setModeLabel()
        {
            var m = "";
            // RecType 0 leaves the mode text empty, so a branch-only label starts with ", Branch :
            // ".
            switch (RecType)
            {
                case 4: m = "Mode : Party-Item-wise"; break;
                case 3: m = "Mode : Party-Item Group-wise"; break;
                case 2: m = "Mode : Party Group-Item-wise"; break;
                case 1: m = "Mode : Party Group-Item Group-wise"; break;
            }
            if (BranchCode != 0)
                m += ", Branch : " + MasterHelper.masterCode2NameIfExist(BranchCode);
            ModeLabel = m;
        }

        private List<int> getRecTypeCollection()
        {
            // RecType 0 expands to all four types in the order 4, 3, 2, 1, which is also the order
            // the sync loops process them.
            if (RecType == 0)
                return new List<int> { 4, 3, 2, 1 };
            return new List<int> { RecType };
        }

        private void updateModeStatusText(int recType)
        {
            // Any other value leaves the previous text unchanged.
            switch (recType)
            {
                case 4: ModeStatusText = "Mode : Party-Item-wise"; break;
                case 3: ModeStatusText = "Mode : Party-Item Group-wise"; break;
                case 2: ModeStatusText = "Mode : Party Group-Item-wise"; break;
                case 1: ModeStatusText = "Mode : Party Group-Item Group-wise"; break;
            }
        }

        /// <summary>
        /// Fills the Branch list shown for Send Data.
        /// </summary>
        private void populateBranchList()
        {
            // Called only from the constructor, so the list does not refresh if settings change
            // later.
            if (!ShowBranchList) return;
            foreach (var branch in _masterService.getMastersNameList(Controller.Constants.MasterConstants.BRANCH_MAST, 0))
            {
                // Item2 of each entry is treated as the branch code and resolved back to a name.
                // Entries with empty names are skipped.
                var branchName = MasterHelper.masterCode2NameIfExist(branch.Item2);
                if (!string.IsNullOrEmpty(branchName))
                    BranchList.Add(branchName);
            }
        }

        /// <summary>
        /// Stores the user's multi-branch selection.
        /// </summary>
        public void SetSelectedBranches(IEnumerable<string> selected)
        {
            // Null clears the selection. The input is copied, so later changes to the caller's
            // collection have no effect.
            _selectedBranchNames = selected?.ToList() ?? new List<string>();
        }

        private List<string> getSelectedBranches() => _selectedBranchNames;

        #endregion

        // ---- INotifyPropertyChanged ----
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling property's name when none is given.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string name = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}
