/*
 * Keeps the current and previous VoucherNumberingDTO and a numberingChanged handler whose
 * VchNumberingEventArgs carry a numbering and a handled flag. Data comes through the
 * voucher-numbering and master-service repositories.
 */
using System;
using Controller.DTOs;
using Controller.Interfaces;

namespace Controller.Services
{
    public partial class VoucherNumberingService
    {
        public class VchNumberingEventArgs : EventArgs
        {
            private VoucherNumberingDTO numbering;

            private bool handled;
        }

        private readonly IVoucherNumberingRepository voucherNumberingRepository;

        private readonly IMasterServiceRepository masterServiceRepository;

        private VoucherNumberingDTO currentNumbering;

        private VoucherNumberingDTO previousNumbering;

        /// <summary>
        /// A private delegate field rather than an event. It stays null until a handler is
        /// attached, and invoking it while null throws NullReferenceException.
        /// </summary>
        private EventHandler<VchNumberingEventArgs> numberingChanged;
    }
}
