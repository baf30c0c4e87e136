/*
 * Holds two independent groups of values in one object. The first group keeps e-invoice and
 * barcode connection settings (credentials, endpoint URLs, proxy values, print options) in private
 * fields, each exposed through a lowercase and a capitalised property that share the field. The
 * second group is a set of auto-implemented properties for a voucher's billing party; these have
 * their own hidden backing fields and do not overlap with the first group, so setting Companyname
 * never changes PartyName. No setter validates or converts anything, so callers must parse the
 * many text-typed values themselves.
 */
namespace Domain.Entities
{
    /// <summary>
    /// Because both groups live in one type, a single instance can carry connection settings, party
    /// details or both; unset strings are null and unset numbers are 0 or null according to their
    /// declared types.
    /// </summary>
    public class BillingDetEntity
    {
        /// <summary>
        /// guid is an int defaulting to 0, and the capitalised Guid property below returns this
        /// same int.
        /// </summary>
        private int _guid;
        public int guid { get { return _guid; } set { _guid = value; } }
        private string _userinfo;
        public string userinfo { get  { return _userinfo; }  set  { _userinfo = value; } }
        private string _companyname;
        public string companyname { get  { return _companyname; }  set  { _companyname = value; } }
        /// <summary>
        /// authenticationtoken and lasttokengenerated are separate fields; writing one does not
        /// update the other, so code that stores a new token decides which of the two to set.
        /// </summary>
        private string _authenticationtoken;
        public string authenticationtoken { get  { return _authenticationtoken; }  set  { _authenticationtoken = value; } }
        private string _businessid;
        public string businessid { get { return _businessid; } set { _businessid = value; } }
        private string _apikey;
        public string apikey { get  { return _apikey; }  set  { _apikey = value; } }
        private string _apisecretkey;
        public string apisecretkey { get  { return _apisecretkey; }  set  { _apisecretkey = value; } }
        private string _billsenderip;
        public string billsenderip { get  { return _billsenderip; }  set  { _billsenderip = value; } }
        private string _billsenderdeviceid;
        public string billsenderdeviceid { get  { return _billsenderdeviceid; }  set  { _billsenderdeviceid = value; } }
        private string _billsenderdevicename;
        public string billsenderdevicename { get  { return _billsenderdevicename; }  set  { _billsenderdevicename = value; } }
        /// <summary>
        /// The URL fields here and below are plain strings with no format check; an empty or null
        /// value is accepted and kept as is.
        /// </summary>
        private string _uniqueidgenurl;
        public string uniqueidgenurl { get  { return _uniqueidgenurl; }  set  { _uniqueidgenurl = value; } }
        private string _uploadbilljsonurl;
        public string uploadbilljsonurl { get  { return _uploadbilljsonurl; }  set  { _uploadbilljsonurl = value; } }
        private string _generateirnurl;
        public string generateirnurl { get  { return _generateirnurl; }  set  { _generateirnurl = value; } }
        private string _getpdfurl;
        public string getpdfurl { get  { return _getpdfurl; }  set  { _getpdfurl = value; } }
        private string _lasttokengenerated;
        public string lasttokengenerated { get  { return _lasttokengenerated; }  set  { _lasttokengenerated = value; } }
        private string _bulkgenerateirnurl;
        public string bulkgenerateirnurl { get  { return _bulkgenerateirnurl; }  set  { _bulkgenerateirnurl = value; } }
        /// <summary>
        /// printbarcode and printbarcodeqty are strings, so a value such as "3" reaches callers as
        /// text and must be parsed there, while text such as "abc" is stored without error.
        /// </summary>
        private string _printbarcode;
        public string printbarcode { get  { return _printbarcode; }  set  { _printbarcode = value; } }
        private string _printbarcodeqty;
        public string printbarcodeqty { get  { return _printbarcodeqty; }  set  { _printbarcodeqty = value; } }
        private string _barcodefooter;
        public string barcodefooter { get  { return _barcodefooter; } set  { _barcodefooter = value; } }
        /// <summary>
        /// usebarcodevalue is int? and printbarcodeonbackendentry is short?, so both can be null,
        /// which is different from 0; code reading them must handle the null case before comparing.
        /// </summary>
        private int? _usebarcodevalue;
        public int? usebarcodevalue { get  { return _usebarcodevalue; }  set  { _usebarcodevalue = value; } }
        private string _makenearbillsettleentry;
        public string makenearbillsettleentry { get  { return _makenearbillsettleentry; }  set  { _makenearbillsettleentry = value; } }
        private short? _printbarcodeonbackendentry;
        public short? printbarcodeonbackendentry { get  { return _printbarcodeonbackendentry; }  set  { _printbarcodeonbackendentry = value; } }
        private string _useeinvoiceapi;
        public string useeinvoiceapi { get  { return _useeinvoiceapi; }  set  { _useeinvoiceapi = value; } }
        private string _earlierproductionsite;
        public string earlierproductionsite { get  { return _earlierproductionsite; }  set  { _earlierproductionsite = value; } }
        private string _apidtlurl;
        public string apidtlurl { get  { return _apidtlurl; }  set  { _apidtlurl = value; } }
        /// <summary>
        /// overrideeinvdate and overrideeinvdtto are strings, not dates, so no date format and no
        /// ordering between the two is enforced here.
        /// </summary>
        private string _overrideeinvdate;
        public string overrideeinvdate { get  { return _overrideeinvdate; }  set  { _overrideeinvdate = value; } }
        private string _overrideeinvdtto;
        public string overrideeinvdtto { get  { return _overrideeinvdtto; }  set  { _overrideeinvdtto = value; } }
        /// <summary>
        /// proxyserver, proxyenable and proxyport are all strings; a port such as "8080" must be
        /// parsed by the caller, and proxyenable holds whatever text is written rather than a bool.
        /// </summary>
        private string _proxyserver;
        public string proxyserver { get  { return _proxyserver; }  set  { _proxyserver = value; } }
        private string _proxyenable;
        public string proxyenable { get  { return _proxyenable; }  set  { _proxyenable = value; } }
        private string _proxyport;
        public string proxyport { get  { return _proxyport; }  set  { _proxyport = value; } }
        /// <summary>
        /// galist is short?, holding null or a value from -32768 to 32767.
        /// </summary>
        private short? _galist;
        public short? galist { get { return _galist; } set { _galist = value; } }

        // Public properties over the fields above, for EF and the repositories.
        public int Guid { get => _guid; set => _guid = value; }
        public string Userinfo { get => _userinfo; set => _userinfo = value; }
        public string Companyname { get => _companyname; set => _companyname = value; }
        public string Authenticationtoken { get => _authenticationtoken; set => _authenticationtoken = value; }
        public string Businessid { get => _businessid; set => _businessid = value; }
        public string Apikey { get => _apikey; set => _apikey = value; }
        public string Apisecretkey { get => _apisecretkey; set => _apisecretkey = value; }
        public string Billsenderip { get => _billsenderip; set => _billsenderip = value; }
        public string Billsenderdeviceid { get => _billsenderdeviceid; set => _billsenderdeviceid = value; }
        public string Billsenderdevicename { get => _billsenderdevicename; set => _billsenderdevicename = value; }
        public string Uniqueidgenurl { get => _uniqueidgenurl; set => _uniqueidgenurl = value; }
        public string Uploadbilljsonurl { get => _uploadbilljsonurl; set => _uploadbilljsonurl = value; }
        public string Generateirnurl { get => _generateirnurl; set => _generateirnurl = value; }
        public string Getpdfurl { get => _getpdfurl; set => _getpdfurl = value; }
        public string Lasttokengenerated { get => _lasttokengenerated; set => _lasttokengenerated = value; }
        public string Bulkgenerateirnurl { get => _bulkgenerateirnurl; set => _bulkgenerateirnurl = value; }
        public string Printbarcode { get => _printbarcode; set => _printbarcode = value; }
        public string Printbarcodeqty { get => _printbarcodeqty; set => _printbarcodeqty = value; }
        public string Barcodefooter { get => _barcodefooter; set => _barcodefooter = value; }
        public int? Usebarcodevalue { get => _usebarcodevalue; set => _usebarcodevalue = value; }
        public string Makenearbillsettleentry { get => _makenearbillsettleentry; set => _makenearbillsettleentry = value; }
        public short? Printbarcodeonbackendentry { get => _printbarcodeonbackendentry; set => _printbarcodeonbackendentry = value; }
        public string Useeinvoiceapi { get => _useeinvoiceapi; set => _useeinvoiceapi = value; }
        public string Earlierproductionsite { get => _earlierproductionsite; set => _earlierproductionsite = value; }
        public string Apidtlurl { get => _apidtlurl; set => _apidtlurl = value; }
        public string Overrideeinvdate { get => _overrideeinvdate; set => _overrideeinvdate = value; }
        public string Overrideeinvdtto { get => _overrideeinvdtto; set => _overrideeinvdtto = value; }
        public string Proxyserver { get => _proxyserver; set => _proxyserver = value; }
        public string Proxyenable { get => _proxyenable; set => _proxyenable = value; }
        public string Proxyport { get => _proxyport; set => _proxyport = value; }
        public short? Galist { get => _galist; set => _galist = value; }

        // The billing details of a voucher (the customer named on it, as the billing details screen
        // saves them): one row per voucher, keyed by its code.
        public int VchCode { get; set; }
        /// <summary>
        /// The party fields start as null and are independent of companyname and userinfo above;
        /// carrying a company name into PartyName has to be done by the caller.
        /// </summary>
        public string PartyName { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Address3 { get; set; }
        public string Address4 { get; set; }
        public string MobileNo { get; set; }
        public string Email { get; set; }
        public string GSTNo { get; set; }
        public string STNo { get; set; }
        public string CSTNo { get; set; }
        public string ITPAN { get; set; }
        public string AdharNo { get; set; }
        /// <summary>
        /// StateCode is a non-nullable int, so an unset party reads 0 rather than null, and that 0
        /// cannot be told apart from an explicit 0.
        /// </summary>
        public int StateCode { get; set; }
        public string DrugLicenceNo1 { get; set; }
        public string DrugLicenceNo2 { get; set; }
        public string FSSAINo { get; set; }
        public string UdyamNo { get; set; }
        /// <summary>
        /// MSMEType and TypeOfDealer are short, so values outside -32768 to 32767 need an explicit
        /// cast, which wraps in an unchecked context; for example 40000 cast to short becomes
        /// -25536.
        /// </summary>
        public short MSMEType { get; set; }
        public short TypeOfDealer { get; set; }
        /// <summary>
        /// GSTRepBasis is an int with default 0; no set of allowed values is enforced in this
        /// class.
        /// </summary>
        public int GSTRepBasis { get; set; }
    }
}
