/*
 * Backs a WPF screen that shows print or import formats as a two-level tree: voucher-type or
 * register roots, each holding format-name leaves, with the tree and the storage chosen by the
 * mode passed to the constructor. The constructor fixes the mode, builds the tree from the format
 * stores (or fixed default leaves in letters mode) and wires up commands whose CanExecute depends
 * on whether a root or a leaf is selected, so every SelectedNode change re-raises those checks.
 * Leaf commands use findParentNode to get the report id from the leaf's parent. They then open
 * popups, navigate to editors, or rename, delete and save formats through the print repository or
 * the import-voucher service, chosen by mode. Copy to and from disk moves a format through a .FMT
 * file named from the report id: print formats use fixed-width lines, and import formats use
 * U+00FF-separated Windows-1252 lines. Popup-opening commands share a re-entry flag and the
 * IsPopupOpen state, so only one popup opens at a time.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using Controller.Constants;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Domain.DTOs;
using Domain.Entities;
using Presentation.Commands;
using Presentation.Services;
using Presentation.Views;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Implements INotifyPropertyChanged by hand; only SelectedNode, IsPopupOpen and
    /// CurrentPopupPage raise change events, and the mode-derived Visibility properties never
    /// change after construction.
    /// </summary>
    public class FrmConfigPRRepViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Mode values accepted by the constructor. Besides choosing the tree and the storage, the
        /// mode is returned by getConfigCategory as a fallback category when the repository reports
        /// 0.
        /// </summary>
        public const int MODE_LETTERS = 0;
        public const int MODE_IMPORT_VOUCHER = 1;
        public const int MODE_REGISTERS_ACC = 5;
        public const int MODE_REGISTERS_INV = 9;
        /// <summary>
        /// The payroll value 13 also appears in the document-category list of buildPageSettings, so
        /// a payroll-mode format whose category falls back to the mode gets document page defaults.
        /// </summary>
        public const int MODE_REGISTERS_PAYROLL = 13;

        /// <summary>
        /// Assigned only in the constructor, which is why the Visibility properties derived from it
        /// never raise PropertyChanged.
        /// </summary>
        private int _mode;
        /// <summary>
        /// Backing field read directly by every command handler; the SelectedNode setter is the
        /// only path that also refreshes the selection flags and command state.
        /// </summary>
        private FormatNodeViewModel _selectedNode;
        private bool _isPopupOpen;
        /// <summary>
        /// Re-entry flag set while a popup command builds its view model and cleared in finally;
        /// together with IsPopupOpen it turns a second click during that work into a no-op.
        /// </summary>
        private bool _inPopupCommand;
        private object _currentPopupPage;
        /// <summary>
        /// These three services are created lazily by the printRepo, masterSvc and svc properties,
        /// so building the tree in the constructor only creates the service the current mode reads
        /// from.
        /// </summary>
        private IPrintRepository _printRepo;
        private MasterService _masterSvc;
        private OtherServicesExt _svc;
        /// <summary>
        /// Written into winFontType of every new format's page settings by buildPageSettings.
        /// </summary>
        private const int WINFONT_TAHOMA = 5;

        /// <summary>
        /// Filled once during construction by initializeFormatNodes; roots hold leaves in Children,
        /// and findParentNode searches only these two levels.
        /// </summary>
        public ObservableCollection<FormatNodeViewModel> FormatNodes { get; set; }

        public FormatNodeViewModel SelectedNode
        {
            get { return _selectedNode; }
            // Besides storing the node, the setter refreshes both selection flags and every
            // command's CanExecute, because each command predicate reads IsParentNodeSelected or
            // IsChildNodeSelected.
            set
            {
                _selectedNode = value;
                onPropertyChanged(nameof(SelectedNode));
                onPropertyChanged(nameof(IsChildNodeSelected));
                onPropertyChanged(nameof(IsParentNodeSelected));
                raiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// True only for a format leaf; it enables ModifyName, CopyToDisk, Delete, Preview,
        /// PageSettings, Header, Footer, Configure and Body.
        /// </summary>
        public bool IsChildNodeSelected => _selectedNode != null && _selectedNode.NodeType == FormatNodeType.FormatLeaf;

        /// <summary>
        /// True only for a root node; it enables AddFormat and CopyFromDisk.
        /// </summary>
        public bool IsParentNodeSelected => _selectedNode != null && _selectedNode.NodeType == FormatNodeType.VoucherTypeRoot;

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; }

        public bool IsPopupOpen
        {
            get { return _isPopupOpen; }
            set
            {
                _isPopupOpen = value;
                onPropertyChanged(nameof(IsPopupOpen));
            }
        }

        public object CurrentPopupPage
        {
            get { return _currentPopupPage; }
            set
            {
                _currentPopupPage = value;
                onPropertyChanged(nameof(CurrentPopupPage));
            }
        }

        /// <summary>
        /// Called by the popup command handlers after they build a view model; while IsPopupOpen
        /// stays true those handlers return early until it is set false again, as ClosePopup does.
        /// </summary>
        public void OpenPopup(object page)
        {
            CurrentPopupPage = page;
            IsPopupOpen = true;
        }

        /// <summary>
        /// Hides the popup first, then drops the reference to the finished page.
        /// </summary>
        public void ClosePopup()
        {
            IsPopupOpen = false;
            CurrentPopupPage = null;
        }

        /// <summary>
        /// Letters mode shows the letters panel, import mode the import panel, and the three
        /// register modes share the registers panel and the copy-to/from-disk buttons.
        /// </summary>
        public Visibility LettersModeVisibility => _mode == MODE_LETTERS ? Visibility.Visible : Visibility.Collapsed;

        public Visibility ImportModeVisibility => _mode == MODE_IMPORT_VOUCHER ? Visibility.Visible : Visibility.Collapsed;

        private bool isRegistersMode => _mode == MODE_REGISTERS_ACC || _mode == MODE_REGISTERS_INV || _mode == MODE_REGISTERS_PAYROLL;

        public Visibility RegistersModeVisibility => isRegistersMode ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// Quit is visible in letters and register modes but not in import mode; QuitCommand and
        /// BackCommand run the same handler in every mode.
        /// </summary>
        public Visibility QuitButtonVisibility => (_mode == MODE_LETTERS || isRegistersMode) ? Visibility.Visible : Visibility.Collapsed;

        public Visibility CopyFromToDiskRegistersVisibility => isRegistersMode ? Visibility.Visible : Visibility.Collapsed;

        public RelayCommand AddFormatCommand { get; }
        public RelayCommand ModifyNameCommand { get; }
        public RelayCommand CopyFromDiskCommand { get; }
        public RelayCommand CopyToDiskCommand { get; }
        public RelayCommand DeleteCommand { get; }
        public RelayCommand QuitCommand { get; }
        public RelayCommand BackCommand { get; }
        public RelayCommand PreviewCommand { get; }
        public RelayCommand PageSettingsCommand { get; }
        public RelayCommand HeaderCommand { get; }
        public RelayCommand FooterCommand { get; }
        public RelayCommand ConfigureCommand { get; }
        public RelayCommand BodyCommand { get; }

        /// <summary>
        /// The default argument opens letters mode; any value other than the four named non-letter
        /// modes also gets the letters tree and title through the default branches.
        /// </summary>
        public FrmConfigPRRepViewModel(int mode = MODE_LETTERS)
        {
            _mode = mode;
            // The tree is built before the commands exist; nothing is selected yet, so no command
            // state needs refreshing at this point.
            initializeFormatNodes();

            // Root-only commands: adding a format or restoring one from disk needs the voucher
            // type or register that the format will belong to.
            AddFormatCommand = new RelayCommand(_ => addFormat(), _ => IsParentNodeSelected);
            CopyFromDiskCommand = new RelayCommand(_ => copyFromDisk(), _ => IsParentNodeSelected);
            // Quit and Back have no CanExecute predicate and are always enabled.
            QuitCommand = new RelayCommand(backCommandExecute);
            BackCommand = new RelayCommand(backCommandExecute);
            // Leaf-only commands each act on one stored format, identified by a Prid and the
            // leaf's name.
            ModifyNameCommand = new RelayCommand(_ => modifyName(), _ => IsChildNodeSelected);
            CopyToDiskCommand = new RelayCommand(_ => copyToDisk(), _ => IsChildNodeSelected);
            DeleteCommand = new RelayCommand(_ => delete(), _ => IsChildNodeSelected);
            PreviewCommand = new RelayCommand(_ => preview(), _ => IsChildNodeSelected);
            PageSettingsCommand = new RelayCommand(_ => pageSettings(), _ => IsChildNodeSelected);
            HeaderCommand = new RelayCommand(_ => header(), _ => IsChildNodeSelected);
            FooterCommand = new RelayCommand(_ => footer(), _ => IsChildNodeSelected);
            ConfigureCommand = new RelayCommand(_ => configure(), _ => IsChildNodeSelected);
            BodyCommand = new RelayCommand(_ => body(), _ => IsChildNodeSelected);

            string headerTitle;
            // The title follows the same mode split as initializeFormatNodes; an unknown mode gets
            // the letters title.
            switch (_mode)
            {
                case MODE_IMPORT_VOUCHER: headerTitle = "Format Configuration for Import Vouchers from Excel"; break;
                case MODE_REGISTERS_ACC: headerTitle = "Account Register Configuration"; break;
                case MODE_REGISTERS_INV: headerTitle = "Inventory Register Configuration"; break;
                case MODE_REGISTERS_PAYROLL: headerTitle = "Payroll Register Configuration"; break;
                default: headerTitle = "Letters Text Configuration"; break;
            }
            // A single top bar entry whose back button uses the same navigate-back-or-close
            // handler as BackCommand and QuitCommand.
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = headerTitle,
                    UsedForListing = false,
                    ShowStarButton = true,
                    BackCommandSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCommandExecute),
                }
            };
        }

        private void initializeFormatNodes()
        {
            FormatNodes = new ObservableCollection<FormatNodeViewModel>();

            // Import mode lists voucher types. Several roots appear only when the matching company
            // setting is on, and the integer passed with each name becomes the Prid of the root
            // and its leaves, used later as the report id for storage and file names.
            if (_mode == MODE_IMPORT_VOUCHER)
            {
                if (CompSettings.EnableIndentMgmt) addVoucherTypeRoot("Purchase Indent", 19);
                if (CompSettings.EnableSaleQuotation) addVoucherTypeRoot("Sales Quotation", 14);
                if (CompSettings.EnablePurchaseQuotation) addVoucherTypeRoot("Purchase Quotation", 15);
                // Order processing adds the sales order and purchase order roots together.
                if (CompSettings.OrderProcessing)
                {
                    addVoucherTypeRoot("Sales Order", 257);
                    addVoucherTypeRoot("Purchase Order", 258);
                }
                addVoucherTypeRoot("Sales", 240);
                addVoucherTypeRoot("Purchase", 241);
                addVoucherTypeRoot("Sales Return (Cr. Note)", 242);
                addVoucherTypeRoot("Purchase Return (Dr. Note)", 243);
                if (CompSettings.MultiGodown) addVoucherTypeRoot("Stock Transfer", 244);
                addVoucherTypeRoot("Material Issue", 245);
                addVoucherTypeRoot("Material Receipt", 246);
                addVoucherTypeRoot("Payment", 247);
                addVoucherTypeRoot("Receipt", 248);
                addVoucherTypeRoot("Journal", 249);
                addVoucherTypeRoot("Contra", 250);
                addVoucherTypeRoot("Dr. Note (w/o Items)", 251);
                addVoucherTypeRoot("Cr. Note (w/o Items)", 252);
            }
            else if (_mode == MODE_REGISTERS_ACC)
            {
                initializeAccountRegisterNodes();
            }
            else if (_mode == MODE_REGISTERS_INV)
            {
                initializeInventoryRegisterNodes();
            }
            else if (_mode == MODE_REGISTERS_PAYROLL)
            {
                initializePayrollRegisterNodes();
            }
            else // MODE_LETTERS + fallback
            {
                // Letters mode reads no store: each root gets a single Default leaf, and neither
                // root nor leaf sets Prid, so both stay 0; with Prid 0, add, rename and delete
                // save nothing and configure returns early.
                addVoucherTypeRootWithDefaultLeaf("Payment Reminder");
                addVoucherTypeRootWithDefaultLeaf("Statement of A/c");
                addVoucherTypeRootWithDefaultLeaf("Confirmation of A/c");
                addVoucherTypeRootWithDefaultLeaf("Confirmation of GST");
            }
        }

        // ---- Account Register roots ---------------------------------------

        private void initializeAccountRegisterNodes()
        {
            // Account registers are listed unconditionally, each with a fixed report id.
            addRegisterRoot("Sale Register", 226);
            addRegisterRoot("Purchase Register", 227);
            addRegisterRoot("Sale Return Register", 228);
            addRegisterRoot("Purchase Return Register", 229);
            addRegisterRoot("Payment Register", 235);
            addRegisterRoot("Receipt Register", 236);
            addRegisterRoot("Journal Register", 253);
            addRegisterRoot("Contra Register", 254);
            addRegisterRoot("Debit Note Register", 255);
            addRegisterRoot("Credit Note Register", 256);
        }

        // ---- Inventory Register roots -------------------------------------

        private void initializeInventoryRegisterNodes()
        {
            // The first four roots use the same ids and the same GetAllPRFormats call as
            // account-register mode, so both modes list the same stored formats for those ids.
            addRegisterRoot("Sale Register", 226);
            addRegisterRoot("Purchase Register", 227);
            addRegisterRoot("Sale Return Register", 228);
            addRegisterRoot("Purchase Return Register", 229);
            // Indent, order, quotation and stock-transfer registers depend on the same company
            // settings that gate the matching import-voucher roots.
            if (CompSettings.EnableIndentMgmt) addRegisterRoot("Purchase Indent Register", 403);
            if (CompSettings.OrderProcessing)
            {
                addRegisterRoot("Sale Order Register", 230);
                addRegisterRoot("Purchase Order Register", 231);
            }
            if (CompSettings.EnableSaleQuotation) addRegisterRoot("Sale Quotation Register", 401);
            if (CompSettings.EnablePurchaseQuotation) addRegisterRoot("Purchase Quotation Register", 402);
            addRegisterRoot("Material Issue Register", 232);
            addRegisterRoot("Material Receipt Register", 233);
            if (CompSettings.MultiGodown) addRegisterRoot("Stock Transfer Register", 234);
        }

        // ---- Payroll Register roots (no comp-profile gating) ---------------

        private void initializePayrollRegisterNodes()
        {
            // Payroll registers are listed without checking any company setting.
            addRegisterRoot("Salary Register", 601);
            addRegisterRoot("Bonus Register", 606);
            addRegisterRoot("Leave Encashment Register", 604);
            addRegisterRoot("Overtime Register", 605);
        }

        private IPrintRepository printRepo
        {
            // Resolved from the service registry on first access and cached in _printRepo for
            // later calls.
            get { return _printRepo ?? (_printRepo = ServiceRegistry.Resolve<IPrintRepository>()); }
        }

        private MasterService masterSvc
        {
            // Created on first access; only addRegisterRoot uses it, to read the format names
            // stored for a register id.
            get { return _masterSvc ?? (_masterSvc = new MasterService()); }
        }

        /// <summary>Add a root node whose children are the format names stored under
        /// <paramref name="prid"/>.</summary>
        private void addRegisterRoot(string name, int prid)
        {
            // Leaves copy the root's Prid, so in register and import modes a leaf's own Prid and
            // its parent's Prid are the same value.
            var root = new FormatNodeViewModel { Name = name, Prid = prid, NodeType = FormatNodeType.VoucherTypeRoot };
            try
            {
                // Blank names from the store are skipped. Any exception leaves this root in the
                // tree with no leaves, so one failing register does not stop the others from
                // loading.
                var names = masterSvc?.GetAllPRFormats(prid, 0);
                if (names != null)
                    foreach (var n in names)
                        if (!string.IsNullOrWhiteSpace(n))
                            root.Children.Add(new FormatNodeViewModel { Name = n, Prid = prid, NodeType = FormatNodeType.FormatLeaf });
            }
            catch { /* empty node */ }
            // Added after the try block, so the root is listed whether or not loading its formats
            // succeeded.
            FormatNodes.Add(root);
        }

        // ==== Import-Vch-from-Excel format storage ============================

        private OtherServicesExt svc
        {
            // Import-voucher service, created on first access; in import mode it handles format
            // names, existence checks, deletion and the lines copied to and from disk.
            get { return _svc ?? (_svc = new OtherServicesExt()); }
        }

        private void addVoucherTypeRoot(string name, int prid)
        {
            var root = new FormatNodeViewModel { Name = name, Prid = prid, NodeType = FormatNodeType.VoucherTypeRoot };
            // "Fetch" child nodes from the format store for this prid.
            try
            {
                // Follows the same loading rules as addRegisterRoot, but the names come from the
                // import-voucher format store for this Prid.
                var names = svc?.GetAllImportVchFromExcelFormats(prid);
                if (names != null)
                    foreach (var n in names)
                        if (!string.IsNullOrWhiteSpace(n))
                            root.Children.Add(new FormatNodeViewModel { Name = n, NodeType = FormatNodeType.FormatLeaf, Prid = prid });
            }
            catch { /* keep the root with no children */ }
            FormatNodes.Add(root);
        }

        /// <summary>
        /// Returns the root whose direct Children contain this exact instance, comparing references
        /// rather than names, so equally named leaves under two roots are told apart. A root or a
        /// detached node yields null; for example, the Default leaf under Statement of A/c returns
        /// that root.
        /// </summary>
        private FormatNodeViewModel findParentNode(FormatNodeViewModel child)
        {
            if (FormatNodes == null || child == null) return null;
            foreach (var root in FormatNodes)
            {
                if (root.Children == null) continue;
                foreach (var c in root.Children)
                    if (ReferenceEquals(c, child)) return root;
            }
            return null;
        }

        /// <summary>
        /// Builds a letters-mode root with one fixed Default leaf and no Prid.
        /// </summary>
        private void addVoucherTypeRootWithDefaultLeaf(string name)
        {
            var root = new FormatNodeViewModel { Name = name, NodeType = FormatNodeType.VoucherTypeRoot };
            root.Children.Add(new FormatNodeViewModel { Name = "Default", NodeType = FormatNodeType.FormatLeaf });
            FormatNodes.Add(root);
        }

        /// <summary>
        /// Refreshes every command that has a CanExecute predicate; the ?. keeps this harmless if
        /// it runs before the constructor has assigned the commands.
        /// </summary>
        private void raiseCanExecuteChanged()
        {
            AddFormatCommand?.RaiseCanExecuteChanged();
            ModifyNameCommand?.RaiseCanExecuteChanged();
            CopyFromDiskCommand?.RaiseCanExecuteChanged();
            CopyToDiskCommand?.RaiseCanExecuteChanged();
            DeleteCommand?.RaiseCanExecuteChanged();
            QuitCommand?.RaiseCanExecuteChanged();
            PreviewCommand?.RaiseCanExecuteChanged();
            PageSettingsCommand?.RaiseCanExecuteChanged();
            HeaderCommand?.RaiseCanExecuteChanged();
            FooterCommand?.RaiseCanExecuteChanged();
            ConfigureCommand?.RaiseCanExecuteChanged();
            BodyCommand?.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Shows the selected format as a PDF in the preview page, with the printer setup, as the print
        /// options page previews what it prints. The parent root's Prid is the report, as for header and footer.
        /// </summary>
        private void preview()
        {
            // Works only on a leaf. The parent's Prid and name choose the report and the title,
            // falling back to the leaf's own Prid when no parent is found.
            if (_selectedNode == null || _selectedNode.NodeType != FormatNodeType.FormatLeaf) return;
            var voucherTypeNode = findParentNode(_selectedNode);
            var printing = new Controller.Printing.Services.PrintingService();
            // A new file in the temporary PDF folder with a random four-digit suffix, such as
            // fmt4821.pdf.
            string path = System.IO.Path.Combine(Controller.Helpers.CommonFnc.getTempPdfGenerationPath(), "fmt" + Controller.Helpers.CommonFnc.generateRandom4DigitNumber() + ".pdf");
            string err = "";
            // The title is the root name, a dash and the leaf name, such as Sale Register -
            // Monthly. On failure the text filled in through ref err is shown and no preview
            // opens.
            if (!printing.generateFormatPreviewPdf(voucherTypeNode?.Prid ?? _selectedNode.Prid, _selectedNode.Name, (voucherTypeNode?.Name ?? "") + " - " + _selectedNode.Name, path, ref err))
            {
                PopupService.Instance.ShowError("Error", "Error in generating document: " + err);
                return;
            }
            // The hardware config from the same printing service is passed with the PDF to the
            // preview page.
            PrintPreviewPage.openPreviewWithPdf(path, printing.getHardwareConfig(), false, false);
        }

        /// <summary>
        /// Opens the page settings of the selected format (the parent root's Prid and the leaf's name, as
        /// header and footer resolve them), the record its Add Format created.
        /// </summary>
        private void pageSettings()
        {
            // Navigates to the page settings editor rather than opening a popup, so the re-entry
            // flag is not used here; the title ends with Page Settings.
            if (_selectedNode == null || _selectedNode.NodeType != FormatNodeType.FormatLeaf) return;
            var voucherTypeNode = findParentNode(_selectedNode);
            Presentation.Services.NavigationService.Instance.NavigateTo(new Presentation.Views.Config_PRRep3(new Config_PRRep3ViewModel(
                voucherTypeNode?.Prid ?? _selectedNode.Prid, _selectedNode.Name ?? string.Empty, (voucherTypeNode?.Name ?? "") + " - " + _selectedNode.Name + " Page Settings")));
        }

        /// <summary>Default page layout for a newly created format.</summary>
        private PageSettingsDTO buildPageSettings(int prid)
        {
            // Starts from the DTO defaults; formats whose category is not a document category get
            // those defaults unchanged.
            var settings = new PageSettingsDTO();
            // The category comes from the print repository, or from the current mode when the
            // repository reports 0. For example, in payroll mode an id the repository does not
            // know yields 13, which passes the list check below.
            int category = getConfigCategory(prid);
            bool isDocCategory = category == 1 || category == 5 || category == 8
                || category == 9 || category == 14 || category == MODE_REGISTERS_PAYROLL;
            if (!isDocCategory) return settings;

            // Large documents get 23 header, 29 body and 8 footer lines; ids 24 and 23 then
            // replace all three counts. A Sale Register format (id 226, not a small document) in a
            // document category therefore gets 23/29/8.
            if (!ifSmallDoc(prid))
            {
                settings.totalHeaderLines = 23;
                settings.totalBodyLines = 29;
                settings.totalFooterLines = 8;
                if (prid == 24)
                {
                    settings.totalHeaderLines = 25;
                    settings.totalBodyLines = 29;
                    settings.totalFooterLines = 6;
                }
                else if (prid == 23)
                {
                    // For id 23 the body has 7 lines only when items are kept with enquiry or
                    // support management, otherwise 0.
                    bool withItems = CompSettings.MaintainItemsWithEnquiryMgmt || CompSettings.MaintainItemsWithSupportMgmt;
                    settings.totalHeaderLines = 28;
                    settings.totalBodyLines = withItems ? 7 : 0;
                    settings.totalFooterLines = 25;
                }
            }
            else
            {
                // Small documents size the header from the hardware page length: 33 lines when it
                // is 11, otherwise 36. A missing repository or config gives pageLen 0 and
                // therefore 36.
                int pageLen = printRepo?.getHardwareConfig()?.pageLen ?? 0;
                settings.totalHeaderLines = pageLen == 11 ? 33 : 36;
                // Id 25 gets a header-only layout of 40 lines with page number 1; other small
                // documents get 29 body and 8 footer lines.
                if (prid == 25)
                {
                    settings.totalHeaderLines = 40;
                    settings.totalBodyLines = 0;
                    settings.totalFooterLines = 0;
                    settings.pageNo = 1;
                }
                else
                {
                    settings.totalBodyLines = 29;
                    settings.totalFooterLines = 8;
                }
            }
            // These flags and the font are set for every document-category format, large or small.
            settings.useFullBodySpace = true;
            settings.ejectPage = true;
            settings.winFontType = WINFONT_TAHOMA;
            settings.printZeroBS = true;
            settings.printZeroItems = true;
            // Double body is switched on only for the ids that checkProductionVchByRepID accepts.
            settings.enableDoubleBody = checkProductionVchByRepID(prid);
            return settings;
        }

        private int getConfigCategory(int prid)
        {
            // A null repository also gives 0 here, so the mode becomes the category.
            int category = printRepo?.getConfigCategory(prid) ?? 0;
            return category == 0 ? _mode : category;
        }

        /// <summary>
        /// Ids listed here take the small-document branch of buildPageSettings; every other id
        /// takes the large-document branch.
        /// </summary>
        private static bool ifSmallDoc(int prid)
        {
            switch (prid)
            {
                case 3:
                case 12:
                case 5:
                case 4:
                case 150:
                case 151:
                case 152:
                case 153:
                case 200:
                case 201:
                case 205:
                case 154:
                case 155:
                case 25:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Only ids 16, 17 and 18 switch on enableDoubleBody.
        /// </summary>
        private static bool checkProductionVchByRepID(int prid)
        {
            return prid == 16 || prid == 17 || prid == 18;
        }

        /// <summary>
        /// "Add Format": prompt for a new format name under the selected voucher
        /// type root and persist it with the current mode's storage.
        /// </summary>
        private void addFormat()
        {
            // Ignored while a popup is open or another popup command is running. The flag is
            // cleared in finally, including on the early return for a missing selection.
            if (IsPopupOpen || _inPopupCommand) return;
            _inPopupCommand = true;
            try
            {
                if (_selectedNode == null) return;

                // AddFormat is enabled only on roots, so prid is normally the selected root's id;
                // the 0 branch covers any other node type.
                int prid = _selectedNode.NodeType == FormatNodeType.VoucherTypeRoot ? _selectedNode.Prid : 0;

                // The popup receives the root name as caption, 0 with an empty old name
                // (modifyName passes 1 and the current name), the node, a duplicate-name
                // validator, this view model, and a save callback that returns whether storing
                // succeeded.
                var vm = new frmPRFormatName(
                    _selectedNode.Name,
                    0,
                    "",
                    _selectedNode,
                    makeNameValidator(prid),
                    this,
                    newName =>
                    {
                        // Import mode stores the trimmed name through the import service and shows
                        // the service's error text, if any, in a message box.
                        if (_mode == MODE_IMPORT_VOUCHER)
                        {
                            if (prid <= 0) return true;
                            string err;
                            bool ok = svc.SaveImportVchFromExcelFormatName(newName.Trim(), prid, out err);
                            if (!ok && !string.IsNullOrWhiteSpace(err))
                                System.Windows.MessageBox.Show("Could not save format name.\n" + err,
                                    "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                            return ok;
                        }
                        else
                        {
                            // Letters mode, or a root without an id, reports success without
                            // storing anything. Register mode creates the format with default page
                            // settings from buildPageSettings, and a false result is reported as a
                            // duplicate name or a failed save.
                            if (!isRegistersMode || prid <= 0) return true;
                            bool ok = printRepo?.createNewPRFormat(prid, newName.Trim(), buildPageSettings(prid)) ?? false;
                            if (!ok)
                                PopupService.Instance.ShowError("Could not save",
                                    "This format name already exists, or the save failed for '" + newName.Trim() + "'.");
                            return ok;
                        }
                    });
                OpenPopup(vm);
            }
            finally { _inPopupCommand = false; }
        }

        /// <summary>
        /// "Modify Name": prefill the selected node's name and rename the stored
        /// format from the old to the new name on Save.
        /// </summary>
        private void modifyName()
        {
            // Same guard as addFormat: no second popup, and the flag is always cleared in finally.
            if (IsPopupOpen || _inPopupCommand) return;
            _inPopupCommand = true;
            try
            {
                if (_selectedNode == null) return;

                var parent = findParentNode(_selectedNode);
                // A leaf supplies its own Prid. For a root the parent lookup returns null, so prid
                // becomes 0 and the callback saves nothing.
                int prid = _selectedNode.NodeType == FormatNodeType.FormatLeaf
                    ? _selectedNode.Prid
                    : parent?.Prid ?? 0;
                string oldName = _selectedNode.Name;
                var vm = new frmPRFormatName(
                    parent?.Name ?? "",
                    1,
                    oldName,
                    _selectedNode,
                    makeNameValidator(prid, oldName),
                    this,
                    newName =>
                    {
                        // Unchanged name: nothing to persist.
                        if (string.Equals((newName ?? "").Trim(), (oldName ?? "").Trim(), StringComparison.OrdinalIgnoreCase)) return true;

                        // The unchanged-name check ignores case and surrounding spaces, so
                        // renaming Monthly to " monthly " saves nothing. Import mode renames by
                        // trimmed new and old names and shows any service error in a message box.
                        if (_mode == MODE_IMPORT_VOUCHER)
                        {
                            if (prid <= 0) return true;
                            string err;
                            bool ok = svc.UpdateImportVchFromExcelFormat(newName.Trim(), oldName.Trim(), prid, out err);
                            if (!ok && !string.IsNullOrWhiteSpace(err))
                                System.Windows.MessageBox.Show("Could not rename format.\n" + err,
                                    "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                            return ok;
                        }
                        else
                        {
                            // Register mode renames through the print repository and reports a
                            // false result as a duplicate or failed rename; letters mode reports
                            // success without storing anything.
                            if (!isRegistersMode || prid <= 0) return true;
                            bool ok = printRepo?.renamePRFormat(prid, oldName?.Trim() ?? string.Empty, newName.Trim()) ?? false;
                            if (!ok)
                                PopupService.Instance.ShowError("Could not rename",
                                    "A format named '" + newName.Trim() + "' already exists, or the rename failed.");
                            return ok;
                        }
                    });
                OpenPopup(vm);
            }
            finally { _inPopupCommand = false; }
        }

        /// <summary>
        /// Builds a predicate that returns true when a name is acceptable; in both checked modes,
        /// blank names and the unchanged old name (compared trimmed and ignoring case) always pass.
        /// </summary>
        private Func<string, bool> makeNameValidator(int prid, string oldName = null)
        {
            // Import mode asks the import service whether the name already exists under this Prid
            // every time the predicate runs.
            if (_mode == MODE_IMPORT_VOUCHER && prid > 0)
                return name => string.IsNullOrWhiteSpace(name)
                    || (!string.IsNullOrEmpty(oldName) && string.Equals(name.Trim(), oldName.Trim(), StringComparison.OrdinalIgnoreCase))
                    || !svc.ImportVchFromExcelFormatNameExist(prid, name);

            if (isRegistersMode && prid > 0)
            {
                // Register mode checks the in-memory tree instead. The first root with this Prid
                // is captured now, and a name fails when any of its leaves has the same trimmed
                // name ignoring case, so " monthly " fails against an existing Monthly.
                var parent = FormatNodes?.FirstOrDefault(n => n.Prid == prid);
                return name =>
                {
                    if (string.IsNullOrWhiteSpace(name)) return true;
                    string trimmed = name.Trim();
                    if (!string.IsNullOrEmpty(oldName) && string.Equals(trimmed, oldName.Trim(), StringComparison.OrdinalIgnoreCase)) return true;
                    if (parent?.Children == null) return true;
                    return !parent.Children.Any(c => string.Equals(c.Name?.Trim(), trimmed, StringComparison.OrdinalIgnoreCase));
                };
            }

            // Letters mode, and any node without a positive id, accepts every name.
            return _ => true;
        }

        private void header()
        {
            if (_selectedNode == null || _selectedNode.NodeType != FormatNodeType.FormatLeaf) return;
            // Header and footer open the same editor and differ only in the sub-id passed (2 or 8)
            // and the title suffix.
            openHeaderFooterConfig(2, "Header");
        }

        private void footer()
        {
            if (_selectedNode == null || _selectedNode.NodeType != FormatNodeType.FormatLeaf) return;
            openHeaderFooterConfig(8, "Footer");
        }

        /// <summary>Open the header/footer configuration for the selected format leaf.
        /// The parent root's Prid identifies the voucher type and the leaf's Name is
        /// the format name.</summary>
        private void openHeaderFooterConfig(int repSubId, string sectionName)
        {
            // Guarded like the other popup commands. Unlike configure, the parent's Prid is
            // preferred here, but in register and import modes leaves copy their root's Prid, so
            // both give the same id.
            if (IsPopupOpen || _inPopupCommand) return;
            _inPopupCommand = true;
            try
            {
                var voucherTypeNode = findParentNode(_selectedNode);
                int voucherTypeId = voucherTypeNode?.Prid ?? _selectedNode.Prid;
                string formatName = _selectedNode.Name ?? string.Empty;
                string voucherTypeName = voucherTypeNode?.Name ?? string.Empty;
                // The title joins the root name and the section, such as Sale Register Header.
                var vm = new frmConfigPrintReports(voucherTypeId, repSubId, formatName, voucherTypeName + " " + sectionName);
                OpenPopup(vm);
            }
            finally { _inPopupCommand = false; }
        }

        /// <summary>
        /// Resolve the voucher type (Prid) and format (selected leaf's name) and
        /// open the column configuration editor, passing the current mode through
        /// to <c>FrmAccRegCols</c>.
        /// </summary>
        private void body()
        {
            // Leaf-only, like the other format commands; the mode is passed on to the column
            // editor.
            if (_selectedNode == null || _selectedNode.NodeType != FormatNodeType.FormatLeaf) return;
            if (IsPopupOpen || _inPopupCommand) return;
            _inPopupCommand = true;
            try
            {
                var voucherTypeNode = findParentNode(_selectedNode);
                int voucherTypeId = voucherTypeNode?.Prid ?? _selectedNode.Prid;
                string formatName = _selectedNode.Name ?? string.Empty;
                // Opens as a navigated page rather than a popup; an exception thrown while
                // constructing FrmAccRegCols is shown as an error instead of escaping the command.
                var view = new FrmAccRegCols(voucherTypeId, formatName, _mode);
                NavigationService.Instance.NavigateTo(view);
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Could not open Body configuration",
                    "FrmAccRegCols failed to initialise: " + ex.Message);
            }
            finally { _inPopupCommand = false; }
        }

        /// <summary>Open the Item/Party Columns configuration for the selected
        /// format leaf. In import voucher mode the user is asked whether to show the
        /// default components when no saved configuration exists.</summary>
        private void configure()
        {
            if (IsPopupOpen || _inPopupCommand) return;
            _inPopupCommand = true;
            try
            {
                // The selection is checked inside the try, so the finally still clears the
                // re-entry flag on this early return.
                if (_selectedNode == null || _selectedNode.NodeType != FormatNodeType.FormatLeaf) return;

                var voucherTypeNode = findParentNode(_selectedNode);
                // Prefers the leaf's own Prid and falls back to the parent's. Letters-mode leaves
                // and roots both carry 0, so in that mode configure returns before opening
                // anything.
                int prid = _selectedNode.Prid > 0 ? _selectedNode.Prid : voucherTypeNode?.Prid ?? 0;
                string formatName = _selectedNode.Name;
                // Without a parent, the format name is also used as the caption.
                string voucherTypeName = voucherTypeNode?.Name ?? formatName;

                if (prid <= 0) return;

                bool showDefaultComponents = false;
                // Only import mode checks for saved components: a missing or empty spec prompts
                // the user, and answer 1 (Yes) makes the popup show default components.
                if (_mode == MODE_IMPORT_VOUCHER)
                {
                    var spec = svc?.LoadImportVchFromExcelFormatConfig(formatName, prid);
                    if (spec == null || spec.Count == 0)
                    {
                        int answer = PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Information, "Default Components !", "Show default components for this voucher  ?", "Yes", "No");
                        showDefaultComponents = answer == 1;
                    }
                }

                var vm = new frmPartyItemCols(prid, formatName, voucherTypeName, this, showDefaultComponents);
                OpenPopup(vm);
            }
            finally { _inPopupCommand = false; }
        }

        private void copyFromDisk()
        {
            // Import mode has its own file mapping, encoding and storage. The rest handles
            // register and letters roots and needs a non-zero Prid, which letters roots do not
            // have.
            if (_mode == MODE_IMPORT_VOUCHER) { copyFromDiskForImportVoucher(); return; }
            if (_selectedNode == null || !IsParentNodeSelected) return;
            int prid = _selectedNode.Prid;
            if (prid == 0) return;

            // Step 1 — pick source folder
            var folderDialog = new System.Windows.Forms.FolderBrowserDialog
            {
                Description = "Specify Location to Copy the Format From"
            };
            if (folderDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
            string folderPath = (folderDialog.SelectedPath ?? "").Trim();
            if (string.IsNullOrEmpty(folderPath)) return;

            int ok = PopupService.Instance.ShowMessageWithResultSync(
                MessageBoxType.Information, "Copying Format",
                $"Proceeding to restore the format from location '{folderPath}'.", "OK", "Cancel");
            if (ok != 1) return; // 1 = primary (OK)

            // Step 2 — locate the .FMT file
            string formatFileName = repID2FormatName(prid);
            string filePath = System.IO.Path.Combine(folderPath, formatFileName);
            if (!System.IO.File.Exists(filePath))
            {
                PopupService.Instance.ShowMessageWithResultSync(
                    MessageBoxType.Attention, "No Format Found !",
                    $"This path '{folderPath}' does not contain any valid format.", "OK", "");
                return;
            }

            // Step 3 — read + validate .FMT
            List<string> fileLines;
            try
            {
                fileLines = new List<string>(System.IO.File.ReadAllLines(filePath));
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowMessageWithResultSync(
                    MessageBoxType.Attention, "Could Not Copy Format !",
                    $"Format could not be copied from location {folderPath}." + Environment.NewLine + $"( {ex.Message} )",
                    "OK", "");
                return;
            }

            // An empty file or a blank first line is treated as no format.
            if (fileLines.Count == 0 || string.IsNullOrWhiteSpace(fileLines[0]))
            {
                PopupService.Instance.ShowMessageWithResultSync(
                    MessageBoxType.Attention, "No Format Found !",
                    $"This path '{folderPath}' does not contain any valid format.", "OK", "");
                return;
            }

            // Extract format name from the first 20 characters of line 0.
            string firstLine = fileLines[0];
            // The name takes up the first 20 characters of the first line, matching the padded
            // Name column that packFmtLine writes; for example Monthly followed by 13 spaces trims
            // to Monthly.
            string rawName = firstLine.Length >= 20 ? firstLine.Substring(0, 20) : firstLine;
            string formatName = rawName.Trim();
            if (string.IsNullOrEmpty(formatName))
            {
                PopupService.Instance.ShowMessageWithResultSync(
                    MessageBoxType.Attention, "No Format Found !",
                    $"This path '{folderPath}' does not contain any valid format.", "OK", "");
                return;
            }

            // Step 4 — check existing formats (live tree + DB)
            bool formatExistsInTree = _selectedNode.Children.Any(c =>
                c != null && string.Equals((c.Name ?? "").Trim(), formatName, StringComparison.OrdinalIgnoreCase));
            // Both the tree and the store are checked, so a name known to either one leads to the
            // overwrite question.
            bool formatExistsInDb = printRepo.prFormatNameExists(prid, formatName);

            bool overwrite = false;
            if (formatExistsInTree || formatExistsInDb)
            {
                bool confirmed = PopupService.Instance.AskYesNo(
                    $"The format '{formatName}' already exist. Shall I overwrite the existing format ?",
                    "Format Already Exist !");
                if (!confirmed)
                {
                    PopupService.Instance.ShowMessageWithResultSync(
                        MessageBoxType.Attention, "Could Not Copy Format !",
                        $"Format could not be copied from location {folderPath} because the same Format already exist.",
                        "OK", "");
                    return;
                }
                overwrite = true;
            }

            // Step 5 — persist
            if (!printRepo.writeFullPrFormat(prid, formatName, fileLines))
            {
                PopupService.Instance.ShowMessageWithResultSync(
                    MessageBoxType.Attention, "Could Not Copy Format !",
                    $"Format could not be copied from location {folderPath}.", "OK", "");
                return;
            }

            // Step 6 — update the tree live
            var existingNodes = _selectedNode.Children.Where(c =>
                c != null && string.Equals((c.Name ?? "").Trim(), formatName, StringComparison.OrdinalIgnoreCase)).ToList();
            if (overwrite)
            {
                for (int i = 1; i < existingNodes.Count; i++)
                    _selectedNode.Children.Remove(existingNodes[i]);
            }
            else
            {
                if (existingNodes.Count == 0)
                    _selectedNode.Children.Add(new FormatNodeViewModel
                    {
                        Name = formatName,
                        NodeType = FormatNodeType.FormatLeaf,
                        Prid = prid
                    });
                _selectedNode.IsExpanded = true;
            }

            PopupService.Instance.ShowMessageWithResultSync(
                MessageBoxType.Success, "Format Copied !",
                $"Format copied successfully from location {folderPath}.", "OK", "");
        }

        private void copyToDisk()
        {
            if (_mode == MODE_IMPORT_VOUCHER) { copyToDiskForImportVoucher(); return; }
            if (_selectedNode == null || !IsChildNodeSelected) return;
            // The parent's Prid selects both the file name and the stored rows; a leaf with a
            // blank name ends silently.
            int prid = findParentNode(_selectedNode)?.Prid ?? _selectedNode.Prid;
            string formatName = _selectedNode.Name;
            if (string.IsNullOrWhiteSpace(formatName)) return;

            // ——— 1. SELECT DESTINATION FOLDER ———
            var folderDialog = new System.Windows.Forms.FolderBrowserDialog
            {
                Description = "Specify Location to Copy the Format"
            };
            if (folderDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
            string folderPath = (folderDialog.SelectedPath ?? "").Trim();
            if (string.IsNullOrEmpty(folderPath)) return;

            int ok = PopupService.Instance.ShowMessageWithResultSync(
                MessageBoxType.Information, "Copying Format",
                $"Proceeding to copy the format at location '{folderPath}'.", "OK", "Cancel");
            if (ok != 1) return; // 1 = primary (OK)

            // ——— 2. BUILD FORMAT FILE NAME + FULL PATH ———
            string formatFileName = repID2FormatName(prid);
            string filePath = System.IO.Path.Combine(folderPath, formatFileName);

            // ——— 3. CONFIRM OVERWRITE ———
            if (System.IO.File.Exists(filePath))
            {
                bool confirmOverwrite = PopupService.Instance.AskYesNo(
                    $"Path '{folderPath}' already contains some other format. Shall I overwrite the existing format ?",
                    "Some Other Format Exist !");
                if (!confirmOverwrite) return;
            }

            // ——— 4. READ FULL FORMAT + WRITE .FMT FILE ———
            try
            {
                // Rows become fixed-width lines through buildFmtFileContent and are written with
                // the default UTF-8 encoding of File.WriteAllText. Errors while reading, building
                // or writing all reach the catch and are shown with their message.
                var rows = printRepo.readFullPrFormat(prid, formatName);
                string content = buildFmtFileContent(rows);
                System.IO.File.WriteAllText(filePath, content);

                PopupService.Instance.ShowMessageWithResultSync(
                    MessageBoxType.Success, "Format Copied !",
                    $"Format copied successfully at {folderPath}.", "OK", "");
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowMessageWithResultSync(
                    MessageBoxType.Attention, "Could Not Copy Format !",
                    $"Format could not be copied at {folderPath}." + Environment.NewLine + $"( {ex.Message} )",
                    "OK", "");
            }
        }

        // ---- Import-Vch-from-Excel copy from/to disk ----

        private void copyFromDiskForImportVoucher()
        {
            // Needs a root with a positive Prid; the on-disk file name comes from the import
            // service's mapping, and an empty mapping is reported as an error.
            if (_selectedNode == null || _selectedNode.NodeType != FormatNodeType.VoucherTypeRoot) return;

            int reptypeRequested = _selectedNode.Prid;
            if (reptypeRequested <= 0) return;

            string formatFileName = OtherServicesExt.RepID2ImportFormatFileName(reptypeRequested);
            if (string.IsNullOrEmpty(formatFileName))
            {
                PopupService.Instance.ShowError("Copy From Disk", "No on-disk format mapping for this voucher type.");
                return;
            }

            // Step 1 — pick source folder (Cancel aborts silently)
            string folderPath = pickFolder("Specify Location to Copy the Format From");
            // pickFolder returns null on Cancel, which ends the method without a message.
            if (string.IsNullOrWhiteSpace(folderPath)) return;

            string filePath = System.IO.Path.Combine(folderPath, formatFileName);
            if (!System.IO.File.Exists(filePath))
            {
                PopupService.Instance.ShowError("Copy From Disk", $"This path '{folderPath}' does not contain any valid format.");
                return;
            }

            // Step 2 — read + validate .FMT (format name is the second field of line 0)
            List<string> fileLines;
            // Read as Windows-1252, the same code page that copyToDiskForImportVoucher writes
            // with.
            try { fileLines = new List<string>(System.IO.File.ReadAllLines(filePath, System.Text.Encoding.GetEncoding(1252))); }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Copy From Disk", "Could not read file.\n" + ex.Message);
                return;
            }
            if (fileLines.Count < 1)
            {
                PopupService.Instance.ShowError("Copy From Disk", "The file is empty or unreadable.");
                return;
            }

            var hdrLine = fileLines[0] ?? string.Empty;
            // The header line is split on U+00FF and its second field is the format name; with
            // fewer than two fields the name is empty and the file is rejected.
            var hdrFields = hdrLine.Split(new[] { '\u00FF' }, StringSplitOptions.None);
            string formatName = (hdrFields.Length > 1 ? (hdrFields[1] ?? string.Empty) : string.Empty).Trim();
            if (string.IsNullOrWhiteSpace(formatName))
            {
                PopupService.Instance.ShowError("Copy From Disk", "The file does not contain a valid format name.");
                return;
            }

            // Step 3 — overwrite check
            bool existsInDb = svc.ImportVchFromExcelFormatNameExist(reptypeRequested, formatName);
            if (existsInDb)
            {
                // Yes overwrites, No/Cancel aborts silently
                int o2 = PopupService.Instance.ShowMessageWithResultSync(
                    MessageBoxType.Information, "Overwrite Format",
                    $"The format '{formatName}' already exist. Shall I overwrite the existing format ?", "Yes", "No");
                if (o2 != 1) return;
            }

            // Step 4 — persist
            string err;
            // The service receives every line of the file and the name from its header; its error
            // text is shown when present, otherwise a generic message.
            if (!svc.CopyImportVchFromExcelFormatFromDisk(formatName, reptypeRequested, fileLines, out err))
            {
                PopupService.Instance.ShowError("Copy From Disk", string.IsNullOrWhiteSpace(err) ? "Could not copy format from disk." : err);
                return;
            }

            // Step 5 — update the tree live
            if (!existsInDb)
            {
                _selectedNode.Children.Add(new FormatNodeViewModel
                {
                    Name = formatName,
                    NodeType = FormatNodeType.FormatLeaf,
                    Prid = reptypeRequested
                });
                _selectedNode.IsExpanded = true;
            }
            PopupService.Instance.ShowInfo("Done", $"Format '{formatName}' has been copied from disk.");
        }

        private void copyToDiskForImportVoucher()
        {
            if (_selectedNode == null || _selectedNode.NodeType != FormatNodeType.FormatLeaf) return;

            var parent = findParentNode(_selectedNode);
            // Prefers the leaf's Prid and falls back to its parent's; a missing id or a blank name
            // ends silently.
            int reptype = _selectedNode.Prid > 0 ? _selectedNode.Prid : parent?.Prid ?? 0;
            string formatName = _selectedNode.Name;
            if (reptype <= 0 || string.IsNullOrWhiteSpace(formatName)) return;

            string formatFileName = OtherServicesExt.RepID2ImportFormatFileName(reptype);
            if (string.IsNullOrEmpty(formatFileName))
            {
                PopupService.Instance.ShowError("Copy To Disk", "No on-disk format mapping for this voucher type.");
                return;
            }

            // Step 1 — pick destination folder
            string folderPath = pickFolder("Specify Location to Copy the Format");
            if (string.IsNullOrWhiteSpace(folderPath)) return;

            string filePath = System.IO.Path.Combine(folderPath, formatFileName);
            if (System.IO.File.Exists(filePath))
            {
                int o = PopupService.Instance.ShowMessageWithResultSync(
                    MessageBoxType.Information, "Overwrite File",
                    $"Path '{folderPath}' already contains some other format. Shall I overwrite the existing format ?",
                    "Yes", "No");
                if (o != 1) return;
            }

            // Step 2 — build .FMT lines (header + component rows)
            string err;
            // The import service builds the header and component lines; a null or empty list means
            // there is nothing to write, and the service's error text is shown if it has any.
            var lines = svc.CopyImportVchFromExcelFormat2Disk(reptype, formatName, out err);
            if (lines == null || lines.Count == 0)
            {
                PopupService.Instance.ShowError("Copy To Disk", string.IsNullOrWhiteSpace(err) ? "No data to copy for this format." : err);
                return;
            }

            // Written as Windows-1252, so copyFromDiskForImportVoucher reads back the same
            // characters, including the U+00FF field separator.
            try { System.IO.File.WriteAllLines(filePath, lines, System.Text.Encoding.GetEncoding(1252)); }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Copy To Disk", "Could not write file.\n" + ex.Message);
                return;
            }
            PopupService.Instance.ShowInfo("Done", $"Format '{formatName}' has been copied to '{folderPath}'.");
        }

        /// <summary>
        /// Disposes the dialog after use and returns the chosen path, or null when the dialog is
        /// not confirmed with OK.
        /// </summary>
        private static string pickFolder(string description)
        {
            using (var dlg = new System.Windows.Forms.FolderBrowserDialog
            {
                Description = description,
                ShowNewFolderButton = true
            })
            {
                return dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK ? dlg.SelectedPath : null;
            }
        }

        private void delete()
        {
            // Only leaves can be deleted, and only after the user answers Yes.
            if (_selectedNode == null || _selectedNode.NodeType != FormatNodeType.FormatLeaf) return;
            int choice = PopupService.Instance.ShowMessageWithResultSync(
                MessageBoxType.Warning, "Delete Format", "Delete this format ?", "Yes", "No");
            if (choice != 1) return; // 1 = primary (Yes)

            var parent = findParentNode(_selectedNode);
            // The leaf's own Prid is preferred, then its parent's.
            int reptype = _selectedNode.Prid > 0 ? _selectedNode.Prid : (parent?.Prid ?? 0);
            string formatName = _selectedNode.Name;

            // Import and register modes delete from their stores and stop on failure with the tree
            // unchanged. In letters mode, or without an id, nothing is stored, so only the tree
            // changes.
            if (_mode == MODE_IMPORT_VOUCHER && reptype > 0)
            {
                string err;
                if (!svc.DeleteImportVchFromExcelFormat(formatName, reptype, out err))
                {
                    PopupService.Instance.ShowError("Delete failed", string.IsNullOrWhiteSpace(err) ? "Could not delete format." : err);
                    return;
                }
            }
            else if (isRegistersMode && reptype > 0)
            {
                if (!(printRepo?.deleteAllFormatRecords(reptype, formatName) ?? false))
                {
                    PopupService.Instance.ShowError("Delete failed", "Could not delete '" + formatName + "' from the database.");
                    return;
                }
            }

            // The leaf is removed only when its parent is found. The parent collapses once it has
            // no leaves and becomes the selection, which through the setter disables the leaf
            // commands and enables the root ones.
            if (parent != null)
            {
                parent.Children.Remove(_selectedNode);
                if (parent.Children.Count == 0) parent.IsExpanded = false;
                SelectedNode = parent;
            }
        }

        /// <summary>
        /// Maps a report id to its .FMT file name. Both copyFromDisk and copyToDisk use this map,
        /// so each direction uses the same name for an id; for example 226 gives SALEREG.FMT.
        /// </summary>
        private string repID2FormatName(int prid)
        {
            switch (prid)
            {
                case 1:   return "SINVOICE.FMT";
                case 2:   return "PINVOICE.FMT";
                case 9:   return "SRINV.FMT";
                case 10:  return "PRINV.FMT";
                case 6:   return "MIMEMO.FMT";
                case 11:  return "MRMEMO.FMT";
                case 7:   return "PORDER.FMT";
                case 8:   return "SORDER.FMT";
                case 3:   return "RECEIPT.FMT";
                case 12:  return "PAYMENT.FMT";
                case 4:   return "DRNOTE.FMT";
                case 5:   return "CRNOTE.FMT";
                case 13:  return "STMEMO.FMT";
                case 14:  return "SQUOTATION.FMT";
                case 15:  return "PQUOTATION.FMT";
                case 16:  return "PRODUCTION.FMT";
                case 18:  return "UNASSEMBLE.FMT";
                case 17:  return "STKJRNL.FMT";
                case 19:  return "PINDENT.FMT";
                case 150: return "PYMTREM.FMT";
                case 153: return "CNFRMAC.FMT";
                case 151: return "STMTAC.FMT";
                case 152: return "STFRMREM.FMT";
                case 200: return "ACCLABEL.FMT";
                case 201: return "ITMLABEL.FMT";
                case 208: return "CONTACTLABEL.FMT";
                case 205: return "EMPLABEL.FMT";

                case 226: return "SALEREG.FMT";
                case 227: return "PURCREG.FMT";
                case 228: return "SALERETREG.FMT";
                case 229: return "PURCRETREG.FMT";
                case 230: return "SALEORDERREG.FMT";
                case 231: return "PURCORDERREG.FMT";
                case 233: return "MATRCPTREG.FMT";
                case 232: return "MATISSUEREG.FMT";
                case 234: return "STKTFRREG.FMT";
                case 401: return "SQUOTATIONREG.FMT";
                case 402: return "PQUOTATIONREG.FMT";
                case 403: return "PURCINDENTREG.FMT";
                case 235: return "PYMTREG.FMT";
                case 236: return "RCPTREG.FMT";
                case 253: return "JRNLREG.FMT";
                case 254: return "CONTRAREG.FMT";
                case 256: return "CRNOTEREG.FMT";
                case 255: return "DRNOTEREG.FMT";
                case 237: return "PARTYITEMSALEANAL.FMT";
                case 238: return "PARTYITEMPURCANAL.FMT";
                case 301: return "PARTYGROUPITEMSALEANAL.FMT";
                case 302: return "PARTYGROUPITEMPURCANAL.FMT";
                case 303: return "ITEMPARTYSALEANAL.FMT";
                case 304: return "ITEMPARTYPURCANAL.FMT";
                case 305: return "ITEMGROUPPARTYSALEANAL.FMT";
                case 306: return "ITEMGROUPPARTYPURCANAL.FMT";
                case 281: return "VATSale.FMT";
                case 283: return "VATSaleReturn.FMT";
                case 282: return "VATPurch.FMT";
                case 284: return "VATPurchReturn.FMT";

                // ── Import Voucher ──
                case 241: return "IMPORTPURCVCH.FMT";
                case 243: return "IMPORTPRVOUC.FMT";
                case 240: return "IMPORTSALEVCH.FMT";
                case 242: return "IMPORTSRVCH.FMT";
                case 257: return "IMPORTSOVCH.FMT";
                case 258: return "IMPORTPOVCH.FMT";
                case 244: return "IMPORTSTKTFRVCH.FMT";
                case 245: return "IMPORTMATISSVCH.FMT";
                case 246: return "IMPORTMATRCPTVCH.FMT";
                case 247: return "IMPORTPYMTVCH.FMT";
                case 248: return "IMPORTRCPTVCH.FMT";
                case 249: return "IMPORTJRNLTVCH.FMT";
                case 250: return "IMPORTCONTRAVCH.FMT";
                case 251: return "IMPORTDRNOTE.FMT";
                case 252: return "IMPORTCRNOTE.FMT";

                case 300: return "PARAMSTOCK.FMT";

                case 501: return "REPORTSHEADERPRINTCONFIG.FMT";

                case 550: return "COSTCENTREACCOUNT.FMT";

                // ── Payroll ──
                case 602: return "SALARYSLIP.FMT";
                case 601: return "SALARYREG.FMT";
                case 606: return "BONUSREG.FMT";
                case 604: return "LEAVEENCASHMENTREG.FMT";
                case 605: return "OVERTIMEREG.FMT";

                case 701: return "SVOUCHER.FMT";
                case 702: return "PVOUCHER.FMT";
                case 703: return "SRVOUCHER.FMT";
                case 704: return "PRVOUCHER.FMT";
                case 705: return "PYVOUCHER.FMT";
                case 706: return "RVOUCHER.FMT";
                case 707: return "JVOUCHER.FMT";
                case 708: return "CVOUCHER.FMT";
                case 709: return "DNVOUCHER.FMT";
                case 710: return "CNVOUCHER.FMT";
                case 711: return "MIVOUCHER.FMT";
                case 712: return "MRVOUCHER.FMT";
                case 713: return "STVOUCHER.FMT";
                case 714: return "ALLFAVOUCHERS.FMT";

                case 154: return "CNFRMOFTAX.FMT";
                case 155: return "CNFRMOFGST.FMT";

                case 209: return "PARTYDASHBOARD.FMT";
                case 211: return "CONTACTDASHBOARD.FMT";

                case 24:  return "CALLALLOCATION.FMT";
                case 25:  return "CALLREPORT.FMT";
                case 23:  return "CALLRCPT.FMT";

                // Any unlisted id gets a name with the id embedded instead of null, so 999 gives
                // INVALID_REPID_999.FMT and Path.Combine always receives a string.
                default:  return $"INVALID_REPID_{prid}.FMT";
            }
        }

        /// <summary>
        /// Serialize a list of <see cref="PrinterRepsEntity"/> rows into fixed-width
        /// text, one line per row (see <see cref="packFmtLine"/>).
        /// </summary>
        private string buildFmtFileContent(List<PrinterRepsEntity> rows)
        {
            // A null list produces an empty string, which copyToDisk still writes as an empty
            // file.
            var sb = new System.Text.StringBuilder();
            if (rows != null)
            {
                foreach (var r in rows)
                {
                    // AppendLine ends each row with Environment.NewLine, so File.ReadAllLines in
                    // copyFromDisk splits the file back into one line per row.
                    sb.AppendLine(packFmtLine(r));
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Pack a single format row into a fixed-width .FMT line: text fields are
        /// right-padded/truncated, numbers left-padded to 4 digits, flags "Y"/"N".
        /// </summary>
        private string packFmtLine(PrinterRepsEntity r)
        {
            // Fields are joined with no separators, so their order and widths alone define the
            // line. With a script of 255 characters or fewer, each line is 922 characters long; a
            // longer script widens its column to 2048, giving 2715.
            var sb = new System.Text.StringBuilder(4096);

            // Name
            sb.Append(padRight(r.Name, 20));

            // RepSubID
            sb.Append(padLeft(r.RepSubID, 4));

            // ScriptLine (wide column for long lines)
            string script = r.ScriptLine ?? string.Empty;
            // Scripts up to 255 characters are padded to 255. Longer ones get a 2048-character
            // column, and padRight cuts off anything past 2048.
            sb.Append(padRight(script, script.Length > 255 ? 2048 : 255));

            // I1..I10
            for (int i = 1; i <= 10; i++)
            {
                // Each number fills 4 right-aligned characters; a missing property or a null value
                // is written as 0.
                sb.Append(padLeft(getI(r, i), 4));
            }

            // B1..B10
            for (int i = 1; i <= 10; i++)
            {
                // Flags take one character each: Y for true, N for false or missing.
                sb.Append(getB(r, i) ? "Y" : "N");
            }

            // I11..I12
            for (int i = 11; i <= 12; i++)
            {
                sb.Append(padLeft(getI(r, i), 4));
            }

            // I31..I33
            for (int i = 31; i <= 33; i++)
            {
                sb.Append(padLeft(getI(r, i), 4));
            }

            // B36
            sb.Append(getB(r, 36) ? "Y" : "N");

            // I35
            sb.Append(padLeft(getI(r, 35), 4));

            // C1
            sb.Append(padRight(r.C1, 20));

            // C2
            sb.Append(padRight(r.C2, 20));

            // C3
            sb.Append(padRight(r.C3, 255));

            // B41
            sb.Append(getB(r, 41) ? "Y" : "N");

            // B44
            sb.Append(getB(r, 44) ? "Y" : "N");

            // B45
            sb.Append(getB(r, 45) ? "Y" : "N");

            // B57
            sb.Append(getB(r, 57) ? "Y" : "N");

            // I36
            sb.Append(padLeft(getI(r, 36), 4));

            // I37
            sb.Append(padLeft(getI(r, 37), 4));

            // B58
            sb.Append(getB(r, 58) ? "Y" : "N");

            // I34
            sb.Append(padLeft(getI(r, 34), 4));

            // C4
            sb.Append(padRight(r.C4, 255));

            // B60
            sb.Append(getB(r, 60) ? "Y" : "N");

            return sb.ToString();
        }

        /// <summary>
        /// Returns exactly width characters: shorter text is padded with spaces and longer text is
        /// cut to its first width characters, with null treated as empty. For example, Sales at
        /// width 20 becomes Sales plus 15 spaces.
        /// </summary>
        private static string padRight(string s, int width)
        {
            if (s == null) s = string.Empty;
            return s.Length < width ? s.PadRight(width) : s.Substring(0, width);
        }

        private static string padLeft(short? v, int width)
        {
            // A null value prints as 0. Text longer than width keeps its rightmost characters, so
            // 12345 at width 4 becomes 2345, while -1 becomes two spaces followed by -1.
            var s = v.GetValueOrDefault().ToString();
            return s.Length < width ? s.PadLeft(width) : s.Substring(s.Length - width, width);
        }

        private static short? getI(PrinterRepsEntity r, int index)
        {
            var prop = typeof(PrinterRepsEntity).GetProperty("I" + index, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
            return prop?.GetValue(r) as short?;
        }

        private static bool getB(PrinterRepsEntity r, int index)
        {
            // Same reflection lookup for the B properties; a missing property or a value that is
            // not a bool reads as false.
            var prop = typeof(PrinterRepsEntity).GetProperty("B" + index, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
            return (prop?.GetValue(r) as bool?) ?? false;
        }

        private void backCommandExecute(object obj)
        {
            // The command parameter must be a DependencyObject inside the page or window; any
            // other parameter, including null, does nothing.
            if (obj is DependencyObject depObj)
            {
                // Try to get the NavigationService
                System.Windows.Navigation.NavigationService navigationService = System.Windows.Navigation.NavigationService.GetNavigationService(depObj);
                // Inside a navigation host with back history the page goes back; otherwise the
                // containing window, if any, is closed.
                if (navigationService != null && navigationService.CanGoBack)
                {
                    navigationService.GoBack();
                    return;
                }
                var window = Window.GetWindow(depObj);
                window?.Close();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Every caller in this class passes nameof explicitly; CallerMemberName supplies the name
        /// only when a property setter calls this without an argument.
        /// </summary>
        protected void onPropertyChanged([CallerMemberName] string name = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}
