/*
 * Connects payment screens to stored-file downloads and bulk policy transfer operations. Most
 * methods forward directly to static PaymentsService calls and return their result. DownloadFile
 * reads a stored file through FileService and also copies its bytes and name into the class's file
 * and fileName fields. DownloadFilePolTransfer passes a CSV header line from
 * getPolTransferFilePath to NpoiCore's spreadsheet builder and then returns the file field.
 */
using CrossCutting;
using System.Collections.Generic;
using System.IO;
using System.Web.Mvc;
using System.Web.UI;
using Domain.Common;
using Domain.Dtos;
using Domain.Services;
using Newtonsoft.Json;
using System.Transactions;
using Domain.Exceptions;
using Infrastructure.Loggin;
using Domain.Services.Neft;
using Infrastructure.ConfigManager;

namespace Controller
{
    public partial class PaymentsController
    {
        private readonly UnitOfWork _uow;
        private readonly NeftService _neftService;

        /// <summary>
        /// Returns null when FileService finds nothing. Otherwise it stores the content and file
        /// name in the file and fileName fields before returning the bytes.
        /// </summary>
        public byte[] DownloadFile(string id, string path)
        {
            Domain.Model.File fileDomain = FileService.DownloadFile(id);
            if (fileDomain == null) { return null; }
            file = fileDomain.fileContent;
            fileName = fileDomain.Filename;
            return fileDomain.fileContent;
        }

        public byte[] DownloadFilePolTransfer(string path)
        {

            string Policies = getPolTransferFilePath(path);
            Logger.LogEx("PaymentsController - HUDL - DownloadFilePolTransfer - 1");

            NpoiCore obj = new NpoiCore();
            obj.CreateXLSXPolTransfer(Policies);
            Logger.LogEx("PaymentsController - HUDL - DownloadFilePolTransfer - 2");
            // Returns the file field rather than a value from CreateXLSXPolTransfer, so the bytes
            // are whatever was last stored there.
            return file;
        }
        public void uploadFileBulkPolicyTransfer(FileUploadResult upload)
        {
            PaymentsService.uploadFileBulkPolicyTransfer(upload);
        }
        public string GetBulkPolicyTransfersApproved(string userID, string files_name)
        {
            return PaymentsService.GetBulkPolicyTransfersApproved(userID, files_name);
        }

        public string GetPolicyTransferExcel(FileUploadResult upload)
        {
            return PaymentsService.GetPolicyTransferExcel(upload);
        }

        public JResult FlagPolicyTransferExcel(FileUploadResult upload)
        {
            return PaymentsService.FlagPolicyTransferExcel(upload);
        }

        public JResult ApproveRejectPolicyTransfer(FileUploadResult reject)
        {
            return PaymentsService.ApproveRejectPolicyTransfer(reject);
        }

        public List<PolicyTransferFileDto> GetBulkPolicyTransferFilesUploaded()
        {
            return PaymentsService.GetBulkPolicyTransferFilesUploaded();
        }

        public List<PolicyTransferFileDto> GetBulkPolicyTransferFilesPending()
        {
            return PaymentsService.GetBulkPolicyTransferFilesPending();
        }

        public JResult InsertPolicyTransferLog(PolTransferLogDto poltransferdto)
        {
            return PaymentsService.InsertPolicyTransferLog(poltransferdto);
        }

        /// <summary>
        /// Returns the header line OldPolicy,OldCarrier,NewPolicy,OldHolder for every dir value,
        /// since the "uploaded" branch and the other branch yield the same string.
        /// </summary>
        private string getPolTransferFilePath(string dir)
        {
            string polOldNewCSV = "";
            polOldNewCSV += "OldPolicy,OldCarrier,NewPolicy,OldHolder";
            if (dir == "uploaded")
            {
                return polOldNewCSV;
            }
            else
            {
                return polOldNewCSV;
            }
        }
    }
}
