/*
 * Holds the path of an image to show and a print command for it. PrintCommand is always enabled.
 * Running it warns when ImagePath is blank and otherwise shows an information message; any
 * exception becomes an error box. CloseAction is a hook the view can assign.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Presentation.Commands;
using System.Windows;

namespace Presentation.ViewModels
{
    public class FrmShowImageViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        private string _imagePath;

        public event PropertyChangedEventHandler PropertyChanged;

        private void onPropertyChanged([CallerMemberName] string name = "") 
        { 
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name)); 
        }

        #region Properties

        /// <summary>
        /// Notifies only when the path text changes.
        /// </summary>
        public string ImagePath
        {
            get { return _imagePath; }
            set
            {
                if (_imagePath != value)
                {
                    _imagePath = value;
                    onPropertyChanged(nameof(ImagePath));
                }
            }
        }

        #endregion

        #region Commands

        public ICommand PrintCommand { get; set; }

        #endregion

        #region Actions

        public Action CloseAction { get; set; }

        #endregion

        #region Constructor

        public FrmShowImageViewModel()
        {
            initializeCommands();
        }

        #endregion

        #region Initialization Methods

        private void initializeCommands()
        {
            PrintCommand = new RelayCommand(printExecute, canPrintExecute);
        }

        #endregion

        #region Command Methods

        private void printExecute(object obj)
        {
            try
            {
                // A blank or whitespace-only path stops here before any other step.
                if (string.IsNullOrWhiteSpace(ImagePath))
                {
                    MessageBox.Show("No image to print.", "Print", 
                                  MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                MessageBox.Show("Print functionality will be implemented.", "Print", 
                              MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message, "Error", 
                              MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private bool canPrintExecute(object obj)
        {
            // Always true, so the command stays enabled even with no image; the blank check
            // happens inside printExecute.
            return true;
        }

        #endregion

        #region IDataErrorInfo

        public string Error 
        { 
            get { return null; } 
        }

        /// <summary>
        /// Reports no error for any property.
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
