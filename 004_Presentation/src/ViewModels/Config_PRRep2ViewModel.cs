/*
 * Backs the screen for configuring the body of a sales invoice print format, holding bindable text
 * fields, a one-entry top bar menu and seven commands. Each text property setter goes through
 * SetProperty, so the bound view follows every assignment. The constructor builds the menu, seeds
 * the fields and connects every command to its private handler. The menu's back arrow leads to
 * backCommandExecute, which raises CloseRequested so the hosting window can close itself.
 * setFormatName can be called after construction to replace the placeholder in the format header.
 */
using Presentation.Commands;
using Presentation.Helpers;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    /// <summary>
    /// ViewModel for Configure Sales Invoice Body Format (Config_PRRep2).
    /// </summary>
    public class Config_PRRep2ViewModel : ViewModelBase
    {
        /// <summary>
        /// Holds exactly one top bar entry, created in the constructor. Its back command is the
        /// only place in this class that leads to CloseRequested.
        /// </summary>
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        /// <summary>
        /// Header text of the form 'Format : &lt;name&gt;'. It starts as 'Format : XXXX', and
        /// setFormatName replaces the suffix, so setFormatName("A4") gives 'Format : A4'.
        /// </summary>
        private string _formatText;
        public string FormatText
        {
            get => _formatText;
            set => SetProperty(ref _formatText, value);
        }

        private string _itemsInformation;
        public string ItemsInformation
        {
            get => _itemsInformation;
            set => SetProperty(ref _itemsInformation, value);
        }

        private string _grandTotalsInformation;
        public string GrandTotalsInformation
        {
            get => _grandTotalsInformation;
            set => SetProperty(ref _grandTotalsInformation, value);
        }

        private string _subTotalsInformation;
        public string SubTotalsInformation
        {
            get => _subTotalsInformation;
            set => SetProperty(ref _subTotalsInformation, value);
        }

        private string _totalCarryOverInformation;
        public string TotalCarryOverInformation
        {
            get => _totalCarryOverInformation;
            set => SetProperty(ref _totalCarryOverInformation, value);
        }

        private string _billSundriesInformation;
        public string BillSundriesInformation
        {
            get => _billSundriesInformation;
            set => SetProperty(ref _billSundriesInformation, value);
        }

        private string _totalBroughtDownInformation;
        public string TotalBroughtDownInformation
        {
            get => _totalBroughtDownInformation;
            set => SetProperty(ref _totalBroughtDownInformation, value);
        }

        private string _colorCode;
        public string ColorCode
        {
            get => _colorCode;
            set => SetProperty(ref _colorCode, value);
        }

        public ICommand PrintStylesCommand { get; }
        public ICommand FieldsAvailableCommand { get; }
        public ICommand LoadDefaultCommand { get; }
        public ICommand PickColorCommand { get; }
        public ICommand AdvanceUsageCommand { get; }
        public ICommand PreviewCommand { get; }
        public ICommand SaveCommand { get; }

        /// <summary>
        /// Event raised when the modal window is requested to close via the back command.
        /// </summary>
        public event System.EventHandler CloseRequested;

        /// <summary>
        /// The menu is built first so its back command is bound before any field is seeded. The
        /// fields and commands are then set up independently of each other.
        /// </summary>
        public Config_PRRep2ViewModel()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Configure Sales Invoice Body",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCommandExecute)
                }
            };

            FormatText = "Format : XXXX";
            // The six information fields start as empty strings rather than null.
            ItemsInformation = string.Empty;
            GrandTotalsInformation = string.Empty;
            SubTotalsInformation = string.Empty;
            TotalCarryOverInformation = string.Empty;
            BillSundriesInformation = string.Empty;
            TotalBroughtDownInformation = string.Empty;
            ColorCode = "CSS";

            // Each command ignores its parameter and is created without a can-execute predicate.
            PrintStylesCommand = new RelayCommand(_ => onPrintStyles());
            FieldsAvailableCommand = new RelayCommand(_ => onFieldsAvailable());
            LoadDefaultCommand = new RelayCommand(_ => onLoadDefault());
            PickColorCommand = new RelayCommand(_ => onPickColor());
            AdvanceUsageCommand = new RelayCommand(_ => onAdvanceUsage());
            PreviewCommand = new RelayCommand(_ => onPreview());
            SaveCommand = new RelayCommand(_ => onSave());
        }

        /// <summary>
        /// The event is raised with EventArgs.Empty. When no window has subscribed, the
        /// null-conditional call leaves the back arrow with no effect.
        /// </summary>
        private void backCommandExecute(object obj)
        {
            CloseRequested?.Invoke(this, System.EventArgs.Empty);
        }

        private void onPrintStyles()
        {
        }

        private void onFieldsAvailable()
        {
        }

        private void onLoadDefault()
        {
        }

        private void onPickColor()
        {
        }

        private void onAdvanceUsage()
        {
        }

        private void onPreview()
        {
        }

        private void onSave()
        {
        }

        /// <summary>
        /// Sets the format name parameter.
        /// </summary>
        public void setFormatName(string formatName)
        {
            // In C#, concatenating a null name yields 'Format : ' with nothing after it.
            FormatText = "Format : " + formatName;
        }
    }
}
