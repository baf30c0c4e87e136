/*
 * Page that edits a clearing date, either for one voucher entry or for several at once, with the
 * work done by FrmClrDateViewModel. Callers load data through a SetData overload, which also puts
 * the view model in popup mode, and then listen for RequestClose. Saving by button, F2 or Return
 * first pushes the date box's value into the view model and then runs OkCommand. Cancel by button
 * or Escape closes with false directly. The view model's own close request is forwarded with its
 * result, so callers listen to one event whichever way the page closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class FrmClrDate : Page
    {
        #region Private Members
        /// <summary>
        /// Created once in the constructor and kept for the page's lifetime; GetViewModel hands out
        /// this same instance.
        /// </summary>
        private FrmClrDateViewModel viewModel;
        #endregion

        #region Public Members
        /// <summary>
        /// Raised with true or false, and Saved is set to that same value just before each raise.
        /// </summary>
        public event EventHandler<bool> RequestClose;

        /// <summary>Set from the result the ViewModel reports when it requests closing.</summary>
        public bool Saved { get; private set; }
        #endregion

        #region Public Methods
        public FrmClrDate()
        {
            InitializeComponent();
            Presentation.Services.ThemeManager.Attach(this);
            // The view model must exist before initializeControls runs, because that method
            // subscribes to its RequestClose.
            viewModel = new FrmClrDateViewModel();
            this.DataContext = this.viewModel;
            initializeControls();
        }

        private void initializeControls()
        {
            TxtClearingDate.BoxType = 2;
            // A preview (tunnelling) handler, so the page sees Escape, F2 and Return before the
            // focused control does.
            this.PreviewKeyDown += FrmClrDate_PreviewKeyDown;
            // Forward the ViewModel's RequestClose to the view's RequestClose.
            viewModel.RequestClose += (sender, saved) =>
            {
                Saved = saved;
                RequestClose?.Invoke(this, saved);
            };
        }

        public void SetData(
            long vchCode,
            long accCode,
            long srNo,
            int type,
            long bankCode,
            int vmType,
            long vchSeriesCode,
            string vchNo,
            DateTime entryDate,
            DateTime clearingDate,
            long oldVchCode = 0)
        {
            // Popup mode is set before the data is passed on, so the view model already has its
            // mode when SetData runs.
            this.viewModel.IsPopupMode = true;
            this.viewModel.SetData(
                vchCode,
                accCode,
                srNo,
                type,
                bankCode,
                vmType,
                vchSeriesCode,
                vchNo,
                entryDate,
                clearingDate,
                oldVchCode);
        }

        /// <summary>
        /// Multi-selection overload. Sets PopupMode = true.
        /// </summary>
        public void SetData(
            List<long> vchCodes,
            List<long> accCodes,
            List<long> srNos,
            List<int> types,
            List<DateTime> vchDates,
            List<string> vchNos,
            List<int> vmTypes,
            List<long> vchSeriesCodes,
            long bankCode,
            DateTime clearingDate)
        {
            // Same order as the single-entry overload; the lists go straight to SetDataMultiple
            // with one bank code and one clearing date for the whole selection.
            this.viewModel.IsPopupMode = true;
            this.viewModel.SetDataMultiple(
                vchCodes, accCodes, srNos, types,
                vchDates, vchNos, vmTypes, vchSeriesCodes,
                bankCode, clearingDate);
        }

        /// <summary>
        /// Sets popup mode alone and leaves the view model's data as it is.
        /// </summary>
        public void SetPopupMode()
        {
            this.viewModel.IsPopupMode = true;
        }
        #endregion

        #region Private Methods

        private void FrmClrDate_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Escape closes without going through the view model: nothing is saved and the
                // result is false.
                e.Handled = true;
                this.Saved = false;
                this.RequestClose?.Invoke(this, false);
                return;
            }

            // F2 with Ctrl, Shift or Alt held falls through unhandled, while Return below commits
            // whatever modifiers are held.
            if (e.Key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None)
            {
                e.Handled = true;
                commitAndSave();
                return;
            }

            if (e.Key == Key.Return)
            {
                e.Handled = true;
                commitAndSave();
                return;
            }
        }

        /// <summary>
        /// Commits the QuaraNex control's bound value to the ViewModel, then fires OkCommand.
        /// </summary>
        private void commitAndSave()
        {
            // Must come first so that DateVal reflects the text just typed in the box. Whether the
            // page then closes is up to the view model, whose RequestClose is forwarded with its
            // saved flag.
            TxtClearingDate.UpdateTextBoxVals();
            // Push committed value into ViewModel
            viewModel.ClearingDate = TxtClearingDate.DateVal;
            // Fire the save command
            viewModel.OkCommand.Execute(null);
        }

        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            // The button takes the same commit-then-save path as F2 and Return.
            commitAndSave();
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Mirrors the Escape path: Saved becomes false and RequestClose fires without
            // involving the view model.
            this.Saved = false;
            this.RequestClose?.Invoke(this, false);
        }

        public FrmClrDateViewModel GetViewModel()
        {
            return this.viewModel;
        }
        #endregion
    }
}
