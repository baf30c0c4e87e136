/*
 * Reads invoice data through the shared context. The method here finds the price of an item's
 * latest sale at a given MRP. The private row classes hold single values and voucher, tax and
 * amount details with mostly nullable properties, and one class holds per-line tax working data.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Controller.Interfaces;
using Domain.Entities;
using ADODB;
using System.Data;
using Domain.Constants;
using Domain;
using Domain.Extensions;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Domain.ViewModels;
using Domain.Common;
using System.Web;
using Domain.Enums;
using System.Xml.Schema;
using System.Data.Entity.Validation;
using JetEntityFrameworkProvider;
using System.Data.Entity;
using System.Windows.Forms;
using Controller.Constants;
using Infrastructure.Database.DatabaseContext;
using EntityState = System.Data.Entity.EntityState;
using Infrastructure.Constants;
using System.Xml.XPath;
using System.Data.SqlClient;
using System.Data.Common;
using MasterEntity = Domain.Entities.Master1Entity;
using MasterSupportEntity = Domain.Entities.MasterSupportEntity;

namespace Infrastructure.Repositories.EF
{
    public partial class InvoiceRepository : IInvoiceRepository
    {
        private object oProgress = null;

        /// <summary>
        /// The context shared with the other repositories.
        /// </summary>
        private readonly Infrastructure.Database.DatabaseContext.IMasterDbContext oDbcontext;

        public InvoiceRepository(Infrastructure.Database.DatabaseContext.IMasterDbContext dbContext)
        {
            oDbcontext = dbContext;
        }

        /// <summary>
        /// The sale lines of an item are its ItemSerialNo rows of sale vouchers (Mrp, Price per main
        /// unit, MaterialCentreCode).
        /// </summary>
        public double getItemLastSalePrice(int itemCode, int mcCode, DateTime upToDate, double mrp)
        {
            // Only sale vouchers up to and including upToDate count, restricted to the material
            // centre when mcCode is above zero.
            short sale = (short)Controller.Constants.VoucherConstants.SALE;
            DateTime dayAfter = upToDate.Date.AddDays(1);
            // Filtered in the database, then brought into memory for the MRP match.
            var rows = oDbcontext.ItemSerialNoSet.Where(r => r.ItemCode == itemCode && r.VoucherType == sale && r.Date < dayAfter
                && (mcCode <= 0 || r.MaterialCentreCode == mcCode)).ToList();
            // MRPs match within 0.005, and a missing MRP counts as 0. Example: mrp 99.999 matches
            // a stored 100.00; among matches the latest date, then the higher voucher code, wins.
            var last = rows.Where(r => Math.Abs((r.Mrp ?? 0) - mrp) < 0.005)
                .OrderByDescending(r => r.Date).ThenByDescending(r => r.VoucherCode).FirstOrDefault();
            // 0 when there is no sale at that MRP.
            return last?.Price ?? 0;
        }

        /// <summary>
        /// Nullable properties, so a missing column value stays null instead of failing the read.
        /// </summary>
        private class VchHeaderRow
        {
            public int VchCode { get; set; }
            public DateTime? Date { get; set; }
            public int? MasterCode1 { get; set; }
            public short? VchType { get; set; }
            public string VchNo { get; set; }
            public int? MasterCode2 { get; set; }
        }

        private class StringValueRow
        {
            public string Value { get; set; }
        }

        private class VchTypeSeriesRow
        {
            public short? VchType { get; set; }
            public int? VchSeriesCode { get; set; }
        }

        /// <summary>
        /// Line amounts as plain fields, plus lists of rates, quantities, HSN codes and
        /// reverse-charge flags that stay null until assigned.
        /// </summary>
        private class ItemTaxDetails
        {
            public double LineAssessableAmt;
            public double LineIGSTAmt;
            public double LineCGSTAmt;
            public double LineSGSTAmt;
            public double LineCess;
            public List<double> DummyQtyList;
            public List<double> DummyRateList;
            public List<double> IGSTRate;
            public List<double> CGSTRate;
            public List<double> SGSTRate;
            public List<double> Cess;
            public List<long> HSN;
            public List<double> VATRate;
            public List<double> GSTRateOnPurchase;
            public List<double> ACessOnPurchaseRate;
            public List<double> UnRegPurchaseGSTRate;
            public List<bool> IsTaxableReverseChargeWise;
        }

        private class VchNoDateRow
        {
            public string VchNo { get; set; }
            public DateTime? Date { get; set; }
            public short? VchType { get; set; }
        }

        /// <summary>
        /// Holds one nullable value per row, as do StringValueRow and IntValueRow.
        /// </summary>
        private class DoubleValueRow
        {
            public double? Value { get; set; }
        }

        private class TaxFlagsRow
        {
            public bool? B1 { get; set; }
            public bool? B2 { get; set; }
            public double? D1 { get; set; }
        }

        private class VchNoRow
        {
            public string VchNo { get; set; }
        }

        private class GstNoRow
        {
            public string GSTNo { get; set; }
        }

        private class IntValueRow
        {
            public int? Value { get; set; }
        }

        private class VchRefRow
        {
            public DateTime? Date { get; set; }
            public int? VchCode { get; set; }
            public string VchNo { get; set; }
            public int? MasterCode1 { get; set; }
        }

        private class CountRow
        {
            public int Count { get; set; }
        }

        /// <summary>
        /// Both codes are non-nullable, so every row read needs a value in each.
        /// </summary>
        private class CodePairRow
        {
            public int MasterCode1 { get; set; }
            public int MasterCode2 { get; set; }
        }

        /// <summary>
        /// Voucher GST totals together with the e-invoice portal flags.
        /// </summary>
        private class VchTaxSummary
        {
            public short GSTPurchaseType { get; set; }
            public int CM { get; set; }
            public int PartyState { get; set; }
            public double TotalVchDocAmt { get; set; }
            public double TotalAssessableVal { get; set; }
            public double TotalIGST { get; set; }
            public double TotalCGST { get; set; }
            public double TotalSGST { get; set; }
            public double TotalCess { get; set; }
            public double TotalOtherAmt { get; set; }
            public bool IsTaxableReverseCharged { get; set; }
            public bool OnlyGSTPortalEInv { get; set; }
            public bool OnlyIRPPortalEInv { get; set; }
            public bool IRPPortalTransVch { get; set; }
            public bool IRPPortalDocType { get; set; }
        }

        private class GstAmtRow
        {
            public double IGSTAmt { get; set; }
            public double CGSTAmt { get; set; }
            public double SGSTAmt { get; set; }
        }

        /// <summary>
        /// Every amount is nullable, so a missing total reads as null, not 0.
        /// </summary>
        private class VchAmountsRow
        {
            public double? TaxableAmt { get; set; }
            public double? IGSTAmt { get; set; }
            public double? CGSTAmt { get; set; }
            public double? SGSTAmt { get; set; }
            public double? CessAmt { get; set; }
            public double? OtherAmt { get; set; }
            public double? TotalAmt { get; set; }
        }

        private class SumRow
        {
            public double? Total { get; set; }
        }
    }
}
