// What the legacy accounting engine's stand-in keeps in its folder (a host program that is not rebuilt here). It reads
// no company database; it records what the program hands it, as plain files in the engine folder (the BusyMagicPath
// of the company open on this thread, else the folder the program runs from):
// - Vouchers\<code>-<type>.json and Masters\<code>-<type>.json: each voucher or master given to CProcesses to save,
//   the JSON exactly as given; the code is the next free number in that folder (a modified voucher keeps its code).
// - MobileAppData\<recType>\<AutoCode>.json: the entries the cloud-sync data service gave on a download (recType
//   1 vouchers, 2 masters), one JSON object each as the service sent it; <AutoCode>.status holds "status|detail" once
//   the program has marked the entry (1 saved, 2 saved over an existing one).
// - CloudSyncUploads.txt: one line per bulk upload asked for.
// The download and the bulk upload speak to the cloud-sync data service the way the program's own client does
// (OtherServicesExt.getCloudSyncJSON): the service code and the cloud-sync user id in the "SC" and "UID" headers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace BusyEngine
{
    static class EngineStore
    {
        private static readonly object fileLock = new object();

        // The cloud-sync data service's codes (the program's CloudSyncConstants / BDEPConstants).
        private const int SC_GET_VOUCHERS = 2030;
        private const int SC_GET_MASTERS = 4011;
        private const int SC_UPDATE_UPLOAD_STATUS = 5010;
        private const int BULK_TRANSFERRED = 1;

        public static string Folder
        {
            get { return BM2L.OpenCompany.EnginePath ?? AppDomain.CurrentDomain.BaseDirectory; }
        }

        /// <summary>
        /// Writes the JSON under kind (Vouchers / Masters) as record code (0 = the next free code); existed tells
        /// whether a record of that code was there already. The code written.
        /// </summary>
        public static long SaveJson(string kind, int type, long code, string json, out bool existed)
        {
            lock (fileLock)
            {
                string dir = Path.Combine(Folder, kind);
                Directory.CreateDirectory(dir);
                var codes = Directory.GetFiles(dir, "*.json").Select(f => codeOf(Path.GetFileName(f))).ToList();
                if (code <= 0) code = codes.Count == 0 ? 1 : codes.Max() + 1;
                existed = codes.Contains(code);
                foreach (string old in Directory.GetFiles(dir, code + "-*.json")) File.Delete(old);
                File.WriteAllText(Path.Combine(dir, code + "-" + type + ".json"), json);
                return code;
            }
        }

        private static long codeOf(string fileName)
        {
            long.TryParse(fileName.Split('-')[0], out long code);
            return code;
        }

        private static string mobileDir(object recType)
        {
            return Path.Combine(Folder, "MobileAppData", Convert.ToInt32(recType).ToString());
        }

        /// <summary>
        /// Fetches the vouchers and masters waiting at the cloud-sync data service for uid and keeps the ones not
        /// yet downloaded. False with the reason in err when the service cannot be reached or refuses.
        /// </summary>
        public static bool Download(string uid, string serviceUrl, ref bool newDataFound, ref string err, ref bool isLocalHostUrl)
        {
            try
            {
                isLocalHostUrl = new Uri(serviceUrl).IsLoopback;
                foreach (var part in new[] { new { sc = SC_GET_VOUCHERS, recType = 1 }, new { sc = SC_GET_MASTERS, recType = 2 } })
                {
                    string text;
                    using (var web = new WebClient { Encoding = Encoding.UTF8 })
                    {
                        web.Headers.Add("SC", part.sc.ToString());
                        web.Headers.Add("UID", uid ?? "");
                        text = web.DownloadString(serviceUrl);
                    }
                    if (string.IsNullOrWhiteSpace(text) || text.Trim() == "F") continue;
                    lock (fileLock)
                    {
                        string dir = mobileDir(part.recType);
                        Directory.CreateDirectory(dir);
                        foreach (JObject entry in JArray.Parse(text).OfType<JObject>())
                        {
                            string file = Path.Combine(dir, (long)entry["AutoCode"] + ".json");
                            if (File.Exists(file)) continue;
                            File.WriteAllText(file, entry.ToString());
                            newDataFound = true;
                        }
                    }
                }
                err = "";
                return true;
            }
            catch (Exception ex)
            {
                err = ex.Message;
                return false;
            }
        }

        /// <summary>The kept entries of recType that the program has not marked yet, oldest first.</summary>
        public static List<string> PendingEntries(object recType)
        {
            lock (fileLock)
            {
                string dir = mobileDir(recType);
                if (!Directory.Exists(dir)) return new List<string>();
                return Directory.GetFiles(dir, "*.json").Where(f => !File.Exists(Path.ChangeExtension(f, ".status")))
                    .OrderBy(f => codeOf(Path.GetFileName(f).Replace(".json", ""))).Select(File.ReadAllText).ToList();
            }
        }

        public static bool MarkEntry(object autoCode, object status, object recType, object savedDet)
        {
            lock (fileLock)
            {
                string file = Path.Combine(mobileDir(recType), Convert.ToInt64(autoCode) + ".json");
                if (!File.Exists(file)) return false;
                File.WriteAllText(Path.ChangeExtension(file, ".status"), Convert.ToInt32(status) + "|" + Convert.ToString(savedDet));
                return true;
            }
        }

        public static bool DeleteEntry(object autoCode, object recType)
        {
            lock (fileLock)
            {
                string file = Path.Combine(mobileDir(recType), Convert.ToInt64(autoCode) + ".json");
                bool found = File.Exists(file);
                File.Delete(file);
                File.Delete(Path.ChangeExtension(file, ".status"));
                return found;
            }
        }

        /// <summary>The status the program marked entry autoCode with (of either kind); 0 while it is not marked.</summary>
        public static int EntryStatus(object autoCode)
        {
            lock (fileLock)
            {
                foreach (int recType in new[] { 1, 2 })
                {
                    string file = Path.Combine(mobileDir(recType), Convert.ToInt64(autoCode) + ".status");
                    if (File.Exists(file)) return int.Parse(File.ReadAllText(file).Split('|')[0]);
                }
                return 0;
            }
        }

        /// <summary>Drops the entries marked as saved (status 1 or 2).</summary>
        public static void DeleteSavedEntries()
        {
            lock (fileLock)
            {
                foreach (int recType in new[] { 1, 2 })
                {
                    string dir = mobileDir(recType);
                    if (!Directory.Exists(dir)) continue;
                    foreach (string status in Directory.GetFiles(dir, "*.status"))
                    {
                        string s = File.ReadAllText(status).Split('|')[0];
                        if (s != "1" && s != "2") continue;
                        File.Delete(Path.ChangeExtension(status, ".json"));
                        File.Delete(status);
                    }
                }
            }
        }

        /// <summary>
        /// A bulk upload: the request is recorded, and, as the stand-in holds no company data to dump, the cloud-sync
        /// data service is told that the upload of uid was transferred. False with the reason when it cannot be told.
        /// </summary>
        public static bool BulkUpload(string uid, string serviceUrl, int mode, string fy, string bucket, string region, ref string err)
        {
            lock (fileLock)
            {
                Directory.CreateDirectory(Folder);
                File.AppendAllText(Path.Combine(Folder, "CloudSyncUploads.txt"),
                    DateTime.Now.ToString("s") + "|" + uid + "|" + serviceUrl + "|" + mode + "|" + fy + "|" + bucket + "|" + region + Environment.NewLine);
            }
            try
            {
                using (var web = new WebClient { Encoding = Encoding.UTF8 })
                {
                    web.Headers.Add("SC", SC_UPDATE_UPLOAD_STATUS.ToString());
                    web.Headers.Add("UID", uid ?? "");
                    web.Headers.Add(HttpRequestHeader.ContentType, "application/json");
                    web.UploadString(serviceUrl, new JObject
                    {
                        ["Status"] = BULK_TRANSFERRED, ["UploadMode"] = mode, ["FY"] = fy ?? "", ["ComputerName"] = Environment.MachineName
                    }.ToString());
                }
                return true;
            }
            catch (Exception ex)
            {
                err = ex.Message;
                return false;
            }
        }
    }
}
