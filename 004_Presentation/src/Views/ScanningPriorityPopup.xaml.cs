/*
 * Lets the user order up to five scanning priorities, picked from those that the company settings
 * enable, and reports the chosen order as integer constants through OnSave. The page is its own
 * DataContext and exposes five bound priority text properties, a top-bar view model and a save
 * command. The constructor builds the list of available priorities, gives each list box its own
 * copy, hides the rows beyond the available count and fills in default texts; the overload then
 * replaces those defaults with a saved order. Saving converts the texts back to constants through
 * CommonFnc and appends any default priorities that are missing.
 */
using Controller.Constants;
using Controller.Helpers;
using Presentation.Commands;
using Presentation.Controls;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Presentation.Views
{
    public partial class ScanningPriorityPopup : Page, INotifyPropertyChanged
    {
        /// <summary>
        /// Receives the final ordered list of priority constants when the user saves.
        /// </summary>
        public event Action<List<int>>? OnSave;

        /// <summary>
        /// Display strings of the enabled priorities, in a fixed order; the number of entries
        /// decides how many priority rows are shown.
        /// </summary>
        private List<string> _availablePriorities = new();

        private string _priority1Text;
        /// <summary>
        /// The setter notifies on every assignment, even when the value has not changed; the other
        /// four priority properties follow the same pattern.
        /// </summary>
        public string Priority1Text
        {
            get => _priority1Text;
            set
            {
                _priority1Text = value;
                OnPropertyChanged(nameof(Priority1Text));
            }
        }

        private string _priority2Text;
        public string Priority2Text
        {
            get => _priority2Text;
            set
            {
                _priority2Text = value;
                OnPropertyChanged(nameof(Priority2Text));
            }
        }

        private string _priority3Text;
        public string Priority3Text
        {
            get => _priority3Text;
            set
            {
                _priority3Text = value;
                OnPropertyChanged(nameof(Priority3Text));
            }
        }

        private string _priority4Text;
        public string Priority4Text
        {
            get => _priority4Text;
            set
            {
                _priority4Text = value;
                OnPropertyChanged(nameof(Priority4Text));
            }
        }

        private string _priority5Text;
        public string Priority5Text
        {
            get => _priority5Text;
            set
            {
                _priority5Text = value;
                OnPropertyChanged(nameof(Priority5Text));
            }
        }

        // ViewModels
        public TopBarMenuMasterViewModel TopBarViewModel { get; private set; }
        public ICommand SaveCommand { get; private set; }

        /// <summary>
        /// LoadAvailablePriorities must run before the list-box, visibility and default steps,
        /// since all three read _availablePriorities. The F2 handler works because
        /// InitializeViewModels creates SaveCommand before any key can arrive.
        /// </summary>
        public ScanningPriorityPopup()
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            DataContext = this;

            PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.F2)
                {
                    if (SaveCommand?.CanExecute(null) == true)
                    {
                        SaveCommand.Execute(null);
                        e.Handled = true;
                    }
                }
            };

            InitializeViewModels();
            LoadAvailablePriorities();
            InitializeListBoxes();
            UpdatePriorityRowVisibility();
            SetDefaultValues();


            // Focus is deferred to Input priority so that it lands once the page has loaded.
            Loaded += (s, e) =>
            {
                // Force focus to the first control
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.txtPriority1.Focus();
                }), System.Windows.Threading.DispatcherPriority.Input);
            };
        }

        /// <summary>
        /// Chains to the default constructor, so defaults are set first and then overwritten by the
        /// saved order.
        /// </summary>
        public ScanningPriorityPopup(List<int> priorityCol) : this()
        {
            LoadPriorities(priorityCol);
        }


        #region "Initialization Methods"

        /// <summary>
        /// Both properties have private setters that do not notify, so change notifications are
        /// raised here after assignment to refresh bindings that were made when DataContext was
        /// set.
        /// </summary>
        private void InitializeViewModels()
        {
            // Initialize Top Bar
            TopBarViewModel = new TopBarMenuMasterViewModel
            {
                TitleText = "Scanning Priority",
                BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png")
            };

            // Initialize Save Command
            SaveCommand = new RelayCommand(_ =>
            {
                ExecuteSave();
            });

            OnPropertyChanged(nameof(TopBarViewModel));
            OnPropertyChanged(nameof(SaveCommand));
        }

        private void LoadAvailablePriorities()
        {
            _availablePriorities.Clear();

            // Priority 1 is always offered, and each of the other three is added only when its
            // setting allows it, so the list holds four entries at most. For example, with only
            // serial tracking enabled it holds the strings for 1 and 3.
            _availablePriorities.Add(CommonFnc.priorityConst2Str(1));

            if (CompSettings.EnableMultiParamStock && CompSettings.EnableParamBCNGeneration)
            {
                _availablePriorities.Add(CommonFnc.priorityConst2Str(2));
            }

            if (CompSettings.EnableSerialNoTracking)
            {
                _availablePriorities.Add(CommonFnc.priorityConst2Str(3));
            }

            if (CompSettings.BatchByBatch)
            {
                _availablePriorities.Add(CommonFnc.priorityConst2Str(4));
            }
        }

        private void UpdatePriorityRowVisibility()
        {
            int count = _availablePriorities.Count;

            // Row 1 is always shown, and row N is shown only when at least N priorities are
            // available.
            GrdPriority2.Visibility = count >= 2 ? Visibility.Visible : Visibility.Collapsed;
            GrdPriority3.Visibility = count >= 3 ? Visibility.Visible : Visibility.Collapsed;
            GrdPriority4.Visibility = count >= 4 ? Visibility.Visible : Visibility.Collapsed;
            GrdPriority5.Visibility = count >= 5 ? Visibility.Visible : Visibility.Collapsed;
        }

        private void InitializeListBoxes()
        {
            // Set ItemsSource
            lstPriority1.ItemsSource = new List<string>(_availablePriorities);
            // Each list box gets a separate copy of the list instead of sharing one instance.
            lstPriority2.ItemsSource = new List<string>(_availablePriorities);
            lstPriority3.ItemsSource = new List<string>(_availablePriorities);
            lstPriority4.ItemsSource = new List<string>(_availablePriorities);
            lstPriority5.ItemsSource = new List<string>(_availablePriorities);

            // Set list box view type for each row
            this.txtPriority1.BoxType = 4;
            // Each priority box is switched to the list style and paired with its own list box.
            this.txtPriority1.UpdateListBox(lstPriority1);
            this.txtPriority1.ShowListAtStartup = true;

            this.txtPriority2.BoxType = 4;
            this.txtPriority2.UpdateListBox(lstPriority2);
            this.txtPriority2.ShowListAtStartup = true;

            this.txtPriority3.BoxType = 4;
            this.txtPriority3.UpdateListBox(lstPriority3);
            this.txtPriority3.ShowListAtStartup = true;

            this.txtPriority4.BoxType = 4;
            this.txtPriority4.UpdateListBox(lstPriority4);
            this.txtPriority4.ShowListAtStartup = true;

            this.txtPriority5.BoxType = 4;
            this.txtPriority5.UpdateListBox(lstPriority5);
            this.txtPriority5.ShowListAtStartup = true;
        }

        /// <summary>
        /// Fills the rows in order with the available priorities. Texts beyond the available count
        /// are not touched.
        /// </summary>
        private void SetDefaultValues()
        {
            // Set default values from available priorities
            if (_availablePriorities.Count > 0)
                Priority1Text = _availablePriorities[0];
            if (_availablePriorities.Count > 1)
                Priority2Text = _availablePriorities[1];
            if (_availablePriorities.Count > 2)
                Priority3Text = _availablePriorities[2];
            if (_availablePriorities.Count > 3)
                Priority4Text = _availablePriorities[3];
            if (_availablePriorities.Count > 4)
                Priority5Text = _availablePriorities[4];
        }

        /// <summary>
        /// A null or empty list, or one with no constants that are available, falls back to the
        /// defaults.
        /// </summary>
        private void LoadPriorities(List<int> priorityCol)
        {


            // Check if priorityCol is null or empty
            if (priorityCol == null || priorityCol.Count == 0)
            {
                SetDefaultValues();
                return;
            }

            // Get available constants
            var availableConsts = _availablePriorities.Select(p => CommonFnc.priorityStr2Const(p)).ToList();

            // Filter priorityCol to match available priorities
            var validPriorities = priorityCol.Where(p => availableConsts.Contains(p)).ToList();

            // If no valid priorities, set defaults
            if (validPriorities.Count == 0)
            {
                SetDefaultValues();
                return;
            }

            // Set priorities based on validPriorities (if available, else set to null)
            Priority1Text = validPriorities.Count > 0 ? CommonFnc.priorityConst2Str(validPriorities[0]) : null;
            Priority2Text = validPriorities.Count > 1 ? CommonFnc.priorityConst2Str(validPriorities[1]) : null;
            Priority3Text = validPriorities.Count > 2 ? CommonFnc.priorityConst2Str(validPriorities[2]) : null;
            Priority4Text = validPriorities.Count > 3 ? CommonFnc.priorityConst2Str(validPriorities[3]) : null;
            Priority5Text = validPriorities.Count > 4 ? CommonFnc.priorityConst2Str(validPriorities[4]) : null;

        }

        private void ValidateDuplicates(int changedPriority)
        {
            var priorities = new Dictionary<int, string>
            {
                { 1, Priority1Text },
                { 2, Priority2Text },
                { 3, Priority3Text },
                { 4, Priority4Text },
                { 5, Priority5Text }
            };

            // Get the value that was just changed
            string changedValue = priorities[changedPriority];

            // Skip validation if empty
            if (string.IsNullOrWhiteSpace(changedValue))
                return;

            // Check for duplicates
            foreach (var kvp in priorities)
            {
                if (kvp.Key != changedPriority &&
                    !string.IsNullOrWhiteSpace(kvp.Value) &&
                    kvp.Value == changedValue)
                {
                    MessageBox.Show(string.Format("Priority {0} and Priority {1} are same.", kvp.Key, changedPriority),
                        "Validation Error", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
            }
        }

        private void ExecuteSave()
        {
            List<int> priorityCol = new List<int>();
            List<int> defaultCol = CommonFnc.getDefaultPOSPriorityCol();

            var textValues = new List<string?>
            {
                Priority1Text, Priority2Text, Priority3Text, Priority4Text, Priority5Text
            };

            // Convert only populated values
            foreach (var str in textValues.Take(_availablePriorities.Count).ToList())
            {
                if (!string.IsNullOrWhiteSpace(str))
                {
                    int priority = CommonFnc.priorityStr2Const(str);
                    priorityCol.Add(priority);
                }
            }

            // Append any default priorities not already included
            if (priorityCol.Count > 0)
            {
                // Defaults are appended after the user's choices. For example, if the choices were
                // [3, 1] and the defaults were [1, 2, 3, 4], the result would be [3, 1, 2, 4].
                foreach (int val in defaultCol)
                {
                    if (!priorityCol.Contains(val))
                        priorityCol.Add(val);
                }
            }
            else
            {
                // When nothing is selected, the default list is reported as it is.
                priorityCol = defaultCol;
            }

            OnSave?.Invoke(priorityCol);
        }

        #endregion

        #region "Helper Methods"
        /// <summary>
        /// Every caller in this class passes nameof explicitly, so CallerMemberName only serves as
        /// a fallback.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        #endregion

        /// <summary>
        /// Lets the XAML bindings pick up changes to the priority texts, TopBarViewModel and
        /// SaveCommand.
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged;

    }
}
