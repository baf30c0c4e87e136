using System.Data.SqlClient;
using Controller.Interfaces;
using Domain.Entities;
using Infrastructure.DBContext;
using Infrastructure.Repositories.EF.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using Controller.DTOs;
using Controller.Registry;
using Infrastructure.Database.DatabaseContext;
using Newtonsoft.Json;

namespace Infrastructure.Repositories.EF;

public class TransporterRepository : ITransporterRepository
{
    #region Private Fields

    /// <summary>
    /// This field is readonly and can be set only during construction.
    /// </summary>
    private readonly IInvoiceRepository _vchRepository;

    #endregion Private Fields

    private readonly IMasterDbContext oDbcontext;

    /// <summary>
    /// The transporters are the Help2 transporter rows the short-master screen keeps
    /// (ShortMasterRepository.HELP2_TRANSPORTER: Name = S10, TransporterId = S11 GSTIN, and the rest
    /// of the screen's line, S1..S6 address/place/PIN/mobile/e-mail and L1 state, in Line). Ports are
    /// Config rows (RecType RECTYPE_PORTS, Code = serial no., Value = the JSON of the line: S1 code,
    /// S2..S5 address/place/PIN, L1 state).
    /// </summary>
    public const short RECTYPE_PORTS = 135;

    /// <summary>
    /// The voucher lists come through the invoice repository when it is registered.
    /// </summary>
    public TransporterRepository(IMasterDbContext dbContext, IInvoiceRepository vchRepository = null)
    {
        oDbcontext = dbContext;
        _vchRepository = vchRepository;
    }

    public List<GeneralDTO> LoadTransporters()
        => transporterRows().Select(r => lineOf(r.Row, r.Record)).ToList();

    private List<(Help2Entity Row, ShortMasterRepository.TransporterRecord Record)> transporterRows()
        => oDbcontext.Help2Set.Where(h => h.RecordType == ShortMasterRepository.HELP2_TRANSPORTER && h.MasterType == 0).OrderBy(h => h.Code).ToList()
            .Select(h => (h, string.IsNullOrEmpty(h.Value) ? null : JsonConvert.DeserializeObject<ShortMasterRepository.TransporterRecord>(h.Value)))
            .Where(r => r.Item2 != null).ToList();

    private static GeneralDTO lineOf(Help2Entity row, ShortMasterRepository.TransporterRecord record)
    {
        var line = record.Line ?? new GeneralDTO();
        line.I1 = (short)row.Code;
        line.S10 = record.Name;
        line.S11 = record.TransporterId;
        return line;
    }
    public List<GeneralDTO> LoadPortDetails()
        => oDbcontext.ConfigSet.Where(c => c.RecType == RECTYPE_PORTS).OrderBy(c => c.Code).ToList()
            .Select(c => JsonConvert.DeserializeObject<GeneralDTO>(c.Value ?? "{}")).Where(d => d != null).ToList();

    /// <summary>
    /// Distinct transport names (S10) of the sale and purchase vouchers of the year.
    /// </summary>
    public List<GeneralDTO> LoadTransportersFromVouchers()
    {
        var vchRepo = _vchRepository ?? (ServiceRegistry.IsRegistered<IInvoiceRepository>() ? ServiceRegistry.Resolve<IInvoiceRepository>() : null);
        var names = new List<string>();
        if (vchRepo != null)
            foreach (int vchType in new[] { Controller.Constants.VoucherConstants.SALE, Controller.Constants.VoucherConstants.PURCHASE })
                foreach (var v in vchRepo.getVouchersForTransportDet(vchType, DateTime.MinValue, DateTime.MaxValue, pendingOnly: false) ?? new List<EWayBillVchDTO>())
                    if (!string.IsNullOrWhiteSpace(v.TransportName) && !names.Contains(v.TransportName.Trim(), StringComparer.OrdinalIgnoreCase))
                        names.Add(v.TransportName.Trim());
        return names.Select(n => new GeneralDTO { S10 = n }).ToList();
    }

    /// <summary>
    /// Distinct port codes (S1) of the vouchers' other information (GSTRepository's Config rows), by voucher code.
    /// </summary>
    public List<GeneralDTO> LoadPortsFromVouchers()
        => new GSTRepository(oDbcontext).otherInfos().OrderBy(x => x.Code).Select(x => x.Info.PortCode?.Trim())
            .Where(p => !string.IsNullOrEmpty(p)).Distinct().Select(p => new GeneralDTO { S1 = p }).ToList();

    /// <summary>
    /// The list becomes the given lines with a name: a transporter already kept keeps its row (and
    /// the details the short-master screen saved), new names get new rows, names no longer listed go.
    /// A name given twice is refused and nothing is saved.
    /// </summary>
    public bool SaveTransporters(List<GeneralDTO> transporters, ref string errorMessage)
    {
        var kept = named(transporters, t => t.S10, ref errorMessage);
        if (kept == null) return false;
        var rows = transporterRows();
        foreach (var r in rows.Where(r => !kept.Any(k => sameName(k.S10, r.Record.Name))))
            oDbcontext.Help2Set.Remove(r.Row);
        int next = (rows.Select(r => (int?)r.Row.Code).Max() ?? 0) + 1;
        foreach (var line in kept)
        {
            var old = rows.FirstOrDefault(r => sameName(r.Record.Name, line.S10));
            var record = old.Record ?? new ShortMasterRepository.TransporterRecord();
            record.Name = line.S10.Trim();
            record.TransporterId = line.S11 ?? "";
            record.Line = line;
            string json = JsonConvert.SerializeObject(record);
            var row = old.Row ?? new Help2Entity { RecordType = ShortMasterRepository.HELP2_TRANSPORTER, MasterType = 0, Code = next++ };
            if (old.Row == null) oDbcontext.Help2Set.Add(row);
            row.Value = json;
            ShortMasterRepository.listTransporter(row, record.Name);
        }
        oDbcontext.SaveChanges();
        return true;
    }

    private static bool sameName(string a, string b) => string.Equals((a ?? "").Trim(), (b ?? "").Trim(), StringComparison.OrdinalIgnoreCase);

    public bool SavePortDetails(List<GeneralDTO> portDetails, ref string errorMessage)
    {
        var kept = named(portDetails, p => p.S1, ref errorMessage);
        if (kept == null) return false;
        foreach (var old in oDbcontext.ConfigSet.Where(c => c.RecType == RECTYPE_PORTS).ToList())
            oDbcontext.ConfigSet.Remove(old);
        int code = 0;
        foreach (var line in kept)
        {
            code++;
            oDbcontext.ConfigSet.Add(new ConfigEntity { RecType = RECTYPE_PORTS, Code = code, Value = JsonConvert.SerializeObject(line) });
        }
        oDbcontext.SaveChanges();
        return true;
    }

    /// <summary>
    /// True when a saved transporter other than line masterCode has the name (case ignored).
    /// </summary>
    public bool IsDuplicateTransporter(string name, int masterCode)
        => LoadTransporters().Any(t => t.I1 != masterCode && sameName(t.S10, name));

    /// <summary>
    /// True when a saved port other than line masterCode has the code (compared as the screen does, exactly).
    /// </summary>
    public bool IsDuplicatePort(string name, int masterCode)
        => LoadPortDetails().Any(p => p.I1 != masterCode && string.Equals((p.S1 ?? "").Trim(), (name ?? "").Trim(), StringComparison.Ordinal));

    /// <summary>
    /// The lines with a name (blank lines dropped); null with a message when a name is given twice.
    /// </summary>
    private static List<GeneralDTO> named(List<GeneralDTO> lines, Func<GeneralDTO, string> nameOf, ref string errorMessage)
    {
        var kept = (lines ?? new List<GeneralDTO>()).Where(l => l != null && !string.IsNullOrWhiteSpace(nameOf(l))).ToList();
        var twice = kept.GroupBy(l => nameOf(l).Trim(), StringComparer.OrdinalIgnoreCase).FirstOrDefault(g => g.Count() > 1);
        if (twice != null)
        {
            errorMessage = "'" + twice.Key + "' is entered more than once.";
            return null;
        }
        return kept;
    }
}
