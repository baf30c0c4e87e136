/*
 * Recomputes closing stock values for each of the twelve financial months, on either a books-stock
 * or a gross-profit-ratio basis. OkCommand runs okExecute, which walks the months in order, asks
 * per month whether to go on, and hands each accepted month to updateBalSheetStock, which picks
 * the basis-specific routine. The books-stock routine checks for frozen stock and then builds the
 * balance sheet report data. The ratio routine checks the month's freeze flag and writes a
 * ratio-based value into the stock account's monthly values. IsProcessing blocks a second run
 * while one is active, and the wait cursor is cleared around every dialog shown mid-run.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Threading;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using Controller.Helpers;
using Controller.Constants;
using Controller.Services;
using Controller.DTOs;
using Controller.BusyObjects;
using Controller.Reports;

namespace Presentation.ViewModels
{
    public class FrmUpdateBalSheetStockViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Account code passed to the freeze check and to the closing stock update in the ratio
        /// routine.
        /// </summary>
        private const int ACC_STOCK = 3;
        private const int TYPE_EVENT_USER_BOTH = 3;
        private const int AG_STOCK_IN_HAND = 115;
        private const int AG_SALE = 123;
        private const int AG_PURCHASE = 122;
        private const int AG_INCOME_DIRECT = 126;
        private const int AG_EXPENSE_DIRECT = 124;

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        public ObservableCollection<string> StockUpdationBasisList { get; set; }

        private string _selectedStockUpdationBasis;
        /// <summary>
        /// IsGPRatioVisible is computed from this value, so the setter raises its change notice as
        /// well.
        /// </summary>
        public string SelectedStockUpdationBasis
        {
            get => _selectedStockUpdationBasis;
            set
            {
                _selectedStockUpdationBasis = value;
                OnPropertyChanged(nameof(SelectedStockUpdationBasis));
                OnPropertyChanged(nameof(IsGPRatioVisible));
            }
        }

        private string _gpRatio;
        public string GPRatio
        {
            get => _gpRatio;
            set
            {
                _gpRatio = value;
                OnPropertyChanged(nameof(GPRatio));
            }
        }

        /// <summary>
        /// Exact text match with the list entry; renaming an entry in initializeLists also needs
        /// the string literals here, in okExecute and in updateBalSheetStock changed.
        /// </summary>
        public bool IsGPRatioVisible => SelectedStockUpdationBasis == "G.P. Ratio";

        private bool _isProcessing;
        public bool IsProcessing
        {
            get => _isProcessing;
            set
            {
                _isProcessing = value;
                OnPropertyChanged(nameof(IsProcessing));
            }
        }

        public ICommand OkCommand { get; }

        /// <summary>
        /// initializeLists must run before initializeDefaults, because the defaults read the first
        /// list entry.
        /// </summary>
        public FrmUpdateBalSheetStockViewModel()
        {
            OkCommand = new RelayCommand(okExecute);
            initializeTopMenu();
            initializeLists();
            initializeDefaults();
        }

        private void initializeTopMenu()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Update Balance Sheet Stock",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCommandExecute)
                }
            };
        }

        private void initializeLists()
        {
            StockUpdationBasisList = new ObservableCollection<string>
            {
                "Books Stock",
                "G.P. Ratio"
            };
        }

        /// <summary>
        /// Goes back when the view is hosted in a navigation frame with history, otherwise closes
        /// the containing window; a parameter that is not a DependencyObject does nothing.
        /// </summary>
        private void backCommandExecute(object obj)
        {
            if (obj is DependencyObject dep)
            {
                var nav = System.Windows.Navigation.NavigationService.GetNavigationService(dep);
                if (nav != null && nav.CanGoBack) { nav.GoBack(); return; }
                var window = Window.GetWindow(dep);
                window?.Close();
            }
        }

        private void initializeDefaults()
        {
            // Picks "Books Stock", so the ratio box starts hidden.
            SelectedStockUpdationBasis = StockUpdationBasisList.FirstOrDefault();
            GPRatio = "0.00";
            IsProcessing = false;
        }

        private void okExecute(object obj)
        {
            // Ignores a second click while months are still being processed.
            if (IsProcessing) return;

            // Only a non-blank ratio that fails to parse is rejected; a blank ratio passes and
            // later counts as 0, and on the books basis the text is not checked at all.
            if (SelectedStockUpdationBasis != "Books Stock" && !string.IsNullOrWhiteSpace(GPRatio) && !Double.TryParse(GPRatio, out _))
            {
                PopupService.Instance.ShowError("Update Balance Sheet Stock", "Please enter a valid G.P. Ratio.");
                return;
            }

            IsProcessing = true;
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

            int promptRAY = 0;
            bool updatedAny = false;

            try
            {
                // Financial month 1 is the first month after the company begin date; it is
                // converted to a calendar month only to build the month name shown in prompts and
                // messages.
                for (int finMonth = 1; finMonth <= 12; finMonth++)
                {
                    var actualMonth = CommonFnc.Fin2ActualMonth(finMonth, CompSettings.BegDate);
                    string monthStr = (string)BusyObj.os.GetFullMonthStr(actualMonth);

                    // Once the prompt returns 3, no later month is asked about; for example, 3
                    // returned at month 4 updates months 4 through 12 without further dialogs.
                    if (promptRAY != 3)
                    {
                        // Release cursor while dialog is shown
                        Mouse.OverrideCursor = null;

                        promptRAY = PopupService.Instance.GetOption3(
                            $"Proceeding to update Balance Sheet Stock\r\n at the end of {monthStr}",
                            "OK", "Skip", "All",
                            "Update Balance Sheet Stock !");

                        // Restore wait cursor
                        Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                    }
                    // A result of 0 ends the run; any value other than 1 or 3 skips just this
                    // month.
                    if (promptRAY == 0) break;
                    if (promptRAY != 3 && promptRAY != 1) continue;

                    // Lets the UI repaint before the possibly long update for this month.
                    doEvents();
                    updateBalSheetStock(finMonth, monthStr);
                    updatedAny = true;
                }

                // Written after the loop whether it was ended early or nothing was updated, but
                // not when an exception left the loop.
                BusyObj.os.SaveUtilitesUserLog("M02-08-01", "", "", 3, "", true);

                Mouse.OverrideCursor = null;

                if (updatedAny)
                {
                    PopupService.Instance.ShowSuccess(
                        "Update Balance Sheet Stock",
                        "Balance Sheet Stock updated successfully.");
                }
            }
            catch (Exception ex)
            {
                // An exception stops the remaining months; months already processed keep their new
                // values.
                Mouse.OverrideCursor = null;
                PopupService.Instance.ShowError("Update Balance Sheet Stock", ex.Message);
            }
            finally
            {
                IsProcessing = false;
                Mouse.OverrideCursor = null;
            }
        }


        /// <summary>
        /// A synchronous invoke of an empty action at Background priority returns only after queued
        /// higher-priority work, such as rendering and input, has been handled.
        /// </summary>
        private void doEvents()
        {
            System.Windows.Application.Current?.Dispatcher?.Invoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() => { }));
        }

        /// <summary>
        /// Called in the middle of the month loop, so the wait cursor is cleared for the message
        /// and restored afterwards.
        /// </summary>
        private void showProcessingError(string title, string message)
        {
            Mouse.OverrideCursor = null;
            PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Attention,  title, message, "OK", "" );
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
        }


        /// <summary>
        /// Any selection other than "Books Stock" uses the ratio routine.
        /// </summary>
        private void updateBalSheetStock(int finMonth, string monthStr)
        {
            if (SelectedStockUpdationBasis == "Books Stock")
            {
                updateBalSheetStockBooksStock(finMonth);
            }
            else
            {
                updateBalSheetStockGPRatio(finMonth, monthStr);
            }
        }

        private void updateBalSheetStockBooksStock(int finMonth)
        {
            string emailBodyUpdatedBooksHaveFrozenStockAcc = "";

            try
            {
                // Called by reflection so the second argument can be passed by reference; the
                // ParameterModifier marks index 1 as by-ref, so the text the method writes comes
                // back in param[1].
                var msInstance = BusyObj.ms.GetType();
                object[] param = { finMonth, emailBodyUpdatedBooksHaveFrozenStockAcc };
                ParameterModifier[] pm = new ParameterModifier[1];
                pm[0] = new ParameterModifier(2); // SET THE SIZE OF THIS PARAMETER MODIFIER TO MATCH THE
                                                  // NUMBER OF PARAMETERS TO THE METHOD YOU ARE CALLING.
                pm[0][1] = true; // THIS IS THE PARAMETER BEING PASSED BY REFERENCE, MAKE SURE THE INDEX IS SET
                                 // TO THE CORRECT PARAMTER !!!!
                msInstance.InvokeMember("CheckForFrozenStockAcc",
                            BindingFlags.InvokeMethod,
                            null,
                            BusyObj.ms,
                            param,
                            pm,
                            null,
                            null);
                // When the call throws, the catch leaves the text empty and no message is shown.
                emailBodyUpdatedBooksHaveFrozenStockAcc = (param[1] ?? "").ToString();
            }
            catch (Exception)
            {
            }

            // A non-empty text is shown as a warning, but the report below is still built for this
            // month.
            if (!String.IsNullOrEmpty(emailBodyUpdatedBooksHaveFrozenStockAcc))
            {
                showProcessingError("Can't Update Stock Value !", emailBodyUpdatedBooksHaveFrozenStockAcc);
            }

            // Balance sheet report options ending at this financial month; the report call builds
            // its recordset file, from which the stock value is taken.
            var repOptionsDTO = new RepOptionsDTO();
            CommonFnc.initRepOptFields(repOptionsDTO);
            repOptionsDTO.ProjectName = "BM2LA";
            repOptionsDTO.CsrName = "CSR_BalSheet";

            repOptionsDTO.Bool1 = true;
            repOptionsDTO.EndMonth = finMonth;
            repOptionsDTO.ReportDateMode = 1;
            repOptionsDTO.UsedForSyteRia = true;

            ReportsService rs = new ReportsService();

            // TO CREATE THE CSR FILE OF THE BALANCE SHEET REPORT TO RETRIVE THE STOCK VALUE
            rs.getRecordsetFromBusyScreenReport(repOptionsDTO);
        }

        private void updateBalSheetStockGPRatio(int finMonth, string monthStr)
        {
            bool isStockFreezed = false;

            try
            {
                // A failing check leaves the flag false, so the month is then treated as not
                // frozen.
                isStockFreezed = (bool)BusyObj.ms.IfClosingStockFreezed(ACC_STOCK, finMonth);
            }
            catch (Exception)
            {


            }

            if (isStockFreezed == false)
            {
                double GPRatio = 0;
                // The ratio text was checked in okExecute before the month loop started; a blank
                // ratio counts as 0, as in the numeric box.
                Double.TryParse(this.GPRatio, out GPRatio);
                var masterService = new MasterService();
                // The literal 3 has the same value as ACC_STOCK; the account's full array of
                // monthly stock values is read so it can be written back whole.
                FolioSumDTO folioDTO = masterService.getFolioSum(3);
                double stockVal = (double)BusyObj.os.GetClosingStockWithGPRatio(GPRatio, finMonth);
                // Only this month's entry is replaced; for finMonth 4, StockVals[4] gets the
                // ratio-based value and every other entry keeps its stored value.
                folioDTO.StockVals[finMonth] = stockVal;
                masterService.updateClosingStock(ACC_STOCK, folioDTO.StockVals);

            }
            else
            {
                showProcessingError("Can't Update Stock Value !",
                    $"Stock Value for the month of {monthStr} is frozen.");
            }
        }
    }
}
