// GoogleDriveService: the program's client of Google Drive (v3) and Google Sheets (v4), over their REST
// endpoints with an OAuth access token, as its callers use them (report export to Google Sheets,
// voucher document upload, Google Drive authorisation in General Settings).
// Sign-in is a plain stand-in: the interactive Gmail consent (authoriseGmailIDForGoogleDrive) is a
// sign-in service and is not rebuilt here - it always refuses. refreshAccessToken exchanges a stored
// refresh token only when the OAuth client settings (ClientId/ClientSecret) are set; they are not part
// of this tree, so without them no token is issued and the callers report "Unable to Authorize".
// Server addresses are settings (DriveApiUrl, SheetsApiUrl, TokenUrl) so a run can point them elsewhere.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Controller.Services
{
    /// <summary>Result of the Google Drive authorisation asked for in General Settings.</summary>
    public class GoogleDriveAuthResult
    {
        public bool isAccessGranted;
        public string accessToken;
        public string emailID;
        public string msg;
        public string error;
        public string title;
    }

    public class GoogleDriveService
    {
        public static string DriveApiUrl = "https://www.googleapis.com";
        public static string SheetsApiUrl = "https://sheets.googleapis.com";
        public static string TokenUrl = "https://oauth2.googleapis.com/token";
        /// <summary>OAuth client of the program; not in this tree (sign-in stand-in).</summary>
        public static string ClientId = "";
        public static string ClientSecret = "";

        private const string FolderMime = "application/vnd.google-apps.folder";
        private const string SheetMime = "application/vnd.google-apps.spreadsheet";

        private static readonly object s_lock = new object();
        private static GoogleDriveService s_instance;
        private readonly HttpClient _http = new HttpClient { Timeout = TimeSpan.FromSeconds(100) };

        public static GoogleDriveService Instance
        {
            get { lock (s_lock) { return s_instance ?? (s_instance = new GoogleDriveService()); } }
        }

        /// <summary>Sends one request and returns its JSON answer (null when the call fails).</summary>
        private JObject send(HttpMethod method, string url, string accessToken, HttpContent content)
        {
            try
            {
                return Task.Run(async () =>
                {
                    using (var req = new HttpRequestMessage(method, url) { Content = content })
                    {
                        if (!string.IsNullOrEmpty(accessToken))
                            req.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
                        using (var resp = await _http.SendAsync(req).ConfigureAwait(false))
                        {
                            string body = await resp.Content.ReadAsStringAsync().ConfigureAwait(false);
                            if (!resp.IsSuccessStatusCode) return null;
                            return string.IsNullOrWhiteSpace(body) ? new JObject() : JObject.Parse(body);
                        }
                    }
                }).GetAwaiter().GetResult();
            }
            catch (Exception) { return null; }
        }

        private JObject sendJson(HttpMethod method, string url, string accessToken, JObject body) =>
            send(method, url, accessToken, body == null ? null : new StringContent(body.ToString(), Encoding.UTF8, "application/json"));

        private static string q(string s) => (s ?? "").Replace("\\", "\\\\").Replace("'", "\\'");

        /// <summary>First Drive file with this name and type under the parent (any parent when blank); "" when none.</summary>
        private string findFile(string accessToken, string name, string mimeType, string parentId)
        {
            string query = "name='" + q(name) + "' and mimeType='" + mimeType + "' and trashed=false";
            if (!string.IsNullOrEmpty(parentId)) query += " and '" + q(parentId) + "' in parents";
            var res = send(HttpMethod.Get, DriveApiUrl + "/drive/v3/files?fields=files(id,name)&q=" + Uri.EscapeDataString(query), accessToken, null);
            return (string)(res?["files"] as JArray)?.FirstOrDefault()?["id"] ?? "";
        }

        /// <summary>
        /// Exchanges the stored refresh token for an access token; returns it (also through accessToken),
        /// or "" when it cannot be had.
        /// </summary>
        public string refreshAccessToken(string refreshToken, out string accessToken)
        {
            accessToken = "";
            if (string.IsNullOrWhiteSpace(refreshToken) || string.IsNullOrEmpty(ClientId)) return "";
            var form = new FormUrlEncodedContent(new[]
            {
                new System.Collections.Generic.KeyValuePair<string, string>("client_id", ClientId),
                new System.Collections.Generic.KeyValuePair<string, string>("client_secret", ClientSecret ?? ""),
                new System.Collections.Generic.KeyValuePair<string, string>("refresh_token", refreshToken),
                new System.Collections.Generic.KeyValuePair<string, string>("grant_type", "refresh_token"),
            });
            var res = send(HttpMethod.Post, TokenUrl, null, form);
            accessToken = (string)res?["access_token"] ?? "";
            return accessToken;
        }

        /// <summary>
        /// Interactive Gmail consent for Google Drive. Sign-in stand-in: always refuses.
        /// </summary>
        public GoogleDriveAuthResult authoriseGmailIDForGoogleDrive(string emailID, bool emailIDChanged, string oldEmailID,
            string refreshToken, Func<string, string, bool> promptUser = null)
        {
            return new GoogleDriveAuthResult
            {
                isAccessGranted = false,
                emailID = emailID,
                accessToken = refreshToken,
                title = "Authorization !",
                error = "Google sign-in is not available in this build; Google Drive could not be authorised for " + emailID + ".",
            };
        }

        /// <summary>
        /// Looks for the export folder (folderName) at the top of the Drive, the company folder (companyFolder) in it,
        /// and the spreadsheet fileName in that. Returns false when the export folder is missing.
        /// </summary>
        public bool chkIfBusyExportFolderExistInGoogleDrive(string accessToken, string folderName, ref string folderId, string companyFolder,
            ref bool folderExist, ref string companyFolderId, string fileName, ref bool sheetExist, ref string sheetId)
        {
            folderId = findFile(accessToken, folderName, FolderMime, "root");
            if (string.IsNullOrEmpty(folderId)) { folderExist = false; sheetExist = false; return false; }
            companyFolderId = findFile(accessToken, companyFolder, FolderMime, folderId);
            folderExist = !string.IsNullOrEmpty(companyFolderId);
            if (folderExist)
            {
                sheetId = findFile(accessToken, fileName, SheetMime, companyFolderId);
                sheetExist = !string.IsNullOrEmpty(sheetId);
            }
            return true;
        }

        /// <summary>Creates a folder (in parentId when isSubFolder); returns its id, "" on failure.</summary>
        public string createBusyFolderInDrive(string accessToken, string folderName, bool isSubFolder = false, string parentId = "")
        {
            var meta = new JObject { ["name"] = folderName, ["mimeType"] = FolderMime };
            if (isSubFolder && !string.IsNullOrEmpty(parentId)) meta["parents"] = new JArray(parentId);
            var res = sendJson(HttpMethod.Post, DriveApiUrl + "/drive/v3/files?fields=id", accessToken, meta);
            return (string)res?["id"] ?? "";
        }

        /// <summary>Creates an empty spreadsheet named fileName in the folder; its id comes back through sheetId.</summary>
        public bool createSpreadSheetInDriveFolder(string accessToken, string fileName, string folderId, ref string sheetId)
        {
            var meta = new JObject { ["name"] = fileName, ["mimeType"] = SheetMime };
            if (!string.IsNullOrEmpty(folderId)) meta["parents"] = new JArray(folderId);
            var res = sendJson(HttpMethod.Post, DriveApiUrl + "/drive/v3/files?fields=id", accessToken, meta);
            sheetId = (string)res?["id"] ?? "";
            return !string.IsNullOrEmpty(sheetId);
        }

        private JArray getSheets(string accessToken, string spreadsheetId) =>
            send(HttpMethod.Get, SheetsApiUrl + "/v4/spreadsheets/" + spreadsheetId + "?fields=sheets.properties", accessToken, null)?["sheets"] as JArray;

        /// <summary>
        /// Reads a tab of the spreadsheet: the one named sheetName, else the first. Fills its name, id, column count and type;
        /// adjDec is left as given.
        /// </summary>
        public bool getSpreadSheetDetFromDrive(string accessToken, string spreadsheetId, ref string sheetName, ref long sheetId, ref long gridCols,
            ref int adjDec, ref string sheetType)
        {
            var sheets = getSheets(accessToken, spreadsheetId);
            if (sheets == null || sheets.Count == 0) return false;
            string wanted = sheetName;
            var props = sheets.Select(s => s["properties"]).FirstOrDefault(p => (string)p?["title"] == wanted) ?? sheets[0]["properties"];
            sheetName = (string)props["title"] ?? "";
            sheetId = (long?)props["sheetId"] ?? 0;
            gridCols = (long?)props["gridProperties"]?["columnCount"] ?? 0;
            sheetType = (string)props["sheetType"] ?? "";
            return true;
        }

        /// <summary>Clears the first tab (values, formats and merges) to be written again; its name and id come back.</summary>
        public bool overWriteSheetInDrive(string accessToken, string sheetType, string spreadsheetId, ref string sheetName, ref long sheetId)
        {
            long gridCols = 0; int adjDec = 0;
            if (!getSpreadSheetDetFromDrive(accessToken, spreadsheetId, ref sheetName, ref sheetId, ref gridCols, ref adjDec, ref sheetType)) return false;
            var req = new JObject
            {
                ["requests"] = new JArray
                {
                    new JObject { ["unmergeCells"] = new JObject { ["range"] = new JObject { ["sheetId"] = sheetId } } },
                    new JObject { ["updateCells"] = new JObject { ["range"] = new JObject { ["sheetId"] = sheetId }, ["fields"] = "*" } },
                }
            };
            return updateSheetFormatInDrive(accessToken, req, spreadsheetId).Item1;
        }

        /// <summary>Adds a new tab named "SheetN" (first free N); its name and id come back.</summary>
        public bool appendNewSheetInSpreadSheetOnDrive(string accessToken, ref string sheetName, string spreadsheetId, ref long sheetId)
        {
            var sheets = getSheets(accessToken, spreadsheetId);
            if (sheets == null) return false;
            var titles = sheets.Select(s => (string)s["properties"]?["title"]).ToList();
            int n = sheets.Count + 1;
            while (titles.Contains("Sheet" + n)) n++;
            var req = new JObject { ["requests"] = new JArray { new JObject { ["addSheet"] = new JObject { ["properties"] = new JObject { ["title"] = "Sheet" + n } } } } };
            var res = sendJson(HttpMethod.Post, SheetsApiUrl + "/v4/spreadsheets/" + spreadsheetId + ":batchUpdate", accessToken, req);
            var props = res?["replies"]?[0]?["addSheet"]?["properties"];
            if (props == null) return false;
            sheetName = (string)props["title"];
            sheetId = (long?)props["sheetId"] ?? 0;
            return true;
        }

        private void appendDimension(string accessToken, string spreadsheetId, long sheetId, string dimension, int count)
        {
            if (count <= 0) return;
            var req = new JObject { ["requests"] = new JArray { new JObject { ["appendDimension"] = new JObject { ["sheetId"] = sheetId, ["dimension"] = dimension, ["length"] = count } } } };
            updateSheetFormatInDrive(accessToken, req, spreadsheetId);
        }

        public void appendBlankColsInSheetOnDrive(string accessToken, string spreadsheetId, long sheetId, int count) =>
            appendDimension(accessToken, spreadsheetId, sheetId, "COLUMNS", count);

        public void appendBlankRowsInSheetOnDrive(string accessToken, string spreadsheetId, long sheetId, int count) =>
            appendDimension(accessToken, spreadsheetId, sheetId, "ROWS", count);

        /// <summary>Sends a Sheets batchUpdate ({"requests": [...]}); Item1 true on success, Item2 the error text.</summary>
        public Tuple<bool, string> updateSheetFormatInDrive(string accessToken, JObject requests, string spreadsheetId)
        {
            var res = sendJson(HttpMethod.Post, SheetsApiUrl + "/v4/spreadsheets/" + spreadsheetId + ":batchUpdate", accessToken, requests);
            return Tuple.Create(res != null, res != null ? "" : "Google Sheets did not accept the update.");
        }

        /// <summary>Writes the rows ({"values": [[...], ...]}) into range (e.g. "Sheet1!A1:E20") as typed by a user.</summary>
        public bool updateSheetDataInDrive(string accessToken, JObject values, string spreadsheetId, string range)
        {
            var res = sendJson(HttpMethod.Put, SheetsApiUrl + "/v4/spreadsheets/" + spreadsheetId + "/values/" + Uri.EscapeDataString(range)
                + "?valueInputOption=USER_ENTERED", accessToken, values);
            return res != null;
        }

        /// <summary>
        /// Uploads a file to Google Drive (into folderId when given) with the company's stored authorisation.
        /// Returns (success, error message, link to view the document).
        /// </summary>
        public Tuple<bool, string, string> uploadDocumentToDrive(string filePath, string driveFileName, string folderId)
        {
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
                return Tuple.Create(false, "File not found: " + filePath, "");
            string token = refreshAccessToken(Constants.CompSettings.RefreshAccessTokenForGoogleDrive, out _);
            if (string.IsNullOrEmpty(token))
                return Tuple.Create(false, "Google Drive is not authorised. Authorise an E-Mail ID for Google Drive in the settings.", "");
            var meta = new JObject { ["name"] = driveFileName };
            if (!string.IsNullOrEmpty(folderId)) meta["parents"] = new JArray(folderId);
            var content = new MultipartContent("related");
            content.Add(new StringContent(meta.ToString(), Encoding.UTF8, "application/json"));
            var file = new ByteArrayContent(File.ReadAllBytes(filePath));
            file.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
            content.Add(file);
            var res = send(HttpMethod.Post, DriveApiUrl + "/upload/drive/v3/files?uploadType=multipart&fields=id,webViewLink", token, content);
            if (res == null) return Tuple.Create(false, "The file could not be uploaded to Google Drive.", "");
            string link = (string)res["webViewLink"] ?? ("https://drive.google.com/file/d/" + (string)res["id"] + "/view");
            return Tuple.Create(true, "", link);
        }
    }
}
