/*
 * Code-behind for the stock journal voucher form: it validates the voucher date, voucher number
 * and the warehouse names on the generated and consumed sides, and it handles voucher and item
 * images. Date checks pass through current-fiscal-year validation, date freezing and, for
 * non-super users, the back-date policy. A failure shows a popup and either marks the entry
 * invalid or restores the last accepted warehouse name. Accepted warehouse codes are written into
 * the view model's current and "old" fields, which act as the fallback for later rejections. They
 * are then pushed to parameter details, and for the consumed side to item prices.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Controller.Constants;
using Controller.Helpers;
using Controller.Services;
using Domain.Users.Policies;
using Presentation.Controls;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class frmStockJournalVch
    {
        /// <summary>
        /// Searches depth first: each child is tested and then searched into before its next
        /// sibling, and the first match in that order is returned. The parent itself is never
        /// tested, and a null parent or no match gives null.
        /// </summary>
        private T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null)
                return null;

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is T match)
                    return match;

                T descendant = FindVisualChild<T>(child);
                if (descendant != null)
                    return descendant;
            }
            return null;
        }

        private void BtnBack_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Preview mouse-down fires before the Back button takes focus, so the flag is already
            // set when the field being edited loses focus.
            Presentation.Services.NavigationService.Instance.SuppressFieldValidation = true;
        }

        private void OpenCalendar_Click(object sender, RoutedEventArgs e)
        {
            DateTime? currentDate = vm?.SelectedDate;
            var dialog = new CustomDateRangeDialog(currentDate, currentDate, true, null, null, "Select Date");
            // A cancelled dialog or one with no from-date leaves both the text box and the view
            // model unchanged.
            if (dialog.ShowDialog(CalendarButton) != true || !dialog.SelectedFromDate.HasValue)
                return;

            DateTime selectedDate = dialog.SelectedFromDate.Value;

            // All three checks must pass before anything is written: fiscal year, then freezing,
            // then back-date policy for non-super users. Each failure shows its own message and
            // stops.
            if (!CommonFunctions.ValidDateInCurFY(selectedDate, "Voucher Date", out string fyError))
            {
                PopupService.Instance.FieldInvalidMsg(fyError, "Invalid Data !!");
                return;
            }

            if (FreezingService.IsDateFrozen((int)vm.VchType, (int)vm.VchSeriesCode, selectedDate, out string frozenError))
            {
                PopupService.Instance.FieldInvalidMsg(frozenError, "Invalid Data !!");
                return;
            }

            if (!UserPolicy.isSuperUser().Invoke())
            {
                DateTime lastVchDate = CommonFnc.getLastVchDate();
                // Item1 says whether the back date is allowed; Item2 is an optional reason, and an
                // empty reason falls back to the fixed message.
                var backDate = BackDatePolicy.canCreateBackDateVch((int)vm.VchType, (int)vm.VchSeriesCode, selectedDate, lastVchDate, GlobalVars.curFy).Invoke();
                if (!backDate.Item1)
                {
                    PopupService.Instance.ShowError("Back Date Entry!",
                        string.IsNullOrEmpty(backDate.Item2) ? "You are not allowed to make backdate entries of this voucher" : backDate.Item2,
                        null);
                    return;
                }
            }

            // The date is written as dd-MM-yyyy, the format TxtDate_ValidateEntry tries first when
            // it parses the field.
            TxtDate.Text = selectedDate.ToString("dd-MM-yyyy");
            if (vm != null)
                vm.SelectedDate = selectedDate;

            // Focus moves once the dispatcher reaches Input priority. It goes to the
            // generated-warehouse box when that box is visible and enabled; otherwise it goes to
            // the generated-items grid with the cursor on row 0, column 1.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (TxtMatCentreGen != null && TxtMatCentreGen.IsVisible && TxtMatCentreGen.IsEnabled)
                {
                    TxtMatCentreGen.Focus();
                    Keyboard.Focus(TxtMatCentreGen);
                    return;
                }
                if (BusyGridItemsGen != null)
                {
                    BusyGridItemsGen.Focus();
                    BusyGridItemsGen.PositionCursorOnCell(0, 1);
                }
            }), DispatcherPriority.Input);
        }

        private void TxtSeriesName_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void TxtVchNo_LostFocus(object sender, RoutedEventArgs e)
        {
            if (_isPrevFyView || vm == null)
                return;
            // A blank voucher number skips both validation and the image refresh; the image is
            // refreshed only after validation has run.
            if (string.IsNullOrWhiteSpace(vm.VchNumber))
                return;

            vm.txtVchNo_ValidateEntry();
            vm.RefreshVoucherImage();
        }

        private void TxtDate_ValidateEntry(object sender, ValidateEntryEventArgs e)
        {
            if (skipValidationForPrevFyView(e))
                return;
            if (vm == null || string.IsNullOrWhiteSpace(vm.VchDate))
                return;

            // The invariant exact format dd-MM-yyyy is tried first; if that fails, the current
            // culture's general parsing is tried, so a year-first value can still pass. Only when
            // both fail is the format message shown.
            if (!DateTime.TryParseExact(vm.VchDate, "dd-MM-yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime vchDate)
                && !DateTime.TryParse(vm.VchDate, out vchDate))
            {
                PopupService.Instance.FieldInvalidMsg("Invalid date format. Use DD-MM-YYYY.", "Invalid Data !!");
                e.IsValid = false;
                return;
            }

            if (!CommonFunctions.ValidDateInCurFY(vchDate, "Voucher Date", out string fyError))
            {
                PopupService.Instance.FieldInvalidMsg(fyError, "Invalid Data !!");
                e.IsValid = false;
                return;
            }

            // Here the back-date check runs before the freezing check, so a date failing both
            // reports the back-date problem.
            if (!UserPolicy.isSuperUser().Invoke())
            {
                DateTime lastVchDate = CommonFnc.getLastVchDate();
                var backDate = BackDatePolicy.canCreateBackDateVch((int)vm.VchType, (int)vm.VchSeriesCode, vchDate, lastVchDate, GlobalVars.curFy).Invoke();
                if (!backDate.Item1)
                {
                    PopupService.Instance.ShowError("Back Date Entry!",
                        string.IsNullOrEmpty(backDate.Item2) ? "You are not allowed to make backdate entries of this voucher" : backDate.Item2,
                        null);
                    e.IsValid = false;
                    return;
                }
            }

            if (FreezingService.IsDateFrozen((int)vm.VchType, (int)vm.VchSeriesCode, vchDate, out string frozenError))
            {
                PopupService.Instance.FieldInvalidMsg(frozenError, "Invalid Data !!");
                e.IsValid = false;
            }
        }

        private void TxtSeriesName_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void TxtMatCentreGen_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void TxtMatCentreGen_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void TxtMatCentreCon_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void TxtMatCentreCon_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void TxtMatCentreGen_ValidateEntry(object sender, ValidateEntryEventArgs e)
        {
            if (skipValidationForPrevFyView(e))
                return;
            txtMCName_ValidateEntry(true);
        }

        private void TxtMatCentreCon_ValidateEntry(object sender, ValidateEntryEventArgs e)
        {
            if (skipValidationForPrevFyView(e))
                return;
            txtMCName_ValidateEntry(false);
        }

        /// <summary>
        /// Shared by both warehouse boxes, with generatedSide choosing which view-model fields are
        /// read and written. Nothing is checked when multiple godowns are off or warehouses are set
        /// per item.
        /// </summary>
        private void txtMCName_ValidateEntry(bool generatedSide)
        {
            if (_isPrevFyView || vm == null)
                return;
            if (!CompSettings.MultiGodown || vm.m_MCAtItemLevel)
                return;

            // Puts back the last accepted name for the edited side, so a rejected entry doesn't
            // stay in the box.
            void restoreOldName()
            {
                if (generatedSide)
                    vm.MatCentreGenerated = vm.m_OldGenMCName;
                else
                    vm.MatCentreConsumed = vm.m_OldConMCName;
            }

            string mcName = ((generatedSide ? vm.MatCentreGenerated : vm.MatCentreConsumed) ?? string.Empty).Trim();
            // A blank name becomes code 0 without any lookup, and a lookup that returns 0 is
            // treated the same way: the name is reported invalid and restored.
            long mcCode = CommonFnc.BlankStr(mcName) ? 0L : MasterHelper.masterName2CodeIfExist(mcName, MasterConstants.MC_MAST);
            if (mcCode == 0L)
            {
                PopupService.Instance.FieldInvalidMsg("Invalid Warehouse Name.", "Invalid Data !!");
                restoreOldName();
                return;
            }

            if (!new OtherServices().ifValidMCForLoggedInBranch(mcCode, out string branchError))
            {
                PopupService.Instance.FieldInvalidMsg(branchError, "Invalid Data !!");
                restoreOldName();
                return;
            }

            long oldCode = generatedSide ? vm.m_OldGenMCCode : vm.m_OldConMCCode;
            // When the code matches the last accepted one, only the current code is set. No change
            // check, parameter update or repricing follows.
            if (mcCode == oldCode)
            {
                if (generatedSide)
                    vm.m_GenMCCode = mcCode;
                else
                    vm.m_ConMCCode = mcCode;
                return;
            }

            // The generated side always asks allowMCChange. The consumed side asks only when a
            // code was accepted before, so its first selection (old code 0) goes through without
            // the check.
            if ((generatedSide || oldCode != 0L) && !vm.allowMCChange(mcCode, 0, !generatedSide))
            {
                restoreOldName();
                return;
            }

            // Current and old fields are updated together, so a later rejection restores to this
            // newly accepted name.
            if (generatedSide)
            {
                vm.m_GenMCCode = mcCode;
                vm.m_OldGenMCCode = mcCode;
                vm.m_OldGenMCName = mcName;
            }
            else
            {
                vm.m_ConMCCode = mcCode;
                vm.m_OldConMCCode = mcCode;
                vm.m_OldConMCName = mcName;
            }

            vm.updateMCCodeInParamDet(mcCode, 0, !generatedSide);
            // Only a consumed-side change reprices: first in the view model using the parsed
            // voucher date, then in the consumed grid against m_udtRMData.
            if (!generatedSide)
            {
                vm.updateItemsPricesFromMC(false, parseVchDate());
                updateItemsPricesFromMC(BusyGridItemsCon, vm.m_udtRMData, -1);
            }
        }

        /// <summary>
        /// Returns true only while the left button is held and the element under the mouse, or any
        /// visual parent of it, is the top menu bar or the window buttons. With no element under
        /// the mouse, the result is false.
        /// </summary>
        private bool isNavigationBypass()
        {
            if (Mouse.LeftButton != MouseButtonState.Pressed)
                return false;

            for (DependencyObject element = Mouse.DirectlyOver as DependencyObject; element != null; element = VisualTreeHelper.GetParent(element))
            {
                if (element is TopBarMenuMaster || element is WindowControlButtons)
                    return true;
            }
            return false;
        }

        private void BdrItemImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The click is marked handled first, so even the early returns below consume it.
            e.Handled = true;
            if (vm == null)
                return;

            // An existing image is opened; browsing for a new one is attempted only when none is
            // attached and the checks below allow it.
            if (!string.IsNullOrEmpty(vm.ItemImagePath))
            {
                openImage(vm.ItemImagePath);
                return;
            }

            if (GlobalVars.provider != 1 && CompSettings.EnableItemMastImageSaving)
                return;
            if (!vm.IsItemImageControlVisible)
                return;

            // The image name comes from the last non-blank consumed item, or failing that the last
            // non-blank generated item; with neither, it stays empty.
            string itemName = "";
            for (int i = vm.ItemsConsumed.Count - 1; i >= 0; i--)
            {
                string name = vm.ItemsConsumed[i]?.ItemName;
                if (!string.IsNullOrWhiteSpace(name))
                {
                    itemName = name;
                    break;
                }
            }

            if (string.IsNullOrWhiteSpace(itemName))
            {
                for (int i = vm.ItemsGenerated.Count - 1; i >= 0; i--)
                {
                    string name = vm.ItemsGenerated[i]?.ItemName;
                    if (!string.IsNullOrWhiteSpace(name))
                    {
                        itemName = name;
                        break;
                    }
                }
            }

            // The item image is reloaded only when the browse-and-attach call reports success.
            if (ImageBrowseHelper.TryBrowseAndAttach(CompSettings.ItemMastImageFolderPath, itemName,
                    "Features & Options → Inventory → Configure Images", "item name", out string attachError))
            {
                vm.loadItemImage(itemName);
            }
        }

        private void BdrVchImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            if (vm == null)
                return;

            if (!string.IsNullOrEmpty(vm.VoucherImagePath))
            {
                openImage(vm.VoucherImagePath);
                return;
            }

            if (GlobalVars.provider != 1 && CompSettings.EnableInvVchImageSaving)
                return;
            if (!vm.IsVoucherImageControlVisible)
                return;

            // The voucher image is attached under the voucher number in the series' image folder,
            // then refreshed on success.
            if (ImageBrowseHelper.TryBrowseAndAttach(vm.getVchImageFolderPath(), vm.VchNumber,
                    "Voucher Series Configuration (Configure → Series)", "voucher number", out string attachError))
            {
                vm.RefreshVoucherImage();
            }
        }

        private void BdrVchImage_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Marking the event handled stops the context menu from opening; otherwise the image
            // cache is refreshed before the menu shows.
            if (vm == null || !vm.IsVoucherImageMenuAvailable)
            {
                e.Handled = true;
                return;
            }
            vm.refreshVoucherImageInDbCache();
        }

        private void openImage(string path)
        {
            if (string.IsNullOrEmpty(path))
                return;

            // A path ending in "Pdf", in any letter case, is opened by the shell's default
            // program, and failures become an error popup. Every other path goes to the image
            // preview window.
            if (path.EndsWith("Pdf", StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    Process.Start(new ProcessStartInfo { FileName = path, UseShellExecute = true });
                }
                catch (Exception ex)
                {
                    PopupService.Instance.ShowError("Could not Load Image !", ImageLoader.getFriendlyImageErrorMessage(ex), null);
                }
                return;
            }

            FrmImagePreview.OpenFor(path);
        }

        private void LblUserDetails_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only a double-click opens the history, reached through the DataContext cast, so
            // nothing happens if the DataContext is some other type.
            if (e.ClickCount != 2)
                return;

            e.Handled = true;
            (DataContext as frmStockJournalVchViewModel)?.showObjectHistory();
        }
    }
}
