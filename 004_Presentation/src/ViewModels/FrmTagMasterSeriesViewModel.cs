/*
 * Edits a list of named rows that tag masters of one category: account category, item category or
 * master series group. CategoryType selects the category, which also sets the title and the master
 * group that names are looked up in. The constructor builds 10 blank rows, or 100 for the series
 * group. populateFromAccCatCol and getAccCatCol convert between the rows and a semicolon-joined
 * name string, and resolveCodesFromNames fills in codes through MasterService. OkCommand first
 * runs SyncGridAction, then rejects gaps, duplicate names and unknown names in that order, storing
 * each resolved code before raising RequestClose with IsSaved true.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Runtime.CompilerServices;
using System.Linq;
using Controller.Helpers;
using Controller.Services;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Result passed with RequestClose: the selected code and name, plus whether OK completed. Back
    /// sends null, an empty name and false.
    /// </summary>
    public class TagMasterSeriesResultEventArgs : EventArgs
    {
        public int? TagSeriesCode { get; }
        public string TagSeriesName { get; }
        public bool IsSaved { get; }

        public TagMasterSeriesResultEventArgs(int? tagSeriesCode, string tagSeriesName, bool isSaved)
        {
            TagSeriesCode = tagSeriesCode;
            TagSeriesName = tagSeriesName;
            IsSaved = isSaved;
        }
    }

    /// <summary>
    /// ViewModel for Tag Master Series form.
    /// </summary>
    public class FrmTagMasterSeriesViewModel : INotifyPropertyChanged
    {
        // ---------------------------------------------------------------------
        // CLASS FOR SERIES ITEM
        // ---------------------------------------------------------------------
        public class SeriesItem : INotifyPropertyChanged
        {
            private int code;
            private string name;

            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// One-based row number, set once when the rows are built. It raises no change
            /// notification, and it is the number validation messages quote.
            /// </summary>
            public int SrNo { get; set; }

            public int Code
            {
                get => code;
                set
                {
                    code = value;
                    onPropertyChanged(nameof(Code));
                }
            }

            public string Name
            {
                get => name;
                set
                {
                    name = value;
                    onPropertyChanged(nameof(Name));
                }
            }

            protected void onPropertyChanged([CallerMemberName] string propertyName = null)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        // ---------------------------------------------------------------------
        // FIELDS & PROPERTIES
        // ---------------------------------------------------------------------
        private ObservableCollection<SeriesItem> seriesItems;
        /// <summary>
        /// Controls the row count (only at construction), the title, the lookup group and the
        /// wording of messages.
        /// </summary>
        private int categoryType;
        private string titleText;
        private int? _originalCM1;
        private int? _selectedTagSeriesCode;
        private string _selectedTagSeriesName;

        /// <summary>
        /// Any categoryType other than these three is treated like MASTER_SERIES_GROUP by the
        /// title, the lookup group and the messages, yet it still gets 10 rows.
        /// </summary>
        public const int ACCOUNT_CATEGORY = 1;
        public const int ITEM_CATEGORY = 2;
        public const int MASTER_SERIES_GROUP = 3;

        public ObservableCollection<SeriesItem> SeriesItems
        {
            get => seriesItems;
            set { seriesItems = value; onPropertyChanged(nameof(SeriesItems)); }
        }

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        /// <summary>
        /// Changing this after construction retitles the form, including the top bar, but does not
        /// resize or clear the rows.
        /// </summary>
        public int CategoryType
        {
            get => categoryType;
            set
            {
                categoryType = value;
                onPropertyChanged(nameof(CategoryType));
                updateTitle();
            }
        }

        public string TitleText
        {
            get => titleText;
            set { titleText = value; onPropertyChanged(nameof(TitleText)); }
        }

        public int? OriginalCM1
        {
            get => _originalCM1;
            set { _originalCM1 = value; }
        }

        public int? SelectedTagSeriesCode
        {
            get => _selectedTagSeriesCode;
            set { _selectedTagSeriesCode = value; onPropertyChanged(nameof(SelectedTagSeriesCode)); }
        }

        public string SelectedTagSeriesName
        {
            get => _selectedTagSeriesName;
            set { _selectedTagSeriesName = value; onPropertyChanged(nameof(SelectedTagSeriesName)); }
        }

        // Properties to support popup binding/result
        public int? TagSeriesCode
        {
            // Alias of SelectedTagSeriesCode, so setting either one raises the
            // SelectedTagSeriesCode notification. TagSeriesName below works the same way for the
            // name.
            get => SelectedTagSeriesCode;
            set => SelectedTagSeriesCode = value;
        }

        public string TagSeriesName
        {
            get => SelectedTagSeriesName;
            set => SelectedTagSeriesName = value;
        }

        // Sync action for grid binding
        public Action SyncGridAction { get; set; }

        /// <summary>
        /// Raised by OK once all checks pass, and by Back. The args carry the selected code and
        /// name, while the row data stays in SeriesItems.
        /// </summary>
        public event EventHandler<TagMasterSeriesResultEventArgs> RequestClose;
        public event PropertyChangedEventHandler PropertyChanged;

        // ---------------------------------------------------------------------
        // COMMANDS
        // ---------------------------------------------------------------------
        public ICommand OkCommand { get; set; }

        // ---------------------------------------------------------------------
        // CONSTRUCTORS
        // ---------------------------------------------------------------------
        public FrmTagMasterSeriesViewModel() : this(ACCOUNT_CATEGORY)
        {
        }

        /// <summary>
        /// Sets the field directly instead of CategoryType, then calls updateTitle itself. At that
        /// point TopMenu is still null, so only TitleText is set, and the top bar then copies it.
        /// </summary>
        public FrmTagMasterSeriesViewModel(int categoryType)
        {
            this.categoryType = categoryType;
            seriesItems = new ObservableCollection<SeriesItem>();

            // MASTER_SERIES_GROUP gives rows numbered 1 to 100; every other value gives 1 to 10.
            int rows = (categoryType == MASTER_SERIES_GROUP) ? 100 : 10;
            for (int i = 0; i < rows; i++)
            {
                seriesItems.Add(new SeriesItem { SrNo = i + 1, Code = 0, Name = string.Empty });
            }

            OkCommand = new RelayCommand(executeOk);

            updateTitle();

            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = titleText,
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(executeBack)
                }
            };
        }

        private void updateTitle()
        {
            TitleText = categoryType == ACCOUNT_CATEGORY ? "Tag Account Category" :
                        (categoryType == ITEM_CATEGORY ? "Tag Item Category" : "Tag Master Series Group");

            if (TopMenu != null && TopMenu.Count > 0)
                TopMenu[0].TitleText = TitleText;
        }

        // ---------------------------------------------------------------------
        // PUBLIC METHODS
        // ---------------------------------------------------------------------
        public void updateSeriesItem(int row, int code, string name)
        {
            // The row index is zero-based, unlike SrNo, and an index outside the list is ignored
            // without error.
            if (row >= 0 && row < seriesItems.Count)
            {
                seriesItems[row].Code = code;
                seriesItems[row].Name = name;
            }
        }

        /// <summary>
        /// For each non-blank row, looks up the trimmed name in the category's master group and
        /// stores the result as the code. A result of 0 also clears the name, so that row becomes
        /// blank. Blank rows keep whatever code they already had.
        /// </summary>
        public void resolveCodesFromNames()
        {
            var masterService = new MasterService();
            for (int i = 0; i < seriesItems.Count; i++)
            {
                if (!string.IsNullOrWhiteSpace(seriesItems[i].Name))
                {
                    short cmGroup = categoryType == ACCOUNT_CATEGORY ? (short)70 :
                                    (categoryType == ITEM_CATEGORY ? (short)69 : (short)26);

                    var cm = masterService.getMasterCode(seriesItems[i].Name.Trim(), (int)cmGroup);

                    seriesItems[i].Code = cm;
                    if (cm == 0) seriesItems[i].Name = "";
                }
            }
        }

        /// <summary>
        /// Every row is cleared first, so null or blank data leaves all rows empty. Names then fill
        /// rows from the top with codes left at 0. For example, "A;;B ;" puts "A" in row 1 and "B"
        /// in row 2, and parts beyond the row count are dropped.
        /// </summary>
        public void populateFromAccCatCol(string data)
        {
            foreach (var item in seriesItems)
            {
                item.Name = "";
                item.Code = 0;
            }

            if (string.IsNullOrWhiteSpace(data)) return;

            // RemoveEmptyEntries drops only zero-length parts. A part made of spaces survives the
            // split and becomes an empty name after Trim, taking up its row.
            string[] parts = data.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < parts.Length && i < seriesItems.Count; i++)
            {
                seriesItems[i].Name = parts[i].Trim();
                seriesItems[i].Code = 0;
            }
        }

        /// <summary>
        /// Inverse of populateFromAccCatCol for the filled rows: names are trimmed and blanks
        /// skipped. Rows "A", "", "B" give "A;B", and an all-blank grid gives an empty string.
        /// </summary>
        public string getAccCatCol()
        {
            List<string> names = new List<string>();
            for (int i = 0; i < seriesItems.Count; i++)
            {
                if (!string.IsNullOrWhiteSpace(seriesItems[i].Name))
                {
                    names.Add(seriesItems[i].Name.Trim());
                }
            }
            return string.Join(";", names);
        }

        // ---------------------------------------------------------------------
        // COMMAND HANDLERS
        // ---------------------------------------------------------------------
        private void executeOk(object obj)
        {
            // Sync data from grid before validation
            SyncGridAction?.Invoke();

            // ---------------------------------------------------------
            // 1. STRICT TOP-DOWN VALIDATION & RESOLUTION
            // ---------------------------------------------------------
            short cmGroup = (categoryType == ACCOUNT_CATEGORY) ? (short)70 :
                            ((categoryType == ITEM_CATEGORY) ? (short)69 : (short)26);

            // Used only in the duplicate message.
            string labelName = (categoryType == ACCOUNT_CATEGORY) ? "Account Category" :
                               ((categoryType == ITEM_CATEGORY) ? "Item Category" : "Master Series");

            bool hasData = false;

            // Scans upward from the last row, so trailing blanks are allowed. Once a filled row
            // has been seen, any blank above it is reported and OK stops. For example, rows 1
            // blank, 2 "A", 3 blank, 4 "B" report row 3, the first gap met going upward.
            for (int i = seriesItems.Count - 1; i >= 0; i--)
            {
                bool isBlank = string.IsNullOrWhiteSpace(seriesItems[i].Name);

                if (!isBlank)
                {
                    hasData = true;
                }
                else
                {
                    if (hasData && isBlank)
                    {
                        PopupService.Instance.ShowWarning("Validation", $"Row No. - {seriesItems[i].SrNo} is blank.");
                        return;
                    }
                }
            }

            // Compares every pair of filled rows by trimmed, case-insensitive name. The first pair
            // in row order stops OK with both serial numbers, for example "Cash" at row 2 and "
            // cash" at row 5.
            for (int i = 0; i < seriesItems.Count; i++)
            {
                if (!string.IsNullOrWhiteSpace(seriesItems[i].Name))
                {
                    for (int j = i + 1; j < seriesItems.Count; j++)
                    {
                        if (!string.IsNullOrWhiteSpace(seriesItems[j].Name) &&
                            seriesItems[i].Name.Trim().Equals(seriesItems[j].Name.Trim(), StringComparison.OrdinalIgnoreCase))
                        {
                            PopupService.Instance.ShowWarning("Validation", $"Duplicate {labelName} Entry at S.N. {seriesItems[i].SrNo} & {seriesItems[j].SrNo} (Master - {seriesItems[i].Name})");
                            return;
                        }
                    }
                }
            }

            // Cache codes to model
            for (int i = 0; i < seriesItems.Count; i++)
            {
                if (!string.IsNullOrWhiteSpace(seriesItems[i].Name))
                {
                    // Names are resolved only after the gap and duplicate checks pass. The first
                    // unknown name stops OK, but codes already written to earlier rows during this
                    // pass stay set.
                    long cm = MasterHelper.masterName2CodeIfExist(seriesItems[i].Name, cmGroup);
                    if (cm == 0)
                    {
                        string errorMsg = (categoryType == ACCOUNT_CATEGORY) ? $"Invalid Account Category (S.No. - {seriesItems[i].SrNo})" :
                                          ((categoryType == ITEM_CATEGORY) ? $"Invalid Item Category (S.No. - {seriesItems[i].SrNo})" : $"Invalid Master Series Group Name (S.No. - {seriesItems[i].SrNo})");

                        PopupService.Instance.ShowWarning("Validation", errorMsg);
                        return;
                    }
                    seriesItems[i].Code = (int)cm;
                }
            }

            // IsSaved true marks a completed OK. The selected code and name are passed as they
            // stand and are not derived from the rows.
            RequestClose?.Invoke(this, new TagMasterSeriesResultEventArgs(_selectedTagSeriesCode, _selectedTagSeriesName, true));
        }

        private void executeBack(object obj)
        {
            RequestClose?.Invoke(this, new TagMasterSeriesResultEventArgs(null, "", false));
        }

        /// <summary>
        /// Has a CallerMemberName default, but every caller in this class passes the name
        /// explicitly.
        /// </summary>
        protected void onPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
