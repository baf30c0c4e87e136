using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Presentation.Commands;
using Controller.Helpers;
using Controller.Services;
using Presentation.Helpers;



namespace Presentation.ViewModels
{

    /// <summary>
    /// Backing view-model for the dialog used to record the approval or rejection of a master
    /// (<see cref="TYPE_MASTER"/>) or a voucher (<see cref="TYPE_VOUCHER"/>).
    ///
    /// <see cref="CloseRequested"/> is raised when the user clicks Save or Quit;
    /// <see cref="EntryDone"/> is <c>true</c> only after Save.
    /// </summary>
    public class FrmRejectEntryViewModel : INotifyPropertyChanged
    {
        #region enums

        /// <summary>
        /// Rejection type of a master; any other value is treated as a voucher.
        /// </summary>
        public const int TYPE_MASTER = 1;
        /// <summary>
        /// Any rejection type other than TYPE_MASTER falls through to the voucher captions, so
        /// TYPE_VOUCHER serves only as a name for the value.
        /// </summary>
        public const int TYPE_VOUCHER = 2;
        /// <summary>
        /// Any Choice other than this value, including the default 1, shows the rejection captions.
        /// </summary>
        public const int CHOICE_APPROVE = 2;

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters can call this with no
        /// argument.
        /// </summary>
        private void onPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        #endregion INotifyPropertyChanged

        #endregion enums

        #region properties

        /// <summary>Header menu shown at the top of the dialog.</summary>
        public System.Collections.ObjectModel.ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        /// <summary>
        /// Choice the dialog is opened for; <see cref="CHOICE_APPROVE"/> switches the captions to approval.
        /// </summary>
        private int _choice = 1;
        /// <summary>
        /// The setter re-runs applyCaptions so the title, checkbox and reason labels follow a
        /// change of choice at once.
        /// </summary>
        public int Choice { get => _choice; set { _choice = value; onPropertyChanged(); applyCaptions(); } }

        // Blank so the reason box is empty when the dialog first opens.
        private string _rejectionReason = "";

        private int _rejectionType;
        /// <summary>
        /// This setter also re-runs applyCaptions, because the checkbox caption depends on whether
        /// the type is master or voucher.
        /// </summary>
        public int RejectionType { get => _rejectionType; set { _rejectionType = value; onPropertyChanged(); applyCaptions(); } }

        /// <summary>True when the dialog is opened to approve.</summary>
        private bool isApproveMode => _choice == CHOICE_APPROVE;

        /// <summary>
        /// Applies the title, checkbox and reason captions based on the current choice and rejection type.
        /// </summary>
        private void applyCaptions()
        {
            Title = isApproveMode ? "Specify Approval Details" : "Specify Rejection Details";

            // Keep the embedded topbar menu in step with the primary title.
            if (TopMenu != null && TopMenu.Count > 0)
            {
                // Only the first menu entry carries the title. The null and count checks cover
                // calls made before the constructor has built TopMenu.
                TopMenu[0].TitleText = Title;
            }

            // Only TYPE_MASTER counts as a master here; 0, TYPE_VOUCHER or any other value gets
            // the voucher wording.
            bool isMasterRejection = _rejectionType == TYPE_MASTER;
            if (isApproveMode)
                RejectLabel = isMasterRejection ? "Approve Master" : "Approve Voucher";
            else
                RejectLabel = isMasterRejection ? "Reject Master" : "Reject Voucher";

            ReasonLabel = isApproveMode ? "Approval Remarks" : "Rejection Reason";

        }
        private string _title;
        public string Title { get => _title; private set { _title = value; onPropertyChanged(); } }

        // Rejection Type LabelText of the checkBox
        private string _rejectLabel;
        public string RejectLabel { get => _rejectLabel; private set { _rejectLabel = value; onPropertyChanged(); } }

        private string _reasonLabel;
        public string ReasonLabel { get => _reasonLabel; private set { _reasonLabel = value; onPropertyChanged(); } }

        // Unset by default; the heading is shown only when it holds text.
        private string _heading;
        public string Heading
        {
            get => _heading;
            // IsHeadingVisible is computed from Heading, so its change has to be announced here or
            // bindings would keep the old visibility.
            set { _heading = value; onPropertyChanged(); onPropertyChanged(nameof(IsHeadingVisible)); }
        }

        /// <summary>
        /// Null, empty or whitespace-only text hides the heading. MakeRejectionFrmHeading returns
        /// "" on failure, so a failed lookup hides it too.
        /// </summary>
        public bool IsHeadingVisible => !string.IsNullOrWhiteSpace(Heading);

        /// <summary>
        /// Builds the heading describing the voucher (type 2) or the master being approved or rejected.
        /// Returns an empty string when the details cannot be read.
        /// </summary>
        public static string MakeRejectionFrmHeading(int type, long code)
        {
            // Any exception from the helpers or the service gives an empty heading, so the dialog
            // still opens with the heading hidden.
            try
            {
                // This compares against the literal 2, the same value as TYPE_VOUCHER; any other
                // type is read as a master code.
                if (type == 2) // VOUCHER
                {
                    int vchType = 0;
                    string vchNo = "";
                    DateTime vchDate = DateTime.MinValue;
                    // When the lookup fails, the date is left out, since vchDate would still hold
                    // DateTime.MinValue.
                    if (VchHelper.getVchTypeNoDateFromVchCode(code, ref vchType, ref vchNo, ref vchDate))
                        return "Voucher Type: " + CommonFnc.vchType2FullName(vchType) +
                               " ; Voucher No: " + (vchNo ?? "").Trim() + " ; Voucher Date: " + vchDate.ToString("dd-MM-yyyy");
                    // vchType and vchNo may still hold their initial 0 and "" here, so this
                    // heading can show an empty number.
                    return "Voucher Type: " + CommonFnc.vchType2FullName(vchType) +
                           " ; Voucher No: " + (vchNo ?? "").Trim();
                }

                // The master type is derived from the code itself and not taken from the caller's
                // type argument.
                int masterType = MasterHelper.getMasterTypeFromCode(code);
                var mastTagServices = new MastConfigService();
                return "Master Type: " + mastTagServices.MasterType2Name(masterType) +
                       " ; Master Name: " + (MasterHelper.masterCode2NameIfExist(code) ?? "").Trim();
            }
            catch
            {
                return "";
            }
        }

        // Reject marks the entry as a rejection; RejectionReason holds the reason shown below it.
        private bool _reject;
        /// <summary>
        /// IsReasonVisible mirrors Reject, so both change notifications are needed to show or hide
        /// the reason box.
        /// </summary>
        public bool Reject { get => _reject; set { _reject = value; onPropertyChanged(); onPropertyChanged(nameof(IsReasonVisible)); } }

        /// <summary>The reason box is shown only while Reject is ticked.</summary>
        public bool IsReasonVisible => Reject;

        /// <summary>
        /// The value is kept even when Reject is unticked; saveRec clears it only at Save time.
        /// </summary>
        public string RejectionReason { get => _rejectionReason; set { _rejectionReason = value; onPropertyChanged(); } }

        /// <summary>Save handler: marks the entry done and closes the dialog.</summary>
        public ICommand SaveCommand { get; }

        /// <summary>Close the dialog without marking it done (btnQuit).</summary>
        public ICommand QuitCommand { get; }

        /// <summary>
        /// <c>true</c> when the user clicked Save, <c>false</c> on Quit.
        /// </summary>
        public bool EntryDone { get; private set; }
        #endregion properties

        #region actions

        /// <summary>
        /// Raised when the user clicks either Save or Quit — the View reacts by calling
        /// <c>Close()</c>.  Distinct from <see cref="EntryDone"/> so the View can tell
        /// "bubbled up but cancelled" from "bubbled up and confirmed".
        /// </summary>
        public event EventHandler CloseRequested;

        #endregion actions

        public FrmRejectEntryViewModel()
        {
            // TopMenu must exist before applyCaptions runs, so its title gets overwritten with the
            // caption for the current mode.
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    // This starting text is replaced at once by applyCaptions at the end of the
                    // constructor.
                    TitleText = "Specify Rejection Details",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(_ => quitRec(), null)
                }
            };
            // Both commands have a null can-execute predicate, so Save and Quit are never
            // disabled.
            SaveCommand = new RelayCommand(_ => saveRec(), null);
            QuitCommand = new RelayCommand(_ => quitRec(), null);
            // This applies the captions for the defaults: choice 1 and type 0 give the rejection
            // and voucher captions.
            applyCaptions();
        }

        public FrmRejectEntryViewModel(string heading, int choice = 1, int rejectionType = 0, bool reject = false, string rejectionReason = "")
            : this()
        {
             // The fields are set directly so no setter runs applyCaptions partway through with a
             // mix of old and new values. The single call below then applies the final state.
             _heading = heading;
             _choice = choice;
             _rejectionType = rejectionType;
             _reject = reject;
             _rejectionReason = rejectionReason;
             // This runs again after the chained constructor because the fields have changed since
             // this() applied the defaults.
             applyCaptions();
        }

        // dynamic param ctor
        public FrmRejectEntryViewModel(int type, long code, int choice = 1, bool reject = false, string rejectionReason = "")
            : this(MakeRejectionFrmHeading(type, code), choice, type == TYPE_MASTER ? TYPE_MASTER : 0, reject, rejectionReason)
        {}

        private void saveRec()
        {
            // Save with Reject unticked stores an empty reason, so the caller never sees a stale
            // reason.
            if (!Reject)
            {
                // The reason is cleared when Reject is unticked.
                RejectionReason = "";
            }

            // EntryDone is set before CloseRequested is raised, so a handler that reads it sees
            // true.
            EntryDone = true;
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        private void quitRec()
        {
            // Quit and the top-bar back button both go through here, so both count as cancelling.
            EntryDone = false;
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }
    }
}
