// Reads a voucher opened for modification, through InvoiceService.getInvoiceByCode in the
// form its other callers (CreateAccVch*EntryViewModel, frmStockJournalVchViewModel,
// DuplicateVchHelper) use: (vchCode, vchType) -> InvoiceDTO; a previous-year voucher
// (IsPrevFyView) through getInvoiceFromOtherFY from its year's data (PrevFyYear). The orders its rows take (AO) go back
// to the rows, so a save keeps them.
using System.Collections.Generic;
using System.Linq;
using Controller.Constants;
using Controller.DTOs;
using Controller.Services;

namespace Presentation.ViewModels
{
    public partial class CreateInvoiceViewModel
    {
        partial void loadVoucher(long vchCode)
        {
            InvoiceDTO dto = IsPrevFyView ? new InvoiceService().getInvoiceFromOtherFY(vchCode, VchType, PrevFyYear) : new InvoiceService().getInvoiceByCode(vchCode, VchType);
            if (dto != null) VchCode = dto.VchCode > 0 ? dto.VchCode : vchCode;
            loadPreDefinedVchData(dto);
            foreach (var r in (dto?.AO ?? new List<AORADTO>()).Where(a => a.RefArr != null).SelectMany(a => a.RefArr)
                         .Where(r => r.Method == VoucherConstants.METHOD_ADJUSTMENT && r.ItemSrNo >= 1 && r.ItemSrNo <= Items.Count))
                (Items[r.ItemSrNo - 1].OrderRefs = Items[r.ItemSrNo - 1].OrderRefs ?? new List<ReferenceDTO>()).Add(r);
        }
    }
}
