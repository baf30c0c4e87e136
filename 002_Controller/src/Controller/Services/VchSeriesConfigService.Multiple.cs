using System;
using System.Collections.Generic;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;

namespace Controller.Services
{
    public partial class VchSeriesConfigService
    {
        /// <summary>
        /// Creates the series dto.SeriesGroupName for every voucher type in dto.VchTypes (FrmMultipleVchSeries, and a
        /// new branch's series in frmVchSeries). With SeparateNumericSeries two series are made per type, the retail
        /// one (RetailPrefix + name + RetailSuffix) and the tax one (TaxPrefix + name + TaxSuffix). A series that
        /// already exists for a type is put to confirm: (false, _) cancels the whole run (false, err empty),
        /// (true, false) skips it, (true, true) keeps it and takes it into the run. With CopyFromSeries each series
        /// gets the configuration of that series of the same type; with CreateVchSeriesGroup a new series group of
        /// the name holds all of them. True with the count in successMsg; false with err on the first failure.
        /// </summary>
        public bool SaveSeriesForMultipleVouchers(VchSeriesMultipleCreationDTO dto, Func<string, string, (bool ok, bool shouldOverwrite)> confirm,
            ref string err, ref string successMsg)
        {
            string baseName = (dto?.SeriesGroupName ?? "").Trim();
            if (baseName.Length == 0)
            {
                err = "Series name can not be blank.";
                return false;
            }
            var names = new List<string>();
            if (dto.SeparateNumericSeries)
            {
                names.Add(((dto.RetailPrefix ?? "").Trim() + baseName + (dto.RetailSuffix ?? "").Trim()).Trim());
                names.Add(((dto.TaxPrefix ?? "").Trim() + baseName + (dto.TaxSuffix ?? "").Trim()).Trim());
            }
            else names.Add(baseName);

            var masterRepo = ServiceRegistry.Resolve<IMasterServiceRepository>();
            var seriesCodes = new List<object>();
            int created = 0;
            foreach (object typeObj in dto.VchTypes ?? new List<object>())
            {
                int vchType = Convert.ToInt32(typeObj);
                foreach (string name in names)
                {
                    int code = findSeriesCode(masterRepo, vchType, name);
                    if (code > 0)
                    {
                        var (ok, overwrite) = confirm != null
                            ? confirm("Series '" + name + "' already exists for " + CommonFnc.vchType2FullName(vchType) + ". Do you want to overwrite it ?", "Series Exists")
                            : (true, false);
                        if (!ok)
                        {
                            err = "";
                            return false;
                        }
                        if (!overwrite) continue;
                    }
                    else
                    {
                        var series = new VchSeriesIDDTO { SeriesName = name, VchType = vchType };
                        string msg = "";
                        if (!saveVchSeries(series, 1, null, MasterConstants.SERIES_MAST, ref msg))
                        {
                            err = msg;
                            return false;
                        }
                        code = series.VchSeriesID;
                        created++;
                    }
                    if (!string.IsNullOrWhiteSpace(dto.CopyFromSeries))
                    {
                        int source = findSeriesCode(masterRepo, vchType, dto.CopyFromSeries.Trim());
                        VchConfigDTO cfg = source > 0 ? vchSeriesConfigRepository.loadConfig(source) : null;
                        if (cfg != null)
                        {
                            cfg.VsCode = code;
                            string cfgErr = "";
                            if (!vchSeriesConfigRepository.saveConfig(cfg, ref cfgErr))
                            {
                                err = cfgErr;
                                return false;
                            }
                        }
                    }
                    seriesCodes.Add(code);
                }
            }

            if (dto.CreateVchSeriesGroup && seriesCodes.Count > 0)
            {
                var grp = new VchSeriesIDDTO { SeriesName = baseName };
                string msg = "";
                if (!saveVchSeries(grp, 1, null, MasterConstants.VCH_SERIES_GRP_MAST, ref msg))
                {
                    err = msg;
                    return false;
                }
                vchSeriesConfigRepository.saveVchSeriesGrpConfig(new VchSeriesGrpConfigDTO { TmpVchSerGrpCode = grp.VchSeriesID, VchSeriesCodeCol = seriesCodes });
            }
            successMsg = created + " Voucher Series created successfully.";
            return true;
        }

        // Code of the series of vchType named name (case ignored), among all series of the type; 0 when there is none.
        private static int findSeriesCode(IMasterServiceRepository repo, int vchType, string name)
        {
            foreach (VchSeriesIDDTO s in repo.loadAllVchSeries(vchType) ?? new List<VchSeriesIDDTO>())
                if (string.Equals((s.SeriesName ?? "").Trim(), name, StringComparison.OrdinalIgnoreCase))
                    return s.VchSeriesID;
            return 0;
        }
    }
}
