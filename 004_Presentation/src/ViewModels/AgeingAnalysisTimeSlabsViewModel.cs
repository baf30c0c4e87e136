/*
 * Backs the screen that edits the day ranges (slabs) used for ageing analysis, with up to five
 * From/To pairs plus an open-ended slab after the last one. The constructor loads the stored slabs
 * into the backing fields, and the property setters then keep the screen consistent as the user
 * types: each To value fills in the next slab's From, and the visibility and the trailing-slab
 * text are recomputed. The save command validates ranges and continuity, packs the values into a
 * 1-based short array, and writes them in one transaction with a user-log entry. An optional
 * cloud-sync step follows. The outcome is reported through popups, and the window is asked to
 * close after a successful save.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Presentation.Commands;
using Presentation.Services;
using Controller.BusyObjects;
using Presentation.Helpers;

namespace Presentation.ViewModels
{
    /// <summary>
    /// ViewModel for Ageing Analysis Time Slabs configuration
    /// </summary>
    public class AgeingAnalysisTimeSlabsViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the caller's property name when no argument is passed, but
        /// every setter here passes nameof explicitly.
        /// </summary>
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #region Properties for Loading Overlay
        /// <summary>
        /// Set to true when a save starts and back to false in that save's finally block, so a
        /// bound loading overlay covers exactly the save's duration.
        /// </summary>
        private bool _isSaving;
        public bool IsSaving
        {
            get => _isSaving;
            set
            {
                _isSaving = value;
                OnPropertyChanged(nameof(IsSaving));
            }
        }

        /// <summary>
        /// Raised with a 10-second estimate when a save begins; CompleteProgressRequested is raised
        /// in the same save's finally block, so each start is paired with a completion.
        /// </summary>
        public event Action<TimeSpan> StartProgressRequested;
        public event Action CompleteProgressRequested;

        /// <summary>
        /// Raised by the back button and by dismissing the success popup; whoever owns the window
        /// subscribes to close it.
        /// </summary>
        public event EventHandler RequestClose;
        #endregion

        #region Top Menu Properties
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        #endregion

        #region Properties
        /// <summary>
        /// Limits both the NoOfSlabs setter and ValidateSlabs; Save's array holds exactly five
        /// From/To pairs to match.
        /// </summary>
        private const int MAX_SLABS = 5;

        private string _noOfSlabs;
        public string NoOfSlabs
        {
            get => _noOfSlabs;
            set
            {
                // Only a number above five is rejected here; text that doesn't parse, zero and
                // negatives are stored and left for ValidateSlabs.
                if (int.TryParse(value, out int slabCount) && slabCount > MAX_SLABS)
                {
                    PopupService.Instance.ShowWarning("Invalid Data !", $"Maximum {MAX_SLABS} slabs allowed.");
                    // The old value is kept, and a change is still raised so the bound box reads
                    // it back and drops the rejected text.
                    OnPropertyChanged(nameof(NoOfSlabs));
                    return;
                }

                _noOfSlabs = value;
                OnPropertyChanged(nameof(NoOfSlabs));
                // Changing the count changes which slab rows are visible and which slab's To feeds
                // the trailing-slab text.
                UpdateSlab6DisplayText();
            }
        }

        private string _slab1From;
        public string Slab1From
        {
            get => _slab1From;
            set { _slab1From = value; OnPropertyChanged(nameof(Slab1From)); }
        }

        private string _slab1To;
        public string Slab1To
        {
            get => _slab1To;
            set
            {
                _slab1To = value;
                OnPropertyChanged(nameof(Slab1To));
                // Typing 30 here sets Slab2From to 31, so adjacent slabs stay continuous unless
                // the user edits the next From afterwards.
                AutoFillNextSlabFrom(1, value);
            }
        }
        private string _slab2From;
        public string Slab2From
        {
            get => _slab2From;
            set { _slab2From = value; OnPropertyChanged(nameof(Slab2From)); }
        }

        private string _slab2To;
        public string Slab2To
        {
            get => _slab2To;
            set
            {
                _slab2To = value;
                OnPropertyChanged(nameof(Slab2To));
                AutoFillNextSlabFrom(2, value);
            }
        }

        private string _slab3From;
        public string Slab3From
        {
            get => _slab3From;
            set { _slab3From = value; OnPropertyChanged(nameof(Slab3From)); }
        }

        private string _slab3To;
        public string Slab3To
        {
            get => _slab3To;
            set
            {
                _slab3To = value;
                OnPropertyChanged(nameof(Slab3To));
                AutoFillNextSlabFrom(3, value);
            }
        }

        private string _slab4From;
        public string Slab4From
        {
            get => _slab4From;
            set { _slab4From = value; OnPropertyChanged(nameof(Slab4From)); }
        }

        private string _slab4To;
        public string Slab4To
        {
            get => _slab4To;
            set
            {
                _slab4To = value;
                OnPropertyChanged(nameof(Slab4To));
                AutoFillNextSlabFrom(4, value);
            }
        }

        private string _slab5From;
        public string Slab5From
        {
            get => _slab5From;
            set { _slab5From = value; OnPropertyChanged(nameof(Slab5From)); }
        }

        private string _slab5To;
        public string Slab5To
        {
            get => _slab5To;
            set
            {
                _slab5To = value;
                OnPropertyChanged(nameof(Slab5To));
                // Slab 5 has no following slab to fill, so only the trailing-slab text is
                // refreshed.
                UpdateSlab6DisplayText();
            }
        }

        /// <summary>
        /// Shows the open-ended slab after the last configured one; UpdateSlab6DisplayText
        /// renumbers it to count + 1 and clears it when the count is zero or unreadable.
        /// </summary>
        private string _slab6LabelText = "Slab - 6";
        public string Slab6LabelText
        {
            get => _slab6LabelText;
            set { _slab6LabelText = value; OnPropertyChanged(nameof(Slab6LabelText)); }
        }

        private string _slab6DisplayText;
        public string Slab6DisplayText
        {
            get => _slab6DisplayText;
            set { _slab6DisplayText = value; OnPropertyChanged(nameof(Slab6DisplayText)); }
        }

        private Visibility _slab1Visibility;
        public Visibility Slab1Visibility
        {
            get => _slab1Visibility;
            set { _slab1Visibility = value; OnPropertyChanged(nameof(Slab1Visibility)); }
        }

        private Visibility _slab2Visibility;
        public Visibility Slab2Visibility
        {
            get => _slab2Visibility;
            set { _slab2Visibility = value; OnPropertyChanged(nameof(Slab2Visibility)); }
        }

        private Visibility _slab3Visibility;
        public Visibility Slab3Visibility
        {
            get => _slab3Visibility;
            set { _slab3Visibility = value; OnPropertyChanged(nameof(Slab3Visibility)); }
        }

        private Visibility _slab4Visibility;
        public Visibility Slab4Visibility
        {
            get => _slab4Visibility;
            set { _slab4Visibility = value; OnPropertyChanged(nameof(Slab4Visibility)); }
        }

        private Visibility _slab5Visibility;
        public Visibility Slab5Visibility
        {
            get => _slab5Visibility;
            set { _slab5Visibility = value; OnPropertyChanged(nameof(Slab5Visibility)); }
        }
        #endregion

        #region Commands
        public ICommand SaveCommand { get; set; }
        #endregion

        #region Constructor
        private int m_AgeingType;
        /// <summary>
        /// An ageing type of 9 picks the account title; any other value picks the inventory title.
        /// The same value selects the log code in Save and is passed to the stored-slab read and
        /// write.
        /// </summary>
        public AgeingAnalysisTimeSlabsViewModel(int ageingType)
        {
            m_AgeingType = ageingType;
            string g_title = (m_AgeingType == 9) ? "Account Ageing Analysis Time Slabs" : "Inventory Ageing Analysis Time Slabs";
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = g_title,
                    UsedForListing=false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(BackCommandExecute),
                }
            };
            SaveCommand = new RelayCommand(Save);
            // Runs last so the title and commands exist before the stored values and visibility
            // are computed.
            LoadVars();
        }

        private void LoadVars()
        {
            try
            {
                // Expects an array of at least 11 values: From/To pairs for slabs 1 to 5 at
                // positions 1–10 and the slab count at position 11.
                dynamic response = BusyObj.os.GetAgeingSlabs(m_AgeingType, 0);
                Array slabArray = (Array)response;
                // Offsetting by the lower bound makes position 1 mean the first element for both
                // 0-based and 1-based arrays; with lbound 1, getVal(3) reads element 3.
                int lbound = slabArray.GetLowerBound(0);
                
                Func<int, int> getVal = (int idx) => {
                    // A missing position or a value that won't convert yields 0 instead of
                    // aborting the whole load.
                    try { return Convert.ToInt32(slabArray.GetValue(lbound + idx - 1)); } 
                    catch { return 0; }
                };

                // Writing the backing fields skips the setters, so AutoFillNextSlabFrom cannot
                // overwrite a loaded From with the previous To + 1 while loading.
                _slab1From = getVal(1).ToString();
                _slab1To = getVal(2).ToString();
                _slab2From = getVal(3).ToString();
                _slab2To = getVal(4).ToString();
                _slab3From = getVal(5).ToString();
                _slab3To = getVal(6).ToString();
                _slab4From = getVal(7).ToString();
                _slab4To = getVal(8).ToString();
                _slab5From = getVal(9).ToString();
                _slab5To = getVal(10).ToString();
                _noOfSlabs = getVal(11).ToString();
                UpdateSlab6DisplayText();
            }
            catch (Exception)
            {
                // If the read or the cast to Array throws, five 30-day slabs from 0 to 150 are
                // used as defaults.
                _noOfSlabs = "5";
                _slab1From = "0"; _slab1To = "30";
                _slab2From = "31"; _slab2To = "60";
                _slab3From = "61"; _slab3To = "90";
                _slab4From = "91"; _slab4To = "120";
                _slab5From = "121"; _slab5To = "150";
                UpdateSlab6DisplayText();
            }
        }

        /// <summary>
        /// Called only from the To setters of slabs 1–4; index n writes slab n+1's From through its
        /// setter, which raises its change notification.
        /// </summary>
        private void AutoFillNextSlabFrom(int currentSlabIndex, string toValue)
        {
            // Text that doesn't parse leaves the next From untouched, but the trailing-slab text
            // is still refreshed below.
            if (int.TryParse(toValue, out int value))
            {
                int nextValue = value + 1;
                switch (currentSlabIndex)
                {
                    case 1: Slab2From = nextValue.ToString(); break;
                    case 2: Slab3From = nextValue.ToString(); break;
                    case 3: Slab4From = nextValue.ToString(); break;
                    case 4: Slab5From = nextValue.ToString(); break;
                }
            }
            UpdateSlab6DisplayText();
        }

        private void UpdateSlab6DisplayText()
        {
            // A count that doesn't parse becomes 0, which hides every slab row and blanks the
            // trailing slab.
            int.TryParse(NoOfSlabs, out int slabs);

            Slab1Visibility = slabs >= 1 ? Visibility.Visible : Visibility.Collapsed;
            Slab2Visibility = slabs >= 2 ? Visibility.Visible : Visibility.Collapsed;
            Slab3Visibility = slabs >= 3 ? Visibility.Visible : Visibility.Collapsed;
            Slab4Visibility = slabs >= 4 ? Visibility.Visible : Visibility.Collapsed;
            Slab5Visibility = slabs >= 5 ? Visibility.Visible : Visibility.Collapsed;

            if (slabs <= 0)
            {
                Slab6LabelText = "";
                Slab6DisplayText = "";
                return;
            }

            // With 3 slabs and Slab3To "90", the label becomes "Slab - 4" and the text becomes ">=
            // 91".
            int totalSlabs = slabs + 1;
            Slab6LabelText = "Slab - " + totalSlabs;
            
            string lastTo = "0";
            // The chain picks the To of the last visible slab; a count above five still uses
            // Slab5To.
            if (slabs >= 5) lastTo = Slab5To;
            else if (slabs >= 4) lastTo = Slab4To;
            else if (slabs >= 3) lastTo = Slab3To;
            else if (slabs >= 2) lastTo = Slab2To;
            else if (slabs >= 1) lastTo = Slab1To;

            if (int.TryParse(lastTo, out int lastToValue))
            {
                Slab6DisplayText = ">= " + (lastToValue + 1);
            }
            else
            {
                Slab6DisplayText = "";
            }
        }
        #endregion

        #region Methods
        private void Save(object obj)
        {
            // Validation can show popups, ask the user a question and reset unused fields to "0",
            // all before any saving state is set.
            if (!ValidateSlabs()) return;

            IsSaving = true;
            StartProgressRequested?.Invoke(TimeSpan.FromSeconds(10));

            // Background priority ranks below rendering, so the overlay switched on above can be
            // drawn before this work runs on the UI thread.
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
            {
                try
                {
                    // NoOfSlabs was checked by ValidateSlabs, but any From/To text that isn't a
                    // number makes int.Parse throw here, which ends in the error popup.
                    int num_slabs = int.Parse(NoOfSlabs);
                    // Create Array with LowerBound = 1
                    Array slabArray = Array.CreateInstance(typeof(short), new int[] { 10 }, new int[] { 1 });
                    
                    slabArray.SetValue((short)int.Parse(Slab1From), 1);
                    slabArray.SetValue((short)int.Parse(Slab1To), 2);
                    slabArray.SetValue((short)int.Parse(Slab2From), 3);
                    slabArray.SetValue((short)int.Parse(Slab2To), 4);
                    slabArray.SetValue((short)int.Parse(Slab3From), 5);
                    slabArray.SetValue((short)int.Parse(Slab3To), 6);
                    slabArray.SetValue((short)int.Parse(Slab4From), 7);
                    slabArray.SetValue((short)int.Parse(Slab4To), 8);
                    slabArray.SetValue((short)int.Parse(Slab5From), 9);
                    slabArray.SetValue((short)int.Parse(Slab5To), 10);

                    // Pairs past the slab count are zeroed in the array whatever the text fields
                    // hold, so unused slabs are stored as 0/0.
                    if (num_slabs < 5) { slabArray.SetValue((short)0, 9); slabArray.SetValue((short)0, 10); }
                    if (num_slabs < 4) { slabArray.SetValue((short)0, 7); slabArray.SetValue((short)0, 8); }
                    if (num_slabs < 3) { slabArray.SetValue((short)0, 5); slabArray.SetValue((short)0, 6); }
                    if (num_slabs < 2) { slabArray.SetValue((short)0, 3); slabArray.SetValue((short)0, 4); }

                    // The slab update and its user-log entry are committed together; if either
                    // throws, both are rolled back, and the rethrow sends control to the outer
                    // catch for the error popup.
                    BusyObj.os.BeginTran();
                    try
                    {
                        BusyObj.os.UpdateAgeingSlabs(slabArray, (short)num_slabs, (short)m_AgeingType);

                        if (m_AgeingType == 9)
                        {
                            // The log code depends only on whether the ageing type is 9.
                            BusyObj.os.SaveConfigUserLog("M02-02-09-01", "", 3, 1, "");
                        }
                        else
                        {
                            BusyObj.os.SaveConfigUserLog("M02-02-09-02", "", 3, 1, "");
                        }

                        BusyObj.os.CommitTran();
                    }
                    catch
                    {
                        BusyObj.os.RollBackTran();
                        throw;
                    }

                    #region Cloud Sync
                    // Runs only after the commit; any exception here is swallowed, so a sync
                    // failure still ends in the success popup.
                    if (Controller.Constants.CompSettings.EnableCloudSync)
                    {
                        try
                        {
                            string object_jsonData = (string)BusyObj.osExt.ArrayToJSON(slabArray);
                            string trnNo = "";
                            // The slab array goes as JSON and the count as text; trnNo is passed
                            // by reference and not used afterwards.
                            Controller.Helpers.CommonFnc.SaveVchMastDataForCloudSync(10, m_AgeingType, 0L, 2, false, object_jsonData, ref trnNo, 2, num_slabs.ToString(), false);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    #endregion

                    // The close request is raised only when the user dismisses the success popup,
                    // not right after the save.
                    PopupService.Instance.ShowSuccess("Success", "Ageing Slabs saved successfully!", () => {
                        RequestClose?.Invoke(this, EventArgs.Empty);
                    });
                }
                catch (Exception ex)
                {
                    PopupService.Instance.ShowError("Error", "Error saving Ageing Slabs: " + ex.Message);
                }
                finally
                {
                    // Runs on success and failure alike, so the overlay and the progress indicator
                    // are always cleared.
                    IsSaving = false;
                    CompleteProgressRequested?.Invoke();
                }
            }));
        }

        private bool ValidateSlabs()
        {
            // A count of zero, a negative count or text that isn't a number is rejected here with
            // the same maximum-count message.
            if (!int.TryParse(NoOfSlabs, out int numSlabs) || numSlabs <= 0 || numSlabs > MAX_SLABS)
            {
                PopupService.Instance.ShowError("Invalid Data !", $"Maximum {MAX_SLABS} slabs allowed.");
                return false;
            }

            // Fields that don't parse become 0 and are checked as 0 below.
            int.TryParse(Slab1From, out int s1f); int.TryParse(Slab1To, out int s1t);
            int.TryParse(Slab2From, out int s2f); int.TryParse(Slab2To, out int s2t);
            int.TryParse(Slab3From, out int s3f); int.TryParse(Slab3To, out int s3t);
            int.TryParse(Slab4From, out int s4f); int.TryParse(Slab4To, out int s4t);
            int.TryParse(Slab5From, out int s5f); int.TryParse(Slab5To, out int s5t);

            // Basic range logic
            if (numSlabs >= 1 && s1t < s1f) { PopupService.Instance.ShowError("Invalid Data !", "Slab Range is not proper in Slab - 1"); return false; }
            if (numSlabs >= 2) {
                // Each slab must start after the previous one ends: with slab 1 at 0–30, a slab 2
                // starting at 30 fails here.
                if (s2f <= s1t) { PopupService.Instance.ShowError("Invalid Data !", "Slab Range overlap in Slab - 2 by Slab - 1"); return false; }
                if (s2t < s2f) { PopupService.Instance.ShowError("Invalid Data !", "Slab Range is not proper in Slab - 2"); return false; }
            }
            if (numSlabs >= 3) {
                if (s3f <= s2t) { PopupService.Instance.ShowError("Invalid Data !", "Slab Range overlap in Slab - 3 by Slab - 2"); return false; }
                if (s3t < s3f) { PopupService.Instance.ShowError("Invalid Data !", "Slab Range is not proper in Slab - 3"); return false; }
            }
            if (numSlabs >= 4) {
                if (s4f <= s3t) { PopupService.Instance.ShowError("Invalid Data !", "Slab Range overlap in Slab - 4 by Slab - 3"); return false; }
                if (s4t < s4f) { PopupService.Instance.ShowError("Invalid Data !", "Slab Range is not proper in Slab - 4"); return false; }
            }
            if (numSlabs >= 5) {
                if (s5f <= s4t) { PopupService.Instance.ShowError("Invalid Data !", "Slab Range overlap in Slab - 5 by Slab - 4"); return false; }
                if (s5t < s5f) { PopupService.Instance.ShowError("Invalid Data !", "Slab Range is not proper in Slab - 5"); return false; }
            }

            // Continuity check
            bool isContinuous = true;
            // Gaps are allowed but need confirmation: with slab 1 ending at 30, a slab 2 starting
            // at 35 marks the slabs as not continuous. Once one gap is found, later pairs are not
            // checked.
            if (numSlabs >= 2 && s2f != s1t + 1) isContinuous = false;
            if (numSlabs >= 3 && isContinuous && s3f != s2t + 1) isContinuous = false;
            if (numSlabs >= 4 && isContinuous && s4f != s3t + 1) isContinuous = false;
            if (numSlabs >= 5 && isContinuous && s5f != s4t + 1) isContinuous = false;

            if (!isContinuous)
            {
                // Only a result of 1 lets the save go on; any other answer cancels it.
                if (PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Warning, "Improper Data !!", "Slabs are not continuous.", "Yes", "No") != 1)
                {
                    return false;
                }
            }

            // Reset unused fields to "0"
            if (numSlabs == 4) { Slab5To = "0"; }
            else if (numSlabs == 3) { Slab5To = "0"; Slab5From = "0"; Slab4To = "0"; }
            else if (numSlabs == 2) { Slab5To = "0"; Slab5From = "0"; Slab4To = "0"; Slab4From = "0"; Slab3To = "0"; }
            else if (numSlabs == 1) { Slab5To = "0"; Slab5From = "0"; Slab4To = "0"; Slab4From = "0"; Slab3To = "0"; Slab3From = "0"; Slab2To = "0"; }

            // The resets above go through the setters, so they also fire auto-fill and refresh
            // visibility before Save reads the fields.
            return true;
        }

        /// <summary>
        /// Closes without saving; edits are not kept anywhere else.
        /// </summary>
        private void BackCommandExecute(object obj)
        {
            RequestClose?.Invoke(this, EventArgs.Empty);
        }
        #endregion
    }
}
