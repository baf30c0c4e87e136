/*
 * Hosts the form for editing one series master record. It builds a SeriesMasterViewModel from the
 * constructor arguments and binds it as the DataContext. Keys map onto that view model: F2 saves,
 * F8 deletes, and Page Up or Page Down step to the previous or next record. Every way of leaving
 * the page ends in CloseOrGoBack, whether the view model raises RequestClose or the user confirms
 * Escape.
 */
using Presentation.Services;
using Presentation.ViewModels;
using System;
using System.Windows.Controls;
using System.Windows.Input;
using Presentation.Controls;
using Controller.Constants;


namespace Presentation.Views
{
    public partial class SeriesMaster : Page
    {
        private readonly Action _onCloseCallback;

        /// <summary>
        /// Chains with a null callback, so closing this page falls back to the shared navigation
        /// service's GoBack.
        /// </summary>
        public SeriesMaster(int vchType, int inputMode = 0, int seriesCode = 0, int masterType = MasterConstants.SERIES_MAST)
            : this(vchType, inputMode, seriesCode, masterType, null) { }

        public SeriesMaster(int vchType, int inputMode, int seriesCode, int masterType, Action onCloseCallback)
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            _onCloseCallback = onCloseCallback;
            var vm = new SeriesMasterViewModel(vchType, inputMode, seriesCode, "", masterType);
            DataContext = vm;

            vm.RequestClose += (s, e) => CloseOrGoBack();

            TxtSeriesName.ValidateEntry += (s, e) =>
            {
                // Collapses inner runs of spaces and drops leading and trailing ones, so "  Main
                // Series " becomes "Main Series".
                TxtSeriesName.Text = string.Join(" ", TxtSeriesName.Text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
            };

            Loaded += (s, e) =>
            {
                // Deferring to Input priority lets the focus call run after the rest of the page's
                // loading work has been dispatched.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    TxtSeriesName.Focus();
                }), System.Windows.Threading.DispatcherPriority.Input);
            };

            PreviewKeyDown += SeriesMaster_PreviewKeyDown;
        }

        private void CloseOrGoBack()
        {
            if (_onCloseCallback != null)
                _onCloseCallback();
            else
                Presentation.Services.NavigationService.Instance.GoBack();
        }

        private void SeriesMaster_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None)
            {
                var vm = DataContext as SeriesMasterViewModel;
                // CanExecute is checked first so F2 cannot bypass the command's own guard. The key
                // is marked handled even when nothing runs.
                if (vm?.SaveCommand?.CanExecute(null) == true)
                    vm.SaveCommand.Execute(null);
                e.Handled = true;
            }
            else if (e.Key == Key.F8 && Keyboard.Modifiers == ModifierKeys.None)
            {
                (DataContext as SeriesMasterViewModel)?.deleteRec();
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                // The key is handled before the question is asked, so answering No leaves the page
                // open and the Escape goes no further.
                e.Handled = true;
                if (PopupService.Instance.AskYesNo("Do you want to quit?", "Quit !!"))
                    CloseOrGoBack();
            }
        }

        private void Page_KeyDown(object sender, KeyEventArgs e)
        {
            // Key.Prior is Page Up and Key.Next is Page Down. The modifier check lets Ctrl or
            // Shift combinations pass through untouched.
            if (e.Key == Key.Prior && Keyboard.Modifiers == ModifierKeys.None)
            {
                (DataContext as SeriesMasterViewModel)?.prevRec();
                e.Handled = true;
            }
            else if (e.Key == Key.Next && Keyboard.Modifiers == ModifierKeys.None)
            {
                (DataContext as SeriesMasterViewModel)?.nextRec();
                e.Handled = true;
            }
        }
    }
}
