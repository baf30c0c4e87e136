// Written: reads a voucher opened for modification, through InvoiceService.getInvoiceByCode in the
// form its other callers (CreateAccVch*EntryViewModel, frmStockJournalVchViewModel,
// DuplicateVchHelper) use: (vchCode, vchType) -> InvoiceDTO.
using Controller.DTOs;
using Controller.Services;

namespace Presentation.ViewModels
{
    public partial class CreateInvoiceViewModel
    {
        partial void loadVoucher(long vchCode)
        {
            InvoiceDTO dto = new InvoiceService().getInvoiceByCode(vchCode, VchType);
            if (dto != null) VchCode = dto.VchCode > 0 ? dto.VchCode : vchCode;
            loadPreDefinedVchData(dto);
        }
    }
}
