using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Xml;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Domain.Entities;

namespace Controller.Services
{
    /// <summary>
    /// Exports masters to an XML data file (Export Masters screen): the screen's saved choices are kept through
    /// IMastListingRepository (loadMastExportConfig / saveMastExportConfig); the masters of each chosen type (under
    /// the chosen group, when one is given) are read through IMastListingRepository.getExportMasterCodes and
    /// getMastersByCodes and written one &lt;Master&gt; element each, then their count per type (MastersSummary).
    /// </summary>
    public class DataExchangeXMLService
    {
        /// <summary>The masters of one chosen master type, in code order.</summary>
        public class MasterBatch
        {
            public int MasterType { get; set; }
            public long GroupCode { get; set; }
            public List<Master1Entity> Masters { get; set; } = new List<Master1Entity>();
        }

        private readonly List<string> _errors = new List<string>();

        /// <summary>Masters that could not be exported and were skipped, one message each.</summary>
        public IReadOnlyList<string> Errors => _errors;

        /// <summary>Asked when a master cannot be exported (message); answers 1 skip, 2 skip all, 3 abort the export.</summary>
        public Func<string, int> ExportErrorPrompt { get; set; }

        /// <summary>Raised after each master written: (written so far, total, status text).</summary>
        public event Action<int, int, string> ExportProgress;

        private static IMastListingRepository ListingRepo => ServiceRegistry.Resolve<IMastListingRepository>();

        public XMLExportImportConfigDTO LoadExportConfig() => ListingRepo.loadMastExportConfig();

        public void SaveExportConfig(XMLExportImportConfigDTO config) => ListingRepo.saveMastExportConfig(config);

        /// <summary>
        /// Reads the masters to export: per chosen type, all masters of that type (under GrpCode and its sub-groups
        /// when GrpCode is not 0); with EntryDateSelected only those created (IncludeMastersCreated) or modified
        /// (IncludeMastersModified) between StartDate and EndDate. progress gets (types done, types).
        /// </summary>
        public List<MasterBatch> BuildWorkList(XmlMastersExportInfoDTO info, Action<int, int> progress)
        {
            var batches = new List<MasterBatch>();
            List<XmlMastDetDTO> types = info.MasterDetCol;
            for (int i = 0; i < types.Count; i++)
            {
                XmlMastDetDTO det = types[i];
                List<int> codes = ListingRepo.getExportMasterCodes(det.MasterType, det.GrpCode > 0 ? (int?)det.GrpCode : null,
                    info.EntryDateSelected ? info.StartDate : (DateTime?)null, info.EntryDateSelected ? info.EndDate : (DateTime?)null)
                    ?? new List<int>();
                List<Master1Entity> masters = codes.Count == 0 ? new List<Master1Entity>()
                    : (ListingRepo.getMastersByCodes(det.MasterType, codes) ?? new List<Master1Entity>());
                if (info.EntryDateSelected)
                    masters = masters.Where(m => inEntryRange(info, m)).ToList();
                batches.Add(new MasterBatch { MasterType = det.MasterType, GroupCode = det.GrpCode, Masters = masters.OrderBy(m => m.Code).ToList() });
                progress?.Invoke(i + 1, types.Count);
            }
            return batches;
        }

        private static bool inEntryRange(XmlMastersExportInfoDTO info, Master1Entity m)
        {
            bool within(DateTime? d) => d.HasValue && d.Value.Date >= info.StartDate.Date && d.Value.Date <= info.EndDate.Date;
            return (info.IncludeMastersCreated && within(m.CreatedOn)) || (info.IncludeMastersModified && within(m.ModifiedOn));
        }

        /// <summary>
        /// Writes the batches to info.FileName. A master that fails is offered to ExportErrorPrompt (skip, skip all,
        /// abort); skipped ones are listed in Errors. With ExportMastersClosingBal the accounts carry their closing
        /// balance on ExportDate. False (with the reason in log) when aborted, cancelled or the file cannot be written.
        /// </summary>
        public bool ExportMastersData2XML(XmlMastersExportInfoDTO info, List<MasterBatch> batches, CancellationToken token, ref string log)
        {
            _errors.Clear();
            int total = batches.Sum(b => b.Masters.Count), done = 0;
            var written = new SortedDictionary<int, int>();
            bool skipAll = false;
            string tmp = info.FileName + ".tmp";
            try
            {
                using (XmlWriter w = XmlWriter.Create(tmp, new XmlWriterSettings { Indent = true }))
                {
                    w.WriteStartDocument();
                    w.WriteStartElement("Masters");
                    // Revenue account balances left out: the year's nett profit (+) / loss (-) as the P&L report gave it.
                    if (info.ExportMastersClosingBal && !info.ExportRevenueAccounts)
                        w.WriteAttributeString("NettProfitLoss", info.NettProfitLoss.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    foreach (MasterBatch batch in batches)
                    {
                        foreach (Master1Entity m in batch.Masters)
                        {
                            if (token.IsCancellationRequested) { log = "Data Export stopped by user."; return false; }
                            try
                            {
                                writeMaster(w, m, info);
                                written[m.MasterType] = (written.TryGetValue(m.MasterType, out int n) ? n : 0) + 1;
                            }
                            catch (Exception ex)
                            {
                                string msg = (m.Name ?? m.Code.ToString()) + " : " + ex.Message;
                                int choice = skipAll || ExportErrorPrompt == null ? 2 : ExportErrorPrompt(msg);
                                if (choice == 3) { log = "Data Export aborted at " + msg; return false; }
                                if (choice == 2) skipAll = true;
                                _errors.Add(msg);
                            }
                            done++;
                            ExportProgress?.Invoke(done, total, "Exporting " + (m.Name ?? ""));
                        }
                    }
                    // The summary the Import Data screen counts the file by: masters written per master type.
                    w.WriteStartElement("MastersSummary");
                    foreach (var kv in written)
                    {
                        w.WriteStartElement("MastersDet");
                        w.WriteElementString("MasterType", kv.Key.ToString());
                        w.WriteElementString("NoOfMasters", kv.Value.ToString());
                        w.WriteEndElement();
                    }
                    w.WriteEndElement();
                    w.WriteEndElement();
                    w.WriteEndDocument();
                }
                if (File.Exists(info.FileName)) File.Delete(info.FileName);
                File.Move(tmp, info.FileName);
                return true;
            }
            catch (IOException ex) { log = ex.Message; return false; }
            catch (UnauthorizedAccessException ex) { log = ex.Message; return false; }
            finally
            {
                if (File.Exists(tmp)) File.Delete(tmp);
            }
        }

        private static void writeMaster(XmlWriter w, Master1Entity m, XmlMastersExportInfoDTO info)
        {
            w.WriteStartElement("Master");
            w.WriteAttributeString("MasterType", m.MasterType.ToString());
            w.WriteAttributeString("Code", m.Code.ToString());
            foreach (var p in typeof(Master1Entity).GetProperties())
            {
                if (p.Name == nameof(Master1Entity.Code) || p.Name == nameof(Master1Entity.MasterType) || !p.CanRead) continue;
                Type t = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
                if (!(t.IsPrimitive || t == typeof(string) || t == typeof(DateTime) || t == typeof(decimal))) continue;
                object v = p.GetValue(m);
                if (v == null) continue;
                w.WriteElementString(p.Name, v is DateTime d ? d.ToString("yyyy-MM-dd HH:mm:ss")
                    : Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture));
            }
            if (m.ParentGroupCode.HasValue && m.ParentGroupCode.Value > 0)
                w.WriteElementString("ParentGroupName", MasterHelper.masterCode2NameIfExist(m.ParentGroupCode.Value) ?? "");
            if (info.ExportMastersClosingBal && m.MasterType == Constants.MasterConstants.ACC_MAST)
            {
                double dcType = 0;
                double bal = MasterHelper.getAccClosingBals(m.Code, info.ExportDate, ref dcType, 0, false);
                if (info.ClosingStockByAcc != null && info.ClosingStockByAcc.TryGetValue(m.Code, out double stock)) bal += stock;
                w.WriteElementString("ClosingBal", bal.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            w.WriteEndElement();
        }

        /// <summary>Packs the written file into a .ZIP of the same name beside it and removes the original.</summary>
        public static void CompressToZip(string fileName)
        {
            string zip = Path.ChangeExtension(fileName, ".ZIP");
            if (File.Exists(zip)) File.Delete(zip);
            using (ZipArchive a = ZipFile.Open(zip, ZipArchiveMode.Create))
                a.CreateEntryFromFile(fileName, Path.GetFileName(fileName));
            File.Delete(fileName);
        }
    }
}
