/*
 * Listing service over a vch-listing repository and a hold-voucher service, keeping the status
 * string Hold as a constant.
 */
using Controller.Interfaces;
using Domain.DTOs;

namespace Controller.Services
{
    public partial class VchListingService
    {
        private const string HoldStatus = "Hold";
        private readonly IVchListingRepository vchListingRepository;
        private readonly IHoldVoucherService holdVoucherService;
    }
}
