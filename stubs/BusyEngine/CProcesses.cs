// Stand-in for the legacy accounting engine's CProcesses object (ProgID BMExt.CProcesses), a host program that is not
// rebuilt here. It carries only the members the program calls, late-bound through BusyObj.cProcess. It keeps no
// accounting data. The saves from JSON and the mobile-app download do the host's part plainly (EngineStore): the
// voucher or master JSON is recorded in the engine folder and taken under the next code; the download keeps the
// cloud-sync data service's entries there. Nothing reads or writes the company database from here. SplitCompany
// answers that the engine is not available. The other members give back an empty or default result (false, null).
using System;
using System.Runtime.InteropServices;

namespace BusyEngine.BMExt
{
    [ComVisible(true)]
    [ProgId("BMExt.CProcesses")]
    public class CProcesses
    {
        /// <summary>
        /// Downloads the masters and vouchers entered on the mobile app from the cloud-sync data service (serviceUrl)
        /// for the cloud-sync user uid into the engine folder; newDataFound tells whether any was new.
        /// </summary>
        public bool DownloadMobileData(object uid, object serviceUrl, ref bool newDataFound, ref string err, ref bool isLocalHostUrl)
        {
            return EngineStore.Download(Convert.ToString(uid), Convert.ToString(serviceUrl), ref newDataFound, ref err, ref isLocalHostUrl);
        }
        /// <summary>Called by reflection with the result text by reference; nothing is carried.</summary>
        public object CarryAccBRSRefsInNextYear(ref string result) { return null; }

        /// <summary>
        /// Takes a master (type mastType) from its JSON: recorded under the next master code, which comes back in
        /// savedDet. False with the reason in savedDet when no JSON is given.
        /// </summary>
        public bool SaveMastFromJsonWrapper(object mastType, object json, ref string savedDet, object p4, object p5, object p6, object p7, object p8, object p9, object p10, object p11, ref string err)
        {
            if (string.IsNullOrWhiteSpace(Convert.ToString(json))) { savedDet = "No master data given."; return false; }
            savedDet = EngineStore.SaveJson("Masters", Convert.ToInt32(mastType), 0, Convert.ToString(json), out bool existed).ToString();
            return true;
        }

        /// <summary>
        /// Takes a voucher (type vchType) from its JSON: recorded under the next voucher code, or, with isModify,
        /// under vchCode; vchCode gets the code and alreadyExist whether a voucher of that code was there. False with
        /// the reason in msg when no JSON is given.
        /// </summary>
        public bool SaveVchFromJsonWrapper(object vchType, object json, ref string msg, ref long vchCode, object isModify, object p6, object p7, object p8, object p9, object p10, ref bool alreadyExist, ref string err)
        {
            if (string.IsNullOrWhiteSpace(Convert.ToString(json))) { msg = "No voucher data given."; return false; }
            vchCode = EngineStore.SaveJson("Vouchers", Convert.ToInt32(vchType), Convert.ToBoolean(isModify) ? vchCode : 0, Convert.ToString(json), out alreadyExist);
            return true;
        }

        /// <summary>The same save for callers holding the voucher code as an int.</summary>
        public bool SaveVchFromJsonWrapper(object vchType, object json, ref string msg, ref int vchCode, object isModify, object p6, object p7, object p8, object p9, object p10, ref bool alreadyExist, ref string err)
        {
            long code = vchCode;
            bool ok = SaveVchFromJsonWrapper(vchType, json, ref msg, ref code, isModify, p6, p7, p8, p9, p10, ref alreadyExist, ref err);
            vchCode = (int)code;
            return ok;
        }
        /// <summary>Splitting a company into a new one is the engine's work: not done (false, with the reason in err).</summary>
        public bool SplitCompany(object compCode, object compName, object finYear, object deleteAfterSplitting, ref string newCode, ref string err)
        {
            err = "The accounting engine is not available: the company is not split.";
            return false;
        }
        public bool StartApprovalEntriesSync(object p1, object p2, ref bool p3, ref string p4, ref bool p5) { return false; }
    }
}
