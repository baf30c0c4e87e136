/*
 * Holds the bindable state for a help and shortcuts dialog: a title, a release label, a video
 * title and link, contact fields, and two columns of key-shortcut entries. Each property raises
 * PropertyChanged when set. The constructor fills both columns with a default set. A caller then
 * takes the list from one of the static context builders (masters, voucher or account voucher),
 * each of which returns its own entries followed by the shared global list, and passes it to
 * LoadShortcuts, which splits it across the two columns. LoadHelpGuide sets the video title and
 * link that WatchVideoCommand opens through the shell.
 */
using Controller.Constants;
using Presentation.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Presentation.ViewModels
{
    /// <summary>
    /// ViewModel for the F1 Help Guide + Shortcuts dialog.
    /// Form-specific content is loaded by each caller before showing.
    /// </summary>
    public class FrmHelpShortcutViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields are assigned only inside their property setters, so every change goes
        /// through a PropertyChanged notification.
        /// </summary>
        private string formTitle;
        private string releaseVersion;
        private ObservableCollection<ShortcutItem> leftShortcuts;
        private ObservableCollection<ShortcutItem> rightShortcuts;
        private string videoTitle;
        private string videoUrl;
        private string phoneNumber;
        private string emailAddress;

        /// <summary>
        /// Raised after every setter assignment, even when the new value equals the old one.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The setters pass nameof explicitly, so CallerMemberName only supplies the name when this
        /// is called with no argument. The null-conditional call skips raising when nothing is
        /// subscribed.
        /// </summary>
        protected void onPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Sender is this view model and the argument carries the single property name, so a
            // binding refreshes only that property.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public string FormTitle
        {
            get => formTitle;
            set { formTitle = value; onPropertyChanged(nameof(FormTitle)); }
        }

        public string ReleaseVersion
        {
            get => releaseVersion;
            set { releaseVersion = value; onPropertyChanged(nameof(ReleaseVersion)); }
        }

        /// <summary>
        /// Assigning a new collection here raises PropertyChanged for the property itself.
        /// LoadShortcuts instead mutates the existing collection, so views rely on its
        /// collection-change notifications.
        /// </summary>
        public ObservableCollection<ShortcutItem> LeftShortcuts
        {
            get => leftShortcuts;
            set { leftShortcuts = value; onPropertyChanged(nameof(LeftShortcuts)); }
        }

        /// <summary>
        /// Same rules as LeftShortcuts. Both collections must stay non-null, because LoadShortcuts
        /// calls Clear on them without a check.
        /// </summary>
        public ObservableCollection<ShortcutItem> RightShortcuts
        {
            get => rightShortcuts;
            set { rightShortcuts = value; onPropertyChanged(nameof(RightShortcuts)); }
        }

        public string VideoTitle
        {
            get => videoTitle;
            set { videoTitle = value; onPropertyChanged(nameof(VideoTitle)); }
        }

        /// <summary>
        /// Stays null after construction until LoadHelpGuide sets it, so the watch command does
        /// nothing before then.
        /// </summary>
        public string VideoUrl
        {
            get => videoUrl;
            set { videoUrl = value; onPropertyChanged(nameof(VideoUrl)); }
        }

        public string PhoneNumber
        {
            get => phoneNumber;
            set { phoneNumber = value; onPropertyChanged(nameof(PhoneNumber)); }
        }

        public string EmailAddress
        {
            get => emailAddress;
            set { emailAddress = value; onPropertyChanged(nameof(EmailAddress)); }
        }

        // --- Commands ---
        public RelayCommand WatchVideoCommand { get; set; }

        // --- Constructor ---
        public FrmHelpShortcutViewModel()
        {
            // Title and version
            FormTitle = "F1 Help";
            // Read once at construction, so a later change to the global value does not update
            // this label.
            ReleaseVersion = "Rel " + GlobalVars.productReleaseVersion;

            VideoTitle = "Video Tutorial";
            // Set once here and never changed by any method below.
            PhoneNumber = "5550100100";
            EmailAddress = "support@vendor.example";

            // --- Masters context (default): basic navigation shortcuts ---
            LeftShortcuts = new ObservableCollection<ShortcutItem>
            {
                new ShortcutItem { Action = "Navigate to Side Menu", Key = "Ctrl + M" },
                new ShortcutItem { Action = "Add New (+)", Key = "Ctrl + Enter" },
                new ShortcutItem { Action = "Activate Top Menu", Key = "Alt" },
                new ShortcutItem { Action = "Back", Key = "Esc" },
                new ShortcutItem { Action = "Help", Key = "F1" },
                new ShortcutItem { Action = "Save/Proceed", Key = "F2" },
                new ShortcutItem { Action = "Create Party / Item / Other Masters", Key = "F3" },
                new ShortcutItem { Action = "Pick from Database", Key = "F4" },
                new ShortcutItem { Action = "Change Voucher Type", Key = "F6" },
                new ShortcutItem { Action = "Repeat Last Value", Key = "F7 / Alt + R" },
                new ShortcutItem { Action = "Delete Record", Key = "F8" },
                new ShortcutItem { Action = "Delete Row", Key = "F9" },
                new ShortcutItem { Action = "Listing", Key = "F5" },
                new ShortcutItem { Action = "Add Account", Key = "Ctrl / Alt + F1" },
                new ShortcutItem { Action = "Add Item", Key = "Ctrl / Alt + F2" },
                new ShortcutItem { Action = "Add Voucher", Key = "Ctrl / Alt + F3" },
                new ShortcutItem { Action = "Add Payment", Key = "Ctrl / Alt + F5" },
                new ShortcutItem { Action = "Add Receipt", Key = "Ctrl / Alt + F6" },
                new ShortcutItem { Action = "Add Journal", Key = "Ctrl / Alt + F7" },
                new ShortcutItem { Action = "Add Sales", Key = "Ctrl / Alt + F8" },
                new ShortcutItem { Action = "Add Purchase", Key = "Ctrl / Alt + F9" }
            };

            // Together with the left list this holds the same 43 entries as GetVoucherShortcuts,
            // but arranged differently: Listing and the Add entries sit in the left column rather
            // than after the right-hand block.
            RightShortcuts = new ObservableCollection<ShortcutItem>
            {
                new ShortcutItem { Action = "Pick Data from Quotation / Order / Challan", Key = "F11" },
                new ShortcutItem { Action = "Create Duplicate", Key = "F12" },
                new ShortcutItem { Action = "Modify Party / Item / Other Masters", Key = "Alt + M" },
                new ShortcutItem { Action = "Cancel Record", Key = "Alt + X" },
                new ShortcutItem { Action = "Print", Key = "Alt + P" },
                new ShortcutItem { Action = "Previous Record", Key = "Page Up" },
                new ShortcutItem { Action = "Next Record", Key = "Page Down" },
                new ShortcutItem { Action = "Search in Grid", Key = "Alt + Ctrl + Shift + S" },
                new ShortcutItem { Action = "System Information", Key = "Ctrl + Y" },
                new ShortcutItem { Action = "Setting", Key = "Ctrl + F" },
                new ShortcutItem { Action = "Data Import (Excel)", Key = "Ctrl + E" },
                new ShortcutItem { Action = "Account Monthly Summary", Key = "Ctrl / Alt + A" },
                new ShortcutItem { Action = "Balance Sheet", Key = "Ctrl / Alt + B" },
                new ShortcutItem { Action = "Pending Challan", Key = "Ctrl / Alt + C" },
                new ShortcutItem { Action = "Item Ledger", Key = "Ctrl / Alt + D" },
                new ShortcutItem { Action = "GST Summary", Key = "Ctrl / Alt + G" },
                new ShortcutItem { Action = "Item Summary", Key = "Ctrl / Alt + I" },
                new ShortcutItem { Action = "Account Ledger", Key = "Ctrl / Alt + L" },
                new ShortcutItem { Action = "Pending Order", Key = "Ctrl / Alt + O" },
                new ShortcutItem { Action = "Pending Quotation", Key = "Ctrl / Alt + Q" },
                new ShortcutItem { Action = "Stock Status", Key = "Ctrl / Alt + S" },
                new ShortcutItem { Action = "Trial Balance", Key = "Ctrl / Alt + T" }
            };

            // Built once per instance. Execution goes to watchVideoCmdExecute, which reads
            // VideoUrl at call time, so a later LoadHelpGuide call changes what the same command
            // opens.
            WatchVideoCommand = new RelayCommand(watchVideoCmdExecute, null);
        }

        /// <summary>
        /// Called by the caller form before showing, to set the F1 Help video content.
        /// </summary>
        public void LoadHelpGuide(string formName, string videoDescription, string videoUrl)
        {
            // Puts the title back to the default on every call, dropping any suffix a caller
            // added. The formName argument does not affect the result.
            FormTitle = "F1 Help";
            // Overwrites the constructor's default video title. A null description sets the title
            // to null.
            VideoTitle = videoDescription;
            VideoUrl = videoUrl;
        }

        /// <summary>
        /// Called by the caller form before showing, to set the shortcut list.
        /// Pass a list combining context-specific + global shortcuts.
        /// </summary>
        public void LoadShortcuts(string formName, List<ShortcutItem> shortcuts)
        {
            // A title that contains " - " survives this call, and any other title is reset to the
            // default. Because LoadHelpGuide always writes the plain default, calling it first
            // makes this branch apply. FormTitle must not be null here or Contains throws.
            if (!FormTitle.Contains(" - "))
            {
                FormTitle = "F1 Help";
            }

            // Clears in place so views bound to these collection instances see the removals
            // through change notifications. The constructor's defaults are discarded even when the
            // new list turns out to be empty.
            LeftShortcuts.Clear();
            RightShortcuts.Clear();

            // A null or empty list leaves both columns empty rather than restoring the defaults.
            if (shortcuts == null || shortcuts.Count == 0) return;

            // Split into two columns — balanced split, left gets the extra item if odd count
            int half = (shortcuts.Count + 1) / 2;
            // With half = (count + 1) / 2, the left column takes indexes 0 to half - 1 and the
            // right takes the rest, in input order. For example, 43 entries give half 22, so 22 go
            // left and 21 go right; 42 entries give 21 and 21.
            for (int i = 0; i < shortcuts.Count; i++)
            {
                if (i < half)
                    LeftShortcuts.Add(shortcuts[i]);
                else
                    RightShortcuts.Add(shortcuts[i]);
            }
        }

        /// <summary>
        /// Returns the global shortcuts (Listing, Add New, settings and reports) that are
        /// appended after every context's own shortcuts.
        /// </summary>
        private static List<ShortcutItem> getGlobalShortcuts()
        {
            // Builds a fresh list on each call, so a caller's AddRange and later edits never share
            // entries with another context's list. The 22 entries are Listing, the eight Add
            // entries, Setting, Data Import and eleven report shortcuts.
            return new List<ShortcutItem>
            {
                new ShortcutItem { Action = "Listing", Key = "F5" },
                new ShortcutItem { Action = "Add Account", Key = "Ctrl / Alt + F1" },
                new ShortcutItem { Action = "Add Item", Key = "Ctrl / Alt + F2" },
                new ShortcutItem { Action = "Add Voucher", Key = "Ctrl / Alt + F3" },
                new ShortcutItem { Action = "Add Payment", Key = "Ctrl / Alt + F5" },
                new ShortcutItem { Action = "Add Receipt", Key = "Ctrl / Alt + F6" },
                new ShortcutItem { Action = "Add Journal", Key = "Ctrl / Alt + F7" },
                new ShortcutItem { Action = "Add Sales", Key = "Ctrl / Alt + F8" },
                new ShortcutItem { Action = "Add Purchase", Key = "Ctrl / Alt + F9" },
                new ShortcutItem { Action = "Setting", Key = "Ctrl + F" },
                new ShortcutItem { Action = "Data Import (Excel)", Key = "Ctrl + E" },
                new ShortcutItem { Action = "Account Monthly Summary", Key = "Ctrl / Alt + A" },
                new ShortcutItem { Action = "Balance Sheet", Key = "Ctrl / Alt + B" },
                new ShortcutItem { Action = "Pending Challan", Key = "Ctrl / Alt + C" },
                new ShortcutItem { Action = "Item Ledger", Key = "Ctrl / Alt + D" },
                new ShortcutItem { Action = "GST Summary", Key = "Ctrl / Alt + G" },
                new ShortcutItem { Action = "Item Summary", Key = "Ctrl / Alt + I" },
                new ShortcutItem { Action = "Account Ledger", Key = "Ctrl / Alt + L" },
                new ShortcutItem { Action = "Pending Order", Key = "Ctrl / Alt + O" },
                new ShortcutItem { Action = "Pending Quotation", Key = "Ctrl / Alt + Q" },
                new ShortcutItem { Action = "Stock Status", Key = "Ctrl / Alt + S" },
                new ShortcutItem { Action = "Trial Balance", Key = "Ctrl / Alt + T" }
            };
        }

        /// <summary>
        /// Masters context shortcuts
        /// </summary>
        public static List<ShortcutItem> GetMasterShortcuts()
        {
            // Fourteen masters-specific entries, without the voucher-only keys such as F6, F9,
            // F11, Alt + X, Alt + P and the grid search.
            var shortcuts = new List<ShortcutItem>
            {
                new ShortcutItem { Action = "Navigate to Side Menu", Key = "Ctrl + M" },
                new ShortcutItem { Action = "Add New (+)", Key = "Ctrl + Enter" },
                new ShortcutItem { Action = "Activate Top Menu", Key = "Alt" },
                new ShortcutItem { Action = "Back", Key = "Esc" },
                new ShortcutItem { Action = "Help", Key = "F1" },
                new ShortcutItem { Action = "Save/Proceed", Key = "F2" },
                new ShortcutItem { Action = "Create Party / Item / Other Masters", Key = "F3" },
                new ShortcutItem { Action = "Pick from Database", Key = "F4" },
                new ShortcutItem { Action = "Delete Record", Key = "F8" },
                new ShortcutItem { Action = "Create Duplicate", Key = "F12" },
                new ShortcutItem { Action = "Modify Party / Item / Other Masters", Key = "Alt + M" },
                new ShortcutItem { Action = "Previous Record", Key = "Page Up" },
                new ShortcutItem { Action = "Next Record", Key = "Page Down" },
                new ShortcutItem { Action = "System Information", Key = "Ctrl + Y" }
            };

            // Global entries are appended after the context's own entries, so they fill the end of
            // the list. In LoadShortcuts they therefore land mostly in the right column: 14 + 22 =
            // 36 gives an 18 and 18 split, with the first four global entries in the left column.
            shortcuts.AddRange(getGlobalShortcuts());
            return shortcuts;
        }

        /// <summary>
        /// Voucher entry context shortcuts
        /// </summary>
        public static List<ShortcutItem> GetVoucherShortcuts()
        {
            // Twenty-one entries, the widest context set, including the F11 pick-from-quotation
            // entry and the Alt + X, Alt + P and grid-search keys.
            var shortcuts = new List<ShortcutItem>
            {
                new ShortcutItem { Action = "Navigate to Side Menu", Key = "Ctrl + M" },
                new ShortcutItem { Action = "Add New (+)", Key = "Ctrl + Enter" },
                new ShortcutItem { Action = "Activate Top Menu", Key = "Alt" },
                new ShortcutItem { Action = "Back", Key = "Esc" },
                new ShortcutItem { Action = "Help", Key = "F1" },
                new ShortcutItem { Action = "Save/Proceed", Key = "F2" },
                new ShortcutItem { Action = "Create Party / Item / Other Masters", Key = "F3" },
                new ShortcutItem { Action = "Pick from Database", Key = "F4" },
                new ShortcutItem { Action = "Change Voucher Type", Key = "F6" },
                new ShortcutItem { Action = "Repeat Last Value", Key = "F7 / Alt + R" },
                new ShortcutItem { Action = "Delete Record", Key = "F8" },
                new ShortcutItem { Action = "Delete Row", Key = "F9" },
                new ShortcutItem { Action = "Pick Data from Quotation / Order / Challan", Key = "F11" },
                new ShortcutItem { Action = "Create Duplicate", Key = "F12" },
                new ShortcutItem { Action = "Modify Party / Item / Other Masters", Key = "Alt + M" },
                new ShortcutItem { Action = "Cancel Record", Key = "Alt + X" },
                new ShortcutItem { Action = "Print", Key = "Alt + P" },
                new ShortcutItem { Action = "Previous Record", Key = "Page Up" },
                new ShortcutItem { Action = "Next Record", Key = "Page Down" },
                new ShortcutItem { Action = "Search in Grid", Key = "Alt + Ctrl + Shift + S" },
                new ShortcutItem { Action = "System Information", Key = "Ctrl + Y" }
            };

            // 21 + 22 = 43 entries, which LoadShortcuts splits 22 and 21, so the left column ends
            // with the first global entry, Listing.
            shortcuts.AddRange(getGlobalShortcuts());
            return shortcuts;
        }

        /// <summary>
        /// Account voucher context shortcuts
        /// </summary>
        public static List<ShortcutItem> GetAccountVoucherShortcuts()
        {
            // Identical to the voucher set except for the F11 pick-data entry, leaving twenty
            // entries.
            var shortcuts = new List<ShortcutItem>
            {
                new ShortcutItem { Action = "Navigate to Side Menu", Key = "Ctrl + M" },
                new ShortcutItem { Action = "Add New (+)", Key = "Ctrl + Enter" },
                new ShortcutItem { Action = "Activate Top Menu", Key = "Alt" },
                new ShortcutItem { Action = "Back", Key = "Esc" },
                new ShortcutItem { Action = "Help", Key = "F1" },
                new ShortcutItem { Action = "Save/Proceed", Key = "F2" },
                new ShortcutItem { Action = "Create Party / Item / Other Masters", Key = "F3" },
                new ShortcutItem { Action = "Pick from Database", Key = "F4" },
                new ShortcutItem { Action = "Change Voucher Type", Key = "F6" },
                new ShortcutItem { Action = "Repeat Last Value", Key = "F7 / Alt + R" },
                new ShortcutItem { Action = "Delete Record", Key = "F8" },
                new ShortcutItem { Action = "Delete Row", Key = "F9" },
                new ShortcutItem { Action = "Create Duplicate", Key = "F12" },
                new ShortcutItem { Action = "Modify Party / Item / Other Masters", Key = "Alt + M" },
                new ShortcutItem { Action = "Cancel Record", Key = "Alt + X" },
                new ShortcutItem { Action = "Print", Key = "Alt + P" },
                new ShortcutItem { Action = "Previous Record", Key = "Page Up" },
                new ShortcutItem { Action = "Next Record", Key = "Page Down" },
                new ShortcutItem { Action = "Search in Grid", Key = "Alt + Ctrl + Shift + S" },
                new ShortcutItem { Action = "System Information", Key = "Ctrl + Y" }
            };

            // 20 + 22 = 42 entries, which LoadShortcuts splits 21 and 21.
            shortcuts.AddRange(getGlobalShortcuts());
            return shortcuts;
        }

        /// <summary>
        /// Ignores the command parameter and uses only the current VideoUrl.
        /// </summary>
        private void watchVideoCmdExecute(object obj)
        {
            // Opens nothing when no link has been loaded or the link is empty.
            if (!string.IsNullOrEmpty(VideoUrl))
            {
                // UseShellExecute hands the link to the operating system's default handler instead
                // of treating it as an executable path. Any exception from starting the process is
                // not caught here and reaches the command's caller.
                Process.Start(new ProcessStartInfo
                {
                    FileName = VideoUrl,
                    UseShellExecute = true
                });
            }
        }
    }
}
