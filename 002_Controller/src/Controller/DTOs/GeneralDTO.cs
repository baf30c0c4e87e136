/*
 * Collects a flat set of general settings and running values, grouped by type: dates, doubles,
 * ints, shorts, strings, bools and three untyped lists. It holds data only, and no member
 * computes, loads or validates another.
 */
using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    public partial class GeneralDTO
    {
        /// <summary>
        /// These DateTime properties are not nullable, so any left unset read as DateTime.MinValue.
        /// </summary>
        public DateTime LastTranUpdDate { get; set; }
        public DateTime FinYearStartDate { get; set; }
        public DateTime FinYearEndDate { get; set; }
        public DateTime LastBackupDate { get; set; }
        public DateTime LastLoginDate { get; set; }

        public double CurMax { get; set; }
        public double AmtMax { get; set; }
        public double CurTax { get; set; }
        public double ClientUpdateDays { get; set; }

        public double Cess { get; set; }
        public double SchemeDiscPer { get; set; }
        public double RowDiscPer { get; set; }
        public double IGSTPer { get; set; }
        /// <summary>
        /// The Default and ActualDefault properties each mirror an earlier double, such as Cess
        /// with ActualDefaultCess and IGSTPer with DefaultIGSTPer. They are stored separately and
        /// never synced here, so restoring a value means copying it explicitly.
        /// </summary>
        public double ActualDefaultCurMax { get; set; }
        public double ActualDefaultAmtMax { get; set; }
        public double ActualDefaultCess { get; set; }
        public double ActualDefaultCurTax { get; set; }
        public double DefaultSchemeDiscPer { get; set; }
        public double DefaultRowDiscPer { get; set; }
        public double DefaultIGSTPer { get; set; }

        /// <summary>
        /// The int counters and ids start at 0 when unset.
        /// </summary>
        public int ScreenBlinkTime { get; set; }
        public int FinYear { get; set; }
        public int LastVchDetailId { get; set; }
        public int LastVchMasterId { get; set; }
        public int LastMarkPrintMasterId { get; set; }
        public int LastMonth { get; set; }
        public int AccFinancialYearID { get; set; }
        public int QueryPeriod { get; set; }
        public int AltMode { get; set; }
        public int LastLoginStaffID { get; set; }

        /// <summary>
        /// These properties are short, so each ranges from -32768 to 32767 and starts at 0.
        /// </summary>
        public short _FirstCompId { get; set; }
        public short _LoginCompId { get; set; }
        public short _LoginStaffRefId { get; set; }
        public short _FirstBranch { get; set; }
        public short Reflect { get; set; }
        public short ClExemption { get; set; }
        public short ClientPriceListNeeded { get; set; }
        public short ClientDiscountDayNeeded { get; set; }
        public short IsExtraDetailsToDescription { get; set; }
        public short DecimalPlaces { get; set; }

        /// <summary>
        /// The path, serial and name strings start as null until assigned.
        /// </summary>
        public string _SerialDateTime { get; set; }
        public string _SerialDateOnly { get; set; }
        public string _SerialMonthYear { get; set; }
        public string _SerialDateTimeMonthName { get; set; }
        public string _SerialMultipleToken { get; set; }
        public string _SerialTrialDate { get; set; }
        public string _SerialAsterisk { get; set; }
        public string _SerialLicenseNo { get; set; }
        public string _SerialTrialDayCount { get; set; }
        public string _AppServerSystemIP { get; set; }
        public string _DataPath { get; set; }
        public string _BackupPath { get; set; }
        public string _ReportPath { get; set; }
        public string _ExportPath { get; set; }
        public string _ImagePath { get; set; }
        public string _LogPath { get; set; }
        public string _DefaultPrinter { get; set; }
        public string _DefaultReportPrinter { get; set; }
        public string _LastLoginUser { get; set; }
        public string _LastCompanyName { get; set; }


        /// <summary>
        /// All of these flags default to false.
        /// </summary>
        public bool Debug { get; set; }
        public bool CardMode { get; set; }
        public bool StkTally { get; set; }
        public bool UseExp { get; set; }
        public bool EntAndVPay { get; set; }
        public bool EntrInQty { get; set; }
        public bool EntrInUnit2 { get; set; }
        public bool SchemeDiscPercent { get; set; }
        public bool MergeItem { get; set; }
        public bool EnableAddlCess { get; set; }

        /// <summary>
        /// The lists hold object, so readers must cast each element to the type they expect, and
        /// each list is null until created.
        /// </summary>
        public List<object> AddlCessList { get; set; }
        public List<object> ReportFlags { get; set; }
        public List<object> SchemeDiscList { get; set; }
    }
}
