/*
 * Holds process-wide state in public static fields: product and licence details, the open company
 * and its data path, the current user and login flags, and the active EWB and EInv workflow
 * contexts. Any code can read or overwrite these fields directly, so every caller shares one copy,
 * which lasts until it is reassigned or the process ends. The class also defines GST record-type
 * codes, the local and central tax types, and small enums for image source, form mode and
 * cloud-sync settings.
 */
using System.Collections.Generic;
using Controller.Helpers;
using Controller.DTOs;

namespace Controller.Constants
{
    public class GlobalVars
    {
        public static string productReleaseVersion;
        public static string productName;
        public static string productModel;
        public static string subscriptionID;
        public static string productEdition;
        public static string statReleaseVersion;
        public static LicenseDetDTO licenseDetDTO;
        public static HeimdallLicenseInfoDTO LicenseInfo;
        static EWBWorkflowContext ewbWorkflowContext;
        /// <summary>
        /// Wraps the private static field with no checks, so assigning null clears the active EWB
        /// workflow for every reader; the EInv context below is a plain field with the same effect.
        /// </summary>
        public static EWBWorkflowContext ActiveEWBWorkflow { get { return ewbWorkflowContext; } set { ewbWorkflowContext = value; } }
        public static EInvWorkflowContext ActiveEInvWorkflow;
        public static bool exclusiveOperationInProgress;
        public static bool hideSplash;
        public static int provider;
        public static bool forceModel;
        public static bool singleUser;
        public static bool dualUser;
        public static int licenseMaxUsers;
        public static string dataPath;
        public static string compName;
        public static string compCode;
        public static int curFy;
        public static bool DEMO_COPY;
        public static bool DEBUG_MODE;
        public static bool BusyOnline = false;
        public static string ImagePath;
        public static string ImagePathToBeShownInBONL;
        public static long portNumber;
        public static int rdpLogic;
        public static int Edition;
        public static bool NoInternet;
        public static string ExportedFilePath;
        public static string currUser;
        public static bool logingOut;
        public static bool postLoginSetupDone;
        public static bool userLoggedIn;
        /// <summary>
        /// The only volatile field, so a write to it is seen at once by other threads; the other
        /// flags carry no such guarantee across threads.
        /// </summary>
        public static  volatile bool userLoggedOut;
        public static List<CompanyInfoDTO> companyInfoList;
        public static bool showCompSize;
        public static string securityCompCodeStr;
        public static string dataPathCompCodeStr;
        public static bool securityFileBlocked;

        /// <summary>
        /// GST record-type codes fall in three bands: 0 to 2, 51 to 71 and 101 to 106. The bands
        /// have gaps, with no constant for 55 or 104, so a range test would also admit unnamed
        /// values.
        /// </summary>
        public const int GST_RT_NONE = 0;
        public const int GST_RT_PAYMENT = 1;
        public const int GST_RT_CROSS_ADJUSTMENT = 2;
        public const int GST_RT_DEBIT_NOTE_ISSUED = 51;
        public const int GST_RT_CREDIT_NOTE_ISSUED = 52;
        public const int GST_RT_DEBIT_NOTE_RECEIVED = 53;
        public const int GST_RT_CREDIT_NOTE_RECEIVED = 54;
        public const int GST_RT_ADVANCE_RECEIPT = 56;
        public const int GST_RT_ADVANCE_RECEIPT_REFUND = 57;
        public const int GST_RT_ADVANCE_PAID_UNREG_DLR = 58;
        public const int GST_RT_ADVANCE_PAID_UNREG_DLR_REFUND = 59;
        public const int GST_RT_ADVANCE_ADJUSTED_IN_SALE = 60;
        public const int GST_RT_RCM_LIABILITY = 61;
        public const int GST_RT_UNREG_RCM_PURCHASE = 62;
        public const int GST_RT_REG_PURCHASE = 63;
        public const int GST_RT_RCM_SALE = 64;
        public const int GST_RT_EXEMPT = 65;
        public const int GST_RT_TAX_PAID_NO_INPUT = 66;
        public const int GST_RT_ADVANCE_PAYMENT = 67;
        public const int GST_RT_ADVANCE_PAYMENT_REFUND = 68;
        public const int GST_RT_ADVANCE_ADJUSTED_IN_PURC = 69;
        public const int GST_RT_COMPOSITION_EXP = 70;
        public const int GST_RT_NON_GST_EXP = 71;
        public const int GST_RT_RCM_COMPULSORY = 101;
        public const int GST_RT_RCM_SERVICE_IMPORT = 102;
        public const int GST_RT_RCM_BASED_ON_DAILY_LIMIT = 103;
        public const int GST_RT_SUPPLIES_UNDER_SEC_9_5_SALE = 105;
        public const int GST_RT_RCM_PAYMENT = 106;

        public const int TYPE_LOCAL = 0;
        public const int TYPE_CENTRAL = 1;

        /// <summary>
        /// Where an image belongs: 1 a master, 2 a voucher.
        /// </summary>
        public enum ImageSrc
        {
            /// <summary>
            /// Same numbers as MasterConstants.MASTER_IMAGE and VOUCHER_IMAGE. Numbering starts at
            /// 1, so default(ImageSrc) is 0 and matches no member.
            /// </summary>
            Master = 1,
            Voucher = 2
        }

        public enum FormMode
        {
            /// <summary>
            /// Starts at 1, so a FormMode field that was never set reads 0 and is neither Add nor
            /// Edit.
            /// </summary>
            Add = 1,
            Edit = 2
        }

        /// <summary>
        /// Provider 4 is the Access data store of a cloud-sync ID.
        /// </summary>
        public enum CloudSyncProvider
        {
            /// <summary>
            /// The only member; casting any other int to this enum still compiles but gives an
            /// unnamed value.
            /// </summary>
            Access = 4
        }

        /// <summary>
        /// 1 uploads table by table (the Access mode); 2 sends the full data dump.
        /// </summary>
        public enum CloudSyncDBUploadMode
        {
            TableWise = 1,
            FullDataDump = 2
        }
    }
}
