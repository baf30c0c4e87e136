/*
 * Backs a simple information dialog. It carries a title and a description, reports through
 * IDataErrorInfo when the description is blank, and its OkCommand dismisses the view by whichever
 * means is available.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Presentation.Commands;

namespace Presentation.ViewModels
{
    public class frmShowInfoViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        protected void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region Validation
        /// <summary>
        /// No object-level error is ever reported; all validation goes through the indexer.
        /// </summary>
        public string Error => null;

        public string this[string columnName]
        {
            get
            {
                // Only Description is checked, and whitespace-only text counts as empty; every
                // other column name yields null.
                if (columnName == "Description" && string.IsNullOrWhiteSpace(Description))
                    return "Description cannot be empty";

                return null;
            }
        }

        #endregion

        #region Public properties
        public Action CloseAction { get; set; }
        private string _title;
        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                onPropertyChanged(nameof(Title));
            }
        }

        private string _description;
        public string Description
        {
            get => _description;
            set
            {
                _description = value;
                onPropertyChanged(nameof(Description));
            }
        }
        #endregion

        #region Commands
        public ICommand OkCommand { get; set; }
        #endregion

        /// <summary>
        /// With the default empty description, the indexer reports an error for Description until
        /// text is set.
        /// </summary>
        public frmShowInfoViewModel(string description = "")
        {
            Description = description;
            initializeCommands();
        }

        private void initializeCommands()
        {
            OkCommand = new RelayCommand(okCommandExecute);
        }

        private void okCommandExecute(object obj)
        {
            // A CloseAction supplied by the host takes precedence and ends the command; the
            // parameter is then ignored.
            if (CloseAction != null)
            {
                CloseAction();
                return;
            }

            if (obj is DependencyObject dep)
            {
                // Without CloseAction the owning window is closed if there is one, so the
                // navigation branch runs only when dep has no owning Window; a
                // non-DependencyObject parameter does nothing.
                var window = Window.GetWindow(dep);
                if (window != null)
                {
                    window.Close();
                    return;
                }

                var nav = System.Windows.Navigation.NavigationService.GetNavigationService(dep);
                if (nav != null && nav.CanGoBack)
                    nav.GoBack();
            }
        }
    }
}
