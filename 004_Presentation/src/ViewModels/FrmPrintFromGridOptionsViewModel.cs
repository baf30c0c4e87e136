/*
 * Backs a print-from-grid options form that holds the type, series, grid number and effective date
 * range as bindable strings. It also supplies a single top bar entry whose back button raises
 * CloseRequested. The constructor puts a placeholder in every text field ("Select", or a date
 * mask), so the view shows a prompt before anything is chosen.
 */
using Presentation.Commands;
using Presentation.Helpers;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    public class FrmPrintFromGridOptionsViewModel : ViewModelBase
    {
        /// <summary>
        /// The constructor puts a single top bar entry in this collection, and the view binds the
        /// bar through it.
        /// </summary>
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        private string _typeText;
        public string TypeText
        {
            get { return _typeText; }
            set { SetProperty(ref _typeText, value, nameof(TypeText)); }
        }

        private string _seriesText;
        public string SeriesText
        {
            get { return _seriesText; }
            set { SetProperty(ref _seriesText, value, nameof(SeriesText)); }
        }

        private string _gridNoText;
        public string GridNoText
        {
            get { return _gridNoText; }
            set { SetProperty(ref _gridNoText, value, nameof(GridNoText)); }
        }

        /// <summary>
        /// Kept as text rather than a date type, so the date mask placeholder and an entered date
        /// share the same field.
        /// </summary>
        private string _effectiveFromDate;
        public string EffectiveFromDate
        {
            get { return _effectiveFromDate; }
            set { SetProperty(ref _effectiveFromDate, value, nameof(EffectiveFromDate)); }
        }

        private string _effectiveTillDate;
        public string EffectiveTillDate
        {
            get { return _effectiveTillDate; }
            set { SetProperty(ref _effectiveTillDate, value, nameof(EffectiveTillDate)); }
        }

        public ICommand OkCommand { get; }

        /// <summary>
        /// Raised only by the top bar's back button; because of the null-conditional call, a back
        /// press does nothing when no handler is attached.
        /// </summary>
        public event EventHandler CloseRequested;

        public FrmPrintFromGridOptionsViewModel()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    // The image paths are relative and are resolved by ImageLoader, so they depend
                    // on the asset layout it expects.
                    TitleText = "Print From Grid",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCommandExecute),
                }
            };

            TypeText = "Select";
            SeriesText = "Select";
            GridNoText = "Select";
            // Both dates start as the mask text, not as a parsed date, so a reader of these
            // properties must allow for the placeholder.
            EffectiveFromDate = "DD-MM-YYYY";
            EffectiveTillDate = "DD-MM-YYYY";

            // The lambda drops RelayCommand's object parameter and adapts the command to a
            // parameterless method.
            OkCommand = new RelayCommand(_ => onOk());
        }

        private void backCommandExecute(object obj)
        {
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        private void onOk()
        {
        }
    }
}
