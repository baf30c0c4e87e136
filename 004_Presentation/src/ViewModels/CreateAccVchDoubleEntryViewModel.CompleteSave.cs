using System;
using System.Collections.Generic;
using Controller.Constants;
using Controller.DTOs;

namespace Presentation.ViewModels
{
    public partial class CreateAccVchDoubleEntryViewModel
    {
        /// <summary>
        /// Ends a save that a GST popup (GST info, debit/credit note details) interrupted, once the
        /// popup is done: the same persist step as after the RCM reference popup (freeze and
        /// concurrent-change checks, createInvoice, then quit / clear / close).
        /// </summary>
        private void completeSaveOperation()
        {
            try
            {
                var dto = populateDTO();
                if (CompSettings.DataFreezed4Account && Date.HasValue && dto.AccEntries != null)
                {
                    var accCodes = new List<int>(dto.AccEntries.Count);
                    foreach (AccDetail accEntry in dto.AccEntries)
                        if (accEntry != null && accEntry.tmpAccCode > 0) accCodes.Add(accEntry.tmpAccCode);
                    if (Controller.Services.FreezingService.CheckVoucherAccountsFrozen(Date.Value, accCodes, out string frozenErr))
                    {
                        Services.PopupService.Instance.ShowError("Cannot Save", frozenErr);
                        return;
                    }
                }
                if (blockIfConcurrentlyChanged()) { System.Windows.Input.Mouse.OverrideCursor = null; return; }

                string msg = "";
                bool isEdit = _inputMode == 2;
                long vchCode = _vchCode;
                if (!_invoiceService.createInvoice(dto, ref msg, isEdit, isEdit ? 5 : 0, ref vchCode))
                {
                    Services.PopupService.Instance.ShowError("Save Error", "Error saving voucher: " + msg);
                    return;
                }
                if (!string.IsNullOrEmpty(SeriesName))
                    _lastUsedSeries[_vchType] = SeriesName;
                string vchTypeName = GetVchTypeName();
                Services.PopupService.Instance.ShowSuccess(vchTypeName, vchTypeName + " " + (isEdit ? "updated" : "created") + " Successfully");
                if (QuitAfterSaving)
                {
                    Controller.Services.InvoiceService.LastSavedVchCode = vchCode;
                    Services.NavigationService.Instance.GoBack();
                }
                else if (!isEdit)
                    clearFields();
                else
                    RequestClose?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                Services.PopupService.Instance.ShowError("Error", ex.Message);
            }
        }
    }
}
