/*
 * Backs two configuration screens with in-memory seed data: one lists document types with their
 * print formats, the other lists caption rows for twenty transaction types.
 * Config_InvoiceDocumentViewModel fills DocumentTypes with DocumentTypeItem nodes holding
 * FormatItem children. It enables its commands by whether SelectedDocumentType or
 * SelectedFormatName is non-empty, and each action reports through a message box.
 * Config_VchMastCaptionsViewModel builds a one-entry top bar and twenty VchMastCaptionItem rows,
 * and UpdateCaptionFromGrid writes grid edits back by row and column position. VchMastCaptionItem
 * allows name edits only while changeCaption is "Y", and both view models raise RequestClose for
 * their host to act on.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.Windows;
using Presentation.Commands;

namespace Presentation.ViewModels
{

    /// <summary>
    /// Screen state for choosing a document type and one of its formats. Two selection strings
    /// drive whether every command except CopyFromDiskCommand is enabled.
    /// </summary>
    public class Config_InvoiceDocumentViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Raised only by BackCommandExecute; whoever hosts this view model subscribes and does the
        /// closing.
        /// </summary>
        public event EventHandler RequestClose;

        /// <summary>
        /// Set independently of selectedFormatName; changing one never clears the other, so both
        /// can hold values at once.
        /// </summary>
        private string selectedDocumentType;
        private string selectedFormatName;

        private TopBarMenuMasterViewModel topMenu;
        public Config_InvoiceDocumentViewModel()
        {
            // Assigned to the field rather than the property, so no PropertyChanged is raised;
            // nothing can be subscribed yet during construction anyway. The BackCommand routes the
            // back arrow to RequestClose.
            topMenu = new TopBarMenuMasterViewModel
            {
                TitleText = "Invoice/Document Configuration",
                UsedForListing = false,
                StarSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                BackCommandSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                SettingSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                BackCommand = new Commands.RelayCommand(BackCommandExecute)
            };




            // Must exist before LoadDocumentTypes runs, because its first step calls Clear on this
            // collection.
            DocumentTypes = new ObservableCollection<DocumentTypeItem>();

            LoadDocumentTypes();
            // Commands are created after the data, so the command properties are null until here;
            // RaiseCanExecuteChanged tolerates that through its null-conditional calls.
            InitializeCommands();

        }
        private void BackCommandExecute(object obj)
        {
            RequestClose?.Invoke(this, EventArgs.Empty);
        }
        /// <summary>
        /// Commands tied to the whole document type test SelectedDocumentType; ModifyNameCommand
        /// and DeleteCommand test SelectedFormatName; CopyFromDiskCommand is given no can-execute
        /// predicate at all.
        /// </summary>
        private void InitializeCommands()
        {
            AddFormatCommand = new RelayCommand(_ => AddFormat(), _ => CanExecuteDocumentAction());
            ModifyNameCommand = new RelayCommand(_ => ModifyName(), _ => CanExecuteFormatAction());
            PageSettingCommand = new RelayCommand(_ => OpenPageSetting(), _ => CanExecuteDocumentAction());
            HeaderCommand = new RelayCommand(_ => OpenHeader(), _ => CanExecuteDocumentAction());
            SubHeader1Command = new RelayCommand(_ => OpenSubHeader1(), _ => CanExecuteDocumentAction());
            SubHeader2Command = new RelayCommand(_ => OpenSubHeader2(), _ => CanExecuteDocumentAction());
            Body1Command = new RelayCommand(_ => OpenBody1(), _ => CanExecuteDocumentAction());
            Body2Command = new RelayCommand(_ => OpenBody2(), _ => CanExecuteDocumentAction());
            FooterCommand = new RelayCommand(_ => OpenFooter(), _ => CanExecuteDocumentAction());
            PreviewCommand = new RelayCommand(_ => Preview(), _ => CanExecuteDocumentAction());
            CopyFromDiskCommand = new RelayCommand(_ => CopyFromDisk());
            CopyToDiskCommand = new RelayCommand(_ => CopyToDisk(), _ => CanExecuteDocumentAction());
            DeleteCommand = new RelayCommand(_ => DeleteFormat(), _ => CanExecuteFormatAction());
        }

        /// <summary>
        /// Both null and "" count as no selection, so clearing a selection either way disables the
        /// matching commands.
        /// </summary>
        private bool CanExecuteDocumentAction() => !string.IsNullOrEmpty(SelectedDocumentType);
        private bool CanExecuteFormatAction() => !string.IsNullOrEmpty(SelectedFormatName);
        public TopBarMenuMasterViewModel TopMenu
        {
            get => topMenu;
            set => SetProperty(ref topMenu, value);
        }

        public string SelectedDocumentType
        {
            get => selectedDocumentType;
            set
            {
                // SetProperty returns false when the new string equals the old one, so
                // re-selecting the same type skips the requery.
                if (SetProperty(ref selectedDocumentType, value))
                {
                    RaiseCanExecuteChanged();
                }
            }
        }

        public string SelectedFormatName
        {
            get => selectedFormatName;
            set
            {
                // Same pattern as SelectedDocumentType: only a real change triggers the command
                // requery.
                if (SetProperty(ref selectedFormatName, value))
                {
                    RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Calls RaiseCanExecuteChanged on every command that has a predicate, all twelve of them;
        /// CopyFromDiskCommand is left out because it has none. A new command with a predicate has
        /// to be added here, or it is not told that a selection changed.
        /// </summary>
        private void RaiseCanExecuteChanged()
        {
            (AddFormatCommand as RelayCommand)?.RaiseCanExecuteChanged();
            (ModifyNameCommand as RelayCommand)?.RaiseCanExecuteChanged();
            (PageSettingCommand as RelayCommand)?.RaiseCanExecuteChanged();
            (HeaderCommand as RelayCommand)?.RaiseCanExecuteChanged();
            (SubHeader1Command as RelayCommand)?.RaiseCanExecuteChanged();
            (SubHeader2Command as RelayCommand)?.RaiseCanExecuteChanged();
            (Body1Command as RelayCommand)?.RaiseCanExecuteChanged();
            (Body2Command as RelayCommand)?.RaiseCanExecuteChanged();
            (FooterCommand as RelayCommand)?.RaiseCanExecuteChanged();
            (PreviewCommand as RelayCommand)?.RaiseCanExecuteChanged();
            (CopyToDiskCommand as RelayCommand)?.RaiseCanExecuteChanged();
            (DeleteCommand as RelayCommand)?.RaiseCanExecuteChanged();
        }
        /// <summary>
        /// Auto-property with a public setter, so replacing the whole collection raises no
        /// PropertyChanged; the constructor fills the existing instance instead.
        /// </summary>
        public ObservableCollection<DocumentTypeItem> DocumentTypes { get; set; }

        public ICommand AddFormatCommand { get; private set; }
        public ICommand ModifyNameCommand { get; private set; }
        public ICommand PageSettingCommand { get; private set; }
        public ICommand HeaderCommand { get; private set; }
        public ICommand SubHeader1Command { get; private set; }
        public ICommand SubHeader2Command { get; private set; }
        public ICommand Body1Command { get; private set; }
        public ICommand Body2Command { get; private set; }
        public ICommand FooterCommand { get; private set; }
        public ICommand PreviewCommand { get; private set; }
        public ICommand CopyFromDiskCommand { get; private set; }
        public ICommand CopyToDiskCommand { get; private set; }
        public ICommand DeleteCommand { get; private set; }

        
        /// <summary>
        /// Seeds seventeen document types. Only "Sales Invoice" gets formats (four of them); every
        /// other type starts with an empty Formats collection. Clear comes first so a second call
        /// does not duplicate the list.
        /// </summary>
        private void LoadDocumentTypes()
        {
            DocumentTypes.Clear();
            var salesInvoice = new DocumentTypeItem { Name = "Sales Invoice" };
            salesInvoice.Formats.Add(new FormatItem { Name = "A5 (Half Page)" });
            salesInvoice.Formats.Add(new FormatItem { Name = "Slip 3 inch (GST)" });
            salesInvoice.Formats.Add(new FormatItem { Name = "Slip 4 inch (GST)" });
            salesInvoice.Formats.Add(new FormatItem { Name = "SMS" });

            DocumentTypes.Add(salesInvoice);
            DocumentTypes.Add(new DocumentTypeItem { Name = "Purchase Invoice" });
            DocumentTypes.Add(new DocumentTypeItem { Name = "Payment Advice" });
            DocumentTypes.Add(new DocumentTypeItem { Name = "Receipt" });
            DocumentTypes.Add(new DocumentTypeItem { Name = "Debit Note" });
            DocumentTypes.Add(new DocumentTypeItem { Name = "Credit Note" });
            DocumentTypes.Add(new DocumentTypeItem { Name = "Sales Return Invoice" });
            DocumentTypes.Add(new DocumentTypeItem { Name = "Purc. Return Invoice" });
            DocumentTypes.Add(new DocumentTypeItem { Name = "Purchase Indent" });
            DocumentTypes.Add(new DocumentTypeItem { Name = "Sales Quotation" });
            DocumentTypes.Add(new DocumentTypeItem { Name = "Purchase Quotation" });
            DocumentTypes.Add(new DocumentTypeItem { Name = "Sales Order" });
            DocumentTypes.Add(new DocumentTypeItem { Name = "Purchase Order" });
            DocumentTypes.Add(new DocumentTypeItem { Name = "Delivery Note" });
            DocumentTypes.Add(new DocumentTypeItem { Name = "Goods Receipt Note" });
            DocumentTypes.Add(new DocumentTypeItem { Name = "Stock Transfer Memo" });
            DocumentTypes.Add(new DocumentTypeItem { Name = "Production Memo" });
        }

        /// <summary>
        /// The guard repeats the command's can-execute test because the method is public and can be
        /// called directly. With "Sales Invoice" selected, the message reads "Add Format for: Sales
        /// Invoice".
        /// </summary>
        public void AddFormat()
        {
            if (string.IsNullOrEmpty(SelectedDocumentType))
            {
                MessageBox.Show("Please select a document type first.", "Add Format", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            MessageBox.Show($"Add Format for: {SelectedDocumentType}", "Add Format", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Keyed on SelectedFormatName, not the document type, so it works even when no document
        /// type is selected.
        /// </summary>
        public void ModifyName()
        {
            if (string.IsNullOrEmpty(SelectedFormatName))
            {
                MessageBox.Show("Please select a format to modify.", "Modify Name", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            MessageBox.Show($"Modify Name: {SelectedFormatName}", "Modify Name", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// This method and the section methods after it (header, two sub headers, two bodies,
        /// footer, preview) share one shape. They warn when no document type is selected; otherwise
        /// they show an information box naming the section and the selected type.
        /// </summary>
        public void OpenPageSetting()
        {
            if (string.IsNullOrEmpty(SelectedDocumentType))
            {
                MessageBox.Show("Please select a document type first.", "Page Setting", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            MessageBox.Show($"Page Setting for: {SelectedDocumentType}", "Page Setting", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public void OpenHeader()
        {
            if (string.IsNullOrEmpty(SelectedDocumentType))
            {
                MessageBox.Show("Please select a document type first.", "Header", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            MessageBox.Show($"Header for: {SelectedDocumentType}", "Header", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public void OpenSubHeader1()
        {
            if (string.IsNullOrEmpty(SelectedDocumentType))
            {
                MessageBox.Show("Please select a document type first.", "Sub Header 1", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            MessageBox.Show($"Sub Header 1 for: {SelectedDocumentType}", "Sub Header 1", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public void OpenSubHeader2()
        {
            if (string.IsNullOrEmpty(SelectedDocumentType))
            {
                MessageBox.Show("Please select a document type first.", "Sub Header 2", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            MessageBox.Show($"Sub Header 2 for: {SelectedDocumentType}", "Sub Header 2", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public void OpenBody1()
        {
            if (string.IsNullOrEmpty(SelectedDocumentType))
            {
                MessageBox.Show("Please select a document type first.", "Body 1", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            MessageBox.Show($"Body 1 for: {SelectedDocumentType}", "Body 1", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public void OpenBody2()
        {
            if (string.IsNullOrEmpty(SelectedDocumentType))
            {
                MessageBox.Show("Please select a document type first.", "Body 2", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            MessageBox.Show($"Body 2 for: {SelectedDocumentType}", "Body 2", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Same guard and message pattern as the other section methods, with "Footer" as both
        /// caption and prefix.
        /// </summary>
        public void OpenFooter()
        {
            if (string.IsNullOrEmpty(SelectedDocumentType))
            {
                MessageBox.Show("Please select a document type first.", "Footer", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            MessageBox.Show($"Footer for: {SelectedDocumentType}", "Footer", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public void Preview()
        {
            if (string.IsNullOrEmpty(SelectedDocumentType))
            {
                MessageBox.Show("Please select a document type first.", "Preview", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            MessageBox.Show($"Preview for: {SelectedDocumentType}", "Preview", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// No selection check, matching the command that has no can-execute predicate.
        /// </summary>
        public void CopyFromDisk()
        {
            MessageBox.Show("Copy From Disk", "Copy From Disk", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Guards on the document type, not on a format, like the section methods.
        /// </summary>
        public void CopyToDisk()
        {
            if (string.IsNullOrEmpty(SelectedDocumentType))
            {
                MessageBox.Show("Please select a document type first.", "Copy To Disk", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            MessageBox.Show($"Copy To Disk: {SelectedDocumentType}", "Copy To Disk", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Two steps: a warning when no format is selected, otherwise a Yes/No question. Only Yes
        /// leads to the final message, and neither branch touches any Formats collection.
        /// </summary>
        public void DeleteFormat()
        {
            if (string.IsNullOrEmpty(SelectedFormatName))
            {
                MessageBox.Show("Please select a format to delete.", "Delete", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // The returned MessageBoxResult is the user's answer; closing the box without choosing
            // Yes leaves nothing further done.
            var result = MessageBox.Show($"Are you sure you want to delete the format '{SelectedFormatName}'?", "Confirm Delete", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                MessageBox.Show($"Delete Format: {SelectedFormatName}", "Delete", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// object.Equals handles null on either side, so null to null counts as no change. The
        /// method returns true only after storing the value and raising PropertyChanged, which is
        /// what callers test before requerying commands.
        /// </summary>
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (Equals(storage, value)) return false;

            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }

    /// <summary>
    /// Tree node for one document type. Name and IsExpanded raise PropertyChanged only when the
    /// value really changes.
    /// </summary>
    public class DocumentTypeItem : INotifyPropertyChanged
    {
        private string name;
        private bool isExpanded;

        public string Name
        {
            get => name;
            set
            {
                // String inequality compares contents, so assigning an equal string raises
                // nothing.
                if (name != value)
                {
                    name = value;
                    OnPropertyChanged(nameof(Name));
                }
            }
        }

        public bool IsExpanded
        {
            get => isExpanded;
            set
            {
                // Lets the view expand or collapse the node through binding; nothing in this view
                // model sets it.
                if (isExpanded != value)
                {
                    isExpanded = value;
                    OnPropertyChanged(nameof(IsExpanded));
                }
            }
        }

        /// <summary>
        /// Created in the constructor, so it is never null unless a caller assigns null through the
        /// public setter.
        /// </summary>
        public ObservableCollection<FormatItem> Formats { get; set; }

        public DocumentTypeItem()
        {
            Formats = new ObservableCollection<FormatItem>();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }

    /// <summary>
    /// Leaf entry under a DocumentTypeItem. Only its Name is bindable, and it notifies only on an
    /// actual change.
    /// </summary>
    public class FormatItem : INotifyPropertyChanged
    {
        private string name;

        public string Name
        {
            get => name;
            set
            {
                if (name != value)
                {
                    name = value;
                    OnPropertyChanged(nameof(Name));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }


    /// <summary>
    /// ViewModel for Voucher Master Captions Configuration
    /// Provides bindable properties for all 20 transaction types
    /// </summary>
    // ViewModel
    public class Config_VchMastCaptionsViewModel : ViewModelBase
    {
        /// <summary>
        /// Set from the constructor through the field, so that first value raises no notification;
        /// later sets go through the inherited SetProperty.
        /// </summary>
        public bool IsPopupMode
        {
            get => _isPopupMode;
            set => SetProperty(ref _isPopupMode, value);
        }

        private bool _isPopupMode;
        private string _titleText;

        /// <summary>
        /// A collection holding exactly one top bar entry; configureForPopupMode reaches it through
        /// index 0.
        /// </summary>
        public new System.Collections.ObjectModel.ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        public event EventHandler RequestClose;

        public new string titleText
        {
            get => _titleText;
            set => SetProperty(ref _titleText, value);
        }

        private System.Collections.ObjectModel.ObservableCollection<VchMastCaptionItem> _captionItems;
        /// <summary>
        /// Replaced wholesale by loadCaptionItems rather than cleared, so anything holding the old
        /// collection keeps the old rows.
        /// </summary>
        public new System.Collections.ObjectModel.ObservableCollection<VchMastCaptionItem> captionItems
        {
            get => _captionItems;
            set => SetProperty(ref _captionItems, value);
        }

        /// <summary>
        /// Get-only and assigned once in the constructor.
        /// </summary>
        public new System.Windows.Input.ICommand SaveCommand { get; }
        public new System.Windows.Input.ICommand LoadDefaultConfigCommand { get; }

        /// <summary>
        /// Order matters. The commands and TopMenu must exist before configureForPopupMode edits
        /// TopMenu[0], and the rows load last. Outside popup mode, no command is attached to the
        /// top bar here.
        /// </summary>
        public Config_VchMastCaptionsViewModel(bool isPopupMode = false)
        {
            _isPopupMode = isPopupMode;
            titleText = "Voucher Master Captions";
            SaveCommand = new Commands.RelayCommand(parameter => save());
            LoadDefaultConfigCommand = new Commands.RelayCommand(parameter => loadDefaultConfig());

            // Initialize TopBarMenu
            TopMenu = new System.Collections.ObjectModel.ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Voucher Master Captions",
                    UsedForListing = false,
                    StarSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png")
                }
            };


            if (isPopupMode)
            {
                configureForPopupMode();
            }

            loadCaptionItems();
        }
        /// <summary>
        /// Turns the bar into a popup header. The back and star icons are removed and the settings
        /// icon becomes an "x". The settings toggle is rerouted to raise RequestClose, so in popup
        /// mode that button closes the view.
        /// </summary>
        private void configureForPopupMode()
        {
            TopMenu[0].BackCommandSource = null;
            TopMenu[0].StarSource = null;
            TopMenu[0].SettingSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/x.png");
            TopMenu[0].ToggleSettingsCommand = new Commands.RelayCommand(_ => onBackClicked());
        }

        private void onBackClicked()
        {
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Builds twenty rows with sNo 1 to 20 in display order. Every row starts with
        /// changeCaption "N", with fullName equal to transactionDefaultName and shortName equal to
        /// defaultShortName. So no row accepts name edits until its flag is set to "Y".
        /// </summary>
        private void loadCaptionItems()
        {
            captionItems = new System.Collections.ObjectModel.ObservableCollection<VchMastCaptionItem>
            {
                new VchMastCaptionItem { sNo = 1, transactionDefaultName = "Sales", changeCaption = "N", fullName = "Sales", shortName = "Sale", defaultShortName = "Sale" },
                new VchMastCaptionItem { sNo = 2, transactionDefaultName = "Purchase", changeCaption = "N", fullName = "Purchase", shortName = "Purc", defaultShortName = "Purc" },
                new VchMastCaptionItem { sNo = 3, transactionDefaultName = "Payment", changeCaption = "N", fullName = "Payment", shortName = "Pymt", defaultShortName = "Pymt" },
                new VchMastCaptionItem { sNo = 4, transactionDefaultName = "Receipt", changeCaption = "N", fullName = "Receipt", shortName = "Rcpt", defaultShortName = "Rcpt" },
                new VchMastCaptionItem { sNo = 5, transactionDefaultName = "Dr. Note (w/o Items)", changeCaption = "N", fullName = "Dr. Note (w/o Items)", shortName = "DrNt", defaultShortName = "DrNt" },
                new VchMastCaptionItem { sNo = 6, transactionDefaultName = "Cr. Note (w/o Items)", changeCaption = "N", fullName = "Cr. Note (w/o Items)", shortName = "CrNt", defaultShortName = "CrNt" },
                new VchMastCaptionItem { sNo = 7, transactionDefaultName = "Sales Return (Cr. Note)", changeCaption = "N", fullName = "Sales Return (Cr. Note)", shortName = "SlRt", defaultShortName = "SlRt" },
                new VchMastCaptionItem { sNo = 8, transactionDefaultName = "Purchase Return (Dr. Note)", changeCaption = "N", fullName = "Purchase Return (Dr. Note)", shortName = "PrRt", defaultShortName = "PrRt" },
                new VchMastCaptionItem { sNo = 9, transactionDefaultName = "Journal", changeCaption = "N", fullName = "Journal", shortName = "Jrnl", defaultShortName = "Jrnl" },
                new VchMastCaptionItem { sNo = 10, transactionDefaultName = "Contra", changeCaption = "N", fullName = "Contra", shortName = "Cntr", defaultShortName = "Cntr" },
                new VchMastCaptionItem { sNo = 11, transactionDefaultName = "Production", changeCaption = "N", fullName = "Production", shortName = "Prod", defaultShortName = "Prod" },
                new VchMastCaptionItem { sNo = 12, transactionDefaultName = "Unassemble", changeCaption = "N", fullName = "Unassemble", shortName = "UnAs", defaultShortName = "UnAs" },
                new VchMastCaptionItem { sNo = 13, transactionDefaultName = "Stock Journal", changeCaption = "N", fullName = "Stock Journal", shortName = "SJrl", defaultShortName = "SJrl" },
                new VchMastCaptionItem { sNo = 14, transactionDefaultName = "Sales Quotation", changeCaption = "N", fullName = "Sales Quotation", shortName = "SlQt", defaultShortName = "SlQt" },
                new VchMastCaptionItem { sNo = 15, transactionDefaultName = "Purchase Quotation", changeCaption = "N", fullName = "Purchase Quotation", shortName = "PrQt", defaultShortName = "PrQt" },
                new VchMastCaptionItem { sNo = 16, transactionDefaultName = "Sales Order", changeCaption = "N", fullName = "Sales Order", shortName = "SlOd", defaultShortName = "SlOd" },
                new VchMastCaptionItem { sNo = 17, transactionDefaultName = "Purchase Order", changeCaption = "N", fullName = "Purchase Order", shortName = "PuOd", defaultShortName = "PuOd" },
                new VchMastCaptionItem { sNo = 18, transactionDefaultName = "Mat. Issued to Party", changeCaption = "N", fullName = "Mat. Issued to Party", shortName = "MtIs", defaultShortName = "MtIs" },
                new VchMastCaptionItem { sNo = 19, transactionDefaultName = "Mat. Rcvd. from Party", changeCaption = "N", fullName = "Mat. Rcvd. from Party", shortName = "MtRc", defaultShortName = "MtRc" },
                new VchMastCaptionItem { sNo = 20, transactionDefaultName = "Stock Transfer", changeCaption = "N", fullName = "Stock Transfer", shortName = "StTf", defaultShortName = "StTf" }
            };
        }

        private void save()
        { }

        /// <summary>
        /// Restoring defaults rebuilds the list from the seed values. This discards every edit,
        /// including changed flags, and hands the view a new collection.
        /// </summary>
        private void loadDefaultConfig()
        {
            loadCaptionItems();
        }

        /// <summary>
        /// row is a position in captionItems, not an sNo; after loading, row 0 is sNo 1.
        /// Out-of-range rows and columns other than 2, 3 and 4 are ignored silently. For example,
        /// (0, 3, "Sales A/c") does nothing while row 0 is "N"; after (0, 2, "y") it sets fullName.
        /// </summary>
        public void UpdateCaptionFromGrid(int row, int col, string value)
        {
            if (row < 0 || row >= captionItems.Count) return;

            var item = captionItems[row];
            switch (col)
            {
                case 2:  // Change Caption column ( maps to CHANGE_CAPTION )
                    // The null-conditional passes null through, and the setter ignores null. The
                    // uppercasing here is repeated by the setter, which reads only the first
                    // character.
                    item.changeCaption = value?.ToUpper();
                    break;
                case 3:  // Full Name column (maps to FULL_NAME )
                    // Checked at the moment of the edit, so changing the flag back to "N" later
                    // keeps whatever names were already written.
                    if (item.isEditable)
                        item.fullName = value;
                    break;
                case 4:  // Short Name column (maps to SHORT_NAME  )
                    if (item.isEditable)
                        item.shortName = value;
                    break;
            }
        }

    }//classs

    // Item class
    public class VchMastCaptionItem : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields; _changeCaption starts at "N", so a row built without setting the flag is
        /// read-only for names.
        /// </summary>
        private int _sNo;
        private string _transactionDefaultName;
        private string _defaultShortName;
        private string _changeCaption = "N";
        private string _fullName;
        private string _shortName;

        public int sNo
        {
            get => _sNo;
            // These setters raise PropertyChanged on every assignment, even when the value is
            // unchanged.
            set { _sNo = value; OnPropertyChanged("sNo"); }
        }

        public string transactionDefaultName
        {
            get => _transactionDefaultName;
            set { _transactionDefaultName = value; OnPropertyChanged("transactionDefaultName"); }
        }

        /// <summary>
        /// Stored separately from shortName, so edits to shortName leave this seeded value as it
        /// was.
        /// </summary>
        public string defaultShortName
        {
            get => _defaultShortName;
            set
            {
                _defaultShortName = value;
                OnPropertyChanged("defaultShortName");
            }
        }

        /// <summary>
        /// Only the first character counts, in either case: "yes" stores "Y" and "no" stores "N".
        /// "x", "" and null leave the stored value unchanged, yet both notifications still fire so
        /// a bound cell re-reads and shows the kept value. isEditable is notified too because it is
        /// derived from this field.
        /// </summary>
        public string changeCaption
        {
            get => _changeCaption;
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    char firstChar = char.ToUpper(value[0]);
                    if (firstChar == 'Y' || firstChar == 'N')
                    {
                        _changeCaption = firstChar.ToString();
                    }
                }
                OnPropertyChanged("changeCaption");
                OnPropertyChanged("isEditable");
            }
        }

        public string fullName
        {
            get => _fullName;
            set
            {
                _fullName = value;
                OnPropertyChanged("fullName");
            }
        }

        public string shortName
        {
            get => _shortName;
            set { _shortName = value; OnPropertyChanged("shortName"); }
        }

        /// <summary>
        /// Computed on each read with no backing field; its change notification comes from the
        /// changeCaption setter.
        /// </summary>
        public bool isEditable => _changeCaption == "Y";

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
