/*
 * Presents a checklist of series names for one voucher type and reports which ones are checked.
 * SetData builds the list and marks the names found in the pre-checked set. okExecute gathers the
 * checked names in list order and raises SeriesSelected, then closes only in popup mode. Back
 * either raises RequestClose in popup mode or navigates the main window's frame back.
 */
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    public class SeriesCheckItem : ViewModelBase
    {
        /// <summary>
        /// Has no change notification, so a change made after the item is created does not reach a
        /// bound view.
        /// </summary>
        public string Name { get; set; }

        private bool _isChecked;
        public bool IsChecked
        {
            get => _isChecked;
            set { _isChecked = value; OnPropertyChanged(nameof(IsChecked)); }
        }
    }

    public class frmSeriesListViewModel : ViewModelBase
    {
        public event EventHandler RequestClose;
        public event EventHandler<List<string>> SeriesSelected;

        private bool _isPopupMode;
        public bool IsPopupMode
        {
            get => _isPopupMode;
            set { _isPopupMode = value; OnPropertyChanged(nameof(IsPopupMode)); OnPropertyChanged(nameof(ShowTopBar)); }
        }

        public bool ShowTopBar => !IsPopupMode;

        private TopBarMenuMasterViewModel _topMenu;
        public TopBarMenuMasterViewModel TopMenu
        {
            get => _topMenu;
            set { _topMenu = value; OnPropertyChanged(nameof(TopMenu)); }
        }

        private string _heading;
        public string Heading
        {
            get => _heading;
            set { _heading = value; OnPropertyChanged(nameof(Heading)); }
        }

        /// <summary>
        /// The reference never changes; SetData clears and refills this same collection, so
        /// existing bindings keep seeing it.
        /// </summary>
        public ObservableCollection<SeriesCheckItem> SeriesItems { get; } = new ObservableCollection<SeriesCheckItem>();

        public ICommand OkCommand { get; }

        public frmSeriesListViewModel(bool isPopup)
        {
            IsPopupMode = isPopup;
            TopMenu = new TopBarMenuMasterViewModel
            {
                TitleText = "Select Series(s)",
                UsedForListing = false,
                StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                BackCommand = new RelayCommand(executeBack)
            };
            OkCommand = new RelayCommand(okExecute);
        }

        /// <summary>
        /// A null type name gives the heading "Vch. Type : ". Pre-checked names go into a HashSet,
        /// where matching is exact and case-sensitive: series A, B, C with pre-checked B leaves
        /// only B checked. A null series list leaves the list empty, and each call replaces the
        /// previous items.
        /// </summary>
        public void SetData(string vchTypeName, IEnumerable<string> series, IEnumerable<string> preChecked = null)
        {
            Heading = "Vch. Type : " + (vchTypeName ?? string.Empty);
            HashSet<string> preSet = new HashSet<string>(preChecked ?? Enumerable.Empty<string>());
            SeriesItems.Clear();
            if (series != null)
            {
                foreach (string s in series)
                {
                    SeriesItems.Add(new SeriesCheckItem { Name = s, IsChecked = preSet.Contains(s) });
                }
            }
        }

        private void okExecute(object obj)
        {
            // When nothing is checked, an empty list is still raised.
            List<string> selected = SeriesItems.Where(x => x.IsChecked).Select(x => x.Name).ToList();
            SeriesSelected?.Invoke(this, selected);

            // In page mode the view stays open after the event.
            if (IsPopupMode)
                RequestClose?.Invoke(this, EventArgs.Empty);
        }

        private void executeBack(object obj)
        {
            if (IsPopupMode)
            {
                RequestClose?.Invoke(this, EventArgs.Empty);
                return;
            }

            // Does nothing when the main window is not a MainWindow or the frame has no page to go
            // back to.
            if (Application.Current.MainWindow is MainWindow mainWin)
            {
                if (mainWin.MainFrame.NavigationService.CanGoBack)
                    mainWin.MainFrame.NavigationService.GoBack();
            }
        }
    }
}
