/*
 * Drives a dialog that adds a new format name or renames an existing one, with the mode fixed at
 * construction. SaveCommand is enabled only while the text is non-blank. Save trims the text and
 * rejects a blank name, the reserved STANDARD, and any name the uniqueness callback refuses. The
 * persist callback can then veto the save. Only after all of these pass does it change the
 * caller's tree node, show a success message and close the parent popup. Blank input is also
 * reported to bindings through the IDataErrorInfo indexer.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;

namespace Presentation.ViewModels
{
    public class FrmPRFormatNameViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        public const int MODE_ADD = 0;
        public const int MODE_MODIFY = 1;

        private int _mode;
        private string _pageTitle;
        private string _typeText;
        private string _formatName;
        private FormatNodeViewModel _targetNode;
        /// <summary>
        /// Returns true when the trimmed name may be used; false produces the duplicate-name
        /// warning, and null skips the check.
        /// </summary>
        private readonly Func<string, bool> _nameUniqueness;
        /// <summary>
        /// Called with the trimmed name before the tree is touched; returning false stops Save with
        /// no message from this class, and null skips the step.
        /// </summary>
        private readonly Func<string, bool> _onPersist;
        private readonly FrmConfigPRRepViewModel _parentVm;

        public string PageTitle
        {
            get => _pageTitle;
            set { _pageTitle = value; onPropertyChanged(); }
        }

        public string TypeText
        {
            get => _typeText;
            set { _typeText = value; onPropertyChanged(); }
        }

        public string FormatName
        {
            get => _formatName;
            set { _formatName = value; onPropertyChanged(); }
        }

        public event Action FocusRequested;
        
        public RelayCommand SaveCommand { get; }

        
        public FrmPRFormatNameViewModel(string typeName, int mode = MODE_ADD, string existingName = "", FormatNodeViewModel targetNode = null, Func<string, bool> nameUniqueness = null, FrmConfigPRRepViewModel parentVm = null, Func<string, bool> onPersist = null)
        {
            _mode = mode;
            _targetNode = targetNode;
            _nameUniqueness = nameUniqueness;
            _parentVm = parentVm;
            _onPersist = onPersist;

            PageTitle = _mode == MODE_MODIFY ? "Modify Format Name" : "Add Format Name";
            TypeText = "Type - " + typeName;
            // existingName is ignored in add mode, so the input always starts empty there.
            FormatName = _mode == MODE_MODIFY ? existingName : "";

            SaveCommand = new RelayCommand(
                execute: (o) => Save(),
                canExecute: (o) => CanSave());
        }

        private bool CanSave()
        {
            return !string.IsNullOrWhiteSpace(_formatName);
        }

        private void Save()
        {
            if (!validateFormatName())
                return;

            // The trimmed value is what every later check and the stored node name use, so '
            // Retail ' is saved as 'Retail'.
            string trimmed = (_formatName ?? string.Empty).Trim();
            if (string.IsNullOrEmpty(trimmed))
            {
                PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Warning, "Invalid Format Name", "Format name is blank.", "OK");
                // Raised after each rejected name so a subscriber can put focus back on the input.
                FocusRequested?.Invoke();
                return;
            }
            // Compared case-insensitively after trimming, so ' standard ' is rejected as well.
            if (string.Equals(trimmed, "STANDARD", StringComparison.OrdinalIgnoreCase))
            {
                PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Warning, "Invalid Format Name", "This format name is reserved for standard format.", "OK");
                FocusRequested?.Invoke();
                return;
            }
            if (_nameUniqueness != null && !_nameUniqueness(trimmed))
            {
                PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Warning, "Invalid Format Name", "This format name already exist.", "OK");
                FocusRequested?.Invoke();
                return;
            }
            // The persist step runs before any node changes, so a refusal leaves the tree exactly
            // as it was.
            if (_onPersist != null && !_onPersist(trimmed))
            {
                return;
            }
            // With no target node the name is still checked and persisted, but no tree node
            // changes.
            if (_targetNode != null)
            {
                if (_mode == MODE_MODIFY)
                {
                    _targetNode.Name = trimmed;
                }
                else if (_mode == MODE_ADD)
                {
                    // The new leaf takes the target's Prid, and the target is expanded so the
                    // added child is visible.
                    var newNode = new FormatNodeViewModel
                    {
                        Name = trimmed,
                        NodeType = FormatNodeType.FormatLeaf,
                        Prid = _targetNode.Prid
                    };

                    _targetNode.Children.Add(newNode);
                    _targetNode.IsExpanded = true;
                }
            }
            PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Success, "Success",
                _mode == MODE_MODIFY ? "Format renamed successfully." : "Format added successfully.", "OK");
            _parentVm?.ClosePopup();
        }

        //Validation
        public bool validateFormatName()
        {
            if (string.IsNullOrWhiteSpace(_formatName))
            {
                return true;
            }
            return true;
        }

        #region IDataErrorInfo

        /// <summary>
        /// Null means there is no object-level error; only the per-property indexer reports
        /// anything.
        /// </summary>
        public string Error => null;

        public string this[string columnName]
        {
            get
            {
                // Feeds binding validation: only FormatName has a rule, and whitespace-only text
                // counts as blank; every other column reports no error.
                if (columnName == nameof(FormatName))
                {
                    if (string.IsNullOrWhiteSpace(_formatName))
                        return "Format Name cannot be blank.";
                }

                return null;
            }
        }

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected void onPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        #endregion
    }
}
