using System;
using System.Collections.Generic;
using System.Linq;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Newtonsoft.Json;

namespace Controller.Services
{
    // Vouchers sent through the BDEP service: a company uploads its voucher for the party's BDEP ID
    // (SC_BDEP_SAVE_TRAN_DATA, the Upload Voucher to BDEP screen); the company of that BDEP ID lists what waits for it
    // (SC_BDEP_GET_LIST_OF_DATA_AS_RECEIPIENT) and loads each voucher to save it (SC_BDEP_LOAD_VCH_DATA, Import from
    // BDEP). Each request is made under the open company's BDEP ID and password.
    public partial class BDEPService
    {
        /// <summary>A voucher the BDEP service keeps for this company, as its list of received data gives it.</summary>
        public class BDEPVoucher
        {
            public long Id { get; set; }
            public string SenderBDEPID { get; set; }
            public string CompName { get; set; }
            public int VchType { get; set; }
            public string VchNo { get; set; }
            public DateTime Date { get; set; }
            public double Amount { get; set; }
            public DateTime SaveDate { get; set; }
            /// <summary>0 waiting, 1 downloaded (loaded by this company).</summary>
            public int Status { get; set; }
        }

        /// <summary>
        /// The company's vouchers of the type dated from..to in the series (every series when none is named), of every
        /// party (accRange 0), of the account named (1) or of the parties under the group named (2), each with the BDEP ID
        /// its party's account gives ("" when none); none when the series or the party is not found.
        /// </summary>
        public List<(InvoiceDTO vch, string bdepId)> GetVchsForUpload(int vchType, string seriesName, DateTime from, DateTime to, int accRange, string partyName)
        {
            var masters = ServiceRegistry.Resolve<IMasterServiceRepository>();
            long series = string.IsNullOrWhiteSpace(seriesName) ? 0 : masters.getAllVchSeriesCodes(vchType, GlobalVars.currUser)
                .FirstOrDefault(c => string.Equals(MasterHelper.MasterName2Series(masters.getMasterName(c)), seriesName.Trim(), StringComparison.OrdinalIgnoreCase));
            long party = accRange == 0 ? 0 : MasterHelper.MasterName2CodeIfExist(partyName, accRange == 1 ? MasterConstants.ACC_MAST : MasterConstants.AGRP_MAST);
            if ((series == 0 && !string.IsNullOrWhiteSpace(seriesName)) || (accRange != 0 && party == 0)) return new List<(InvoiceDTO, string)>();
            var accounts = new AccountService();
            return ServiceRegistry.Resolve<IInvoiceRepository>().loadVouchersForDateWiseBilling(from, to, vchType, series, accRange, party)
                .Select(v => (v, string.IsNullOrWhiteSpace(v.MasterName1) ? "" : (accounts.getAccountByName(v.MasterName1)?.BDEPID ?? "").Trim())).ToList();
        }

        /// <summary>
        /// Uploads the voucher vchCode (its whole record, as the voucher screens keep it) for the recipient's BDEP ID;
        /// false with the reason when the company has no BDEP ID, the party none, or the service refuses.
        /// </summary>
        public bool UploadVch(long vchCode, string recipientBdepId, out string errMsg)
        {
            string json = ServiceRegistry.Resolve<IInvoiceRepository>().getInvoiceByCode(vchCode);
            var vch = string.IsNullOrWhiteSpace(json) ? null : JsonConvert.DeserializeObject<InvoiceDTO>(json);
            errMsg = string.IsNullOrWhiteSpace(CompSettings.BdepID) ? "Please configure the BDEP ID of the company."
                : vch == null ? "Voucher not found."
                : string.IsNullOrWhiteSpace(recipientBdepId) ? "The party of voucher '" + vch.VchNo + "' has no BDEP ID." : "";
            if (errMsg.Length > 0) return false;
            return ask(new
            {
                SC = BDEPConstants.SC_BDEP_SAVE_TRAN_DATA, BDEPID = CompSettings.BdepID.Trim(), Pwd = CompSettings.BdepPwd ?? "",
                RecBDEPID = recipientBdepId.Trim(), CompName = CompSettings.compName(), vch.VchType, vch.VchNo, vch.Date, Amount = vch.NetAmt,
                VchData = json
            }, out _, out errMsg);
        }

        /// <summary>The vouchers the service keeps for the company's BDEP ID: those waiting, and with withDownloaded those it loaded.</summary>
        public bool GetListOfDataAsRecipient(bool withDownloaded, out List<BDEPVoucher> list, out string errMsg)
        {
            list = new List<BDEPVoucher>();
            if (!ask(new { SC = BDEPConstants.SC_BDEP_GET_LIST_OF_DATA_AS_RECEIPIENT, BDEPID = (CompSettings.BdepID ?? "").Trim(), Pwd = CompSettings.BdepPwd ?? "", All = withDownloaded },
                    out BDEPAnswer answer, out errMsg))
                return false;
            list = JsonConvert.DeserializeObject<List<BDEPVoucher>>(string.IsNullOrWhiteSpace(answer.Value) ? "[]" : answer.Value) ?? list;
            return true;
        }

        /// <summary>
        /// The received voucher, ready to save in this company: without the sender's own codes, its party the account
        /// here whose BDEP ID is the sender's (as sent when no account has it), also in the account lines that named the
        /// party there; an invoice without the sender's postings, which its items give again here. The service counts
        /// it as downloaded.
        /// </summary>
        public bool LoadVchData(BDEPVoucher entry, out InvoiceDTO vch, out string errMsg)
        {
            vch = null;
            if (!ask(new { SC = BDEPConstants.SC_BDEP_LOAD_VCH_DATA, BDEPID = (CompSettings.BdepID ?? "").Trim(), Pwd = CompSettings.BdepPwd ?? "", ID = entry.Id },
                    out BDEPAnswer answer, out errMsg))
                return false;
            vch = string.IsNullOrWhiteSpace(answer.Value) ? null : JsonConvert.DeserializeObject<InvoiceDTO>(DataSyncBOTransferService.withoutLocalCodes(answer.Value));
            if (vch == null) { errMsg = "Voucher data is missing."; return false; }
            var accounts = new AccountService();
            string party = string.IsNullOrWhiteSpace(entry.SenderBDEPID) ? null : accounts.getAccountList().Select(a => a.Name)
                .FirstOrDefault(n => string.Equals((accounts.getAccountByName(n)?.BDEPID ?? "").Trim(), (entry.SenderBDEPID ?? "").Trim(), StringComparison.OrdinalIgnoreCase));
            if (vch.ItemEntries.Count > 0) vch.AccEntries.Clear();
            if (party == null) return true;
            string sentParty = vch.MasterName1;
            foreach (var a in vch.AccEntries.Where(a => string.Equals(a.AccountName, sentParty, StringComparison.OrdinalIgnoreCase))) a.AccountName = party;
            vch.MasterName1 = party;
            return true;
        }
    }
}
