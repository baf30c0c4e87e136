using System;
using System.Collections.Generic;
using System.Linq;
using Controller.Constants;
using Controller.DTOs;

namespace Presentation.ViewModels
{
    /// <summary>
    /// The input FrmGSTR2InvoiceTagging.SetData takes (see FrmGSTR2InvoiceTaggingViewModel.SetData) for vouchers as
    /// the ITC pending list gives them (GeneralDTO: L1 voucher code, S2 voucher no., Date1 its date): the selected
    /// vouchers and all pending ones; with none selected the screen opens on all pending ones.
    /// </summary>
    public static class GSTR2InvoiceTaggingInput
    {
        public static List<object> of(List<GeneralDTO> selected, List<GeneralDTO> pending)
        {
            selected = selected ?? new List<GeneralDTO>();
            pending = pending ?? new List<GeneralDTO>();
            return new List<object>
            {
                "", selected.Select(v => (long)v.L1).ToList(), 0, selected.Select(vchNumDate).ToList(),
                pending.Select(v => (long)v.L1).ToList(), pending.Select(vchNumDate).ToList(), null, selected.Count == 0,
                "", "", selected.Count > 0 ? selected[0].Date1 : DateTime.MinValue
            };
        }

        /// <summary>Voucher no., date, financial year (its first year), GSTR-2B period date (none) and claim status (pending).</summary>
        private static string vchNumDate(GeneralDTO v)
        {
            char sep = Convert.ToChar(253);
            int fy = v.Date1.Month >= Math.Max(CompSettings.CurFY.Month, 1) ? v.Date1.Year : v.Date1.Year - 1;
            return string.Join(sep.ToString(), v.S2 ?? "", v.Date1.ToString("yyyy-MM-dd"), fy.ToString(), "", "0");
        }
    }
}
