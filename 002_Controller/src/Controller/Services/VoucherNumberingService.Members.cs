using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;
using System.Collections.Generic;
using System;

namespace Controller.Services
{
    public partial class VoucherNumberingService
    {
        public VoucherNumberingService()
            : this(ServiceRegistry.Resolve<IVoucherNumberingRepository>())
        {
        }

        public VoucherNumberingService(IVoucherNumberingRepository repository)
        {
            voucherNumberingRepository = repository;
        }

        public bool modify(VoucherNumberingDTO dto, ref string errMess) => voucherNumberingRepository.modify(dto, ref errMess);
    }
}
