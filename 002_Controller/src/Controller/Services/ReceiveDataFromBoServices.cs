/*
 * Service implementing IReceiveDataFromBoServices over invoice, branch-sync, data-sync-queue and
 * voucher-numbering repositories. It has a static baseDate shared by all instances and references
 * to master, master-config, tran and GST advance services.
 */
using System;
using Controller.DTOs;
using Controller.Interfaces;

namespace Controller.Services
{
    public sealed partial class ReceiveDataFromBoServices : IReceiveDataFromBoServices
    {
        private readonly IInvoiceRepository invoiceRepository;
        private readonly IBranchSyncRepository branchSyncRepository;
        private readonly IDataSyncQueueRepository dataSyncQueueRepository;
        private readonly IVoucherNumberingRepository voucherNumberingRepository;

        private static readonly DateTime baseDate;

        /// <summary>
        /// Unlike the repositories, these four service references are not readonly, so they can be
        /// assigned after construction.
        /// </summary>
        private MasterService masterService;
        private MastConfigService mastConfigService;
        private TranServices tranServices;
        private GSTAdvanceService gstAdvanceService;
    }
}
