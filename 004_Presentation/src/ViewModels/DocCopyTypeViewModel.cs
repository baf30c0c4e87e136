/*
 * Edits the five titles printed on successive copies of a document for one report id: the first to
 * fourth copies, plus one shared title for the fifth copy and above. The constructor stores the id
 * and mode, builds the save command and top bar, and fills in default titles. In modify mode (the
 * default, 2) it then overwrites them from PrintingService, keeping a default wherever the stored
 * title is empty. Save checks that no title is blank, normalizes whitespace into a CopyTitleDTO
 * and hands it to PrintingService; success closes the page through NavigationService.
 * IDataErrorInfo reports the same blank-title rule per field for binding.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Presentation.Commands;
using Presentation.ViewModels;
using Presentation.Services;
using Domain.DTOs;
using Controller.Printing.Services;
using Presentation.Helpers;
using Presentation.Views;

namespace Presentation.ViewModels
{
    public class DocCopyTypeViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// The report id passed to the constructor. It selects which configuration is loaded and is
        /// written back as the DTO's type.
        /// </summary>
        public short _repId;
        /// <summary>
        /// The only comparisons are with 1 and 2. Any other value loads nothing, like New, but gets
        /// the Modify title in the top bar.
        /// </summary>
        private int _mode; // 1=New, 2=Modify

        private string _oldFirstCopy;
        private string _oldSecondCopy;
        private string _oldThirdCopy;
        private string _oldFourthCopy;
        private string _oldFifthCopyAndAbove;

        /// <summary>
        /// These are the titles bound to the view. They start as the built-in defaults and are what
        /// validation and save read.
        /// </summary>
        private string _firstCopy;
        private string _secondCopy;
        private string _thirdCopy;
        private string _fourthCopy;
        private string _fifthCopyAndAbove;

        public event PropertyChangedEventHandler PropertyChanged;

        private void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        //Observable Collection Property
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        public ICommand SaveCommand { get; set; }

        // Data Properties
        public string FirstCopy
        {
            get { return _firstCopy; }
            set { _firstCopy = value; onPropertyChanged(); }
        }

        public string SecondCopy
        {
            get { return _secondCopy; }
            set { _secondCopy = value; onPropertyChanged(); }
        }

        public string ThirdCopy
        {
            get { return _thirdCopy; }
            set { _thirdCopy = value; onPropertyChanged(); }
        }

        public string FourthCopy
        {
            get { return _fourthCopy; }
            set { _fourthCopy = value; onPropertyChanged(); }
        }

        public string FifthCopyAndAbove
        {
            get { return _fifthCopyAndAbove; }
            set { _fifthCopyAndAbove = value; onPropertyChanged(); }
        }

        // Constructor
        public DocCopyTypeViewModel(short repId,int mode = 2)
        {
            // _mode must be set before initializeTopMenu because the title text is chosen from it.
            // Defaults are applied before loading so that any title the store leaves empty keeps
            // its default.
            _mode = mode;
            _repId = repId;
            initializeCommands();
            initializeTopMenu();
            initializeDefaults();
            
            if (_mode == 2)
            {
                loadExistingData();
            }
        }

        private void initializeCommands()
        {
            SaveCommand = new RelayCommand(executeSave, canExecuteSave);
        }

        private void initializeTopMenu()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                // Mode 1 gets the Configure title; every other value, including the default 2,
                // gets Modify.
                TitleText = _mode == 1 ? "Configure Print Copy Title" : "Modify Print Copy Title",
                UsedForListing = false,
                StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                BackCommand = new RelayCommand(executeBackCommand, null)
                }
            };
        }

        private void executeBackCommand()
        {
            closeForm();
        }

        /// <summary>
        /// Closes by page type through the shared NavigationService instance, so it needs no
        /// reference to the view itself.
        /// </summary>
        private void closeForm()
        {
            NavigationService.Instance.ClosePage(typeof(DocCopyType));
        }

        /// <summary>
        /// Assigns through the properties, so each title raises PropertyChanged even during
        /// construction.
        /// </summary>
        private void initializeDefaults()
        {
            FirstCopy = "Original Copy";
            SecondCopy = "Duplicate Copy";
            ThirdCopy = "Triplicate Copy";
            FourthCopy = "Quadruplicate Copy";
            FifthCopyAndAbove = "Extra Copy";
        }

        private void loadExistingData()
        {
            // Load existing data from database and populate properties
            CopyTitleDTO dto = loadDataFromDTO(_repId);
            
            // A stored empty title1 falls back to "Original Copy", and a stored "Gate Pass" is
            // kept. IsNullOrEmpty keeps a title of only spaces, which validateAllFields then
            // rejects on save.
            FirstCopy = string.IsNullOrEmpty(dto.title1) ? "Original Copy" : dto.title1;
            SecondCopy = string.IsNullOrEmpty(dto.title2) ? "Duplicate Copy" : dto.title2;
            ThirdCopy = string.IsNullOrEmpty(dto.title3) ? "Triplicate Copy" : dto.title3;
            FourthCopy = string.IsNullOrEmpty(dto.title4) ? "Quadruplicate Copy" : dto.title4;
            FifthCopyAndAbove = string.IsNullOrEmpty(dto.title5) ? "Extra Copy" : dto.title5;            
        }

        /// <summary>
        /// Creates a new PrintingService for each call and returns whatever
        /// loadCopyTitleConfiguration gives for the id.
        /// </summary>
        private CopyTitleDTO loadDataFromDTO(short repId)
        {
            var printingService = new PrintingService();
            var dto = printingService?.loadCopyTitleConfiguration(repId);
            return dto;
        }

        // Command Methods
        private bool canExecuteSave(object parameter)
        {
            return true; // Always allow save
        }

        private void executeSave(object parameter)
        {
            // validateAllFields shows its own message box, so an invalid form returns here without
            // touching the service.
            if (!validateAllFields())
                return;

            // Exceptions thrown while building or saving the DTO are caught and shown in a message
            // box, and the page stays open.
            try
            {
                // true means the service accepted the configuration. false shows the failure popup
                // and leaves the page open.
                bool success = saveDocCopyType();
                if (success)
                {
                    PopupService.Instance.ShowSuccess("Success", "Print Copy Title configuration saved successfully!", () => { closeForm(); });                    
                    closeForm();
                }
                else
                {
                    PopupService.Instance.ShowError("Failure", "Failed to save Title Configuration"); 
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error saving configuration: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Checks the fields in order from First to Fifth and stops at the first blank one, so the
        /// user sees one message at a time. Whitespace-only text counts as blank.
        /// </summary>
        private bool validateAllFields()
        {
            if (string.IsNullOrWhiteSpace(FirstCopy))
            {
                MessageBox.Show("First Copy title is required.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            if (string.IsNullOrWhiteSpace(SecondCopy))
            {
                MessageBox.Show("Second Copy title is required.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            if (string.IsNullOrWhiteSpace(ThirdCopy))
            {
                MessageBox.Show("Third Copy title is required.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            if (string.IsNullOrWhiteSpace(FourthCopy))
            {
                MessageBox.Show("Fourth Copy title is required.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            if (string.IsNullOrWhiteSpace(FifthCopyAndAbove))
            {
                MessageBox.Show("Fifth Copy & Above title is required.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds the DTO first, then a fresh PrintingService saves it, and its boolean result
        /// flows back to executeSave unchanged.
        /// </summary>
        private bool saveDocCopyType()
        {
            CopyTitleDTO docCopyDTO = populateDTO();
            var printingService = new PrintingService();
            return printingService.saveDocCopyConfiguration(docCopyDTO);
        }

        private CopyTitleDTO populateDTO()
        {
            // For example, "  Original    Copy " is stored as "Original Copy", and a null title
            // becomes an empty string instead of throwing. rectype is the fixed value 22 on every
            // save, and type carries _repId.
            var dto = new CopyTitleDTO
            {
                // Normalize whitespace: trim and collapse internal whitespace to single spaces
                title1 = System.Text.RegularExpressions.Regex.Replace((FirstCopy ?? string.Empty).Trim(), "\\s+", " "),
                title2 = System.Text.RegularExpressions.Regex.Replace((SecondCopy ?? string.Empty).Trim(), "\\s+", " "),
                title3 = System.Text.RegularExpressions.Regex.Replace((ThirdCopy ?? string.Empty).Trim(), "\\s+", " "),
                title4 = System.Text.RegularExpressions.Regex.Replace((FourthCopy ?? string.Empty).Trim(), "\\s+", " "),
                title5 = System.Text.RegularExpressions.Regex.Replace((FifthCopyAndAbove ?? string.Empty).Trim(), "\\s+", " "),
                rectype = 22,
                type = _repId
            };
            return dto;
        }

        // IDataErrorInfo Implementation
        public string Error => null;

        /// <summary>
        /// Binding validation asks for each property by name. A returned message marks that field
        /// invalid and null means valid. Error is always null, so there is no object-level message.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case nameof(FirstCopy):
                        if (string.IsNullOrWhiteSpace(FirstCopy))
                            return "First Copy title is required.";
                        break;

                    case nameof(SecondCopy):
                        if (string.IsNullOrWhiteSpace(SecondCopy))
                            return "Second Copy title is required.";
                        break;

                    case nameof(ThirdCopy):
                        if (string.IsNullOrWhiteSpace(ThirdCopy))
                            return "Third Copy title is required.";
                        break;

                    case nameof(FourthCopy):
                        if (string.IsNullOrWhiteSpace(FourthCopy))
                            return "Fourth Copy title is required.";
                        break;

                    case nameof(FifthCopyAndAbove):
                        if (string.IsNullOrWhiteSpace(FifthCopyAndAbove))
                            return "Fifth Copy & Above title is required.";
                        break;
                }
                // Property names not listed, and listed properties that are filled in, both fall
                // through to null.
                return null;
            }
        }
    }
}
