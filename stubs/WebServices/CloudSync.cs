// The cloud-sync part of the web services stand-in (see Program.cs).
// Login service (/CSLoginServices.ashx; the service code SC and the values in the posted JSON, the answers in the
// fields the CSLoginService / OtherServicesExt classes read): a BDEP ID is known when accounts.txt in the data folder
// holds a line "BDEPID|password" for it (the stand-in registers no one; lines starting with # are skipped). A known ID
// with its password is given a cloud-sync user id (UID, kept) and this stand-in's data service as its ServiceURL. The
// bulk-upload status of a UID is the one its data service last received; no storage bucket or keys are handed out.
// Data service (/CloudSync/; service code and UID in the "SC" and "UID" headers, as OtherServicesExt and the engine
// send them) is a store-and-forward between the program and the mobile app:
//   POST SC 2030 / 4011  the mobile app's side puts voucher / master entries (one JSON object or an array, in the form
//                        the import screen reads: VchDataJson or MasterJson, UserName, ...); each gets an AutoCode.
//   GET  SC 2030 / 4011  the program's download gets back the entries not yet marked, as a JSON array; "F" for none.
//   POST SC 2036 / 4012  the program marks a voucher / master entry ({Status, AutoCode}); it is no longer handed out.
//   POST (no SC)         the program's incremental upload ({uid, record, details}: its uid in the body, where
//                        IncrementalSyncService puts it) is kept for that uid;
//   GET  (no SC)         the mobile app's side gets those uploads back (asking with its UID header); "F" for none.
//   POST SC 5010         the engine's bulk upload was transferred: the UID's bulk upload is live from then on.
//   POST SC 5014         the program reports a download: once completed, the entries handed out since the last one
//                        are taken and no longer handed out (the engine keeps those it has not saved yet).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace WebServices
{
    class CloudUser
    {
        public string BDEPID;
        public long Uid;
        public bool BulkUploaded;
        public int BulkStatus;
        public string ComputerName = "";
        public DateTime LastBulkUploadTime, LastIncrUploadTime, DownloadStatusTime;
        public int DownloadStatus;
        public string DownloadStatusDet = "";
    }

    class CloudData
    {
        public List<JObject> Vouchers = new List<JObject>();
        public List<JObject> Masters = new List<JObject>();
        public List<JObject> Uploads = new List<JObject>();
        /// <summary>AutoCodes of the entries handed out since the last completed download.</summary>
        public List<long> HandedOut = new List<long>();
    }

    static class CloudSync
    {
        // Service codes (the program's BDEPConstants / CloudSyncConstants).
        const int SC_CS_CHECK_UID_EXISTS = 5001, SC_CS_VALIDATE_BDEP_ID = 5003, SC_CS_CHECK_BULK_UPLOAD_STATUS = 5006,
            SC_CS_HANDSHAKE = 5008, SC_CS_GET_SERVER_DATE = 5016, SC_CS_DELETE_DATA_BY_BDEPID = 10001,
            SC_CS_DELETE_DATA_FOR_BULK_UPLOAD = 10002, SC_CS_GET_PENDING_BULK_FY_LIST = 1025, SC_CS_CHECK_XMPP_USER_ONLINE = 1036,
            SC_UPDATE_DOWNLOAD_STATUS = 5014, SC_HANDSHAKE_FOR_DOWNLOAD = 5015, SC_GET_VOUCHERS = 2030, SC_UPDATE_VCH_STATUS = 2036,
            SC_GET_MASTERS = 4011, SC_UPDATE_MASTER_STATUS = 4012, SC_UPDATE_UPLOAD_STATUS = 5010;
        const int STATUS_LIVE = 2;   // CloudSyncService.DataUploadStatus.Live
        const int DOWNLOAD_COMPLETED = 2, DOWNLOADED = 3;   // CS_STATUS_DOWNLOAD_COMPLETED, MOBILE_APP_DATA_DOWNLOADED

        static string serviceUrl => Program.Prefix + "CloudSync/";

        /// <summary>The password accounts.txt gives the BDEP ID; null when it holds none.</summary>
        static string accountPassword(string bdepId)
        {
            string file = Path.Combine(Program.DataFolder, "accounts.txt");
            if (!File.Exists(file) || string.IsNullOrWhiteSpace(bdepId)) return null;
            foreach (string line in File.ReadAllLines(file))
            {
                if (line.StartsWith("#")) continue;
                int bar = line.IndexOf('|');
                if (bar > 0 && string.Equals(line.Substring(0, bar).Trim(), bdepId.Trim(), StringComparison.OrdinalIgnoreCase))
                    return line.Substring(bar + 1);
            }
            return null;
        }

        /// <summary>The user of a BDEP ID that accounts.txt holds with that password (a UID given on first use); else null and why.</summary>
        static CloudUser signIn(JObject req, out string why, out bool idNotFound)
        {
            string bdepId = ((string)req["BDEPID"] ?? "").Trim();
            string pwd = accountPassword(bdepId);
            idNotFound = pwd == null;
            why = idNotFound ? "BDEP ID " + bdepId + " is not registered for Cloud Sync." : "Invalid password for BDEP ID " + bdepId + ".";
            if (pwd == null || pwd != ((string)req["Pwd"] ?? "")) return null;
            string key = bdepId.ToUpperInvariant();
            if (!Program.State.Users.TryGetValue(key, out CloudUser user))
                Program.State.Users[key] = user = new CloudUser { BDEPID = bdepId, Uid = Program.State.NextUid++ };
            why = "";
            return user;
        }

        static CloudUser byUid(long uid) => Program.State.Users.Values.FirstOrDefault(u => u.Uid == uid);

        static CloudData data(string uid)
        {
            if (!Program.State.Cloud.TryGetValue(uid ?? "", out CloudData d)) Program.State.Cloud[uid ?? ""] = d = new CloudData();
            return d;
        }

        static JObject refused(string message) => new JObject
        {
            ["Valid"] = false, ["Found"] = false, ["Success"] = false, ["Result"] = false, ["Message"] = message, ["ErrorMessage"] = message
        };

        public static JObject Login(JObject req)
        {
            int sc = (int?)req["SC"] ?? 0;
            long uid = (long?)req["UID"] ?? 0;
            CloudUser user;
            switch (sc)
            {
                case SC_CS_VALIDATE_BDEP_ID:
                case SC_CS_HANDSHAKE:
                    user = signIn(req, out string why, out bool idNotFound);
                    if (user == null)
                    {
                        var no = refused(why);
                        no["BDEPIDNotFound"] = idNotFound;
                        no["AuthFailed"] = !idNotFound;
                        return no;
                    }
                    return new JObject
                    {
                        ["Valid"] = true, ["UID"] = user.Uid, ["ServiceURL"] = serviceUrl, ["LinkedToOtherCompany"] = false,
                        ["CSProvider"] = 0, ["ExtProvider"] = 0, ["LastExportTime"] = user.LastBulkUploadTime,
                        ["LastIncrUploadTime"] = user.LastIncrUploadTime, ["ServerDate"] = DateTime.Now,
                        ["BucketName"] = "", ["AccessKey"] = "", ["SecretKey"] = "", ["Region"] = ""
                    };
                case SC_CS_CHECK_UID_EXISTS:
                    string bdep = ((string)req["BDEPID"] ?? "").Trim().ToUpperInvariant();
                    user = uid != 0 ? byUid(uid) : Program.State.Users.TryGetValue(bdep, out CloudUser u) ? u : null;
                    if (user == null) return refused("No cloud-sync user exists for this company.");
                    return new JObject
                    {
                        ["Found"] = true, ["Success"] = true, ["UID"] = user.Uid, ["ServiceURL"] = serviceUrl, ["Active"] = true,
                        ["BDEPID"] = user.BDEPID, ["CSProvider"] = 0, ["ExtProvider"] = 0
                    };
                case SC_CS_CHECK_BULK_UPLOAD_STATUS:
                    user = byUid(uid);
                    if (user == null || !user.BulkUploaded) return refused("No bulk upload has been received for this cloud-sync user.");
                    return new JObject
                    {
                        ["Found"] = true, ["Status"] = user.BulkStatus, ["ComputerName"] = user.ComputerName, ["CSUser"] = user.BDEPID,
                        ["BDEPID"] = user.BDEPID, ["CSProvider"] = 0, ["MigrationDone"] = false,
                        ["LastBulkUploadTime"] = user.LastBulkUploadTime, ["LastIncrUploadTime"] = user.LastIncrUploadTime
                    };
                case SC_CS_GET_SERVER_DATE:
                    return new JObject { ["ServerDate"] = DateTime.Now };
                case SC_CS_GET_PENDING_BULK_FY_LIST:
                    // A bulk upload is live as soon as it is received: no year waits.
                    return new JObject { ["Found"] = true, ["FYList"] = new JArray(), ["StatusList"] = new JArray() };
                case SC_CS_CHECK_XMPP_USER_ONLINE:
                    return new JObject { ["Online"] = false };
                case SC_CS_DELETE_DATA_BY_BDEPID:
                    user = signIn(req, out string whyNot, out _);
                    if (user == null) return refused(whyNot);
                    Program.State.Cloud.Remove(user.Uid.ToString());
                    return new JObject { ["Valid"] = true };
                case SC_CS_DELETE_DATA_FOR_BULK_UPLOAD:
                    user = byUid(uid);
                    if (user == null) return refused("Unknown cloud-sync user.");
                    Program.State.Cloud.Remove(user.Uid.ToString());
                    user.BulkUploaded = false;
                    return new JObject { ["Valid"] = true };
                case SC_UPDATE_DOWNLOAD_STATUS:
                    user = byUid(uid);
                    if (user == null) return refused("Unknown cloud-sync user.");
                    user.DownloadStatus = (int?)req["DownloadStatus"] ?? 0;
                    user.DownloadStatusDet = (string)req["DownloadStatusDet"] ?? "";
                    user.DownloadStatusTime = DateTime.Now;
                    return new JObject { ["Result"] = true };
                case SC_HANDSHAKE_FOR_DOWNLOAD:
                    user = byUid(uid);
                    if (user == null) return new JObject { ["Result"] = false, ["LastDownloadErrMsg"] = "Unknown cloud-sync user." };
                    // A download may not start while the last one is still marked as started.
                    return new JObject
                    {
                        ["Result"] = user.DownloadStatus != 1, ["LastDownloadStatus"] = user.DownloadStatus,
                        ["LastDownloadStatusTime"] = user.DownloadStatusTime,
                        ["LastDownloadErrMsg"] = user.DownloadStatus == 3 ? user.DownloadStatusDet : ""
                    };
                default:
                    return refused("Service code " + sc + " is not served by the stand-in.");
            }
        }

        /// <summary>The data service: see the top of the file.</summary>
        public static void Data(HttpListenerContext ctx, string body)
        {
            string uid = ctx.Request.Headers["UID"] ?? (ctx.Request.HttpMethod == "POST" ? (string)Program.parse(body)["uid"] : null) ?? "";
            int.TryParse(ctx.Request.Headers["SC"], out int sc);
            CloudData d = data(uid);
            long.TryParse(uid, out long uidNo);
            CloudUser user = byUid(uidNo);
            if (ctx.Request.HttpMethod == "GET")
            {
                List<JObject> list = sc == SC_GET_VOUCHERS ? d.Vouchers.Where(e => ((int?)e["Status"] ?? 0) == 0).ToList()
                    : sc == SC_GET_MASTERS ? d.Masters.Where(e => ((int?)e["Status"] ?? 0) == 0).ToList()
                    : sc == 0 ? d.Uploads : null;
                if (list == null) { Program.answer(ctx, 404, "text/plain", "Service code " + sc + " is not served by the stand-in."); return; }
                Program.answer(ctx, 200, "application/json", list.Count == 0 ? "F" : new JArray(list.Select(e => e.DeepClone())).ToString());
                if (sc != 0) d.HandedOut.AddRange(list.Select(e => (long)e["AutoCode"]));
                return;
            }
            JToken posted = string.IsNullOrWhiteSpace(body) ? new JObject() : JToken.Parse(body);
            JObject req = posted as JObject ?? new JObject();
            switch (sc)
            {
                case SC_GET_VOUCHERS:
                case SC_GET_MASTERS:
                    var codes = new JArray();
                    foreach (JObject entry in (posted as JArray ?? new JArray(posted)).OfType<JObject>())
                    {
                        if (((long?)entry["AutoCode"] ?? 0) == 0) entry["AutoCode"] = Program.NextId();
                        entry["Status"] = 0;
                        (sc == SC_GET_VOUCHERS ? d.Vouchers : d.Masters).Add(entry);
                        codes.Add(entry["AutoCode"]);
                    }
                    Program.json(ctx, new JObject { ["Result"] = true, ["AutoCodes"] = codes });
                    return;
                case SC_UPDATE_VCH_STATUS:
                case SC_UPDATE_MASTER_STATUS:
                    JObject found = (sc == SC_UPDATE_VCH_STATUS ? d.Vouchers : d.Masters)
                        .FirstOrDefault(e => (long?)e["AutoCode"] == (long?)req["AutoCode"]);
                    if (found == null) { Program.json(ctx, refused("No entry " + req["AutoCode"] + " is kept for this user.")); return; }
                    found["Status"] = req["Status"];
                    Program.json(ctx, new JObject { ["Result"] = true, ["SyncStatus"] = req["Status"] });
                    return;
                case SC_UPDATE_UPLOAD_STATUS:
                    if (user == null) { Program.json(ctx, refused("Unknown cloud-sync user.")); return; }
                    user.BulkUploaded = true;
                    user.BulkStatus = STATUS_LIVE;   // nothing to process: the data service is live at once
                    user.LastBulkUploadTime = DateTime.Now;
                    user.ComputerName = (string)req["ComputerName"] ?? "";
                    Program.json(ctx, new JObject { ["Result"] = true });
                    return;
                case SC_UPDATE_DOWNLOAD_STATUS:
                    // A completed download: the entries handed out are taken (the engine keeps the ones not saved yet).
                    if ((int?)req["Status"] == DOWNLOAD_COMPLETED)
                    {
                        foreach (JObject e in d.Vouchers.Concat(d.Masters).Where(e => d.HandedOut.Contains((long)e["AutoCode"]) && (int?)e["Status"] == 0))
                            e["Status"] = DOWNLOADED;
                        d.HandedOut.Clear();
                    }
                    Program.json(ctx, new JObject { ["Result"] = true, ["SyncStatus"] = req["Status"] });
                    return;
                case 0:
                    if (req["SC"] != null) break;
                    d.Uploads.Add(req);
                    if (user != null) user.LastIncrUploadTime = DateTime.Now;
                    Program.json(ctx, new JObject { ["Result"] = true });
                    return;
            }
            Program.json(ctx, refused("Service code " + (sc != 0 ? sc : (int?)req["SC"] ?? 0) + " is not served by the stand-in."));
        }
    }
}
