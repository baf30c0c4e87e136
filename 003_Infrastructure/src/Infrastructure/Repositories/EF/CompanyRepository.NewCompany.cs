// Creating a company (CreateCompanyViewModel.saveRec hands over the company's XML and the data path), storing
// the details its form edits, and the masters a new company starts with.
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Domain.Entities;
using Infrastructure.Database.DatabaseContext;
using Infrastructure.Repositories.EF.Helpers;
using Newtonsoft.Json;

namespace Infrastructure.Repositories.EF
{
    public partial class CompanyRepository
    {
        /// <summary>
        /// Creates a company as 004 calls it: databaseName carries the company's XML (Company/CompanyInfo,
        /// VatGst, Accounts) and dbPrefix the data path. The company gets the next free code (0001, 0002 ...)
        /// and its database for the year fyStartYear: on Access a folder under the data path with the
        /// year's file, on SQL Server a database; then its details, settings, configuration (with a new
        /// company GUID) and the predefined masters are stored. createUsingTemplate is what 004 passes for
        /// SQL Server: the database is made from the company model; no other company's data is copied
        /// (copying from an existing company is the caller's own step, copyFromExistingCompany).
        /// </summary>
        public bool saveCompany(string databaseName, ref string message, bool createUsingTemplate, int fyStartYear, string dbPrefix = "")
        {
            string dataPath = string.IsNullOrEmpty(dbPrefix) ? GlobalVars.dataPath : dbPrefix;
            try
            {
                XElement root = XElement.Parse(databaseName);
                XElement info = root.Element("CompanyInfo") ?? new XElement("CompanyInfo");
                XElement vatGst = root.Element("VatGst") ?? new XElement("VatGst");
                XElement accounts = root.Element("Accounts") ?? new XElement("Accounts");
                if (isAccessProvider && string.IsNullOrWhiteSpace(dataPath))
                {
                    message = "Data path is not set.";
                    return false;
                }
                string master = isAccessProvider ? null : masterConnectionString("", "");
                string code = nextCompanyCode(scanCompanies(isAccessProvider, dataPath, master, true), dataPath);
                IMasterDbContext ctx;
                if (isAccessProvider)
                {
                    string folder = ContextFactory.GetAccessCompanyFolder(dataPath, code);
                    Directory.CreateDirectory(folder);
                    string file = Path.Combine(folder, string.Format(ContextFactory.AccessYearFileFormat, fyStartYear));
                    ContextFactory.createAccessFile(file);
                    ctx = ContextFactory.openAccessFile(file);
                    (ctx as MasterDbContext)?.ensureModelTablesExist();
                }
                else
                {
                    var sql = new SqlServerDbContext(companyConnectionString(master, code, fyStartYear));
                    sql.Database.Create();
                    ctx = sql;
                }
                using (ctx)
                    storeNewCompany(ctx, info, vatGst, accounts);
                message = "Company " + (string)info.Element("CompanyName") + " created.";
                return true;
            }
            catch (Exception ex) when (ex is System.Xml.XmlException || ex is SqlException || ex is IOException || ex is UnauthorizedAccessException
                                       || ex is InvalidOperationException || ex is System.Data.Entity.Core.EntityException || ex is System.Runtime.InteropServices.COMException)
            {
                message = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// One above the highest numeric code in use, four digits, whose Access folder is free.
        /// </summary>
        private static string nextCompanyCode(List<CompanyYears> existing, string dataPath)
        {
            int n = existing.Select(c => int.TryParse(c.Code, out int v) ? v : 0).DefaultIfEmpty(0).Max();
            string code;
            do code = (++n).ToString("0000");
            while (isAccessProvider && Directory.Exists(ContextFactory.GetAccessCompanyFolder(dataPath, code)));
            return code;
        }

        private static DateTime xmlDate(XElement e)
        {
            DateTime.TryParseExact((string)e ?? "", new[] { "dd-MM-yyyy", "dd/MM/yyyy", "dd.MM.yyyy" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime d);
            return d;
        }

        private static string ddMMyyyy(DateTime d) => d == DateTime.MinValue ? "" : d.ToString("dd-MM-yyyy", CultureInfo.InvariantCulture);

        private static void storeNewCompany(IMasterDbContext ctx, XElement info, XElement vatGst, XElement accounts)
        {
            int country = CommonFnc.countryName2Code((string)info.Element("Country"));
            createPredefinedMasters(ctx, country);
            DateTime begFy = xmlDate(info.Element("BegFY"));
            DateTime curFy = xmlDate(info.Element("CurFY"));
            int.TryParse((string)accounts.Element("MSMEType"), out int msme);
            int.TryParse((string)info.Element("DateType"), out int dateType);
            bool gst = string.Equals((string)vatGst.Element("SalesTaxType"), "GST", StringComparison.OrdinalIgnoreCase);
            bool vatGstReports = string.Equals((string)vatGst.Element("EnableVatGstRep"), "true", StringComparison.OrdinalIgnoreCase);
            storeDetails(ctx, new CompanyDTO
            {
                CompanyName = (string)info.Element("CompanyName"),
                ShortName = (string)info.Element("ShortName"),
                PrintName = (string)info.Element("PrintName"),
                Address = (string)info.Element("Address"),
                TelNo = (string)info.Element("TelNo"),
                Email = (string)info.Element("Email"),
                ITPAN = (string)info.Element("ITPAN"),
                Country = (string)info.Element("Country"),
                State = (string)info.Element("State"),
                City = (string)info.Element("City"),
                PinCode = (string)info.Element("Pincode"),
                CIN = (string)info.Element("CINNo"),
                GSTNo = (string)vatGst.Element("GSTNo"),
                BooksStart = xmlDate(info.Element("BooksStart")),
                DateType = dateType,
                MSMEType = CommonFnc.getMSMETypeInt2Str(msme),
                UdyamNo = (string)accounts.Element("UdyamNo")
            });
            setElements(ctx, RECTYPE_COMP_SETTINGS, "CompSettings", new Dictionary<string, object>
            {
                { "BegFY", begFy }, { "CurFY", curFy }, { "SalesTaxType", gst ? 1 : 0 }, { "SalesTaxReports", vatGstReports },
                { "ApplicableGST", gst }, { "ApplicableGSTIndia", gst && country == COUNTRY.INDIA }, { "ApplicableVATUAE", gst && country == 13 },
                { "TypeOfDealer", string.Equals((string)vatGst.Element("TypeOfDealer"), "Composition", StringComparison.OrdinalIgnoreCase) ? 1 : 0 }
            });
            setElements(ctx, RECTYPE_COMPANY_CONFIG, "CompanyConfig", new Dictionary<string, object>
            {
                { "compGUID", Guid.NewGuid().ToString().ToUpperInvariant() }, { "fyBeginningFrom", ddMMyyyy(begFy) }, { "curFY", ddMMyyyy(curFy) },
                { "applicableGSTIndia", gst && country == COUNTRY.INDIA }
            });
            setConfigValue(ctx, RECTYPE_COMP_FLAGS, FLAG_BUSYMAGIC, "1");
        }

        /// <summary>
        /// Stores the company details as its form gives them: the details record (whose COMPNAME and GSTNO
        /// the company list reads), the settings (CompSettings) and the configuration (CompanyConfig).
        /// </summary>
        private static void storeDetails(IMasterDbContext ctx, CompanyDTO d)
        {
            CompanyDTO old = readCompanyDetails(ctx);
            d.COMPNAME = d.CompanyName;
            d.GSTNO = d.GSTNo;
            d.COMPADDRESS = d.Address;
            d.COMPPHONE = d.TelNo;
            d.COMPEMAIL = d.Email;
            d.PANNO = d.ITPAN;
            d.CINNO = d.CIN;
            d.INSERTDATE = old != null ? old.INSERTDATE : DateTime.Now;
            setConfigValue(ctx, RECTYPE_COMP_INFO, 0, JsonConvert.SerializeObject(d));
            string[] lines = CommonFnc.splitAddress(d.Address, 40, 4);
            setElements(ctx, RECTYPE_COMP_SETTINGS, "CompSettings", new Dictionary<string, object>
            {
                { "CompanyName", d.CompanyName }, { "CompanyPrintName", d.PrintName }, { "CompanyShortName", d.ShortName },
                { "Address1", lines[0] }, { "Address2", lines[1] }, { "Address3", lines[2] }, { "Address4", lines[3] },
                { "City", d.City }, { "CompPincode", d.PinCode }, { "Country", CommonFnc.countryName2Code(d.Country) },
                { "State", ShortMasterStore.FindByName(ctx, MasterConstants.STATE_MAST, d.State)?.Code ?? 0 },
                { "GSTNo", d.GSTNo }, { "ITPAN", d.ITPAN }, { "EMail", d.Email }, { "TelNo", d.TelNo }, { "CINNo", d.CIN },
                { "BooksStart", d.BooksStart }, { "DateType", d.DateType }, { "MSMEType", CommonFnc.getMSMETypeStr2Int(d.MSMEType) },
                { "UdyamNo", d.UdyamNo }
            });
            setElements(ctx, RECTYPE_COMPANY_CONFIG, "CompanyConfig", new Dictionary<string, object>
            {
                { "companyName", d.CompanyName }, { "companyPrintName", d.PrintName }, { "companyShortName", d.ShortName },
                { "companyAddress", lines.Select((l, i) => new XElement("companyAddress" + (i + 1), l)).ToArray() },
                { "country", d.Country }, { "state", d.State }, { "city", d.City }, { "compPincode", d.PinCode },
                { "companyITPAN", d.ITPAN }, { "companyTelNo", d.TelNo }, { "companyEMail", d.Email },
                { "booksCommencingFrom", ddMMyyyy(d.BooksStart) }, { "dateType", d.DateType }
            });
        }

        /// <summary>
        /// Sets elements of a stored XML record (settings or configuration) in the form their loaders read:
        /// booleans true/false, dates yyyy-MM-dd, numbers invariant; an element array becomes the children.
        /// </summary>
        private static void setElements(IMasterDbContext ctx, short recType, string rootName, Dictionary<string, object> values)
        {
            string xml = getConfigValue(ctx, recType, 0);
            XElement root = string.IsNullOrWhiteSpace(xml) ? new XElement(rootName) : XElement.Parse(xml);
            foreach (var kv in values)
            {
                XElement e = root.Element(kv.Key);
                if (e == null) root.Add(e = new XElement(kv.Key));
                switch (kv.Value)
                {
                    case XElement[] children: e.ReplaceNodes(children); break;
                    case bool b: e.Value = b ? "true" : "false"; break;
                    case DateTime d: e.Value = d == DateTime.MinValue ? "" : d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture); break;
                    case IFormattable n: e.Value = n.ToString(null, CultureInfo.InvariantCulture); break;
                    default: e.Value = kv.Value?.ToString() ?? ""; break;
                }
            }
            setConfigValue(ctx, recType, 0, root.ToString(SaveOptions.DisableFormatting));
        }

        /// <summary>
        /// The elements of the settings and configuration that belong to the company itself (name, address,
        /// tax numbers, years, GUID): a configuration copied from another company keeps the company's own.
        /// </summary>
        private static readonly HashSet<string> ownElements = new HashSet<string>
        {
            "CompanyName", "CompanyPrintName", "CompanyShortName", "Address1", "Address2", "Address3", "Address4", "City",
            "CompPincode", "Country", "State", "GSTNo", "ITPAN", "EMail", "TelNo", "CINNo", "BooksStart", "DateType", "MSMEType",
            "UdyamNo", "BegFY", "CurFY", "TypeOfDealer", "companyName", "companyPrintName", "companyShortName", "companyAddress",
            "country", "state", "city", "compPincode", "companyITPAN", "companyTelNo", "companyEMail", "booksCommencingFrom",
            "dateType", "compGUID", "fyBeginningFrom", "curFY"
        };

        private static string keepOwnElements(string copied, string own)
        {
            if (string.IsNullOrWhiteSpace(own) || string.IsNullOrWhiteSpace(copied)) return string.IsNullOrWhiteSpace(copied) ? own : copied;
            XElement result = XElement.Parse(copied), mine = XElement.Parse(own);
            result.Elements().Where(e => ownElements.Contains(e.Name.LocalName)).Remove();
            result.Add(mine.Elements().Where(e => ownElements.Contains(e.Name.LocalName)));
            return result.ToString(SaveOptions.DisableFormatting);
        }

        #region Predefined masters

        /// <summary>
        /// The masters a new company starts with. Codes the program names: account groups 104 Fixed Assets,
        /// 109 Expenses (Direct/Mfg.), 111 Cash-in-Hand, 112 Bank Accounts, 116 Sundry Debtors, 117 Sundry
        /// Creditors, 128 Bank O/D Account (MasterHelper, CustomerMast, MainWindowViewModel's Customer/Supplier,
        /// the dashboard), accounts 4 and 5 (the sale and purchase accounts the sale type screen falls back to),
        /// material centre 201 Main Store, unit 455 N.A. The groups the program finds by name (Capital Account,
        /// Loans (Liability), Duties & Taxes, Expenses (Indirect/Admn.), Fixed Deposits), their parents, the Cash
        /// account, the item group General and the units Pcs. and Nos. take free codes below 1000 (the
        /// screens' mark of a predefined master).
        /// </summary>
        private static readonly (int Code, short Type, string Name, int Parent)[] predefinedMasters =
        {
            (101, MasterConstants.AGRP_MAST, "Capital Account", 0),
            (102, MasterConstants.AGRP_MAST, "Current Assets", 0),
            (103, MasterConstants.AGRP_MAST, "Current Liabilities", 0),
            (104, MasterConstants.AGRP_MAST, "Fixed Assets", 0),
            (105, MasterConstants.AGRP_MAST, "Loans (Liability)", 0),
            (106, MasterConstants.AGRP_MAST, "Duties & Taxes", 103),
            (107, MasterConstants.AGRP_MAST, "Fixed Deposits", 102),
            (108, MasterConstants.AGRP_MAST, "Expenses (Indirect/Admn.)", 0),
            (109, MasterConstants.AGRP_MAST, "Expenses (Direct/Mfg.)", 0),
            (110, MasterConstants.AGRP_MAST, "Sale", 0),
            (111, MasterConstants.AGRP_MAST, "Cash-in-Hand", 102),
            (112, MasterConstants.AGRP_MAST, "Bank Accounts", 102),
            (113, MasterConstants.AGRP_MAST, "Purchase", 0),
            (116, MasterConstants.AGRP_MAST, "Sundry Debtors", 102),
            (117, MasterConstants.AGRP_MAST, "Sundry Creditors", 103),
            (128, MasterConstants.AGRP_MAST, "Bank O/D Account", 105),
            (MasterConstants.ACC_CASH, MasterConstants.ACC_MAST, "Cash", 111),
            (MasterConstants.ACC_SALE, MasterConstants.ACC_MAST, "Sales", 110),
            (MasterConstants.ACC_PURC, MasterConstants.ACC_MAST, "Purchase", 113),
            (151, MasterConstants.IGRP_MAST, "General", 0),
            (MasterConstants.MC_MAIN_STORE, MasterConstants.MC_MAST, "Main Store", 0),
            (451, MasterConstants.UNIT_MAST, "Pcs.", 0),
            (452, MasterConstants.UNIT_MAST, "Nos.", 0),
            (455, MasterConstants.UNIT_MAST, "N.A.", 0),
        };

        /// <summary>First code of the state masters (the company's country's states, alias = GST state code).</summary>
        private const int FIRST_STATE_CODE = 301;

        private static void createPredefinedMasters(IMasterDbContext ctx, int countryCode)
        {
            var masters = predefinedMasters.Select(m => new Master1Entity
            {
                Code = m.Code, MasterType = m.Type, Name = m.Name, PrintName = m.Name,
                ParentGroupCode = m.Parent == 0 ? (int?)null : m.Parent, CreatedOn = DateTime.Now
            }).ToList();
            List<string> states = CommonFnc.getStatesList(countryCode).ToList();
            for (int i = 0; i < states.Count; i++)
                masters.Add(new Master1Entity
                {
                    Code = FIRST_STATE_CODE + i, MasterType = MasterConstants.STATE_MAST, Name = states[i], PrintName = states[i],
                    Alias = countryCode != COUNTRY.INDIA ? null : states[i] == "Other Territory" ? "97" : (i + 1).ToString("00"), CreatedOn = DateTime.Now
                });
            var taken = new HashSet<int>(ctx.Master1Set.Select(m => m.Code).ToList());
            ctx.Master1Set.AddRange(masters.Where(m => !taken.Contains(m.Code)));
            ctx.SaveChanges();
            Help1Store.Regen(ctx, 0);
        }

        /// <summary>
        /// The default GST sale and purchase types, as the GST masters dialog asks for them with its two tax
        /// rates (passed as dPermissibleInwardQuality and dPermissibleOutwardQuality): the CGST, SGST and IGST
        /// accounts under Duties & Taxes and, per rate, a local type (CGST and SGST at half the rate each) and
        /// a central one (IGST at the rate), on the Sales / Purchase accounts. Masters already there are kept;
        /// the branch and multi flags change nothing here.
        /// </summary>
        public bool createStPtTypes(int intDefDispUnit, double dPermissibleInwardQuality, double dPermissibleOutwardQuality, bool blnIsMultiManufacturerFlag = false, bool mbcFlag = false)
        {
            string err = "";
            int taxGroup = ShortMasterStore.FindByName(db, MasterConstants.AGRP_MAST, "Duties & Taxes")?.Code ?? 0;
            foreach (string tax in new[] { "CGST", "SGST", "IGST" })
                if (ShortMasterStore.FindByName(db, MasterConstants.ACC_MAST, tax) == null
                    && ShortMasterStore.Create(db, MasterConstants.ACC_MAST, tax, ref err, m => m.ParentGroupCode = taxGroup == 0 ? (int?)null : taxGroup) == null)
                    return false;
            var stpt = new STPTMastRepository(db);
            foreach (double rate in new[] { dPermissibleInwardQuality, dPermissibleOutwardQuality }.Where(r => r > 0).Distinct())
                foreach (short type in new[] { MasterConstants.ST_MAST, MasterConstants.PT_MAST })
                    foreach (bool local in new[] { true, false })
                    {
                        string name = "GST " + (local ? "Local " : "Central ") + rate.ToString(CultureInfo.InvariantCulture) + "%";
                        if (ShortMasterStore.FindByName(db, type, name) != null) continue;
                        var dto = new STPTMastDTO
                        {
                            Name = name, MasterType = type, Type = local ? 0 : 1, Taxable = true, RegDealer = true, PercentOfAmount = 100,
                            TaxAccName = local ? "CGST" : "IGST", TaxPercent = local ? rate / 2 : rate,
                            TaxAccName1 = local ? "SGST" : null, TaxPercent1 = local ? rate / 2 : 0,
                            SaleAccount = type == MasterConstants.ST_MAST ? "Sales" : null,
                            PurchaseAccount = type == MasterConstants.PT_MAST ? "Purchase" : null
                        };
                        if (!stpt.saveStPtMasterDTO(dto, null, ref err)) return false;
                    }
            return true;
        }

        /// <summary>
        /// The TDS sections a company commonly deducts under (Income-tax Act rates from FY 2025-26): name,
        /// section, rate with PAN for individuals/HUF and for others, rate without PAN, threshold.
        /// </summary>
        private static readonly (string Name, string Section, double Individual, double Others, double NoPan, double Threshold)[] tdsCategories =
        {
            ("Interest other than on Securities", "194A", 10, 10, 20, 10000),
            ("Payment to Contractors", "194C", 1, 2, 20, 30000),
            ("Commission or Brokerage", "194H", 2, 2, 20, 20000),
            ("Rent of Land and Building", "194I", 10, 10, 20, 600000),
            ("Rent of Plant and Machinery", "194I", 2, 2, 20, 600000),
            ("Fees for Professional Services", "194J", 10, 10, 20, 50000),
            ("Fees for Technical Services", "194J", 2, 2, 20, 50000),
            ("Purchase of Goods", "194Q", 0.1, 0.1, 5, 5000000),
        };

        /// <summary>
        /// Creates the default TDS categories (TDS_MAST) with their rates per deductee category (Company,
        /// Individual/HUF, Firm, Others) from the open year's beginning; categories already there are kept.
        /// </summary>
        public bool createTDSCategories()
        {
            var tds = new TDSMastRepository(db);
            DateTime wef = fyBeginning(ContextFactory.fy, getCompanyConfig());
            var deductees = new Controller.Services.TDSService();
            string err = "";
            foreach (var c in tdsCategories)
            {
                if (tds.getTDSMastByName(MasterConstants.TDS_MAST, c.Name) != null) continue;
                var dto = new TDSCatMastDTO
                {
                    MasterType = MasterConstants.TDS_MAST, TDSCatName = c.Name, TDSSecCode = c.Section, wefDate = wef,
                    TDSCategoryDetails = new[] { "Company", "Individual/HUF", "Firm", "Others" }.Select((cat, i) => new TDSCatMastDTO.TDSCategoryDet
                    {
                        SrNo = i + 1, PayeeCatCode = deductees.tdsDeducteeCatName2No(cat), ThresholdLimit = c.Threshold,
                        TDSNormalRate = cat == "Individual/HUF" ? c.Individual : c.Others, TDSNormalRateWithoutPAN = c.NoPan, wefDate = wef
                    }).ToList()
                };
                if (!tds.saveTDSCatMast(dto, null, wef, ref err)) return false;
            }
            return true;
        }

        #endregion
    }
}
