/*
 * Code-behind for the GSTIN validation page, which creates a ValidateGSTINViewModel, binds it and
 * wires three entry boxes so each one calls the view model's matching confirm method when an entry
 * finishes. The view model drives the page through events: the progress events show and hide the
 * busy bar, and PropertyChanged toggles the grid's Source column. Keys flow the other way: Escape
 * and F2 anywhere on the page go to the view model, while Enter and Ctrl+C on the grid open the
 * selected account or copy the data. Focus starts in the show-GSTIN box once the page loads.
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
    public partial class FrmValidateGSTIN : Page
    {
        private ValidateGSTINViewModel vm;

        public FrmValidateGSTIN()
        {
            InitializeComponent();
            Services.ThemeManager.Attach(this);
            Services.ThemeManager.Attach(PopupSelectCard);
            Services.ThemeManager.Attach(PopupSelectGroupCard);
            Services.ThemeManager.Attach(PopupShowGSTINCard);

            vm = new ValidateGSTINViewModel();
            DataContext = vm;

            // This must follow the DataContext assignment, because the list boxes take their
            // ItemsSource from vm and the column setup reads vm immediately.
            initializeControls();
            setupColumnVisibility();

            // The view model decides when the busy bar starts and stops, and the page only does
            // the visual work.
            vm.StartProgressRequested += OnStartProgress;
            vm.CompleteProgressRequested += OnCompleteProgress;

            PreviewKeyDown += FrmValidateGSTIN_PreviewKeyDown;

            Loaded += (s, e) =>
            {
                TxtShowGSTIN.Focus();
            };
        }

        private void initializeControls()
        {
            LstSelect.Visibility = Visibility.Visible;
            // Items is cleared before ItemsSource is set, since WPF throws if ItemsSource is
            // assigned while Items still holds entries.
            LstSelect.Items.Clear();
            TxtSelect.BoxType = ControlType.BoxNamesOnly;
            TxtSelect.MaxChar = 40;
            TxtSelect.MaxElmt = 5;
            LstSelect.ItemsSource = vm.SelectOptions;
            TxtSelect.UpdateListBox(LstSelect);
            TxtSelect.ShowListAtStartup = true;
            TxtSelect.EntryDone += (s, e) => vm.OnSelectOptionConfirmed();

            CBrHelp1 helpGroup = new CBrHelp1();
            helpGroup.MaxElmt = 10;
            helpGroup.ShowAllMasters = false;
            helpGroup.RecType = 205;
            LstSelectGroup.Visibility = Visibility.Visible;
            TxtSelectGroup.BoxType = ControlType.BoxMaster;
            TxtSelectGroup.MaxChar = 40;
            TxtSelectGroup.MasterType = MasterConstants.ACC_MAST;
            TxtSelectGroup.UpdateBrowse(helpGroup, false);
            TxtSelectGroup.UpdateListBox(LstSelectGroup);
            TxtSelectGroup.ShowListAtStartup = true;
            TxtSelectGroup.EntryDone += (s, e) => vm.OnGroupConfirmed();

            LstShowGSTIN.Visibility = Visibility.Visible;
            LstShowGSTIN.Items.Clear();
            TxtShowGSTIN.BoxType = ControlType.BoxNamesOnly;
            TxtShowGSTIN.MaxChar = 40;
            TxtShowGSTIN.MaxElmt = 5;
            LstShowGSTIN.ItemsSource = vm.ShowGSTINOptions;
            TxtShowGSTIN.UpdateListBox(LstShowGSTIN);
            TxtShowGSTIN.ShowListAtStartup = true;
            TxtShowGSTIN.EntryDone += (s, e) => vm.OnShowGSTINConfirmed();
        }

        private void TxtSelect_GotFocus(object sender, RoutedEventArgs e) { }
        private void TxtSelect_LostFocus(object sender, RoutedEventArgs e) { }
        private void LstSelect_SelectionChanged(object sender, SelectionChangedEventArgs e) { }

        private void TxtSelect_ValidateEntry(object sender, ValidateEntryEventArgs e)
        {
            e.IsValid = true;
            // The entry is always accepted, and only the exact text "Selected Group" sends focus
            // on to the group box.
            if (TxtSelect.Text == "Selected Group")
            {
                // Focus is queued at Input priority so it moves after the current entry's handling
                // finishes, not in the middle of it.
                Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() =>
                {
                    TxtSelectGroup.Focus();
                }));
            }
        }

        private void TxtSelectGroup_GotFocus(object sender, RoutedEventArgs e) { }
        private void TxtSelectGroup_ValidateEntry(object sender, ValidateEntryEventArgs e) { e.IsValid = true; }
        private void LstSelectGroup_SelectionChanged(object sender, SelectionChangedEventArgs e) { }

        private void TxtShowGSTIN_GotFocus(object sender, RoutedEventArgs e) { }
        private void TxtShowGSTIN_LostFocus(object sender, RoutedEventArgs e) { }
        private void LstShowGSTIN_SelectionChanged(object sender, SelectionChangedEventArgs e) { }

        private void setupColumnVisibility()
        {
            vm.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(vm.IsSourceColumnVisible))
                {
                    updateSourceColumnVisibility();
                }
            };

            // This runs once now so the column matches the view model's initial state before any
            // change is raised.
            updateSourceColumnVisibility();
        }

        private void updateSourceColumnVisibility()
        {
            // The Source column is found by position and then confirmed by its header text. If the
            // grid has fewer than five columns or the fifth header differs, visibility is left
            // unchanged.
            if (GrdGSTINData.Columns.Count >= 5)
            {
                var sourceColumn = GrdGSTINData.Columns[4];
                if (sourceColumn.Header?.ToString() == "Source")
                {
                    sourceColumn.Visibility = vm.IsSourceColumnVisible ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        private void OnStartProgress(TimeSpan duration)
        {
            BusyPG.Visibility = Visibility.Visible;
            BusyPG.Start(duration, false);
        }

        private void OnCompleteProgress()
        {
            BusyPG.Complete();
            BusyPG.Visibility = Visibility.Collapsed;

            // Once the bar collapses, focus goes to the grid when rows were loaded and otherwise
            // to the load button.
            Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() =>
            {
                if (GrdGSTINData.Items.Count > 0)
                {
                    GrdGSTINData.Focus();
                }
                else
                {
                    BtnLoadData.Focus();
                }
            }));
        }

        /// <summary>
        /// PreviewKeyDown tunnels before child controls see the key, so Escape and F2 reach the
        /// view model even while an entry box has focus. Marking them handled stops the boxes from
        /// acting on them too.
        /// </summary>
        private void FrmValidateGSTIN_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                vm.HandleKeyDown(Key.Escape);
                e.Handled = true;
            }
            else if (e.Key == Key.F2)
            {
                vm.HandleKeyDown(Key.F2);
                e.Handled = true;
            }
        }

        private void GrdGSTINData_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Without a selected GSTINDataItem, Enter is left unhandled for the grid.
                if (GrdGSTINData.SelectedItem is GSTINDataItem item)
                {
                    vm.OpenAccountMaster(item.AccountName);
                    e.Handled = true;
                }
            }
            else if (e.Key == Key.C && Keyboard.Modifiers == ModifierKeys.Control)
            {
                if (GrdGSTINData.Items.Count > 0)
                {
                    vm.CopyDataToClipboard();
                    e.Handled = true;
                }
                else
                {
                    System.Media.SystemSounds.Beep.Play();
                    e.Handled = true;
                }
            }
        }
    }
}
