/*
 * Stores and reads the account masters of the open company. Master rows go through
 * ShortMasterStore (create, find by code or name, apply JSON or XML), and Help1Store.Keep runs on
 * each edit. Addresses, contact and tax numbers live in the account's first MasterAddressInfo row,
 * the account screen's whole AccountDTO is JSON in a Config row, the opening balance sits in
 * Folio1 and the opening bills become Tran3 references. Most methods call SaveChanges on the
 * shared context themselves, so changes other repositories left pending on it are saved too.
 */
using Domain.Entities;
using Controller.Interfaces;
using Domain.Constants;
using Domain;
using Domain.Extensions;
using System.Data.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Infrastructure.Repositories.EF.Helpers;
using Newtonsoft.Json;
using Domain.ViewModels;
using Infrastructure.Database.DatabaseContext;
using System.Data.Entity.Validation;

namespace Infrastructure.Repositories.EF
{
    public class AccountRepository : IAccountRepository
    {
        private object oVchSummary;
        private object oVchLedger;

        /// <summary>
        /// The context shared with every other repository that InfrastructureInitializer registers;
        /// this class never disposes it.
        /// </summary>
        private readonly IMasterDbContext oDbcontext;

        public AccountRepository(IMasterDbContext dbContext)
        {
            oDbcontext = dbContext;
        }

        /// <summary>
        /// The master type every lookup and create here filters by, so a code or name belonging to
        /// another kind of master is not found.
        /// </summary>
        private static short accType => Controller.Constants.MasterConstants.ACC_MAST;

        // An account's contact and tax numbers are kept in its MasterAddressInfo row (CMASTERID = the
        // account code as text): CEMAILADDRESS e-mail, CHP mobile, CPHONE2 WhatsApp number, CTXREGCODE
        // GSTIN, CTAXID TIN/VAT number, COTHER1 Aadhaar number. Further rows of the account are its
        // other sites (found by their ID). In Master1: Flag2 = multi-currency, Option3/Option4 = the
        // Schedule III master-centre type and group.

        #region Create and modify

        public bool createAccount(string items, ref string msg)
        {
            // Only the Name is read from the record here; the whole JSON then fills the new master
            // through ApplyJson in Create's callback. Blank input passes a null name to Create.
            Master1Entity record = string.IsNullOrWhiteSpace(items) ? null : JsonConvert.DeserializeObject<Master1Entity>(items);
            // Create returns the new master or null, and msg carries its message back to the
            // caller.
            return ShortMasterStore.Create(oDbcontext, accType, record?.Name, ref msg, m => ShortMasterStore.ApplyJson(m, items)) != null;
        }

        /// <summary>
        /// As createAccount; uCLW is not used by this store.
        /// </summary>
        public bool createAccount(string items, ref string msg, bool uCLW) => createAccount(items, ref msg);

        public bool modifyAccount(string filldata, string fieldnames, ref string msg)
        {
            // Without data there is nothing to find the account by, so this fails before
            // deserializing.
            if (string.IsNullOrWhiteSpace(filldata))
            {
                msg = "No account data.";
                return false;
            }
            var record = JsonConvert.DeserializeObject<Master1Entity>(filldata);
            // Code is tried first and Name second, so a record with a zero or stale code still
            // matches an account that has its name.
            var acc = ShortMasterStore.FindByCode(oDbcontext, accType, record.Code) ?? ShortMasterStore.FindByName(oDbcontext, accType, record.Name);
            if (acc == null)
            {
                msg = "Account not found.";
                return false;
            }
            // The name the account will have once fieldnames are applied, worked out before
            // anything changes, so a blank or clashing name leaves the account untouched.
            string newName = ShortMasterStore.NameAfterApply(acc, filldata, fieldnames);
            // Passing acc.Code lets the account keep its own name without that counting as a
            // clash.
            bool clash = ShortMasterStore.NameUsedByOther(oDbcontext, accType, newName, acc.Code);
            if (string.IsNullOrWhiteSpace(newName) || clash)
            {
                msg = string.IsNullOrWhiteSpace(newName) ? "Name cannot be blank." : "'" + newName + "' already exists.";
                return false;
            }
            // Only the columns listed in fieldnames are copied from filldata.
            ShortMasterStore.ApplyJson(acc, filldata, fieldnames);
            acc.ModifiedOn = DateTime.Now;
            // Keep runs before SaveChanges, so whatever it writes goes out in the same save as the
            // master.
            Help1Store.Keep(oDbcontext, acc);
            oDbcontext.SaveChanges();
            return true;
        }

        public bool createAccount(Master1Entity masterObj)
        {
            // A null entity returns false without calling Create. Otherwise the entity is
            // serialized, so the new master is filled through the same ApplyJson path as the
            // string overloads, and the message is discarded.
            string msg = null;
            return masterObj != null && ShortMasterStore.Create(oDbcontext, accType, masterObj.Name, ref msg,
                m => ShortMasterStore.ApplyJson(m, JsonConvert.SerializeObject(masterObj))) != null;
        }

        /// <summary>
        /// inputXML holds one element per account, each with its Name and GSTIN (other elements named as
        /// Master1 columns fill the master). Accounts whose GSTIN another account has are refused; every
        /// refusal is listed in errMessage and the others are created.
        /// </summary>
        public bool saveAccMast4BulkCreationByGSTINFromXML(string inputXML, ref string errMessage)
        {
            // Collects one message per refused element; a refusal does not stop the loop.
            var errors = new List<string>();
            foreach (XElement acc in XElement.Parse(inputXML).Elements())
            {
                // Element names match without regard to case or namespace prefix; a missing Name
                // element gives null.
                string name = acc.Elements().FirstOrDefault(e => e.Name.LocalName.Equals("Name", StringComparison.OrdinalIgnoreCase))?.Value;
                string gstin = acc.Elements().FirstOrDefault(e => e.Name.LocalName.Equals("GSTIN", StringComparison.OrdinalIgnoreCase))?.Value?.Trim();
                // An element with no GSTIN skips the uniqueness check; otherwise
                // IsGSTINAlreadyExist returns the name of the account already holding it, or "".
                string owner = string.IsNullOrEmpty(gstin) ? "" : IsGSTINAlreadyExist(gstin);
                if (owner.Length > 0)
                {
                    errors.Add("GSTIN " + gstin + " of '" + name + "' already belongs to '" + owner + "'.");
                    continue;
                }
                string msg = null;
                // FillFromXml copies the element's children onto the Master1 columns of the same
                // names.
                var created = ShortMasterStore.Create(oDbcontext, accType, name, ref msg, m => ShortMasterStore.FillFromXml(m, acc.ToString()));
                if (created == null)
                {
                    errors.Add(msg);
                    continue;
                }
                if (!string.IsNullOrEmpty(gstin))
                {
                    // The GSTIN goes into the account's first address row, made here when missing,
                    // and is saved by a second SaveChanges after Create.
                    addressOf(created.Code, true).CTXREGCODE = gstin;
                    oDbcontext.SaveChanges();
                }
            }
            // Refusals are listed one per line. The result is true only when every element was
            // created, but the accepted ones stay saved either way.
            errMessage = string.Join(Environment.NewLine, errors);
            return errors.Count == 0;
        }

        #endregion

        #region Lookups

        /// <summary>
        /// Config.RecType of an account's whole DTO as the account screen saved it (Code = the
        /// account code, Value = JSON). Its opening balance is kept in Folio1 (Number = the account
        /// code, Amount1 = OPBal, credit positive), where InvoiceRepository.getAccountBalance reads it.
        /// </summary>
        public const short RECTYPE_ACCOUNT_DTO = 133;

        /// <summary>
        /// The code of the named parent group, -1 when no account group has that name, or the code
        /// the DTO already carries when no name is given.
        /// </summary>
        private int parentCodeOf(Controller.DTOs.AccountDTO dto)
        {
            if (!string.IsNullOrWhiteSpace(dto.ParentGroup))
            {
                var grp = ShortMasterStore.FindByName(oDbcontext, Controller.Constants.MasterConstants.AGRP_MAST, dto.ParentGroup);
                // -1 marks a named group that does not exist; saveAccountDTO turns it into an
                // error.
                return grp?.Code ?? -1;
            }
            return dto.tmpParentGrpCode;
        }

        public bool saveAccountDTO(Controller.DTOs.AccountDTO dto, string oldName, ref string errorMessage)
        {
            if (dto == null)
            {
                errorMessage = "No account data.";
                return false;
            }
            int parent = parentCodeOf(dto);
            // Only a negative result fails. 0 is allowed and leaves ParentGroupCode as it is,
            // because of the parent > 0 checks below.
            if (parent < 0)
            {
                errorMessage = "Group '" + dto.ParentGroup.Trim() + "' does not exist.";
                return false;
            }
            Master1Entity acc;
            // A blank oldName means a new account; otherwise oldName finds the account being
            // edited, which may be renamed to dto.Name.
            if (string.IsNullOrWhiteSpace(oldName))
            {
                // The callback sets alias, print name and parent on the new row inside Create.
                acc = ShortMasterStore.Create(oDbcontext, accType, dto.Name, ref errorMessage, m =>
                {
                    m.Alias = dto.Alias;
                    if (!string.IsNullOrWhiteSpace(dto.PrintName)) m.PrintName = dto.PrintName;
                    if (parent > 0) m.ParentGroupCode = parent;
                });
                if (acc == null) return false;
            }
            else
            {
                acc = ShortMasterStore.FindByName(oDbcontext, accType, oldName);
                if (acc == null)
                {
                    errorMessage = "'" + oldName + "' not found.";
                    return false;
                }
                // The same rename rules as modifyAccount: blank names and names another account
                // holds are refused.
                if (string.IsNullOrWhiteSpace(dto.Name) || ShortMasterStore.NameUsedByOther(oDbcontext, accType, dto.Name, acc.Code))
                {
                    errorMessage = string.IsNullOrWhiteSpace(dto.Name) ? "Name cannot be blank." : "'" + dto.Name.Trim() + "' already exists.";
                    return false;
                }
                acc.Name = dto.Name.Trim();
                acc.Alias = dto.Alias;
                // A blank print name falls back to the account's new name.
                acc.PrintName = string.IsNullOrWhiteSpace(dto.PrintName) ? acc.Name : dto.PrintName;
                if (parent > 0) acc.ParentGroupCode = parent;
                acc.ModifiedOn = DateTime.Now;
                Help1Store.Keep(oDbcontext, acc);
                // The approval step runs through a new MasterServiceRepository on the same
                // context, so its changes go out with this save.
                new MasterServiceRepository(oDbcontext).setApprovalOnSave(acc);
            }
            // Both codes are written back, so the caller's DTO, and the JSON stored below, refer
            // to the saved account.
            dto.Code = acc.Code;
            dto.tmpCode = acc.Code;
            // Adds the Folio1 row on the account's first save and overwrites Amount1 on later
            // ones.
            var folio = oDbcontext.Folio1Set.FirstOrDefault(f => f.Number == acc.Code);
            if (folio == null) oDbcontext.Folio1Set.Add(new Folio1Entity { Number = acc.Code, Amount1 = dto.OPBal });
            else folio.Amount1 = dto.OPBal;
            string json = JsonConvert.SerializeObject(dto);
            var row = oDbcontext.ConfigSet.FirstOrDefault(c => c.RecType == RECTYPE_ACCOUNT_DTO && c.Code == acc.Code);
            if (row == null) oDbcontext.ConfigSet.Add(new ConfigEntity { RecType = RECTYPE_ACCOUNT_DTO, Code = acc.Code, Value = json });
            else row.Value = json;
            // A DTO with no Address leaves any stored address row as it was.
            if (dto.Address != null) writeAddress(acc.Code, dto.Address);
            // One SaveChanges covers the edited master, the Folio1 row, the Config row and the
            // address row.
            oDbcontext.SaveChanges();
            // Opening bills are written last, through MastListingRepository on the same context.
            writeOpeningBills(acc.Code, dto.BillByBillDetail);
            return true;
        }

        /// <summary>
        /// The account's opening bills as its opening references (Tran3 rows of voucher code 0, new
        /// references, amounts debit positive), so the bill-by-bill popups offer them; a bill kept from
        /// the last save keeps its reference code, which the vouchers that adjust it carry.
        /// </summary>
        private void writeOpeningBills(int code, List<Controller.DTOs.BillByBillDetDto> bills)
        {
            var listing = new MastListingRepository(oDbcontext);
            // The references already stored for the account, so a bill kept across saves can reuse
            // its RefCode.
            var old = listing.getTran3BBDetails(code);
            // The next free reference code is read once and then counted up locally for each new
            // bill in this call.
            int next = new OpeningRefRepository(oDbcontext).GetNextRefCode();
            var rows = new List<Tran3Entity>();
            // Bills without a reference number are dropped, and a null list writes no bills.
            foreach (var b in (bills ?? new List<Controller.DTOs.BillByBillDetDto>()).Where(b => !string.IsNullOrWhiteSpace(b.RefNo)))
            {
                // Matches an old reference by number, ignoring case and outer spaces, and skips
                // any code an earlier bill in this call already took. Example: old refs A (code 7)
                // and A (code 9) with new bills A, A: the first gets 7, the second 9, and a third
                // A would get a new code.
                var kept = old.FirstOrDefault(o => string.Equals((o.RefNo ?? "").Trim(), b.RefNo.Trim(), StringComparison.OrdinalIgnoreCase) && rows.All(r => r.RefCode != o.RefCode));
                // Value1 is stored with the screen amount's sign flipped. A missing date becomes
                // the books' start, a missing due date null, and an unknown reference group
                // MasterCode2 0.
                rows.Add(new Tran3Entity
                {
                    RefCode = kept?.RefCode ?? next++, RecType = InvoiceRepository.REF_BILL, Method = (short)Controller.Constants.VoucherConstants.METHOD_NEWREF,
                    VchType = (short)b.VchType, RefNo = b.RefNo.Trim(), Date = b.Date > DateTime.MinValue ? b.Date : Controller.Constants.CompSettings.BooksStart,
                    DueDate = b.DueDate > DateTime.MinValue ? b.DueDate : (DateTime?)null, Value1 = -b.Value1, RefNarration = b.RefNarration,
                    MasterCode2 = ShortMasterStore.FindByName(oDbcontext, Controller.Constants.MasterConstants.BILL_REFGRP_MAST, b.RefGroup)?.Code ?? 0
                });
            }
            // Hands the whole new list for the account to MastListingRepository.
            listing.saveTran3BBDetails(code, rows);
        }

        public Controller.DTOs.AccountDTO getAccountDTOByName(string name)
        {
            var acc = ShortMasterStore.FindByName(oDbcontext, accType, name);
            // null when no account has the name.
            if (acc == null) return null;
            string json = oDbcontext.ConfigSet.Where(c => c.RecType == RECTYPE_ACCOUNT_DTO && c.Code == acc.Code).Select(c => c.Value).FirstOrDefault();
            // An account saved by other paths has no Config row; it then gets a fresh DTO filled
            // only from the master below.
            var dto = string.IsNullOrEmpty(json) ? new Controller.DTOs.AccountDTO() : JsonConvert.DeserializeObject<Controller.DTOs.AccountDTO>(json);
            // Values held in Master1 and Folio1 override the stored JSON, so edits made outside
            // the account screen show through.
            dto.Code = acc.Code;
            dto.tmpCode = acc.Code;
            dto.Name = acc.Name;
            dto.Alias = acc.Alias;
            dto.PrintName = acc.PrintName;
            dto.MasterType = acc.MasterType;
            dto.tmpParentGrpCode = acc.ParentGroupCode ?? 0;
            // A missing Folio1 row or null amount gives 0.
            dto.OPBal = oDbcontext.Folio1Set.Where(f => f.Number == acc.Code).Select(f => f.Amount1).FirstOrDefault() ?? 0;
            if (acc.ParentGroupCode.HasValue)
                dto.ParentGroup = oDbcontext.Master1Set.Where(m => m.Code == acc.ParentGroupCode.Value).Select(m => m.Name).FirstOrDefault();
            return dto;
        }

        public string getAccountByNamne(string strName) => ShortMasterStore.ToJson(ShortMasterStore.FindByName(oDbcontext, accType, strName));

        /// <summary>
        /// For names read by OCR: the account with the name, else the one with that alias.
        /// </summary>
        public string getAccountByNameForOcr(string strName)
        {
            var acc = ShortMasterStore.FindByName(oDbcontext, accType, strName);
            if (acc == null)
            {
                string key = (strName ?? "").Trim().ToUpperInvariant();
                // Loads every account and compares trimmed, upper-cased aliases in memory; the
                // key.Length check stops an empty name from matching accounts that have no alias.
                acc = oDbcontext.Master1Set.Where(m => m.MasterType == accType).ToList()
                    .FirstOrDefault(m => (m.Alias ?? "").Trim().ToUpperInvariant() == key && key.Length > 0);
            }
            return ShortMasterStore.ToJson(acc);
        }

        public bool checkIfAccountExists(string strName) => ShortMasterStore.FindByName(oDbcontext, accType, strName) != null;

        /// <summary>
        /// Every account, by name. hTableProcessedChequeNumbers is handed back as given.
        /// </summary>
        public List<Master1Entity> getAccountList(ref Dictionary<int, string> hTableProcessedChequeNumbers)
            => oDbcontext.Master1Set.Where(m => m.MasterType == accType).OrderBy(m => m.Name).ToList();

        /// <summary>
        /// Flag2 of the account; an unknown code gives false.
        /// </summary>
        public bool ifMultiCurrencyEnableInAccMast(long intMasterCode)
            => ShortMasterStore.FindByCode(oDbcontext, accType, intMasterCode)?.Flag2 == true;

        public bool updateScheduleIIICodes(int accCode, short? mcType, short? iGroup)
        {
            // false when the code is not an account; null arguments clear Option3 and Option4.
            var acc = ShortMasterStore.FindByCode(oDbcontext, accType, accCode);
            if (acc == null) return false;
            acc.Option3 = mcType;
            acc.Option4 = iGroup;
            acc.ModifiedOn = DateTime.Now;
            Help1Store.Keep(oDbcontext, acc);
            oDbcontext.SaveChanges();
            return true;
        }

        #endregion

        #region Contact and tax numbers

        private MasterAddressInfoEntity addressOf(long code, bool create)
        {
            string key = code.ToString();
            // The account's first address row by ID. With create, a row is added (not saved) when
            // none exists, its ID one above the highest in the whole table, not only this
            // account's rows. Example: highest ID 40 gives 41.
            var row = oDbcontext.MasterAddressInfoSet.Where(a => a.CMASTERID == key).OrderBy(a => a.ID).FirstOrDefault();
            if (row == null && create)
            {
                int id = (oDbcontext.MasterAddressInfoSet.Select(a => (int?)a.ID).Max() ?? 0) + 1;
                row = new MasterAddressInfoEntity { ID = id, CMASTERID = key, CMASTERTYPE = accType.ToString() };
                oDbcontext.MasterAddressInfoSet.Add(row);
            }
            return row;
        }

        /// <summary>
        /// The account screen's address, contact and tax numbers into the account's address row (made on the
        /// first save, rewritten on each later one), with the state's master code in CSTATECODE.
        /// </summary>
        private void writeAddress(long code, Controller.DTOs.AddressDTO a)
        {
            // A StateCode above zero wins; otherwise the state master is found by name, and 0 when
            // it is not found, which is stored as null.
            long state = a.StateCode > 0 ? a.StateCode
                : ShortMasterStore.FindByName(oDbcontext, Controller.Constants.MasterConstants.STATE_MAST, a.StateName)?.Code ?? 0;
            var row = addressOf(code, true);
            row.CADDRESS1 = a.Address1; row.CADDRESS2 = a.Address2; row.CADDRESS3 = a.Address3; row.CADDRESS4 = a.Address4;
            row.CSTATECODE = state > 0 ? state.ToString() : null;
            row.CSTATENAME = a.StateName;
            row.CCOUNTRYCODE = a.CountryCode > 0 ? a.CountryCode.ToString() : null;
            row.CCOUNTRYNAME = a.CountryName;
            row.CCITYNAME = a.Station;
            row.CPOSTCODE = a.PINCode;
            row.CPHONE1 = a.TelNo;
            row.CHP = a.Mobile;
            row.CPHONE2 = a.WhatsAppNo;
            row.CFAX1 = a.Fax;
            row.CEMAILADDRESS = a.Email;
            row.CCONTACTPERSON = a.Contact;
            row.CTXREGCODE = a.GSTNo;
            row.CTAXID = a.TINNo;
            row.COTHER1 = a.AadharNo;
            row.CBANKACCOUNTNO = a.AccNo;
        }

        /// <summary>
        /// The name of another account (not mastCode) whose address row has the value in the column; "" when none.
        /// </summary>
        private string ownerOf(Func<MasterAddressInfoEntity, string> column, string value, long mastCode)
        {
            // A blank value is never reported as held.
            string v = (value ?? "").Trim();
            if (v.Length == 0) return "";
            string self = mastCode.ToString();
            // Reads the address rows of all other masters and compares the column in memory,
            // trimmed and case-insensitive; the first match wins.
            var holder = oDbcontext.MasterAddressInfoSet.Where(a => a.CMASTERID != self).ToList()
                .FirstOrDefault(a => string.Equals((column(a) ?? "").Trim(), v, StringComparison.OrdinalIgnoreCase));
            // A holder whose CMASTERID is not numeric, or whose code is not an account, gives "".
            if (holder == null || !long.TryParse(holder.CMASTERID, out long code)) return "";
            return ShortMasterStore.FindByCode(oDbcontext, accType, code)?.Name ?? "";
        }

        /// <summary>
        /// "" when no other account has the Aadhaar number; mastCode 0 checks against every
        /// account.
        /// </summary>
        public string IsAadhaarNoAlreadyExist(string aadhaarNo, long mastCode = 0) => ownerOf(a => a.COTHER1, aadhaarNo, mastCode);

        public string IsGSTINAlreadyExist(string mastGSTIN, long mastCode = 0) => ownerOf(a => a.CTXREGCODE, mastGSTIN, mastCode);

        /// <summary>
        /// GSTINorTIN true checks the GSTIN, false the TIN/VAT number.
        /// </summary>
        public string IsTin_GSTAlreadyExist(string vat, bool GSTINorTIN, long mastCode = 0)
            => GSTINorTIN ? IsGSTINAlreadyExist(vat, mastCode) : ownerOf(a => a.CTAXID, vat, mastCode);

        /// <summary>
        /// "" when the account has no address row; no row is created.
        /// </summary>
        public string getEmailByMasterCode(int masterCode) => addressOf(masterCode, false)?.CEMAILADDRESS ?? "";

        public bool updateEmailByMasterCode(int masterCode, string email)
        {
            // Refuses codes that are not accounts; otherwise makes the address row when needed and
            // saves.
            if (ShortMasterStore.FindByCode(oDbcontext, accType, masterCode) == null) return false;
            addressOf(masterCode, true).CEMAILADDRESS = email;
            oDbcontext.SaveChanges();
            return true;
        }

        public bool updateMobileByMasterCode(int masterCode, string mobileNo, bool forWhatsApp)
        {
            if (ShortMasterStore.FindByCode(oDbcontext, accType, masterCode) == null) return false;
            var row = addressOf(masterCode, true);
            if (forWhatsApp) row.CPHONE2 = mobileNo;
            else row.CHP = mobileNo;
            oDbcontext.SaveChanges();
            return true;
        }

        /// <summary>
        /// The WhatsApp number (when asked for and set), else the mobile number.
        /// </summary>
        public string getWhatsAppOrMobileByMasterCode(int masterCode, bool forWhatsApp)
        {
            var row = addressOf(masterCode, false);
            if (row == null) return "";
            // Falls back to the mobile number when the WhatsApp number is asked for but blank.
            return forWhatsApp && !string.IsNullOrWhiteSpace(row.CPHONE2) ? row.CPHONE2 : row.CHP ?? "";
        }

        /// <summary>
        /// The GSTIN of the account; of the service centre sCenCode instead when given; of the account's
        /// site (its address row with ID siteCode) when given.
        /// </summary>
        public string getGSTINForPartyCode(long accCode, long sCenCode = 0, int siteCode = 0)
        {
            // A service-centre code above zero replaces the account code for both the site and the
            // default lookup.
            long code = sCenCode > 0 ? sCenCode : accCode;
            if (siteCode > 0)
            {
                string key = code.ToString();
                var site = oDbcontext.MasterAddressInfoSet.FirstOrDefault(a => a.CMASTERID == key && a.ID == siteCode);
                // A site found by ID returns its GSTIN, even an empty one; an unknown site ID
                // falls through to the first address row.
                if (site != null) return site.CTXREGCODE ?? "";
            }
            return addressOf(code, false)?.CTXREGCODE ?? "";
        }

        #endregion
    }
}
