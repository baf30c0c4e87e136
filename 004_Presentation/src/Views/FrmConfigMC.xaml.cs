using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Controller.Helpers;
using Presentation.Commands;
using Presentation.Controls;
using Presentation.Services;
using Controller.Constants;

namespace Presentation.Views
{
    public partial class FrmConfigMC : Page
    {
        /// <summary>
        /// 3 means all centres. SetMCValues and saveRec use 1 for a single centre and 2 for a
        /// group.
        /// </summary>
        public int MasterRange { get; private set; } = 3;
        public long MCCode { get; private set; }

        /// <summary>
        /// The argument is true only from saveRec after validation passes; Quit and QuitCommand
        /// send false.
        /// </summary>
        public event Action<bool> RequestClose;

        public ICommand SaveCommand { get; }
        public ICommand QuitCommand { get; }

        private bool _wired;

        public FrmConfigMC()
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            // The commands are properties of the page itself, so the page is its own binding
            // source.
            DataContext = this;

            SaveCommand = new RelayCommand(_ => saveRec());
            BtnOK.Command = SaveCommand;
            QuitCommand = new RelayCommand(_ => RequestClose?.Invoke(false));

        // Radio-button visibility toggle. QuaraNex controls are hidden/shown here.
        OptAllMC  .Checked += delegate { showPickers(); };
        // showPickers runs first so the picker is already visible when focusPicker checks it.
        OptMCGroup.Checked += delegate { showPickers(); focusPicker(TxtMCGroup); };
        OptOneMC  .Checked += delegate { showPickers(); focusPicker(TxtOneMC); };

        // Wire up browse-lists once the visual tree is loaded.
        Loaded += delegate { setupPickers(); };
    }

    // Shows only the picker QuaraNex that corresponds to the selected radio.
    private void showPickers()
    {
        TxtMCGroup.Visibility = OptMCGroup.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
        TxtOneMC  .Visibility = OptOneMC  .IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
    }

    // Focuses a QuaraNex picker after layout settles, so the caret is inside
    // the TextBox ready for keyboard input. Does nothing unless the picker
    // is visible.
    private void focusPicker(Controls.QuaraNex bt)
    {
        if (bt.Visibility != Visibility.Visible) return;
        Dispatcher.BeginInvoke(new Action(() => bt.Focus()), DispatcherPriority.Input);
    }

    // ------------------------------------------------------------------
    // Wire CBrHelp autocomplete — called once when the Page is fully loaded
    // so that x:Name references in the visual tree are initialised.
    // ------------------------------------------------------------------
    private void setupPickers()
    {
        // Loaded can fire more than once; the flag keeps the pickers from being set up again.
        if (_wired) return;
        _wired = true;

        // Material Centre single picker (MasterType 11, RecType 10).
        CBrHelp1 hlpMC = new CBrHelp1 { MaxElmt = 5, RecType = 10 };
        TxtOneMC.BoxType         = 5;
        TxtOneMC.MaxChar         = 40;
        TxtOneMC.MasterType      = MasterConstants.MC_MAST;
        TxtOneMC.RecType         = 10;
        TxtOneMC.ShowListAtStartup = true;
        TxtOneMC.UpdateBrowse(hlpMC);
        TxtOneMC.UpdateListBox(LstMC, PopupOneMC);

        // MC Group picker (MasterType 10, RecType 14).
        CBrHelp1 hlpGrp = new CBrHelp1 { MaxElmt = 5, RecType = 14 };
        TxtMCGroup.BoxType         = 5;
        TxtMCGroup.MaxChar         = 40;
        TxtMCGroup.MasterType      = MasterConstants.MCGRP_MAST;
        TxtMCGroup.RecType         = 14;
        TxtMCGroup.ShowListAtStartup = true;
        TxtMCGroup.UpdateBrowse(hlpGrp);
        TxtMCGroup.UpdateListBox(LstMCGrp, PopupMCGroup);
    }

    // ------------------------------------------------------------------
    // Public entry points called by the host when the overlay is activated
    // ------------------------------------------------------------------
    public void SetMCValues(int masterRange, long mcCode)
    {
        MasterRange = masterRange;
        MCCode      = mcCode;

        // Text is set before IsChecked, so the Checked handler focuses a box that already shows
        // the name.
        if (masterRange == 2)
        {
            TxtMCGroup.Text       = MasterHelper.masterCode2NameIfExist(mcCode);
            OptMCGroup.IsChecked  = true;
        }
        else if (masterRange == 1)
        {
            TxtOneMC.Text       = MasterHelper.masterCode2NameIfExist(mcCode);
            OptOneMC.IsChecked  = true;
        }
        else
        {
            // Any value other than 1 or 2 checks All, yet MasterRange keeps the value passed.
            OptAllMC.IsChecked  = true;
        }

        // Explicitly toggle visibility so the correct picker is shown even
        // when the radio was already checked.
        showPickers();
    }

    // Public hooks used by the host's overlay key handling.
    public void Save() => saveRec();
    public void Quit() => RequestClose?.Invoke(false);

    // ------------------------------------------------------------------
    // Save — validates the selection and closes the overlay
    // ------------------------------------------------------------------
    private void saveRec()
    {
        long mcCode    = 0;
        long mcGrpCode = 0;

        // Validate MC Group
        if (OptMCGroup.IsChecked == true)
        {
            // Null or whitespace-only text counts as blank.
            string grpName = (TxtMCGroup.Text ?? "").Trim();
            if (grpName.Length == 0)
            {
                PopupService.Instance.ShowError("Invalid Data", "MC Group name is Blank.");
                return;
            }
            // A code of 0 is taken as "not found" for master type 10.
            mcGrpCode = MasterHelper.masterName2CodeIfExist(grpName, MasterConstants.MCGRP_MAST);
            if (mcGrpCode == 0)
            {
                PopupService.Instance.ShowError("Invalid MC Group", "This MC Group does not exist");
                return;
            }
        }

        // Validate single MC
        if (OptOneMC.IsChecked == true)
        {
            string mcName = (TxtOneMC.Text ?? "").Trim();
            if (mcName.Length == 0)
            {
                PopupService.Instance.ShowError("Invalid Data", "Material Center name is Blank.");
                return;
            }
            mcCode = MasterHelper.masterName2CodeIfExist(mcName, MasterConstants.MC_MAST);
            if (mcCode == 0)
            {
                PopupService.Instance.ShowError("Invalid MC", "This Material Center does not exist");
                return;
            }
        }

        // Assigned only after both checks pass, so a failed save leaves the previous MasterRange
        // and MCCode. For example, Material Centre checked with a name resolving to 57 gives
        // MasterRange 1 and MCCode 57; All gives 3 and 0.
        if (OptMCGroup.IsChecked == true)
        {
            MasterRange = 2;
            MCCode      = mcGrpCode;
        }
        else if (OptOneMC.IsChecked == true)
        {
            MasterRange = 1;
            MCCode      = mcCode;
        }
        else
        {
            MasterRange = 3;
            MCCode      = 0L;
        }

        RequestClose?.Invoke(true);
    }
}
}
