// The head-office data-sync part of the web services stand-in (see Program.cs): a store-and-forward between a
// company's branches and its head office, in the exchange DataSyncBOEngine speaks (one posted JSON SyncRequest
// {SC, CompanyCode, BranchCode, UserName, Password, Records, Uids}; the answer {Ok, Message, Records, MasterCounts,
// VoucherCounts, Rejected}). The branch posts to /DataSync (the address its CentralSvrIP / WebService or WebIIS
// setting gives), the head office to /DataSync/HO with the same requests, naming the branch it deals with in
// BranchCode (the branch's name or alias, matched without regard to case, as the program matches names). Each side's
// sends (SC 4) wait in the other side's queue, each record given an I_GuidNo; a side's
// receive (SC 5) gets its queue back, its counts (SC 3) count it, and its acknowledgement (SC 6, the I_GuidNo's in
// Uids) drops what it took. A record the head office sends with RecordType HoRejected (2) reaches the branch as a
// rejected row (the reason taken from I_Narration) until the branch drops it (SC 7). The head office's configuration
// and creation data (SC 2, 8) are not held here: the answers carry none. Users and passwords are not checked.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace WebServices
{
    static class HeadOfficeSync
    {
        // Service codes (the program's DataSyncConstants) and record values (Domain.Enums SyncRecordType / SyncEntityKind).
        const int SC_HANDSHAKE = 1, SC_GET_HO_CONFIG = 2, SC_GET_RECEIVE_COUNTS = 3, SC_SEND_DATA = 4, SC_RECEIVE_DATA = 5,
            SC_ACK_RECEIVED = 6, SC_DELETE_REJECTED = 7, SC_GET_CREATION_DATA = 8;
        const int HO_REJECTED = 2, HO_DELETED = 5, BO_DELETED = 6, KIND_MASTER = 1;

        static List<JObject> queue(string company, string to, string branch)
        {
            string key = company + "|" + to + "|" + branch.ToUpperInvariant();
            if (!Program.State.SyncQueues.TryGetValue(key, out var q)) Program.State.SyncQueues[key] = q = new List<JObject>();
            return q;
        }

        static bool rejected(JObject r) => (int?)r["RecordType"] == HO_REJECTED;

        public static JObject Serve(JObject req, bool headOffice)
        {
            int sc = (int?)req["SC"] ?? 0;
            string company = ((string)req["CompanyCode"] ?? "").Trim(), branch = ((string)req["BranchCode"] ?? "").Trim();
            if (branch.Length == 0 && sc != SC_HANDSHAKE)
                return new JObject { ["Ok"] = false, ["Message"] = "No branch code given." };
            List<JObject> inbox = queue(company, headOffice ? "toHO" : "toBO", branch);
            List<JObject> outbox = queue(company, headOffice ? "toBO" : "toHO", branch);
            var uids = new HashSet<string>((req["Uids"] as JArray ?? new JArray()).Select(u => (string)u));
            switch (sc)
            {
                case SC_HANDSHAKE:
                case SC_GET_HO_CONFIG:
                case SC_GET_CREATION_DATA:
                    return new JObject { ["Ok"] = true };
                case SC_GET_RECEIVE_COUNTS:
                    var masters = new JObject();
                    var vouchers = new JObject();
                    foreach (JObject r in inbox.Where(r => !rejected(r)))
                    {
                        string type = ((int?)r["I_Type"] ?? 0).ToString();
                        if ((int?)r["I_LedgerType"] == KIND_MASTER) { masters[type] = ((int?)masters[type] ?? 0) + 1; continue; }
                        var c = vouchers[type] as JObject ?? (JObject)(vouchers[type] = new JObject { ["Count"] = 0, ["DeletionCount"] = 0 });
                        int rt = (int?)r["RecordType"] ?? 0;
                        string field = rt == HO_DELETED || rt == BO_DELETED ? "DeletionCount" : "Count";
                        c[field] = (int)c[field] + 1;
                    }
                    return new JObject
                    {
                        ["Ok"] = true, ["MasterCounts"] = masters, ["VoucherCounts"] = vouchers,
                        ["Rejected"] = new JArray(inbox.Where(rejected).Select(r => new JObject
                        {
                            ["Uid"] = r["I_GuidNo"], ["Type"] = r["I_LedgerType"], ["VMType"] = r["I_Type"], ["Code"] = r["I_Objectid"],
                            ["MasterName"] = r["I_Name"], ["VchSrName"] = r["VchSrName"], ["VchNo"] = r["VchNo"], ["Date"] = r["I_Date"],
                            ["StrError"] = r["I_Narration"]
                        }))
                    };
                case SC_SEND_DATA:
                    foreach (JObject r in (req["Records"] as JArray ?? new JArray()).OfType<JObject>())
                    {
                        if (string.IsNullOrEmpty((string)r["I_GuidNo"])) r["I_GuidNo"] = "DS" + Program.NextId();
                        outbox.Add(r);
                    }
                    return new JObject { ["Ok"] = true };
                case SC_RECEIVE_DATA:
                    return new JObject { ["Ok"] = true, ["Records"] = new JArray(inbox.Where(r => !rejected(r))) };
                case SC_ACK_RECEIVED:
                    inbox.RemoveAll(r => !rejected(r) && uids.Contains((string)r["I_GuidNo"]));
                    return new JObject { ["Ok"] = true };
                case SC_DELETE_REJECTED:
                    inbox.RemoveAll(r => rejected(r) && uids.Contains((string)r["I_GuidNo"]));
                    return new JObject { ["Ok"] = true };
                default:
                    return new JObject { ["Ok"] = false, ["Message"] = "Service code " + sc + " is not served by the stand-in." };
            }
        }
    }
}
