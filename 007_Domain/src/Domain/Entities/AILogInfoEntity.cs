/*
 * Carries one log record of a generated report request: who asked (userno), which report and
 * filters, the model text, timing, the voucher it concerns and the response text. Every value
 * lives in a private field that two public properties share, a lowercase one and a capitalised
 * one, so a write through either is seen by both.
 */
using System;

namespace Domain.Entities
{
    /// <summary>
    /// The class has no constructor and no logic, so nothing stamps createdon, updatedon or
    /// requestgenerateddt; until a caller sets them, these DateTime fields hold DateTime.MinValue
    /// and the strings hold null.
    /// </summary>
    public class AILogInfoEntity
    {
        private int _userno;
        public int userno { get { return _userno; } set { _userno = value; } }
        private int _reportopid;
        public int reportopid { get { return _reportopid; } set { _reportopid = value; } }
        private string _modelused;
        public string modelused { get { return _modelused; } set { _modelused = value; } }
        private string _reportname;
        public string reportname { get { return _reportname; } set { _reportname = value; } }
        private string _reportfilters;
        public string reportfilters { get { return _reportfilters; } set { _reportfilters = value; } }
        private DateTime _requestgenerateddt;
        public DateTime requestgenerateddt { get { return _requestgenerateddt; } set { _requestgenerateddt = value; } }
        /// <summary>
        /// Whole seconds as an int; the class does no rounding or conversion, so a duration of 2.7
        /// seconds must be turned into 2 or 3 by the caller before it is set.
        /// </summary>
        private int _responsegeneratetimesec;
        public int responsegeneratetimesec { get { return _responsegeneratetimesec; } set { _responsegeneratetimesec = value; } }
        private string _vouchertype;
        public string vouchertype { get { return _vouchertype; } set { _vouchertype = value; } }
        private string _voucherno;
        public string voucherno { get { return _voucherno; } set { _voucherno = value; } }
        private string _vouchermaster_guid;
        public string vouchermaster_guid { get { return _vouchermaster_guid; } set { _vouchermaster_guid = value; } }
        private string _vouchertrans_guid;
        public string vouchertrans_guid { get { return _vouchertrans_guid; } set { _vouchertrans_guid = value; } }
        /// <summary>
        /// responsedata takes any string, including null or empty, with no length check in this
        /// class.
        /// </summary>
        private string _responsedata;
        public string responsedata { get { return _responsedata; } set { _responsedata = value; } }
        private DateTime _createdon;
        public DateTime createdon { get { return _createdon; } set { _createdon = value; } }
        private DateTime _updatedon;
        public DateTime updatedon { get { return _updatedon; } set { _updatedon = value; } }

        // Public properties over the fields above, for EF and the repositories.
        public int Userno { get => _userno; set => _userno = value; }
        /// <summary>
        /// Example of the shared field: setting Reportopid = 7 makes reportopid read 7, and setting
        /// reportopid = 9 afterwards makes Reportopid read 9.
        /// </summary>
        public int Reportopid { get => _reportopid; set => _reportopid = value; }
        public string Modelused { get => _modelused; set => _modelused = value; }
        public string Reportname { get => _reportname; set => _reportname = value; }
        public string Reportfilters { get => _reportfilters; set => _reportfilters = value; }
        public DateTime Requestgenerateddt { get => _requestgenerateddt; set => _requestgenerateddt = value; }
        public int Responsegeneratetimesec { get => _responsegeneratetimesec; set => _responsegeneratetimesec = value; }
        public string Vouchertype { get => _vouchertype; set => _vouchertype = value; }
        public string Voucherno { get => _voucherno; set => _voucherno = value; }
        public string Vouchermaster_guid { get => _vouchermaster_guid; set => _vouchermaster_guid = value; }
        public string Vouchertrans_guid { get => _vouchertrans_guid; set => _vouchertrans_guid = value; }
        public string Responsedata { get => _responsedata; set => _responsedata = value; }
        public DateTime Createdon { get => _createdon; set => _createdon = value; }
        public DateTime Updatedon { get => _updatedon; set => _updatedon = value; }
    }
}
