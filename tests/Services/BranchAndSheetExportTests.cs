using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Controller.Services;
using Infrastructure.Repositories.EF;
using Newtonsoft.Json.Linq;
using Tests.Infrastructure;
using Xunit;
using static Tests.Services.LoopbackHttp;

namespace Tests.Services
{
    /// <summary>Controller pieces the report screens (options, report grid) call.</summary>
    public class BranchAndSheetExportTests
    {
        [Fact]
        public void GetBranch_ReadsTheBranchRecordByName()
        {
            var repo = new BranchRepository(new InMemoryMasterDbContext());
            string msg = "";
            Assert.True(repo.createBranch("{\"Name\":\"Pune\",\"Alias\":\"BR001\",\"PrintName\":\"Pune Branch\"}", ref msg));
            var svc = new BranchService(repo);

            var dto = svc.getBranch("Pune");
            Assert.Equal("Pune", dto.BranchName);
            Assert.Equal("BR001", dto.BranchAlias);
            Assert.Equal("Pune Branch", dto.PrintName);
            Assert.Null(svc.getBranch("Delhi"));
        }

        [Fact]
        public void GoogleSheetExport_FindsFoldersAndWritesRows_AndRejectedCallsFail()
        {
            var listener = listen(out string url);
            url = url.TrimEnd('/');
            var seen = new List<string>();
            string putBody = null;
            var server = Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext ctx;
                    try { ctx = await listener.GetContextAsync(); } catch { return; }
                    string q = ctx.Request.QueryString["q"] ?? "";
                    seen.Add(ctx.Request.HttpMethod + " " + ctx.Request.Url.AbsolutePath + " " + q);
                    string answer = "{}";
                    int status = ctx.Request.Headers["Authorization"] == "Bearer tok" ? 200 : 401;
                    if (ctx.Request.Url.AbsolutePath == "/drive/v3/files")
                        answer = q.Contains("name='BUSY Export Files'") ? "{\"files\":[{\"id\":\"F1\"}]}"
                               : q.Contains("name='ABC_01'") ? "{\"files\":[{\"id\":\"C1\"}]}" : "{\"files\":[]}";
                    if (ctx.Request.HttpMethod == "PUT")
                        using (var r = new StreamReader(ctx.Request.InputStream)) putBody = r.ReadToEnd();
                    ctx.Response.StatusCode = status;
                    byte[] body = Encoding.UTF8.GetBytes(answer);
                    ctx.Response.OutputStream.Write(body, 0, body.Length);
                    ctx.Response.Close();
                }
            });
            string oldDrive = GoogleDriveService.DriveApiUrl, oldSheets = GoogleDriveService.SheetsApiUrl;
            try
            {
                GoogleDriveService.DriveApiUrl = url;
                GoogleDriveService.SheetsApiUrl = url;
                var svc = new GoogleDriveService();
                string folderId = "", compFolderId = "", sheetId = "";
                bool folderExist = false, sheetExist = false;

                Assert.True(svc.chkIfBusyExportFolderExistInGoogleDrive("tok", "BUSY Export Files", ref folderId, "ABC_01",
                    ref folderExist, ref compFolderId, "ABC_01_Sales", ref sheetExist, ref sheetId));
                Assert.Equal("F1", folderId);
                Assert.True(folderExist);
                Assert.Equal("C1", compFolderId);
                Assert.False(sheetExist);
                Assert.Contains(seen, s => s.Contains("name='ABC_01'") && s.Contains("'F1' in parents"));

                var rows = new JObject { ["values"] = new JArray(new JArray("Party", "Amount"), new JArray("A & Co", "10")) };
                Assert.True(svc.updateSheetDataInDrive("tok", rows, "S9", "Sheet1!A1:B2"));
                Assert.Contains("PUT /v4/spreadsheets/S9/values/Sheet1!A1:B2 ", seen);
                Assert.Equal("A & Co", (string)JObject.Parse(putBody)["values"][1][0]);

                // A token the server refuses: no folder is found and nothing is written.
                Assert.False(svc.chkIfBusyExportFolderExistInGoogleDrive("bad", "BUSY Export Files", ref folderId, "ABC_01",
                    ref folderExist, ref compFolderId, "ABC_01_Sales", ref sheetExist, ref sheetId));
                Assert.False(svc.updateSheetDataInDrive("bad", rows, "S9", "Sheet1!A1:B2"));
            }
            finally
            {
                GoogleDriveService.DriveApiUrl = oldDrive;
                GoogleDriveService.SheetsApiUrl = oldSheets;
                listener.Close();
            }
        }
    }
}
