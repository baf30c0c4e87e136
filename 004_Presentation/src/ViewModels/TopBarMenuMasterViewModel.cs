/*
 * Drives the title bar of a form: the title, a favourite star kept in step with FavoritesService,
 * a settings popup, export and back buttons, an optional format picker and an action button list.
 * Setting TitleText looks up whether that title is a favourite, loads the matching star image, and
 * hides the star when the title contains "Modify". A star click flips the local state and passes
 * the title to FavoritesService.ToggleFavorite. The service's static FavoriteAdded and
 * FavoriteRemoved events update any bar whose title equals the item's OriginalTitle. Picking a
 * different format index forwards that index to FavoriteTypeChangedCommand, and the download and
 * email buttons appear only on listings whose feature switches are on.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Presentation.Commands;
using Presentation.Controls;
using Presentation.Helpers;
using Presentation.Services;

namespace Presentation.ViewModels
{
    public class TopBarMenuMasterViewModel : INotifyPropertyChanged
    {
        private string _titleText;
        private bool _isStarred;
        /// <summary>
        /// The star starts visible. Within this class only the TitleText setter changes it, and
        /// only to false, so a bar whose title once contained "Modify" keeps the star hidden even
        /// after a later retitle.
        /// </summary>
        private bool _showStarButton = true;

        private bool _isSettingsOpen;
        private bool _usedForListing;
        /// <summary>
        /// Export and back both start enabled; the host turns them off through the public setters.
        /// </summary>
        private bool _isExportEnabled = true;
        private bool _isBackEnabled = true;

        public event PropertyChangedEventHandler PropertyChanged;

        public ICommand ToggleStarCommand { get; set; }

        public bool IsStarred
        {
            get => _isStarred;
            set
            {
                _isStarred = value;
                OnPropertyChanged(nameof(IsStarred));
            }
        }

        /// <summary>When false, the star icon is hidden (e.g. Modify master forms).</summary>
        public bool ShowStarButton
        {
            get => _showStarButton;
            set
            {
                _showStarButton = value;
                OnPropertyChanged(nameof(ShowStarButton));
            }
        }

        public bool IsSettingsOpen
        {
            get => _isSettingsOpen;
            set
            {
                _isSettingsOpen = value;
                OnPropertyChanged(nameof(IsSettingsOpen));
            }
        }

        public ICommand ToggleSettingsCommand { get; set; }

        public ICommand Export1Cmd { get; set; }
        public ICommand Export2Cmd { get; set; }
        public ICommand Export3Cmd { get; set; }
        public ICommand BackCommand { get; set; }

        public bool UsedForListing
        {
            get => _usedForListing;
            set
            {
                _usedForListing = value;
                // Both Show properties are computed from UsedForListing, so they are re-announced
                // here. This class raises nothing when the feature switches they also read change,
                // so such a change shows only on the next UsedForListing assignment.
                OnPropertyChanged(nameof(UsedForListing));
                OnPropertyChanged(nameof(ShowDownloadButton));
                OnPropertyChanged(nameof(ShowEmailButton));
            }
        }

        /// <summary>Export download, gated by BMG_EXPORT_REPORTS_EXCEL_PDF.</summary>
        public bool ShowDownloadButton =>
            UsedForListing &&
            Controller.Constants.FeatureGate.IsEnabled("BMG_EXPORT_REPORTS_EXCEL_PDF");

        /// <summary>Email / SMS / WhatsApp, gated by BMG_EMAIL_SMS_WHATSAPP_BUSY.</summary>
        public bool ShowEmailButton =>
            UsedForListing &&
            Controller.Constants.FeatureGate.IsEnabled("BMG_EMAIL_SMS_WHATSAPP_BUSY");

        public bool IsExportEnabled
        {
            get => _isExportEnabled;
            set
            {
                _isExportEnabled = value;
                OnPropertyChanged(nameof(IsExportEnabled));
            }
        }

        public bool IsBackEnabled
        {
            get => _isBackEnabled;
            set
            {
                _isBackEnabled = value;
                OnPropertyChanged(nameof(IsBackEnabled));
            }
        }

        public string TitleText
        {
            get => _titleText;
            set
            {
                _titleText = value;
                OnPropertyChanged(nameof(TitleText));
                // UpdateStarState must run after the field is stored, because it reads TitleText.
                // A null or empty title leaves IsStarred and StarSource as they were.
                UpdateStarState();
                // Hide the star on Modify master forms
                if (!string.IsNullOrEmpty(_titleText) &&
                    _titleText.IndexOf("Modify", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    // The match ignores case, so "Modify State" and "MODIFY STATE" both hide the
                    // star, while "Create State" leaves ShowStarButton untouched.
                    ShowStarButton = false;
                }
            }
        }

        public ObservableCollection<string> SettingsMenuItems { get; set; }

        /// <summary>
        /// These are images for the bar's buttons, assigned by the host. Of them, only starSource
        /// is also set by this class.
        /// </summary>
        private ImageSource starSource;
        private ImageSource backCommandSource;
        private ImageSource settingSource;
        private ImageSource export3Source;
        private ImageSource export2Source;
        private ImageSource export1Source;

        public ImageSource StarSource
        {
            get => starSource;
            set
            {
                starSource = value;
                OnPropertyChanged(nameof(StarSource));
            }
        }

        public ImageSource BackCommandSource
        {
            get => backCommandSource;
            set
            {
                backCommandSource = value;
                OnPropertyChanged(nameof(BackCommandSource));
            }
        }

        public ImageSource SettingSource
        {
            get => settingSource;
            set
            {
                settingSource = value;
                OnPropertyChanged(nameof(SettingSource));
            }
        }

        public ImageSource Export3Source
        {
            get => export3Source;
            set
            {
                export3Source = value;
                OnPropertyChanged(nameof(Export3Source));
            }
        }

        public ImageSource Export2Source
        {
            get => export2Source;
            set
            {
                export2Source = value;
                OnPropertyChanged(nameof(Export2Source));
            }
        }

        public ImageSource Export1Source
        {
            get => export1Source;
            set
            {
                export1Source = value;
                OnPropertyChanged(nameof(Export1Source));
            }
        }

        private ObservableCollection<string> _formatTypeItems;
        private int _selectedFormatIndex;

        public ObservableCollection<string> FormatTypeItems
        {
            get => _formatTypeItems;
            set
            {
                _formatTypeItems = value;
                OnPropertyChanged(nameof(FormatTypeItems));
                OnPropertyChanged(nameof(HasFormatTypes));
            }
        }

        /// <summary>
        /// This is true only for a non-null list with at least one entry. Adding items to the same
        /// collection later raises no change for HasFormatTypes; only assigning a new
        /// FormatTypeItems does.
        /// </summary>
        public bool HasFormatTypes => _formatTypeItems != null && _formatTypeItems.Count > 0;

        public int SelectedFormatIndex
        {
            get => _selectedFormatIndex;
            set
            {
                // The equality check stops a rebind of the same index from firing the command
                // again: setting 2 twice runs FormatTypeChangedCommand once. The command receives
                // the new index as its parameter. When no command is set, the index is still
                // stored and nothing else happens.
                if (_selectedFormatIndex != value)
                {
                    _selectedFormatIndex = value;
                    OnPropertyChanged(nameof(SelectedFormatIndex));
                    // Trigger format type change
                    FormatTypeChangedCommand?.Execute(value);
                }
            }
        }

        public ICommand FormatTypeChangedCommand { get; set; }

        /// <summary>
        /// The caption reads "Action" until the host assigns another one.
        /// </summary>
        private string _actionButtonCaption = "Action";
        private IEnumerable<ButtonItem> _actionButtonList;
        private double _actionButtonWidth;
        private ICommand _actionButtonCommand;

        public string ActionButtonCaption
        {
            get => _actionButtonCaption;
            set
            {
                _actionButtonCaption = value;
                OnPropertyChanged(nameof(ActionButtonCaption));
            }
        }

        public IEnumerable<ButtonItem> ActionButtonList
        {
            get => _actionButtonList;
            set
            {
                _actionButtonList = value;
                OnPropertyChanged(nameof(ActionButtonList));
            }
        }

        public double ActionButtonWidth
        {
            get => _actionButtonWidth;
            set
            {
                _actionButtonWidth = value;
                OnPropertyChanged(nameof(ActionButtonWidth));
            }
        }

        public ICommand ActionButtonCommand
        {
            get => _actionButtonCommand;
            set
            {
                _actionButtonCommand = value;
                OnPropertyChanged(nameof(ActionButtonCommand));
            }
        }

        public TopBarMenuMasterViewModel()
        {
            // The command delegates to ToggleStar, which ignores clicks while the bar has no
            // title.
            ToggleStarCommand = new RelayCommand(o =>
            {
                ToggleStar();
            });

            ToggleSettingsCommand = new RelayCommand(o =>
            {
                IsSettingsOpen = !IsSettingsOpen;
            });

            // Command to toggle Settings popup

            ToggleSettingsCommand = new RelayCommand(o =>
            {
                IsSettingsOpen = !IsSettingsOpen;
            });

            // The list starts empty so the view can bind to it before the host fills it.
            SettingsMenuItems = new ObservableCollection<string>();

            // Listen for favorite changes from anywhere in the app.
            // This keeps the TopBar star icon in sync when the bookmark is removed elsewhere.
            FavoritesService.FavoriteRemoved += OnFavoriteRemoved;
            // The events are static, so the bar control detaches the handlers when it is unloaded
            // (ListenToFavorites) and the service does not keep a closed form's bar alive.
            FavoritesService.FavoriteAdded += OnFavoriteAdded;
        }

        /// <summary>
        /// Attaches (true) or detaches (false) the favourite handlers; attaching again keeps one pair.
        /// </summary>
        public void ListenToFavorites(bool listen)
        {
            // The constructor has already attached one pair of handlers. Removing both first means
            // that calling ListenToFavorites(true) after construction does not leave a second pair
            // that would run each update twice.
            FavoritesService.FavoriteRemoved -= OnFavoriteRemoved;
            FavoritesService.FavoriteAdded -= OnFavoriteAdded;
            // With false, the method stops after the removal, so this bar no longer reacts to
            // favourites changed elsewhere.
            if (!listen) return;
            FavoritesService.FavoriteRemoved += OnFavoriteRemoved;
            FavoritesService.FavoriteAdded += OnFavoriteAdded;
        }

        // ── FavoritesService event handlers ─────────────────────────────────

        private void OnFavoriteRemoved(object sender, FavoriteItem item)
        {
            // If this VM's current form was unstarred elsewhere, sync the icon to empty
            if (item.OriginalTitle == TitleText)
            {
                // The comparison is exact and case-sensitive: a favourite whose OriginalTitle is
                // "create state" does not clear a bar titled "Create State". The state and image
                // are set directly rather than through ToggleStar, which would call the service
                // again.
                IsStarred = false;
                StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png");
            }
        }

        /// <summary>
        /// This mirrors the removal handler: a favourite added anywhere for this exact title fills
        /// the star. Like that handler, it changes only IsStarred and StarSource and does not call
        /// FavoritesService.
        /// </summary>
        private void OnFavoriteAdded(object sender, FavoriteItem item)
        {
            if (item.OriginalTitle == TitleText)
            {
                IsStarred = true;
                StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-filled.png");
            }
        }

        /// <summary>
        /// Called with no argument, the empty name tells WPF bindings that every property may have
        /// changed.
        /// </summary>
        private void OnPropertyChanged(string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        private void ToggleStar()
        {
            // Without a title there is no name to pass to FavoritesService, so the click does
            // nothing.
            if (string.IsNullOrEmpty(TitleText)) return;

            // The local state and icon flip before the service call, so the star image changes
            // immediately on click.
            IsStarred = !IsStarred;
            StarSource = IsStarred
                ? ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-filled.png")
                : ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png");

            // TitleText is passed as the title, the same string the event handlers compare against
            // each item's OriginalTitle.
            FavoritesService.ToggleFavorite(TitleText, null);
        }

        /// <summary>
        /// Reads the stored favourite state for the current title instead of flipping it, so it can
        /// be called at any time to resync. True loads the filled star and false the empty one.
        /// </summary>
        public void UpdateStarState()
        {
            if (!string.IsNullOrEmpty(TitleText))
            {
                IsStarred = FavoritesService.IsFavoriteByOriginalTitle(TitleText);
                StarSource = IsStarred
                    ? ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-filled.png")
                    : ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png");
            }
        }

        /// <summary>
        /// Use this when you need to set the favorite state to a specific value.
        /// </summary>
        public void SetStarState(bool isStarred)
        {
            // Sets the star without asking or updating FavoritesService, so the icon can differ
            // from what the service holds until UpdateStarState or a service event brings it back
            // in line.
            IsStarred = isStarred;
            StarSource = IsStarred
                ? ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-filled.png")
                : ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png");
        }
    }
}
