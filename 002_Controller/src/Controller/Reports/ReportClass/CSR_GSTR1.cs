using Controller.DTOs;
using Domain;
using Heimdall;
using System.Collections.Generic;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Screen report for the GSTR-1 return tables, with one section index per table.
    /// </summary>
    public class CSR_GSTR1:IScreenReport
    {
        /// <summary>
        /// Section indexes run without gaps from 0 to 22, so SectionCount must stay one more than
        /// the last index.
        /// </summary>
        const int SecB2B = 0; // b2b
        const int SecB2CLarge = 1; //b2c large
        const int SecB2COthers = 2;//b2c others
        const int SecCdr = 3;//cdr
        const int SecCdu = 4;//cdu
        const int SecExpWithPay = 5;//exp wpay
        const int SecExpWithoutPay = 6;//exp wopay
        const int SecExempt = 7;//exmptget
        const int SecTcs = 8; //Supplies Against TCS
        const int SecEcm = 9;//ecm
        const int SecB2BReverse = 10; //b2b reverse charge
        const int SecExportsIut = 11;//exports with iut
        const int SecExportsNotIut = 12;//exports with not iut
        const int SecIsd = 13;//isd
        const int SecCdrReverse = 14; //cdr reverse charge
        const int SecCduReverse = 15; //cdu reverse charge
        const int SecImportServices = 16;//Import of Services
        const int SecSezIut = 17;//b2b sez with iut
        const int SecSezNotIut = 18;//b2b sez not iut
        const int SecSalesUrd = 19;//slaes to urd
        const int SecLiabIut = 20;//liab with iut
        const int SecLiabNotIut = 21;//liab notiut
        const int SecLateFee = 22;//late fill
        /// <summary>
        /// Any new section needs an index below this count, and the count raised to match.
        /// </summary>
        const int SectionCount = 23;
        /// <summary>
        /// Detail level at which rows are expanded when details are shown.
        /// </summary>
        private const int DetailLevel = 2;
        private bool _showDetails;
        private RepOptionsDTO _repOptions;
        private int _numOfRecords;
        private List<SRFieldInfoDTO> _fieldInfos;

        /// <summary>
        /// Heading of each section, by section index.
        /// </summary>
        static readonly string[] SectionNames = new string[SectionCount]
        {
            "B2B Invoices", "B2C (Large)", "B2C (Others)", "Credit/Debit Notes (Registered)",
            "Credit/Debit Notes (Unregistered)", "Exports with Payment", "Exports without Payment",
            "Nil Rated/Exempted Supplies", "Supplies against TCS", "E-Commerce Supplies",
            "B2B (Reverse Charge)", "Exports (IUT)", "Exports (not IUT)", "ISD",
            "Credit/Debit Notes (Registered, Reverse Charge)", "Credit/Debit Notes (Unregistered, Reverse Charge)",
            "Import of Services", "SEZ Supplies (IUT)", "SEZ Supplies (not IUT)", "Sales to URD",
            "Liability (IUT)", "Liability (not IUT)", "Late Fee"
        };

        /// <summary>
        /// Recordset columns of a GSTR-1 row: I1 section index, I2 level (DetailLevel for the
        /// rows under a section), L1 number of documents, D1..D5 taxable value, IGST, CGST, SGST
        /// and cess.
        /// </summary>
        const string SRC_SECTION = "I1", SRC_LEVEL = "I2", SRC_DESC = "C1", SRC_DOCS = "L1",
            SRC_TAXABLE = "D1", SRC_IGST = "D2", SRC_CGST = "D3", SRC_SGST = "D4", SRC_CESS = "D5";

        public RepOptionsDTO RepOpt { get { return _repOptions; } set { _repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }

        public void init(RepOptionsDTO p_RepOpt)
        {
            _repOptions = p_RepOpt;
            _fieldInfos = null;
            _numOfRecords = 0;
        }

        public bool generateReport()
        {
            _numOfRecords = 0;
            return _repOptions != null;
        }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            if (_fieldInfos != null) return _fieldInfos;
            _fieldInfos = new List<SRFieldInfoDTO>
            {
                ScreenReportData.Field(1, "Section", 3500, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
                ScreenReportData.Field(2, "No. of Docs", 900, ScreenReportData.ALIGN_RIGHT, ScreenReportData.TYPE_LONG),
                ScreenReportData.Field(3, "Taxable Value", 1500, ScreenReportData.ALIGN_RIGHT, ScreenReportData.TYPE_DOUBLE),
                ScreenReportData.Field(4, "IGST", 1300, ScreenReportData.ALIGN_RIGHT, ScreenReportData.TYPE_DOUBLE),
                ScreenReportData.Field(5, "CGST", 1300, ScreenReportData.ALIGN_RIGHT, ScreenReportData.TYPE_DOUBLE),
                ScreenReportData.Field(6, "SGST", 1300, ScreenReportData.ALIGN_RIGHT, ScreenReportData.TYPE_DOUBLE),
                ScreenReportData.Field(7, "Cess", 1200, ScreenReportData.ALIGN_RIGHT, ScreenReportData.TYPE_DOUBLE),
                ScreenReportData.Field(8, "Total Tax", 1400, ScreenReportData.ALIGN_RIGHT, ScreenReportData.TYPE_DOUBLE),
            };
            return _fieldInfos;
        }

        /// <summary>
        /// A section row is headed with the section's name and shown as a heading; a row at
        /// DetailLevel keeps its own description and is shown as a sub-detail of its section.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            _numOfRecords++;
            int sec = (int)ScreenReportData.Lng(recordset, SRC_SECTION);
            bool detail = ScreenReportData.Lng(recordset, SRC_LEVEL) >= DetailLevel;
            string name = detail ? ScreenReportData.Text(recordset, SRC_DESC)
                : sec >= 0 && sec < SectionCount ? SectionNames[sec] : ScreenReportData.Text(recordset, SRC_DESC);
            double igst = ScreenReportData.Dbl(recordset, SRC_IGST), cgst = ScreenReportData.Dbl(recordset, SRC_CGST),
                sgst = ScreenReportData.Dbl(recordset, SRC_SGST), cess = ScreenReportData.Dbl(recordset, SRC_CESS);
            return ScreenReportData.Row(new List<object>
            {
                name,
                ScreenReportData.Lng(recordset, SRC_DOCS),
                ScreenReportData.Dbl(recordset, SRC_TAXABLE),
                igst, cgst, sgst, cess,
                ScreenReportData.TaxTotal(igst, cgst, sgst, cess),
            }, detail ? SpecialEffectsConstants.SPECIAL_EFFECTS_SUB_DETAILS : SpecialEffectsConstants.SPECIAL_EFFECTS_HEADING);
        }

        public List<ReportColumnInfo> getColumns()
        {
            return ScreenReportData.Columns(getFieldsInfo());
        }
    }
}
