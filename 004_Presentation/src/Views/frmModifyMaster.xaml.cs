/*
 * Page for choosing a master or document type and opening its configuration page, driven by
 * frmModifyMasterViewModel. The constructor builds the view model from a master type and name. It
 * then sets up the entry box either as a pick list filled from the view model's MasterList or as a
 * plain text box. F2 runs the view model's SelectCommand when that command allows it. The view
 * model answers through NavigateToConfig with a page id and a voucher type, which this page maps
 * to one of three configuration pages after recording a favourites node key. Escape asks for
 * confirmation before closing.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls;
using Presentation.ViewModels;
using Presentation.Services;

namespace Presentation.Views
{
    public partial class frmModifyMaster : Page
    {
        private frmModifyMasterViewModel vm;
        /// <summary>
        /// The parameterless form opens master type 8 named "Document", which takes the
        /// plain-text-box branch of initializeControls.
        /// </summary>
        public frmModifyMaster() : this(8, "Document")
        {
        }

        public frmModifyMaster(int masterType, string masterName)
        {
            InitializeComponent();
            Presentation.Services.ThemeManager.Attach(this);
            // The int master type is narrowed to short for the view model.
            vm = new frmModifyMasterViewModel((short)masterType, masterName);
            this.DataContext = vm;
            vm.NavigateToConfig += ViewModel_NavigateToConfig;
            // The one box of the page: the name asked for ("AccountName").
            vm.FocusRequested += (s, field) => TxtMasterList.Focus();
            // Runs after the view model is built, because list mode reads vm.MasterList.
            initializeControls(masterType);
            this.PreviewKeyDown += Page_PreviewKeyDown;
        }

        private void Page_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.F2)
            {
                // Select runs only when the command exists and allows it, yet F2 is marked handled
                // in every case.
                if (vm.SelectCommand?.CanExecute(null) == true)
                {
                    vm.SelectCommand.Execute(null);
                }
                e.Handled = true;
            }
            else if (e.Key == System.Windows.Input.Key.Escape)
            {
                // The page closes only on a Yes answer; on No it stays open, and Escape is still
                // marked handled.
                if (PopupService.Instance.AskYesNo("Would you like to close the form?", "Confirm"))
                {
                    Presentation.Services.NavigationService.Instance.ClosePage(typeof(frmModifyMaster));
                }
                e.Handled = true;
            }
        }

        private void ViewModel_NavigateToConfig(object sender, int prid, int vchType)
        {
            // Every branch records FavoritesService.CurrentNodeKey before it navigates, with the
            // key built from the same ids passed to the new page.
            switch (prid)
            {
                case (int)Presentation.Services.Pridtype.frmMasterMLS:  // 3
                case (int)Presentation.Services.Pridtype.frmMasterGRP:  // 4
                case (int)Presentation.Services.Pridtype.frmMasterLDG:  // 5
                case (int)Presentation.Services.Pridtype.frmMasterKGS:  // 12
                    FavoritesService.CurrentNodeKey = $"M11-10-01:Doc1:{prid}";
                    Presentation.Services.NavigationService.Instance.NavigateTo(new frmConfigStdDoc1(prid));
                    break;
                // Ids 701 to 713 inclusive also carry the voucher type in the key and the
                // constructor; for example, prid 705 with vchType 2 gives key
                // "M11-10-01:Doc2:705:2" and frmConfigStdDoc2(705, 2).
                case int docTwoPrid when docTwoPrid >= 701 && docTwoPrid <= 713:
                    FavoritesService.CurrentNodeKey = $"M11-10-01:Doc2:{prid}:{vchType}";
                    Presentation.Services.NavigationService.Instance.NavigateTo(new frmConfigStdDoc2(prid, vchType));
                    break;
                // Any other id, such as 700 or 714, falls back to FrmConfigStdDoc, and vchType is
                // dropped.
                default:
                    FavoritesService.CurrentNodeKey = $"M11-10-01:Doc:{prid}";
                    Presentation.Services.NavigationService.Instance.NavigateTo(new FrmConfigStdDoc(prid));
                    break;
            }
        }
        private void initializeControls(int masterType)
        {
            if (needForListOnUI(masterType))
            {
                this.TxtMasterList.BoxType = 4;
                this.TxtMasterList.MaxChar = 50;
                this.TxtMasterList.MaxElmt = 5;
                this.TxtMasterList.ShowListAtStartup = true;

                List<String> mlsList = new List<string>();
                // Names are taken in the order that MasterList enumerates its values, and only
                // each value's pridName is listed.
                foreach (var cell in vm.MasterList)
                {
                    mlsList.Add(cell.Value.pridName);
                }
                LstMasterList.ItemsSource = mlsList;
                // Called after ItemsSource is set, so the box is linked to the filled list.
                this.TxtMasterList.UpdateListBox(LstMasterList);
            }
            else
            {
                // Plain mode sets only the box type and the 50-character limit; no list is
                // attached.
                this.TxtMasterList.BoxType = 0;
                this.TxtMasterList.MaxChar = 50;
            }
        }
        private void TxtMasterList_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void TxtMasterList_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private Boolean needForListOnUI(int masterType)
        {
            // True only for 1007, 1008 and 1009; every other type, including the default 8, gets
            // the plain box.
            if (masterType == 1007 || masterType == 1008 || masterType == 1009)
                return true;
            else
                return false;
        }
    }
}
