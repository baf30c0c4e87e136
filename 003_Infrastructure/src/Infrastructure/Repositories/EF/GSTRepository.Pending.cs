using System;
using System.Collections.Generic;
using Controller.DTOs;
using Controller.Interfaces;
using Domain.Entities;

namespace Infrastructure.Repositories.EF
{
    /// <summary>
    /// The IGSTRepository members not written yet: each reads or writes GST portal data (GSTR-1/2A/2B
    /// downloads, IMS, ITC claims, filing status, generated e-way bills, HSN portal rates, ...) the
    /// company model does not hold yet, so it refuses with NotSupportedException instead of giving an
    /// answer. The written members are in GSTRepository.Members.cs.
    /// </summary>
    public partial class GSTRepository
    {
        private static string notInModel(string member) => "IGSTRepository." + member + " is not written yet: the company model does not hold its data.";

        public bool checkHSNDetPortalWiseInBusyDB(string hsnCode, out GeneralDTO hsnDet)
            => throw new NotSupportedException(notInModel(nameof(checkHSNDetPortalWiseInBusyDB)));

        public void saveHSNDetPortalWiseInDB(GeneralDTO hsnDet)
            => throw new NotSupportedException(notInModel(nameof(saveHSNDetPortalWiseInDB)));

        public bool hasGSTR2ADataForMonthRange(int fromMonth, int fromYear, int toMonth, int toYear)
            => throw new NotSupportedException(notInModel(nameof(hasGSTR2ADataForMonthRange)));

        public void checkIfGSTR2AOldJSONFileExist(int month, int year)
            => throw new NotSupportedException(notInModel(nameof(checkIfGSTR2AOldJSONFileExist)));

        public int getGeneratedEWayBillDetCount(DateTime date, int fyCode)
            => throw new NotSupportedException(notInModel(nameof(getGeneratedEWayBillDetCount)));

        public void deleteGeneratedEWayBillDet(DateTime date, int fyCode)
            => throw new NotSupportedException(notInModel(nameof(deleteGeneratedEWayBillDet)));

        public void saveGeneratedEWayBillDetList(List<GeneralDTO> eWayBills)
            => throw new NotSupportedException(notInModel(nameof(saveGeneratedEWayBillDetList)));

        public bool checkIfCessProvidedInGSTR2AData(string gstin, RepOptionsDTO repOptions, bool isGSTR2B)
            => throw new NotSupportedException(notInModel(nameof(checkIfCessProvidedInGSTR2AData)));

        public bool checkIfGSTR1Saved(string gstin, List<int> months, bool isAmendment)
            => throw new NotSupportedException(notInModel(nameof(checkIfGSTR1Saved)));

        public List<GeneralDTO> getGSTR2BDet4VchCode(long vchCode, out bool found, out string errorMessage, bool isAmendment, List<object> matchedRows)
            => throw new NotSupportedException(notInModel(nameof(getGSTR2BDet4VchCode)));

        public List<GeneralDTO> getGSTR2ADet4VchCode(long vchCode, out bool found, out string errorMessage, bool isAmendment, List<object> matchedRows)
            => throw new NotSupportedException(notInModel(nameof(getGSTR2ADet4VchCode)));

        public DateTime getVchDate4GSTR2A(int month, int year, long vchCode, string gstin, out string vchNo, bool useInvoiceDate = true)
            => throw new NotSupportedException(notInModel(nameof(getVchDate4GSTR2A)));

        public bool isVchApplicableForGSTR2A(long vchCode, out string gstin)
            => throw new NotSupportedException(notInModel(nameof(isVchApplicableForGSTR2A)));

        public DateTime? getIMSActionDate(int actionType, string gstin)
            => throw new NotSupportedException(notInModel(nameof(getIMSActionDate)));

        public bool checkIMSDataForUpload(string gstin)
            => throw new NotSupportedException(notInModel(nameof(checkIMSDataForUpload)));

        public void saveIMSActionDate(int actionType, string gstin)
            => throw new NotSupportedException(notInModel(nameof(saveIMSActionDate)));

        public List<IMSInfoEntity> getIMSDataForUpload(int month, int year, string gstin)
            => throw new NotSupportedException(notInModel(nameof(getIMSDataForUpload)));

        public bool canSaveGSTActivityLog(int activityType, string gstin)
            => throw new NotSupportedException(notInModel(nameof(canSaveGSTActivityLog)));

        public void saveGSTUserActivityLog(string userName, int activityType, string gstin, string returnType, string period, string status, string message, string details = "")
            => throw new NotSupportedException(notInModel(nameof(saveGSTUserActivityLog)));

        public void saveGSTFilingStatusDetInDB(List<GeneralDTO> filingStatus, string gstin, string financialYear)
            => throw new NotSupportedException(notInModel(nameof(saveGSTFilingStatusDetInDB)));

        public List<GstJvDTO> getGSTPaymentInfo(DateTime fromDate, DateTime toDate, long accCode, bool includeAll = false, int paymentType = 0)
            => throw new NotSupportedException(notInModel(nameof(getGSTPaymentInfo)));

        public void getGSTCrossAdjustedAmt(long accCode, int taxType, int vchType, DateTime fromDate, DateTime toDate, ref double igst, ref double cgst, ref double sgst, ref double cess, ref double total, ref long vchCode, int adjustmentType = 0)
            => throw new NotSupportedException(notInModel(nameof(getGSTCrossAdjustedAmt)));
    }
}
