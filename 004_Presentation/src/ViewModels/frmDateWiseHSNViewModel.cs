/*
 * Drives a modal form that shows an item's HSN details and reports whether the user confirmed. The
 * caller fills ItemCode, MasterName and MasterHSN through SetData. The top menu's back button and
 * BackCommand share one command. OkCommand and BackCommand set IsConfirmed before raising both
 * close events, so handlers read the final result.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Controller.Services;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.ViewModels;

namespace Presentation.ViewModels
{
    public class frmDateWiseHSNViewModel : ViewModelBase
    {
        // ---------------- TOP MENU ----------------
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        // ---------------- DATA PROPERTIES ----------------
        public string MasterHSN { get; set; }
        public string MasterName { get; set; }
        public int MasterType { get; set; }
        public bool IsPopupMode { get; set; }

        // Result properties (set by code-behind after ShowDialog)
        public bool IsConfirmed { get; set; }
        public long ItemCode { get; set; }

        // ---------------- COMMANDS ----------------
        public ICommand OkCommand { get; }
        public ICommand BackCommand { get; }

        public event EventHandler CloseRequested;

        public event EventHandler RequestClose;

        // ---------------- CONSTRUCTOR ----------------
        public frmDateWiseHSNViewModel()
        {
            //Initialize Commands
            InitializeCommands(out ICommand backCommand, out ICommand okCommand);
            // BackCommand must be assigned before InitializeTopMenu, because the menu entry copies
            // the property's value when it is created; in the reverse order the menu would hold
            // null.
            BackCommand = backCommand;
            OkCommand = okCommand;
            //Initialize Top Menu
            InitializeTopMenu();
        }

        // ---------------- INIT ----------------

        private void InitializeCommands(out ICommand backCommand, out ICommand okCommand)
        {
            backCommand = new RelayCommand(BackExecute);
            okCommand = new RelayCommand(OkExecute);
           
        }

        private void InitializeTopMenu()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Date wise HSN Info",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = BackCommand
                }
            };
        }

        // ---------------- COMMAND METHODS ----------------

        private void OkExecute(object obj)
        {
            // Set before the events fire, so a handler that closes the window already sees the
            // outcome.
            IsConfirmed = true;

            // Both events are raised on every close, so a host may subscribe to either one.
            CloseRequested?.Invoke(this, EventArgs.Empty);
            // Tell the Window to close
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        private void BackExecute(object obj)
        {
            // Back reports the form as not confirmed, so a caller reading IsConfirmed after
            // closing treats it as cancelled.
            IsConfirmed = false;

            CloseRequested?.Invoke(this, EventArgs.Empty);
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        public void SetData(long itemCode, string itemName, string hsn)
        {
            // These are plain auto-properties with no change notification, so a bound view shows
            // the values only if SetData runs before the view reads them.
            ItemCode = itemCode;
            MasterName = itemName;
            MasterHSN = hsn;
        }
    }
}
