/*
 * Backs a form for entering a state's name and code. It holds two length-capped text fields and
 * three commands, which are exposed both on their own and as a labelled button list. It also
 * reports a fixed IKeyHandler profile: the save key runs the same routine as the Save button, the
 * copy, previous, next and print actions are off, and the delete, quit and record-navigation
 * handlers do nothing.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Presentation.Commands;
using Presentation.Controls;
using Presentation.Services;

namespace Presentation.ViewModels
{
    public class StateMasterViewModel : ViewModelBase, IKeyHandler
    {
        private string _stateName;
        private string _stateCode;
        private string _titleText;
        private IEnumerable<ButtonItem> _actionItems;
        private bool _keyPressed;

        public string StateName
        {
            get => _stateName;
            set
            {
                // A value longer than 40 characters is dropped without notice: SetProperty is
                // never reached, so the field keeps its old text. A 41-character paste leaves
                // StateName as it was, while null passes through.
                if (value == null || value.Length <= 40)
                    SetProperty(ref _stateName, value);
            }
        }

        public string StateCode
        {
            get => _stateCode;
            set
            {
                // This uses the same rule with a two-character cap: "MH" is stored, but "MAH" is
                // discarded and the previous code stays.
                if (value == null || value.Length <= 2)
                    SetProperty(ref _stateCode, value);
            }
        }

        public string TitleText { get => _titleText; set => SetProperty(ref _titleText, value); }
        public ICommand SaveCommand { get; }
        public ICommand SaveAndNewCommand { get; }
        public ICommand CancelCommand { get; }
        public IEnumerable<ButtonItem> ActionItems { get => _actionItems; set => SetProperty(ref _actionItems, value); }

        public StateMasterViewModel()
        {
            TitleText = "Create State";
            SaveCommand = new RelayCommand(_ => SaveState());
            SaveAndNewCommand = new RelayCommand(_ => SaveAndNew());
            CancelCommand = new RelayCommand(_ => Cancel());
            // The buttons reuse the command instances created just above, so this list must be
            // built after them. Built earlier, each ButtonItem would get a null Command.
            ActionItems = new List<ButtonItem>
            {
                new ButtonItem { Label = "Save", Command = SaveCommand },
                new ButtonItem { Label = "Save & New", Command = SaveAndNewCommand },
                new ButtonItem { Label = "Cancel", Command = CancelCommand }
            };
        }

        private void SaveState()
        {
        }

        private void SaveAndNew()
        {
            SaveState();
            // Empty strings pass both length checks, so after saving the two fields are reset and
            // the form is ready for the next entry.
            StateName = string.Empty;
            StateCode = string.Empty;
        }

        private void Cancel()
        {
        }

        #region IKeyHandler Implementation
        public string FormTag => "MASTER";
        public int FormState => 0;
        /// <summary>
        /// InputMode is implemented explicitly, so it can be read only through an IKeyHandler
        /// reference, not on the view model's own type.
        /// </summary>
        int IKeyHandler.InputMode => 1;
        /// <summary>
        /// KeyPressed is a plain field assignment with no change notification, so a binding to it
        /// is not refreshed when the key handler sets it.
        /// </summary>
        public bool KeyPressed { get => _keyPressed; set => _keyPressed = value; }
        public bool AllowCopyRec => false;
        public bool AllowPrevRec => false;
        public bool AllowNextRec => false;
        public bool AllowPrintRec => false;
        public bool IsPopupOpen => false;

        /// <summary>
        /// The keyboard save goes through SaveState, the routine behind SaveCommand, so the key and
        /// the button behave alike.
        /// </summary>
        public void saveRec() => SaveState();
        public void deleteRec() { }
        public void quitRec() { }
        public void copyRec() { }
        public void prevRec() { }
        public void nextRec() { }
        public void printRec() { }
        #endregion
    }
}
