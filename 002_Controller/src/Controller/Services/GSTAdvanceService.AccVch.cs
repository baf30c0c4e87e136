using System;
using System.Collections.Generic;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;

namespace Controller.Services
{
    public partial class GSTAdvanceService
    {
        /// <summary>GST (and Indian GST's start, 1 July 2017) of a voucher's date.</summary>
        private static readonly DateTime GSTStartDate = new DateTime(2017, 7, 1);

        /// <summary>The service over the registered GST advance repository.</summary>
        public GSTAdvanceService() : this(ServiceRegistry.Resolve<IGSTAdvanceRepository>())
        {
        }

        /// <summary>An empty GST summary for a voucher: no party, local region, no detail rows.</summary>
        public VchGstSumDTO initVchGSTSum() => new VchGstSumDTO { LocType = (short)LocType.Local, ItemGstDet = new List<ItemGstDetDTO>() };

        /// <summary>
        /// Region of a party outside the GST states (a VAT company): local when the party's country
        /// (country master code) is the company's own country or not given, else central.
        /// </summary>
        public int getStateLocTypeForOutsideIndia(long countryCode)
        {
            if (countryCode == 0) return (int)LocType.Local;
            long companyCountry = MasterHelper.masterName2CodeIfExist(CommonFnc.countryCode2Name(CompSettings.Country), MasterConstants.COUNTRY_MAST);
            return companyCountry == 0 || countryCode == companyCountry ? (int)LocType.Local : (int)LocType.Central;
        }

        /// <summary>
        /// True when a voucher of this date comes under GST: the company keeps Indian GST and the
        /// date is on or after GST's start.
        /// </summary>
        public bool ifVoucherBelongToGST(DateTime vchDate, int inputMode)
            => CompSettings.ApplicableGSTIndia && vchDate.Date >= GSTStartDate;
    }
}
