using System;
using System.Collections.Generic;
using System.Linq;
using Controller.DTOs;
using Newtonsoft.Json;

namespace Infrastructure.Repositories.EF
{
    /// <summary>
    /// The optional fields of vouchers as the screen that updates them on many vouchers at once reads and
    /// saves them (one voucher, or a period's): their values are the OFValues of the voucher's other info
    /// (Config RECTYPE_VCH_OTHER_INFO, as the voucher screens save it), one per field the voucher's series
    /// configures. And the from place of a material centre, for the transport details.
    /// </summary>
    public partial class GSTRepository
    {
        /// <summary>The voucher's other info with the values of its optional fields (a blank DTO when none is saved).</summary>
        public VchOtherInfoDTO loadVchOtherInfoWithOF(long vchCode) => loadVchOtherInfo(vchCode);

        /// <summary>Sets the values of the voucher's optional fields, its other details kept; false when there is no such voucher.</summary>
        public bool saveVchOptionalFields(long vchCode, VchOtherInfoDTO otherInfo)
        {
            if (otherInfo == null || header(vchCode) == null) return false;
            saveOtherInfo(vchCode, d => { d.OFValues = new List<string>(otherInfo.OFValues ?? new List<string>()); d.OFCount = otherInfo.OFCount; });
            new InvoiceRepository(oDbcontext).rememberOFValues(header(vchCode).VchSeriesCode ?? 0, otherInfo.OFValues);
            oDbcontext.SaveChanges();
            return true;
        }

        /// <summary>
        /// The vouchers of the type dated fromDate..toDate (of the series when given) of every party (status
        /// 0), of the account partyCode (1) or of the parties under the group partyCode (2), each with its
        /// series' configuration (tmpVchConfig) and its other info with the optional field values.
        /// </summary>
        public List<InvoiceDTO> loadVouchersForDateWiseOF(DateTime fromDate, DateTime toDate, int vchType, long seriesCode, int status, long partyCode)
        {
            var configs = new Dictionary<int, VchConfigDTO>();
            var series = new VchSeriesConfigRepository(oDbcontext);
            var rows = new InvoiceRepository(oDbcontext).loadVouchersForDateWiseBilling(fromDate, toDate, vchType, seriesCode, status, partyCode);
            foreach (var row in rows)
            {
                if (!configs.TryGetValue(row.tmpVchSeriesCode, out var config)) configs[row.tmpVchSeriesCode] = config = series.loadConfig(row.tmpVchSeriesCode);
                row.tmpVchConfig = config;
                row.VchOtherInfoDetails = loadVchOtherInfo(row.tmpVchCode);
            }
            return rows;
        }

        /// <summary>
        /// The material centre's from place (the station of its address, MCMastRepository.RECTYPE_MC_ADDRESS)
        /// and PIN; blank when it has no address.
        /// </summary>
        public (string Place, string Pin) getFromPlacePINFromMCMast(long mcCode)
        {
            string json = config(MCMastRepository.RECTYPE_MC_ADDRESS, (int)mcCode)?.Value;
            var address = string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<AddressDTO>(json);
            return ((address?.Station ?? "").Trim(), (address?.PINCode ?? "").Trim());
        }
    }
}
