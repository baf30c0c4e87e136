/*
 * Backs a tracking-number details form. The user picks one of four statuses from
 * StatusOfTrackingList, and that choice alone decides which of three parts are shown: the
 * tracking-number field, the close checkbox and the existing-number list, each through a computed
 * flag. Because those flags have no setters, the StatusOfTracking setter raises change notices for
 * them as well as for itself. The constructor builds the commands first, then the single-entry top
 * bar that reuses BackCommand, then the defaults through the setters.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Views;

namespace Presentation.ViewModels
{
    public class FrmDocIDViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void onPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        // Top Bar Menus
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        // Status of Tracking No.
        public ObservableCollection<string> StatusOfTrackingList { get; } = new ObservableCollection<string>
        {
            "New Tracking No.",
            "Existing Open",
            "Existing Closed",
            "Not Required",
        };

        public ObservableCollection<string> TrackingNoList { get; } = new ObservableCollection<string>();

        private string _statusOfTracking;
        /// <summary>
        /// The three flags test this value with case-sensitive equality against the literal list
        /// entries, so the strings in the flags and in StatusOfTrackingList must match exactly;
        /// renaming an entry in one place only changes which parts are shown.
        /// </summary>
        public string StatusOfTracking
        {
            get => this._statusOfTracking;
            set
            {
                this._statusOfTracking = value;
                this.onPropertyChanged();
                this.onPropertyChanged("IsTrackingNoVisible");
                this.onPropertyChanged("IsCloseTrackingNoVisible");
                this.onPropertyChanged("IsTrackingNoListVisible");
            }
        }

        /// <summary>
        /// Case by case: "New Tracking No." shows the number field but hides the close checkbox and
        /// the list; "Existing Open" and "Existing Closed" show all three; "Not Required" hides all
        /// three.
        /// </summary>
        public bool IsTrackingNoVisible
        {
            get { return this.StatusOfTracking != "Not Required"; }
        }

        public bool IsCloseTrackingNoVisible
        {
            get
            {
                return this.StatusOfTracking != "New Tracking No."
                    && this.StatusOfTracking != "Not Required";
            }
        }

        public bool IsTrackingNoListVisible
        {
            get
            {
                return this.StatusOfTracking == "Existing Open"
                    || this.StatusOfTracking == "Existing Closed";
            }
        }

        private string _trackingNo;
        public string TrackingNo
        {
            get => this._trackingNo;
            set
            {
                this._trackingNo = value;
                this.onPropertyChanged();
            }
        }

        private bool _closeTrackingNo;
        public bool CloseTrackingNo
        {
            get => this._closeTrackingNo;
            set
            {
                this._closeTrackingNo = value;
                this.onPropertyChanged();
            }
        }

        public ICommand BackCommand { get; }
        public ICommand OkCommand { get; }

        public FrmDocIDViewModel()
        {
            // Commands are created before initializeTopMenu because the top bar copies
            // this.BackCommand at build time; in the other order it would receive null.
            this.BackCommand = new RelayCommand(this.backCommandExecute);
            this.OkCommand = new RelayCommand(this.okCommandExecute);

            this.initializeTopMenu();
            this.initializeDefaults();
        }

        private void initializeTopMenu()
        {
            this.TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel()
                {
                    TitleText = "Tracking No. Details",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = this.BackCommand
                }
            };
        }

        private void initializeDefaults()
        {
            // Set through the setters so bindings receive notices; "" matches no list entry, which
            // gives the number field and the close checkbox shown and the list hidden.
            this.StatusOfTracking = "";
            this.TrackingNo = "";
            this.CloseTrackingNo = false;
        }

        private void backCommandExecute(object obj)
        {
        }

        private void okCommandExecute(object obj)
        {
        }
    }
}
