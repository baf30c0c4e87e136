using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Controller;
using Controller.Constants;
using Controller.Interfaces;
using Controller.Registry;
using Domain;
using Presentation.Commands;

namespace Presentation.ViewModels
{
    /// <summary>
    /// ViewModel for frmTDSInfoExpenseAcc popup.
    ///   - Header: "[TDS caption] Information for Account - [AccountName]"
    ///   - TDS On Expense: YES/NO (default YES)
    ///   - TDS Category: visible only when TDS on Expense = YES
    /// </summary>
    public class FrmTDSInfoExpenseAccViewModel : System.ComponentModel.INotifyPropertyChanged, System.ComponentModel.IDataErrorInfo
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = null)
            => PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));

        private readonly bool isPopupMode;

        // ── Title ──
        private string _titleText = "TDS Information for Account";
        public string TitleText { get => _titleText; set { _titleText = value; onPropertyChanged(); } }

        // ── TDS Category dropdown list ──
        public ObservableCollection<string> TDSCategoryList { get; set; }

        // ── Account name (for title) ──
        private string accountName = "";
        public string AccountName
        {
            get => accountName;
            private set { accountName = value; onPropertyChanged(); }
        }

        // ── TDS On Expense radio (Y=YES, N=NO) ──
        private string tdsOnExpense = "Y";
        public string TDSOnExpense
        {
            get => tdsOnExpense;
            set
            {
                // The category is cleared after the visibility change is raised. Switching to
                // anything other than "Y" always leaves TDSCategory empty.
                tdsOnExpense = value;
                onPropertyChanged();
                onPropertyChanged(nameof(IsTDSCategoryVisible));
                // If TDS not on expense, clear Category
                if (!IsTDSCategoryVisible) TDSCategory = "";
            }
        }

        // ── TDS Category visibility (only visible when TDS On Expense = YES) ──
        public bool IsTDSCategoryVisible => TDSOnExpense == "Y";

        // ── TDS Category selection ──
        private string tdsCategory = "";
        public string TDSCategory { get => tdsCategory; set { tdsCategory = value; onPropertyChanged(); } }

        // ── Commands ──
        public ICommand OkCommand { get; private set; }

        // ── Events ──
        public event EventHandler RequestClose;
        public event EventHandler<TDSInfoExpenseAccData> SaveRequested;
        public event EventHandler CloseRequested;

        public FrmTDSInfoExpenseAccViewModel() : this(false) { }

        /// <summary>
        /// Constructor with popup mode support
        /// </summary>
        public FrmTDSInfoExpenseAccViewModel(bool isPopup)
        {
            isPopupMode = isPopup;
            initializeLists();
            OkCommand = new RelayCommand(executeOk);
        }

        private void initializeLists()
        {
            TDSCategoryList = new ObservableCollection<string>();
            LoadTDSCategoryList();
        }

        /// <summary>
        /// Load TDS categories from database
        /// </summary>
        private void LoadTDSCategoryList()
        {
            TDSCategoryList.Clear();
            try
            {
                var tdsRepo = ServiceRegistry.Resolve<ITDSRepository>();
                // If no repository is registered, the list stays empty and the dropdown shows
                // nothing.
                if (tdsRepo is null) return;

                var categories = tdsRepo.getTDSMasterList();
                // Any exception while reading is swallowed. The list keeps whatever was added
                // before the failure.
                foreach (var category in categories)
                {
                    TDSCategoryList.Add(category);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Set initial values
        /// </summary>
        public void SetData(TDSInfoExpenseAccData data)
        {
            if (data == null) return;
            // Order matters here. TDSOnExpense is set first because "N" clears the category.
            // Setting the category afterwards restores the saved value even when the flag is "N".
            TDSOnExpense = string.IsNullOrEmpty(data.TDSOnExpense) ? "Y" : data.TDSOnExpense;
            TDSCategory = data.TDSCategory ?? "";
        }

        /// <summary>
        /// Set account name for the title.
        /// </summary>
        public void SetAccountName(string name)
        {
            // A null name is stored as an empty string, so AccountName is never null.
            AccountName = name ?? "";
            string baseCaption = Controller.Constants.CompSettings.TDSCaption;
            // A blank or null name gives the title without the " - name" suffix.
            TitleText = string.IsNullOrWhiteSpace(AccountName)
                ? baseCaption + " Information for Account"
                : baseCaption + " Information for Account - " + AccountName;
        }

        public void RaiseCloseRequested()
        {
            if (isPopupMode)
            {
                CloseRequested?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                RequestClose?.Invoke(this, EventArgs.Empty);
            }
        }

        private void executeOk(object parameter)
        {
            if (isPopupMode)
            {
                // The snapshot carries the category as it stands. When the flag is not "Y", the
                // setter has already emptied it.
                SaveRequested?.Invoke(this, new TDSInfoExpenseAccData
                {
                    TDSOnExpense = TDSOnExpense,
                    TDSCategory = TDSCategory
                });
            }
            else
            {
                RequestClose?.Invoke(this, EventArgs.Empty);
            }
        }

        // IDataErrorInfo
        public string Error => null;
        /// <summary>
        /// TDSCategory is listed but never produces a message, so the form always reports valid.
        /// </summary>
        public string this[string columnName] { get { string result = null; switch (columnName) { case nameof(TDSCategory): break; } return result; } }
    }

    /// <summary>
    /// Data class to transfer TDS Expense Acc info back to Master
    /// </summary>
    public class TDSInfoExpenseAccData
    {
        /// <summary>
        /// TDSOnExpense holds "Y" or "N". SetData treats null or empty as "Y".
        /// </summary>
        public string TDSOnExpense { get; set; }
        public string TDSCategory { get; set; }
    }
}
