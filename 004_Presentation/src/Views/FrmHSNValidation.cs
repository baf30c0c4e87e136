/*
 * Drives an HSN validation page. The constructor themes the page and its three popup cards, binds
 * a new view model, sets up three list-backed entry boxes, and hooks the key and progress events.
 * A validated entry in the option or status box copies that box's text into the view model.
 * Double-clicking a grid row, or pressing Return on it, passes the selected row to the view
 * model's description command. The view model controls the busy indicator through its start and
 * complete events. Escape and F2 are passed on as Windows Forms key codes unless a popup overlay
 * is open.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Presentation.Controls;
using Presentation.ViewModels;
using Controller.Constants;

namespace Presentation.Views
{
    public partial class FrmHSNValidation : Page
    {
        private HSNValidationViewModel vm;

        public FrmHSNValidation()
        {
            InitializeComponent();
            Presentation.Services.ThemeManager.Attach(this);
            // The popup cards are attached one by one, in addition to the page itself, so each of
            // them receives the theme.
            Presentation.Services.ThemeManager.Attach(PopupOptionToLoadHSNCard);
            Presentation.Services.ThemeManager.Attach(PopupGroupCard);
            Presentation.Services.ThemeManager.Attach(PopupShowStatusCard);
            vm = new HSNValidationViewModel();
            DataContext = vm;
            initializeControls();
            
            PreviewKeyDown += FrmHSNValidation_PreviewKeyDown;
            // The view model raises these to show and hide the busy indicator, and the start event
            // carries the expected duration.
            vm.StartProgressRequested += OnStartProgress;
            vm.CompleteProgressRequested += OnCompleteProgress;
        }


        private void initializeControls()
        {
            TxtOptionToLoadHSN.BoxType = 4;
            TxtOptionToLoadHSN.MaxChar = 50;
            TxtOptionToLoadHSN.MaxElmt = 10;
            TxtOptionToLoadHSN.UpdateListBox(LstOptionToLoadHSN);
            TxtOptionToLoadHSN.ShowListAtStartup = true;

            TxtGroup.BoxType = 5;
            TxtGroup.MaxChar = 40;
            TxtGroup.MasterType = MasterConstants.IGRP_MAST;
            // Unlike the other two boxes, the group box also gets a browse helper object, and that
            // object holds its ten-element limit.
            var objHelp = new CBrHelp1();
            objHelp.MaxElmt = 10;
            objHelp.RecType = 4;
            TxtGroup.UpdateListBox(LstGroup);
            TxtGroup.UpdateBrowse(objHelp, false);
            TxtGroup.ShowListAtStartup = true;

            TxtShowStatus.BoxType = 4;
            TxtShowStatus.MaxChar = 15;
            TxtShowStatus.MaxElmt = 4;
            TxtShowStatus.UpdateListBox(LstShowStatus);
            TxtShowStatus.ShowListAtStartup = true;
            // Only validated entries reach the view model, and the handlers read the box's current
            // Text rather than anything in the event args.
            TxtShowStatus.ValidateEntry += TxtShowStatus_ValidateEntry;
            TxtOptionToLoadHSN.ValidateEntry += TxtOptionToLoadHSN_ValidateEntry;


        }

        private void TxtShowStatus_ValidateEntry(object sender, ValidateEntryEventArgs e)
        {
            vm.SelectedShowStatus = TxtShowStatus.Text;
        }

        private void TxtOptionToLoadHSN_ValidateEntry(object sender, ValidateEntryEventArgs e)
        {
            vm.SelectedOptionToLoadHSN = TxtOptionToLoadHSN.Text;
        }

        private void FrmHSNValidation_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // While the view model reports an open popup overlay, no key is intercepted here and
            // every key keeps its normal routing.
            if (vm.IsPopupOverlayOpen)
                return;

            if (e.Key == Key.Escape)
            {
                // The WPF key is converted to the Windows Forms Keys value because HandleKeyDown
                // takes that integer code, and Handled stops further routing.
                vm.HandleKeyDown((int)System.Windows.Forms.Keys.Escape);
                e.Handled = true;
            }
            else if (e.Key == Key.F2)
            {
                vm.HandleKeyDown((int)System.Windows.Forms.Keys.F2);
                e.Handled = true;
            }
        }

        private void GrdHSNValidation_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Nothing happens if no row is selected or if the selected item is not an
            // HSNValidationItemViewModel.
            var selected = GrdHSNValidation.SelectedItem as HSNValidationItemViewModel;
            if (selected != null)
            {
                vm.ShowDescriptionCommand.Execute(selected);
            }
        }

        private void GrdHSNValidation_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Handled is set only when a row was acted on, so Return with no selection keeps the
            // grid's default behaviour.
            if (e.Key == Key.Return)
            {
                var selected = GrdHSNValidation.SelectedItem as HSNValidationItemViewModel;
                if (selected != null)
                {
                    vm.ShowDescriptionCommand.Execute(selected);
                    e.Handled = true;
                }
            }
        }
        private void OnStartProgress(TimeSpan duration)
        {
            // The indicator is made visible before Start is called, and the false argument is
            // passed through unchanged.
            BusyPG.Visibility = Visibility.Visible;
            BusyPG.Start(duration, false);
        }

        private void BtnClosePopup_Click(object sender, RoutedEventArgs e) => vm.ClosePopup();

        private void ChkSelectAll_Click(object sender, RoutedEventArgs e)
        {
        }

        private void OnCompleteProgress()
        {
            // The indicator is completed first, then collapsed so it no longer takes layout space.
            BusyPG.Complete();
            BusyPG.Visibility = Visibility.Collapsed;

        }
    }
}
