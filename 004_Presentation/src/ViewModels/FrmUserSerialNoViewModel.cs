/*
 * Runs a small naming dialog. The caller sets the title, label and hint with Configure, passes the
 * item context through SetData, and reads the entered name with GetData after OK. OK rejects a
 * blank name or one equal to the hint text. On success it sets DialogResult and invokes OkAction.
 * The defaults label it as a structure-name prompt until Configure changes them, and LabelText
 * also feeds the validation messages.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Controller.Constants;
using Controller.DTOs;
using Controller.Services;
using Presentation.Services;
using System.Windows;
using System.Windows.Input;
using Presentation.Commands;

namespace Presentation.ViewModels
{
    public class FrmUserSerialNoViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Used by initializeDefaults until Configure replaces them.
        /// </summary>
        private const string DEFAULT_FORM_TITLE = "Add Structure";
        private const string DEFAULT_LABEL_TEXT = "Structure Name";
        private const string DEFAULT_TEXTBOX_HINT = "Enter Name";

        /// <summary>
        /// Kept from SetData; nothing in this class reads it back.
        /// </summary>
        private ItemDTO _itemDto;
        private bool _usedForBatchAutoNum;
        /// <summary>
        /// Only SetData writes this field, resetting it to false; its setter is private.
        /// </summary>
        private bool _entryDone;
        private string _formTitle;
        private string _labelText;
        private string _textBoxHint;
        private string _structureName;

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler RequestClose;

        private void onPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        #region Properties

        public bool EntryDone
        {
            get { return _entryDone; }
            private set
            {
                if (_entryDone != value)
                {
                    _entryDone = value;
                    onPropertyChanged(nameof(EntryDone));
                }
            }
        }

        public bool UsedForBatchAutoNum
        {
            get { return _usedForBatchAutoNum; }
            set
            {
                if (_usedForBatchAutoNum != value)
                {
                    _usedForBatchAutoNum = value;
                    onPropertyChanged(nameof(UsedForBatchAutoNum));
                }
            }
        }

        public string FormTitle
        {
            get { return _formTitle; }
            set
            {
                if (_formTitle != value)
                {
                    _formTitle = value;
                    onPropertyChanged(nameof(FormTitle));
                }
            }
        }

        public string LabelText
        {
            get { return _labelText; }
            set
            {
                if (_labelText != value)
                {
                    _labelText = value;
                    onPropertyChanged(nameof(LabelText));
                }
            }
        }

        public string TextBoxHint
        {
            get { return _textBoxHint; }
            set
            {
                if (_textBoxHint != value)
                {
                    _textBoxHint = value;
                    onPropertyChanged(nameof(TextBoxHint));
                }
            }
        }

        public string StructureName
        {
            get { return _structureName; }
            set
            {
                if (_structureName != value)
                {
                    _structureName = value;
                    onPropertyChanged(nameof(StructureName));
                }
            }
        }

        /// <summary>
        /// Starts false and becomes true only after OK passes validation; nothing in this class
        /// sets it back to false, including SetData.
        /// </summary>
        public bool DialogResult { get; private set; }

        #endregion

        #region Commands

        public ICommand OKCommand { get; set; }

        #endregion

        #region Actions

        public Action CloseAction { get; set; }

        /// <summary>
        /// Invoked after a valid OK; the view assigns it.
        /// </summary>
        public Action OkAction { get; set; }

        #endregion

        #region Constructor

        public FrmUserSerialNoViewModel()
        {
            initializeDefaults();
            initializeCommands();
        }

        #endregion

        #region Initialization Methods

        private void initializeDefaults()
        {
            FormTitle = DEFAULT_FORM_TITLE;
            LabelText = DEFAULT_LABEL_TEXT;
            TextBoxHint = DEFAULT_TEXTBOX_HINT;
        }

        private void initializeCommands()
        {
            OKCommand = new RelayCommand(okExecute, canOkExecute);
        }

        #endregion

        #region Command Methods

        private void okExecute(object obj)
        {
            try
            {
                // The hint check catches a box still showing its hint text, compared
                // case-insensitively; with the hint "Enter Name", the entry "enter name" is
                // refused.
                if (string.IsNullOrWhiteSpace(StructureName) ||
                    string.Equals(StructureName, TextBoxHint, StringComparison.OrdinalIgnoreCase))
                {
                    // The message is built from LabelText, so Configure changes it too; by default
                    // it reads "Please enter a valid Structure Name.".
                    PopupService.Instance.FieldInvalidMsg(
                        "Please enter a valid " + LabelText + ".", "Validation");
                    return;
                }

                // DialogResult is set before OkAction runs, so a handler that closes the view can
                // already read it.
                DialogResult = true;
                OkAction?.Invoke();
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Error", "Error: " + ex.Message);
            }
        }

        private bool canOkExecute(object obj)
        {
            // Always enabled; validation happens inside okExecute.
            return true;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Call before showing the dialog: it clears StructureName and EntryDone so a reused
        /// instance starts empty. Configure touches only the labels, so it may be called before or
        /// after this.
        /// </summary>
        public void SetData(ItemDTO dto, bool usedForBatch = false)
        {
            _itemDto = dto;
            UsedForBatchAutoNum = usedForBatch;
            EntryDone = false;
            StructureName = "";
        }

        /// <summary>
        /// Returns the text as entered, untrimmed; read it after DialogResult is true.
        /// </summary>
        public string GetData()
        {
            return StructureName;
        }

        public void Configure(string formTitle, string labelText, string textBoxHint)
        {
            FormTitle = formTitle;
            LabelText = labelText;
            TextBoxHint = textBoxHint;
        }

        #endregion

        #region IDataErrorInfo

        public string Error
        {
            get { return null; }
        }

        public string this[string columnName]
        {
            get
            {
                string error = null;

                // Only StructureName is checked for binding; with the default label, a blank value
                // gives "Structure Name cannot be blank.".
                if (columnName == nameof(StructureName) && string.IsNullOrWhiteSpace(StructureName))
                {
                    error = LabelText + " cannot be blank.";
                }

                return error;
            }
        }

        #endregion
    }
}
