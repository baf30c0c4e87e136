/*
 * Holds the list of master types offered for choice and the one chosen, plus a header bar for the
 * view. The constructor fills the header and the fixed list. SelectedMasterType raises
 * PropertyChanged only when its value changes. The IDataErrorInfo members report no error for any
 * property.
 */
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using Presentation.Commands;
using Presentation.Helpers;

namespace Presentation.ViewModels
{
    public class FrmGetVchMastTypeViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        private string _selectedMasterType;

        public event PropertyChangedEventHandler PropertyChanged;

        private void onPropertyChanged([CallerMemberName] string name = "") 
        { 
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name)); 
        }

        #region Properties

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        /// <summary>
        /// Bound selection; a string comparison decides whether to notify, so setting the same text
        /// again raises nothing.
        /// </summary>
        public string SelectedMasterType
        {
            get { return _selectedMasterType; }
            set
            {
                if (_selectedMasterType != value)
                {
                    _selectedMasterType = value;
                    onPropertyChanged(nameof(SelectedMasterType));
                }
            }
        }

        public ObservableCollection<string> MasterTypes { get; set; }

        #endregion

        public FrmGetVchMastTypeViewModel()
        {
            initializeTopMenu();
            initializeMasterTypes();
        }

        #region Initialization Methods

        private void initializeTopMenu()
        {
            // The header has an empty title and a back command wired to backCommandExecute.
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>()
            {
                new TopBarMenuMasterViewModel()
                {
                    TitleText = "",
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
        }

        private void initializeMasterTypes()
        {
            // Display names, shown in this order; this class stores the selected string as it is
            // and does not map it to a code.
            MasterTypes = new ObservableCollection<string>()
            {
                "Account", "Account Group", "Cost Centre", "Cost Centre Group",
                "Currency", "Currency Conversion", "Salesman", "Author",
                "Std. Narration", "Master Series Group", "Item", "Item Group"
            };
        }

        #endregion

        #region IDataErrorInfo

        public string Error 
        { 
            get { return null; } 
        }

        /// <summary>
        /// Returns null for every column, so bound fields never show a validation error.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string error = null;
                return error;
            }
        }

        #endregion
    }
}
