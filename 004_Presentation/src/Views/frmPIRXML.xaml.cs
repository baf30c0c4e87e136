/*
 * Hosts the export or import screen for a frmPIRXMLViewModel, and the view model does the work.
 * The constructor builds the view model from its arguments, sets it as DataContext with a top bar
 * whose back command calls goBack, and subscribes to the view model's browse and close requests.
 * The page answers BrowseRequested by showing a save or open dialog and writing the chosen path
 * back to the view model. The two party picker boxes are set up only for an export that is not a
 * data sync. Escape, the back command and RequestClose all go through goBack, which does nothing
 * while vm.IsProcessing is true.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using Presentation;
using Presentation.Commands;
using Presentation.Controls;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.ViewModels;
using Controller.Constants;

namespace Presentation.Views
{
    public partial class frmPIRXML : System.Windows.Controls.Page
    {
        /// <summary>
        /// Assigned once in the constructor before any handler is attached, so every handler can
        /// use it without a null check.
        /// </summary>
        private frmPIRXMLViewModel vm;

        public frmPIRXML(
            int    vchType,
            int    recType,
            bool   isExport,
            DateTime date,
            long   branchCode,
            bool   forDataSync     = false,
            bool   forPartyCodes   = false)
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            ThemeManager.Attach(PopupPartyCard);
            ThemeManager.Attach(PopupPGrpCard);

            vm = new frmPIRXMLViewModel(vchType, recType, isExport, date,
                                         branchCode, forDataSync, forPartyCodes);

            vm.TopMenu = new TopBarMenuMasterViewModel
            {
                TitleText         = vm.FormTitle,
                UsedForListing    = false,
                ShowStarButton    = false,
                BackCommandSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                BackCommand       = new RelayCommand(goBack)
            };

            DataContext = vm;

            // Both events are wired after DataContext is set, so the view model can raise them as
            // soon as bindings are live.
            vm.BrowseRequested += onBrowseRequested;
            vm.RequestClose    += goBack;

            // Unless this is an export without data sync, TxtParty and TxtPGrp keep the settings
            // they have in the XAML.
            if (isExport && !forDataSync)
                setupPartyPickers(recType);

            setupFilePathControls();

            // Gives the page keyboard focus once it is shown, so Escape reaches
            // Page_PreviewKeyDown without a click first.
            Loaded += (s, ev) => Focus();
        }

        // ── Keyboard ──────────────────────────────────────────────────
        private void Page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Escape is marked handled even when it is ignored, so child controls do not act
                // on it while processing runs.
                if (vm.IsProcessing) { e.Handled = true; return; }
                goBack();
                e.Handled = true;
            }
        }

        // ── Navigation ────────────────────────────────────────────────
        private void goBack()
        {
            // Leaving mid-run is blocked here, which covers the top bar back command and
            // RequestClose as well as Escape.
            if (vm.IsProcessing)
                return;

            // NavigationService is null when the page is not hosted in a navigation host, and
            // there may be no history.
            if (NavigationService != null && NavigationService.CanGoBack)
                NavigationService.GoBack();
            // Opened from the price structure page in the main frame, whose journal is kept empty.
            else if (Presentation.Services.NavigationService.Instance.CurrentContent == this)
                Presentation.Services.NavigationService.Instance.GoBack();
        }

        // ── Browse ────────────────────────────────────────────────────
        private void onBrowseRequested()
        {
            if (vm.IsExport)
            {
                // The suggested name is PIC for party codes and PIR otherwise; with no extension
                // typed, .DAT is added.
                var dlg = new SaveFileDialog
                {
                    Filter      = "DAT Files (*.DAT)|*.DAT|ZIP Files (*.ZIP)|*.ZIP",
                    DefaultExt  = ".DAT",
                    FileName    = vm.ForPartyCodes ? "PIC" : "PIR"
                };
                // ShowDialog returns a nullable bool, so a cancel (false) leaves the existing path
                // unchanged.
                if (dlg.ShowDialog() == true)
                    vm.ExportFilePath = dlg.FileName;
            }
            else
            {
                var dlg = new OpenFileDialog
                {
                    Filter      = "DAT/ZIP Files (*.DAT;*.ZIP)|*.DAT;*.ZIP|All Files (*.*)|*.*",
                    DefaultExt  = ".DAT"
                };
                if (dlg.ShowDialog() == true)
                    vm.ImportFilePath = dlg.FileName;
            }
        }

        // ── Party picker setup ────────────────────────────────────────
        private void setupPartyPickers(int recType)
        {
            // Both pickers get the same box settings and differ only in master type, browse
            // RecType and target list box.
            TxtParty.BoxType         = 5;
            TxtParty.MaxChar         = 40;
            TxtParty.MasterType      = MasterConstants.ACC_MAST;
            TxtParty.ShowListAtStartup = true;

            var partyHelp = new CBrHelp1 { MaxElmt = 5, RecType = 104 };
            TxtParty.UpdateBrowse(partyHelp, false);
            TxtParty.UpdateListBox(LstParty);

            TxtPGrp.BoxType          = 5;
            TxtPGrp.MaxChar          = 40;
            TxtPGrp.MasterType       = MasterConstants.AGRP_MAST;
            TxtPGrp.ShowListAtStartup = true;

            var pgrpHelp = new CBrHelp1 { MaxElmt = 5, RecType = 201 };
            TxtPGrp.UpdateBrowse(pgrpHelp, false);
            TxtPGrp.UpdateListBox(LstPGrp);
        }

        // ── File path control setup ───────────────────────────────────
        private void setupFilePathControls()
        {
            // Both path boxes allow up to 255 characters, enough for a full path picked through
            // the dialog.
            TxtExportFilePath.BoxType = 0;
            TxtExportFilePath.MaxChar = 255;

            TxtImportFilePath.BoxType = 0;
            TxtImportFilePath.MaxChar = 255;
        }

        // ── Branch selection ──────────────────────────────────────────
        private void LstBranch_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LstBranch.SelectedItems != null)
            {
                // Sends the whole current selection each time, not only the change; Cast throws if
                // an item is not a string.
                vm.SetSelectedBranches(LstBranch.SelectedItems.Cast<string>());
            }
        }
    }
}
