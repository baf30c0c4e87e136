/*
 * This view model backs a form with four text fields for an advance's party, region, place of
 * supply and amount. Through IDataErrorInfo it reports a required-field message for each field
 * that is blank. The constructor wires the save command, builds the top bar with a back command,
 * and then assigns starting values through the setters. Saving shows a success message box and
 * then closes the form. Both save and back close by navigating back when the passed element's
 * navigation service allows it, and otherwise by closing its window.
 */
using Presentation.Commands;
using Presentation.Helpers;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Navigation;

namespace Presentation.ViewModels
{
    public class GSTOnAdvanceViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        private string _partyName;
        private string _region;
        private string _placeOfSupply;
        private string _advanceAmountToBeAllocated;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters can call this without
        /// an argument.
        /// </summary>
        void onPropertyChanged([CallerMemberName] string name = "") { PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name)); }

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        public System.Windows.Input.ICommand SaveCommand { get; set; }

        public string PartyName
        {
            get => _partyName;
            set { _partyName = value; onPropertyChanged(); }
        }

        public string Region
        {
            get => _region;
            set { _region = value; onPropertyChanged(); }
        }

        public string PlaceOfSupply
        {
            get => _placeOfSupply;
            set { _placeOfSupply = value; onPropertyChanged(); }
        }

        public string AdvanceAmountToBeAllocated
        {
            get => _advanceAmountToBeAllocated;
            set { _advanceAmountToBeAllocated = value; onPropertyChanged(); }
        }

        #region Validation
        /// <summary>
        /// Returns no object-level error. Per-field errors come only from the indexer below.
        /// </summary>
        public string Error => null;
        /// <summary>
        /// WPF binding validation calls this with a property name. Names not listed here return
        /// null, and a whitespace-only value counts as missing.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string err = null;

                switch (columnName)
                {
                    case "PartyName":
                        if (string.IsNullOrWhiteSpace(PartyName))
                            err = "Party Name is required.";
                        break;
                    case "Region":
                        if (string.IsNullOrWhiteSpace(Region))
                            err = "Region is required.";
                        break;
                    case "PlaceOfSupply":
                        if (string.IsNullOrWhiteSpace(PlaceOfSupply))
                            err = "Place of Supply is required.";
                        break;
                    case "AdvanceAmountToBeAllocated":
                        if (string.IsNullOrWhiteSpace(AdvanceAmountToBeAllocated))
                            err = "Advance Amount is required.";
                        break;
                }

                return err;
            }
        }
        #endregion

        /// <summary>
        /// The data is initialised last, so its assignments notify the top menu and commands that
        /// already exist.
        /// </summary>
        public GSTOnAdvanceViewModel()
        {
            initializeCommands();
            initializeTopMenu();
            initializeData();
        }

        private void initializeCommands()
        {
            SaveCommand = new RelayCommand(executeSaveCommand, canExecuteSaveCommand);
        }

        private bool canExecuteSaveCommand(object obj) => true;

        /// <summary>
        /// The command parameter is passed on to closeForm. Unless it is an element inside the
        /// form, the success message shows and the form stays open.
        /// </summary>
        private void executeSaveCommand(object obj)
        {
            if (!validateForm())
                return;

            MessageBox.Show("GST on Advance saved successfully!", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
            closeForm(obj);
        }

        private bool validateForm()
        {
            return true;
        }

        private void initializeTopMenu()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel()
                {
                    TitleText = "Advance GST on Receipt",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(executeBackCommand)
                }
            };
        }

        private void executeBackCommand(object obj) => closeForm(obj);

        /// <summary>
        /// Tries navigation first, so a page hosted in a frame goes back. Otherwise the containing
        /// window is closed. If the parameter is not a DependencyObject, nothing happens.
        /// </summary>
        private void closeForm(object obj)
        {
            if (obj is System.Windows.DependencyObject depObj)
            {
                var nav = System.Windows.Navigation.NavigationService.GetNavigationService(depObj);
                if (nav != null && nav.CanGoBack)
                {
                    nav.GoBack();
                    return;
                }

                var win = System.Windows.Window.GetWindow(depObj);
                win?.Close();
            }
        }

        /// <summary>
        /// Values are assigned through the public setters, so each one raises PropertyChanged for
        /// its bound field.
        /// </summary>
        private void initializeData()
        {
            // Initialize with sample data
            PartyName = "xxxxx";
            Region = "xxxx";
            PlaceOfSupply = "xxxx";
            AdvanceAmountToBeAllocated = "Xxxxx";
        }
    }
}
