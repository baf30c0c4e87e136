/*
 * Gives a window an OK command whose only action is to raise closeRequested, so the window that
 * subscribes to the event can close itself.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Presentation.Commands;

namespace Presentation.ViewModels
{
    public class frmBLSDetViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void onPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        // --------------------------------------------------------------------
        // COMMANDS
        // --------------------------------------------------------------------

        public ICommand OkCommand { get; }

        // --------------------------------------------------------------------
        // EVENT FOR WINDOW CLOSE
        // --------------------------------------------------------------------

        public event Action closeRequested;

        /// <summary>
        /// The command is created once here and exposed through a get-only property.
        /// </summary>
        public frmBLSDetViewModel()
        {
            OkCommand = new RelayCommand(okCommandExecute);
        }

        private void okCommandExecute(object obj)
        {
            // With no subscriber, the null-conditional call does nothing, so the command has no
            // effect until the window hooks the event.
            closeRequested?.Invoke(); // ask window to close
        }
    }
}
