using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;
using Domain.DTOs;
using System.Collections.Generic;
using System;

namespace Controller.Services
{
    /// <summary>
    /// InvoiceService for the screens: each member goes to the IInvoiceRepository registered in ServiceRegistry
    /// (looked up on first use, so a screen can create the service before a company is open).
    /// </summary>
    public partial class InvoiceService
    {
        private IInvoiceRepository repository;

        public InvoiceService()
        {
        }

        public InvoiceService(IInvoiceRepository repository)
        {
            this.repository = repository;
        }

        private IInvoiceRepository Repo => repository ?? (repository = ServiceRegistry.Resolve<IInvoiceRepository>());

        public InvoiceDTO getInvoiceByCode(long code, int vchType) => invoiceFromJson(Repo.getInvoiceByCode(code), vchType);
        public int getAccountCode(string accountName) => (int)Repo.getAccountCode(accountName);
        public double getAccountBalance(long accCode, DateTime balDate, long exclVchCode = 0L, bool doZero = false) => Repo.getAccountBalance(accCode, balDate, exclVchCode, doZero);
        public List<CCDataDTO> getCCEntriesByVchCode(long vchCode) => Repo.getCCEntriesByVchCode(vchCode);
        public bool ifBlankPortAddressExist(string cacheKey) => Repo.ifBlankPortAddressExist(cacheKey);
        public List<ItemLastTransactions> getItemLastTransactionsForSalePurc(string partyName, string itemName, int vchType, int count, DateTime date, long exclVchCode, int inputMode) => Repo.getItemLastTransactionsForSalePurc(partyName, itemName, vchType, count, date, exclVchCode, inputMode);
        public VchGstSumDTO getVchGSTSumItemWiseByVchCode(long vchCode) => Repo.getVchGSTSumItemWiseByVchCode(vchCode);
        public bool delete(long vchCode, int vchType, ref string errorMessage) => Repo.delete(vchCode, vchType, ref errorMessage);
        public bool canBeDeleted(long vchCode, int vchType, ref string errorMessage) => Repo.canBeDeleted(vchCode, vchType, ref errorMessage);
        public short getAuditStatus(long vchCode) => Repo.getAuditStatus(vchCode);
        public short getITCClaimedStatus(long vchCode) => Repo.getITCClaimedStatus(vchCode);
        public bool getLastVchInSeries4AutomaticNum(long seriesCode, int vchType, DateTime vchDate, out long vchCode) => Repo.getLastVchInSeries4AutomaticNum(seriesCode, vchType, vchDate, out vchCode);
        public List<(long order, long vchCode)> orderByAutoVchNoDesc(List<long> vchCodes) => Repo.orderByAutoVchNoDesc(vchCodes);
        public int getVchClearingStatus(long vchCode) => Repo.getVchClearingStatus(vchCode);
        public bool isVchCancelled(long vchCode) => Repo.isVchCancelled(vchCode);
        public (string ackNo, DateTime? ackDate, string irnNo, DateTime? vehUpdDateTime) getEInvoiceEWayBillDetsFromVchCode(long vchCode) => Repo.getEInvoiceEWayBillDetsFromVchCode(vchCode);
        public List<long> GetAllMC(long mcCode, bool includeSelf, long groupCode, long exclCode = 0L) => Repo.GetAllMC(mcCode, includeSelf, groupCode, exclCode);
        public bool checkIfPDCExistsTillDate(DateTime tillDate) => Repo.checkIfPDCExistsTillDate(tillDate);
    }
}
