/*
 * Backs a Block BDEP ID form. The constructor builds a one-entry top bar model and an OK command
 * for the view to bind to. Running OK shows an information message box, and any exception raised
 * while doing so is shown in an error message box. The form reports no field validation errors.
 */
using Controller.Constants;
using Presentation.Helpers;
using Presentation.Services;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using Presentation.Commands;
using Microsoft.Win32;
using Controller.Services;
using System.Windows.Markup;
namespace Presentation.ViewModels
{
    public class FrmBlockBDEPIDViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling member's name, so a property setter can call this
        /// with no argument.
        /// </summary>
        private void onPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        #endregion

        #region Properties 
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        #endregion


        public ICommand OKCommand { get; set; }

        #region Constructor
        public FrmBlockBDEPIDViewModel()
        {
            initializeTopMenu();
            initializeCommands();
        }
        #endregion
        
        private void initializeTopMenu()
        {
            // The single entry sets the title and loads the three icons through ImageLoader. Its
            // back button is wired to backCommandExecute.
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>()
            {
               new TopBarMenuMasterViewModel()
                {
                     TitleText="Block BDEP ID",
                     UsedForListing=false,
                     StarSource= ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                     BackCommandSource= ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                     SettingSource= ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                     BackCommand = new RelayCommand(backCommandExecute),
                },

            };
        }

        private void backCommandExecute(object obj)
        {
        }

     
        private void initializeCommands()
        {
            // canOkExecute always returns true, so the OK button is never disabled by the command.
            OKCommand = new RelayCommand(okExecute, canOkExecute);

        }

        /// <summary>
        /// The message is shown directly, with no service call before it. The catch only handles
        /// exceptions thrown by the MessageBox call itself.
        /// </summary>
        private void okExecute(object obj)
        {
            try
            {
                MessageBox.Show(
                    "BDEP IDs blocked successfully.",
                    "Success",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    "Error: " + ex.Message,
                    "Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }

        private bool canOkExecute(object obj)
        {
            return true;
        }

        #region Indferror
        /// <summary>
        /// For IDataErrorInfo, returning null for Error and for every column tells the bindings
        /// that no field has an error.
        /// </summary>
        public string Error => null;

        public string this[string columnName] => null;
        #endregion
    }
}
