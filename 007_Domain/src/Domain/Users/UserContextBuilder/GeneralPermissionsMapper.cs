/*
 * Copies one general-rights row into a GeneralPermissions object, property by property, with each
 * property taking the same-named entity value. A null row yields a new GeneralPermissions instead,
 * so callers receive an object either way.
 */
using Domain.Entities;
using Domain.Users.UserPermissions;

namespace Domain.Users.UserContextBuilder;

internal static class GeneralPermissionsMapper
{
    /// <summary>
    /// No value is checked, converted or combined here. Strings such as hddNo, executiveName,
    /// branchName and the series group names pass through as they are. Flags such as
    /// restrictBackDateEntries or setLoginSchedule are only copied, and this method enforces none
    /// of them.
    /// </summary>
    internal static GeneralPermissions map(UserGeneralRightsEntity entity) 
    {
        // Whatever defaults GeneralPermissions declares apply to a missing row, so a null row
        // cannot be told apart from a row holding exactly those values.
        if(entity == null)
        {
            return new GeneralPermissions();
        }
        
        // Any property later added to both types must be listed in this initializer as well. One
        // left out keeps the GeneralPermissions default even when the row sets it, and nothing
        // reports the omission.
        return new()
        {
            bindHdd = entity.bindHdd,
            hddNo = entity.hddNo,
            hddErrorMessage = entity.hddErrorMessage,
            maintainAuditTrail = entity.maintainAuditTrail,
            maintainUserActivity = entity.maintainUserActivity,
            approveEntriesAtStartup = entity.approveEntriesAtStartup,
            sendEmailSmsNotOfflineMode = entity.sendEmailSmsNotOfflineMode,
            askForDataSync = entity.askForDataSync,
            specifyExecutive = entity.specifyExecutive,
            executiveName = entity.executiveName,
            specifyBranch = entity.specifyBranch,
            branchName = entity.branchName,
            specifyVchSeriesGrp = entity.specifyVchSeriesGrp,
            vchSeriesGrpName = entity.vchSeriesGrpName,
            disableVchSeriesGrpFilterOnReports = entity.disableVchSeriesGrpFilterOnReports,
            specifyMasterSeriesGrp = entity.specifyMasterSeriesGrp,
            masterSeriesGrpName = entity.masterSeriesGrpName,
            disableMasterSeriesGrpFilterOnReports = entity.disableMasterSeriesGrpFilterOnReports,
            bindExecutiveWithUser = entity.bindExecutiveWithUser,
            readCtrlFromOtherUser = entity.readCtrlFromOtherUser,
            allowCompModification = entity.allowCompModification,
            allowPrintingOfDocs = entity.allowPrintingOfDocs,
            allowRePrintingOfDocs = entity.allowRePrintingOfDocs,
            allowPrintingOfVch = entity.allowPrintingOfVch,
            allowEmail = entity.allowEmail,
            allowSms = entity.allowSms,
            allowNotification = entity.allowNotification,
            allowExport = entity.allowExport,
            allowDataBackup = entity.allowDataBackup,
            hideValOfItemsInVch = entity.hideValOfItemsInVch,
            hideValOfItemsInReports = entity.hideValOfItemsInReports,
            showLastTranForSales = entity.showLastTranForSales,
            showLastTranForPurchase = entity.showLastTranForPurchase,
            allowModOfDataFromCaptions = entity.allowModOfDataFromCaptions,
            restrictBackDateEntries = entity.restrictBackDateEntries,
            allowFYCreation = entity.allowFYCreation,
            allowOverwriteOfDataDuringBackup = entity.allowOverwriteOfDataDuringBackup,
            allowF9Deletion = entity.allowF9Deletion,
            allowReportCustomization = entity.allowReportCustomization,
            allowDigitalSignature = entity.allowDigitalSignature,
            allowEwayBillGen = entity.allowEwayBillGen,
            allowEInvGen = entity.allowEInvGen,
            setLoginSchedule = entity.setLoginSchedule,
            queryMode = entity.queryMode,
            canReularizePdc = entity.canReularizePdc,
            canReularizeLedger = entity.canReularizeLedger,
            showLastTranForPurWithCtrlH = entity.showLastTranForPurWithCtrlH,
            showLastTranForSalesWithCtrlH = entity.showLastTranForSalesWithCtrlH,
            hierarchyLevel = entity.hierarchyLevel,
            departmentName = entity.departmentName,
            priceCategoryForSales = entity.priceCategoryForSales,
            priceCategoryForPurchase = entity.priceCategoryForPurchase,
            stateName = entity.stateName,
            allowState = entity.allowState,
            canPrintEInvoice = entity.canPrintEInvoice,
            reportNotes = entity.reportNotes,
        };
    }
}
