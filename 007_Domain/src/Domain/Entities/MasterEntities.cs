/*
 * Five plain data classes, each built from private backing fields paired with public get/set
 * properties that store and return values unchanged. None of them has validation, defaults,
 * constructors or computed members. MobileUserEntity and MobileUserPreferenceEntity carry Table
 * attributes that name their tables, and the other three carry none. The only object link between
 * the classes is the Master1 reference on MasterAddressInfoEntity. Several names repeat across
 * classes, such as CUSERID, CCITYCODE and some L_ flags, but each class holds its own storage and
 * no shared state or call order exists.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    /// <summary>
    /// Holds an int ID, a long run of string members, nullable int, DateTime, double and short
    /// members, and one Master1Entity reference; a new instance reads 0 for ID and null for every
    /// other member, and nothing here fills them in.
    /// </summary>
    public class MasterAddressInfoEntity
    {
        /// <summary>
        /// The only non-nullable member of the class, so it can't express "no value": unassigned it
        /// reads 0, and EF's naming convention takes a property called ID as the key unless
        /// configured otherwise, where 0 on an int key is the value EF treats as not yet set.
        /// </summary>
        private int _ID;

        /// <summary>
        /// Like every string member here it starts as null, so code that calls methods on it or
        /// concatenates it must allow for null; the property stores exactly what it is given.
        /// </summary>
        private string _CMASTERID;

        private string _CNAME;

        private string _CPERSONTITLE;

        /// <summary>
        /// The four numbered address slots have no ordering rule: any of them may be null while a
        /// later one holds text, and nothing trims, joins or shifts them.
        /// </summary>
        private string _CADDRESS1;

        private string _CADDRESS2;

        private string _CADDRESS3;

        private string _CADDRESS4;

        private string _CPOSTCODE;

        /// <summary>
        /// Each code/name pair from here through _CAREANAME is two independent strings; setting a
        /// code never updates the matching name, so a caller that changes one must set the other
        /// itself or the pair will disagree.
        /// </summary>
        private string _CCOUNTRYCODE;

        private string _CCOUNTRYNAME;

        private string _CSTATECODE;

        private string _CSTATENAME;

        private string _CCITYCODE;

        private string _CCITYNAME;

        private string _CAREACODE;

        private string _CAREANAME;

        /// <summary>
        /// Phone, fax and email values are free-form strings; no format or length is checked on
        /// set.
        /// </summary>
        private string _CPHONE1;

        private string _CPHONE2;

        private string _CFAX1;

        private string _CFAX2;

        private string _CHP;

        private string _CEMAILADDRESS;

        /// <summary>
        /// These single-string address members are separate from the four numbered lines above;
        /// nothing in the class copies text between them.
        /// </summary>
        private string _CDELIVERYADDRESS;

        private string _CINVOICEADDRESS;

        private string _CSTATEMENTADDRESS;

        private string _CMAILINGADDRESS;

        private string _CCUSTPRODUCTCODE;

        private string _CCUSTPRODUCTLIST;

        private string _CCUSTCOLLECTCODE;

        private string _CTERRITORY;

        private string _CSALESPERSON;

        private string _CCREATEDBY;

        private string _CLASTUPDATEDBY;

        private string _CTXREGCODE;

        private string _CWEBSITE;

        private string _CCONTACTPERSON;

        /// <summary>
        /// Nullable ints through _CBANKACCOUNTID: null means no value, distinct from 0, and reading
        /// .Value on a null one throws InvalidOperationException, so use HasValue or
        /// GetValueOrDefault, which gives 0 for null.
        /// </summary>
        private System.Nullable<int> _CCURRENCYID;

        private System.Nullable<int> _CINCOTERMID;

        private System.Nullable<int> _CTERMID;

        private System.Nullable<int> _CSHIPMENTMODEID;

        /// <summary>
        /// _CBANKID and _CBANKACCOUNTID are independent of the string bank members further down;
        /// setting one side leaves the other as it was, so they can disagree.
        /// </summary>
        private System.Nullable<int> _CBANKID;

        private System.Nullable<int> _CBANKACCOUNTID;

        private string _CACCTASSETCODE;

        private string _CACCTREVCODE;

        private string _CMASTERTYPE;

        private string _CBANKACCOUNTNO;

        private string _CBANKACCOUNTTYPE;

        private string _CBANKACCOUNTNAME;

        /// <summary>
        /// Nullable DateTime members through _DTCUSTOMSVALIDITYDATE; lifted comparisons return
        /// false when either side is null, so with EXPIREDDATE null both EXPIREDDATE &lt; now and
        /// EXPIREDDATE &gt;= now are false.
        /// </summary>
        private System.Nullable<System.DateTime> _DADDDATE;

        private System.Nullable<System.DateTime> _DLASTUPDATE;

        private System.Nullable<System.DateTime> _EXPORTDATE;

        private System.Nullable<System.DateTime> _IMPORTDATE;

        private System.Nullable<System.DateTime> _EXPIREDDATE;

        private System.Nullable<System.DateTime> _DTCLEARINGEXPIRYDATE;

        private System.Nullable<System.DateTime> _DTCUSTOMSEXPIRYDATE;

        private System.Nullable<System.DateTime> _DTCUSTOMSVALIDITYDATE;

        /// <summary>
        /// Both are strings despite the N prefix that the numeric members use, so treat them as
        /// text, not numbers.
        /// </summary>
        private string _NNATIONALITY;

        private string _NRACE;

        private string _CISOCODECURRENCY;

        private string _CMYCURRENCYCODE;

        private string _CPAYPLANTYPE;

        private string _CCHARGECODE;

        private string _CAGENTCODE;

        private string _CDISCOUNTCODE;

        private string _CPRICELEVEL;

        private string _CREMARKS;

        private string _COTHER1;

        /// <summary>
        /// Lifted arithmetic on a nullable double yields null if any operand is null: 5.0 + null
        /// gives null, not 5.0, so resolve null before summing.
        /// </summary>
        private System.Nullable<double> _NTOLDISCOUNTVALUE;

        /// <summary>
        /// A nullable short holds only -32768 to 32767, and adding an int to it yields an int?,
        /// which must be cast back to assign.
        /// </summary>
        private System.Nullable<short> _NCURTYPE;

        private string _CBROADCASTVENDOR;

        private string _CONETIMECUST;

        private string _UDF_SINAMEBOARD;

        private string _CTAXID;

        private string _CTAXADDRESS;
        /// <summary>
        /// Not virtual, so EF lazy-loading proxies can't override it; it stays null until assigned
        /// or filled by the query that loads the entity.
        /// </summary>
        private Master1Entity _Master1;

        // Public properties over the fields above, for EF and the repositories.
        public int ID { get => _ID; set => _ID = value; }
        public string CMASTERID { get => _CMASTERID; set => _CMASTERID = value; }
        public string CNAME { get => _CNAME; set => _CNAME = value; }
        public string CPERSONTITLE { get => _CPERSONTITLE; set => _CPERSONTITLE = value; }
        public string CADDRESS1 { get => _CADDRESS1; set => _CADDRESS1 = value; }
        public string CADDRESS2 { get => _CADDRESS2; set => _CADDRESS2 = value; }
        public string CADDRESS3 { get => _CADDRESS3; set => _CADDRESS3 = value; }
        public string CADDRESS4 { get => _CADDRESS4; set => _CADDRESS4 = value; }
        public string CPOSTCODE { get => _CPOSTCODE; set => _CPOSTCODE = value; }
        public string CCOUNTRYCODE { get => _CCOUNTRYCODE; set => _CCOUNTRYCODE = value; }
        public string CCOUNTRYNAME { get => _CCOUNTRYNAME; set => _CCOUNTRYNAME = value; }
        public string CSTATECODE { get => _CSTATECODE; set => _CSTATECODE = value; }
        public string CSTATENAME { get => _CSTATENAME; set => _CSTATENAME = value; }
        public string CCITYCODE { get => _CCITYCODE; set => _CCITYCODE = value; }
        public string CCITYNAME { get => _CCITYNAME; set => _CCITYNAME = value; }
        public string CAREACODE { get => _CAREACODE; set => _CAREACODE = value; }
        public string CAREANAME { get => _CAREANAME; set => _CAREANAME = value; }
        public string CPHONE1 { get => _CPHONE1; set => _CPHONE1 = value; }
        public string CPHONE2 { get => _CPHONE2; set => _CPHONE2 = value; }
        public string CFAX1 { get => _CFAX1; set => _CFAX1 = value; }
        public string CFAX2 { get => _CFAX2; set => _CFAX2 = value; }
        public string CHP { get => _CHP; set => _CHP = value; }
        public string CEMAILADDRESS { get => _CEMAILADDRESS; set => _CEMAILADDRESS = value; }
        public string CDELIVERYADDRESS { get => _CDELIVERYADDRESS; set => _CDELIVERYADDRESS = value; }
        public string CINVOICEADDRESS { get => _CINVOICEADDRESS; set => _CINVOICEADDRESS = value; }
        public string CSTATEMENTADDRESS { get => _CSTATEMENTADDRESS; set => _CSTATEMENTADDRESS = value; }
        public string CMAILINGADDRESS { get => _CMAILINGADDRESS; set => _CMAILINGADDRESS = value; }
        public string CCUSTPRODUCTCODE { get => _CCUSTPRODUCTCODE; set => _CCUSTPRODUCTCODE = value; }
        public string CCUSTPRODUCTLIST { get => _CCUSTPRODUCTLIST; set => _CCUSTPRODUCTLIST = value; }
        public string CCUSTCOLLECTCODE { get => _CCUSTCOLLECTCODE; set => _CCUSTCOLLECTCODE = value; }
        public string CTERRITORY { get => _CTERRITORY; set => _CTERRITORY = value; }
        public string CSALESPERSON { get => _CSALESPERSON; set => _CSALESPERSON = value; }
        public string CCREATEDBY { get => _CCREATEDBY; set => _CCREATEDBY = value; }
        public string CLASTUPDATEDBY { get => _CLASTUPDATEDBY; set => _CLASTUPDATEDBY = value; }
        public string CTXREGCODE { get => _CTXREGCODE; set => _CTXREGCODE = value; }
        public string CWEBSITE { get => _CWEBSITE; set => _CWEBSITE = value; }
        public string CCONTACTPERSON { get => _CCONTACTPERSON; set => _CCONTACTPERSON = value; }
        public System.Nullable<int> CCURRENCYID { get => _CCURRENCYID; set => _CCURRENCYID = value; }
        public System.Nullable<int> CINCOTERMID { get => _CINCOTERMID; set => _CINCOTERMID = value; }
        public System.Nullable<int> CTERMID { get => _CTERMID; set => _CTERMID = value; }
        public System.Nullable<int> CSHIPMENTMODEID { get => _CSHIPMENTMODEID; set => _CSHIPMENTMODEID = value; }
        public System.Nullable<int> CBANKID { get => _CBANKID; set => _CBANKID = value; }
        public System.Nullable<int> CBANKACCOUNTID { get => _CBANKACCOUNTID; set => _CBANKACCOUNTID = value; }
        public string CACCTASSETCODE { get => _CACCTASSETCODE; set => _CACCTASSETCODE = value; }
        public string CACCTREVCODE { get => _CACCTREVCODE; set => _CACCTREVCODE = value; }
        public string CMASTERTYPE { get => _CMASTERTYPE; set => _CMASTERTYPE = value; }
        public string CBANKACCOUNTNO { get => _CBANKACCOUNTNO; set => _CBANKACCOUNTNO = value; }
        public string CBANKACCOUNTTYPE { get => _CBANKACCOUNTTYPE; set => _CBANKACCOUNTTYPE = value; }
        public string CBANKACCOUNTNAME { get => _CBANKACCOUNTNAME; set => _CBANKACCOUNTNAME = value; }
        /// <summary>
        /// No setter stamps these dates; DADDDATE and DLASTUPDATE stay null or unchanged until a
        /// caller assigns them, even when other members change.
        /// </summary>
        public System.Nullable<System.DateTime> DADDDATE { get => _DADDDATE; set => _DADDDATE = value; }
        public System.Nullable<System.DateTime> DLASTUPDATE { get => _DLASTUPDATE; set => _DLASTUPDATE = value; }
        public System.Nullable<System.DateTime> EXPORTDATE { get => _EXPORTDATE; set => _EXPORTDATE = value; }
        public System.Nullable<System.DateTime> IMPORTDATE { get => _IMPORTDATE; set => _IMPORTDATE = value; }
        public System.Nullable<System.DateTime> EXPIREDDATE { get => _EXPIREDDATE; set => _EXPIREDDATE = value; }
        public System.Nullable<System.DateTime> DTCLEARINGEXPIRYDATE { get => _DTCLEARINGEXPIRYDATE; set => _DTCLEARINGEXPIRYDATE = value; }
        public System.Nullable<System.DateTime> DTCUSTOMSEXPIRYDATE { get => _DTCUSTOMSEXPIRYDATE; set => _DTCUSTOMSEXPIRYDATE = value; }
        public System.Nullable<System.DateTime> DTCUSTOMSVALIDITYDATE { get => _DTCUSTOMSVALIDITYDATE; set => _DTCUSTOMSVALIDITYDATE = value; }
        public string NNATIONALITY { get => _NNATIONALITY; set => _NNATIONALITY = value; }
        public string NRACE { get => _NRACE; set => _NRACE = value; }
        public string CISOCODECURRENCY { get => _CISOCODECURRENCY; set => _CISOCODECURRENCY = value; }
        public string CMYCURRENCYCODE { get => _CMYCURRENCYCODE; set => _CMYCURRENCYCODE = value; }
        public string CPAYPLANTYPE { get => _CPAYPLANTYPE; set => _CPAYPLANTYPE = value; }
        public string CCHARGECODE { get => _CCHARGECODE; set => _CCHARGECODE = value; }
        public string CAGENTCODE { get => _CAGENTCODE; set => _CAGENTCODE = value; }
        public string CDISCOUNTCODE { get => _CDISCOUNTCODE; set => _CDISCOUNTCODE = value; }
        public string CPRICELEVEL { get => _CPRICELEVEL; set => _CPRICELEVEL = value; }
        public string CREMARKS { get => _CREMARKS; set => _CREMARKS = value; }
        public string COTHER1 { get => _COTHER1; set => _COTHER1 = value; }
        /// <summary>
        /// Returns the stored double? as is; null and 0.0 are different values and an if-test must
        /// choose how null counts.
        /// </summary>
        public System.Nullable<double> NTOLDISCOUNTVALUE { get => _NTOLDISCOUNTVALUE; set => _NTOLDISCOUNTVALUE = value; }
        public System.Nullable<short> NCURTYPE { get => _NCURTYPE; set => _NCURTYPE = value; }
        public string CBROADCASTVENDOR { get => _CBROADCASTVENDOR; set => _CBROADCASTVENDOR = value; }
        public string CONETIMECUST { get => _CONETIMECUST; set => _CONETIMECUST = value; }
        public string UDF_SINAMEBOARD { get => _UDF_SINAMEBOARD; set => _UDF_SINAMEBOARD = value; }
        public string CTAXID { get => _CTAXID; set => _CTAXID = value; }
        public string CTAXADDRESS { get => _CTAXADDRESS; set => _CTAXADDRESS = value; }
        /// <summary>
        /// Assigning a different Master1Entity only swaps the reference; none of this class's own
        /// members such as CMASTERID are changed to match.
        /// </summary>
        public Master1Entity Master1 { get => _Master1; set => _Master1 = value; }
    }
    /// <summary>
    /// Record of nullable ids, amounts, counters, dates, flags and codes with CUNIQUEID as its only
    /// non-nullable member; it has no Table attribute, so unlike the mobile classes its table name
    /// is not fixed here.
    /// </summary>
    public class MasterSupportEntity
    {
        /// <summary>
        /// int, so a new instance reads 0; no other member is consulted or changed when it is set.
        /// </summary>
        private int _CUNIQUEID;

        private System.Nullable<int> _CAPINVID;

        private System.Nullable<int> _CARINVID;

        private System.Nullable<int> _CCSBRANCHID;

        private System.Nullable<int> _CCSPERSONID;

        private System.Nullable<int> _CEREBRANCHID;

        private System.Nullable<int> _CERENUMBERID;

        /// <summary>
        /// Nullable doubles held in binary floating point, so sums need not be exact: 0.1 + 0.2
        /// gives 0.30000000000000004, so compare totals with a tolerance or round before display.
        /// </summary>
        private System.Nullable<double> _NARINVAMTOS;

        private System.Nullable<double> _NARCRAMTOS;

        private System.Nullable<double> _NARCNAMTOS;

        private System.Nullable<double> _NARDRAMTOS;

        private System.Nullable<double> _NAPINVAMTOS;

        private System.Nullable<double> _NAPDRAMTOS;

        private System.Nullable<double> _NAPCNAMTOS;

        private System.Nullable<double> _NAPCRAMTOS;

        /// <summary>
        /// Eight more nullable doubles with the same names as the block above minus the OS suffix;
        /// each is its own field, so setting NARINVAMT to 100 leaves NARINVAMTOS at whatever it
        /// held, and neither is computed from the other.
        /// </summary>
        private System.Nullable<double> _NARINVAMT;

        private System.Nullable<double> _NARCRAMT;

        private System.Nullable<double> _NARCNAMT;

        private System.Nullable<double> _NARDRAMT;

        private System.Nullable<double> _NAPINVAMT;

        private System.Nullable<double> _NAPDRAMT;

        private System.Nullable<double> _NAPCNAMT;

        private System.Nullable<double> _NAPCRAMT;

        /// <summary>
        /// Counters as nullable shorts: ++ on 32767 wraps to -32768 in an unchecked context, ++ on
        /// null stays null rather than becoming 1, and CAPINVCNT = CAPINVCNT + 1 needs a cast
        /// because short? plus int is int?.
        /// </summary>
        private System.Nullable<short> _CAPINVCNT;

        private System.Nullable<short> _CARINVCNT;

        private System.Nullable<short> _CARDRCNT;

        private System.Nullable<short> _CARCRCNT;

        private System.Nullable<short> _CARCNCNT;

        private System.Nullable<short> _CAPDRCNT;

        private System.Nullable<short> _CAPCRCNT;

        private System.Nullable<short> _CAPCNCNT;

        private System.Nullable<short> _CARADJCNT;

        /// <summary>
        /// Null means no date; nothing here orders DAROPENINGDATE against DARINVDATE, so either may
        /// be later or null.
        /// </summary>
        private System.Nullable<DateTime> _DAROPENINGDATE;

        private System.Nullable<DateTime> _DAPOPENINGDATE;

        private System.Nullable<DateTime> _DCSCREDITREVIEWDATE;

        private System.Nullable<DateTime> _DARINVDATE;

        /// <summary>
        /// Nullable shorts with no range or set of allowed values enforced; any short, or null, is
        /// accepted.
        /// </summary>
        private System.Nullable<short> _NAPVALIDATION;

        private System.Nullable<short> _NARVALIDATION;

        private string _CCSIDENTITY;

        private string _CCSISSUEPLACE;

        private string _CCREDITRATINGDESC;

        private string _CCSSERVICECODE;

        private string _CCUSTSERVICECODE;

        /// <summary>
        /// Nullable bools through _CCSNODRAFTCHQ are three-state: if (x.CCSONETIME) does not
        /// compile, == true treats null as false and != false treats null as true, so pick the
        /// comparison that matches how a missing value should count.
        /// </summary>
        private System.Nullable<bool> _CCSADDRESSEXISTS;

        private System.Nullable<bool> _CCSISINSTALLMENT;

        private System.Nullable<bool> _CCSCREDITBLACKLIST;

        private System.Nullable<bool> _CCSONETIME;

        private System.Nullable<bool> _CCSONETIMECUST;

        private System.Nullable<bool> _CCSNODRAFTCHQ;

        /// <summary>
        /// Same name and type as MasterAddressInfoEntity.CCITYCODE, but the two live in separate
        /// objects and nothing keeps them in step.
        /// </summary>
        private string _CCITYCODE;

        /// <summary>
        /// Independent of _CCREDITRATINGDESC above; setting the number leaves the text unchanged
        /// and the reverse.
        /// </summary>
        private System.Nullable<short> _CCREDITRATING;

        // Public properties over the fields above, for EF and the repositories.
        public int CUNIQUEID { get => _CUNIQUEID; set => _CUNIQUEID = value; }
        public System.Nullable<int> CAPINVID { get => _CAPINVID; set => _CAPINVID = value; }
        public System.Nullable<int> CARINVID { get => _CARINVID; set => _CARINVID = value; }
        public System.Nullable<int> CCSBRANCHID { get => _CCSBRANCHID; set => _CCSBRANCHID = value; }
        public System.Nullable<int> CCSPERSONID { get => _CCSPERSONID; set => _CCSPERSONID = value; }
        public System.Nullable<int> CEREBRANCHID { get => _CEREBRANCHID; set => _CEREBRANCHID = value; }
        public System.Nullable<int> CERENUMBERID { get => _CERENUMBERID; set => _CERENUMBERID = value; }
        public System.Nullable<double> NARINVAMTOS { get => _NARINVAMTOS; set => _NARINVAMTOS = value; }
        public System.Nullable<double> NARCRAMTOS { get => _NARCRAMTOS; set => _NARCRAMTOS = value; }
        public System.Nullable<double> NARCNAMTOS { get => _NARCNAMTOS; set => _NARCNAMTOS = value; }
        public System.Nullable<double> NARDRAMTOS { get => _NARDRAMTOS; set => _NARDRAMTOS = value; }
        public System.Nullable<double> NAPINVAMTOS { get => _NAPINVAMTOS; set => _NAPINVAMTOS = value; }
        public System.Nullable<double> NAPDRAMTOS { get => _NAPDRAMTOS; set => _NAPDRAMTOS = value; }
        public System.Nullable<double> NAPCNAMTOS { get => _NAPCNAMTOS; set => _NAPCNAMTOS = value; }
        public System.Nullable<double> NAPCRAMTOS { get => _NAPCRAMTOS; set => _NAPCRAMTOS = value; }
        public System.Nullable<double> NARINVAMT { get => _NARINVAMT; set => _NARINVAMT = value; }
        public System.Nullable<double> NARCRAMT { get => _NARCRAMT; set => _NARCRAMT = value; }
        public System.Nullable<double> NARCNAMT { get => _NARCNAMT; set => _NARCNAMT = value; }
        public System.Nullable<double> NARDRAMT { get => _NARDRAMT; set => _NARDRAMT = value; }
        public System.Nullable<double> NAPINVAMT { get => _NAPINVAMT; set => _NAPINVAMT = value; }
        public System.Nullable<double> NAPDRAMT { get => _NAPDRAMT; set => _NAPDRAMT = value; }
        public System.Nullable<double> NAPCNAMT { get => _NAPCNAMT; set => _NAPCNAMT = value; }
        public System.Nullable<double> NAPCRAMT { get => _NAPCRAMT; set => _NAPCRAMT = value; }
        public System.Nullable<short> CAPINVCNT { get => _CAPINVCNT; set => _CAPINVCNT = value; }
        public System.Nullable<short> CARINVCNT { get => _CARINVCNT; set => _CARINVCNT = value; }
        public System.Nullable<short> CARDRCNT { get => _CARDRCNT; set => _CARDRCNT = value; }
        public System.Nullable<short> CARCRCNT { get => _CARCRCNT; set => _CARCRCNT = value; }
        public System.Nullable<short> CARCNCNT { get => _CARCNCNT; set => _CARCNCNT = value; }
        public System.Nullable<short> CAPDRCNT { get => _CAPDRCNT; set => _CAPDRCNT = value; }
        public System.Nullable<short> CAPCRCNT { get => _CAPCRCNT; set => _CAPCRCNT = value; }
        public System.Nullable<short> CAPCNCNT { get => _CAPCNCNT; set => _CAPCNCNT = value; }
        public System.Nullable<short> CARADJCNT { get => _CARADJCNT; set => _CARADJCNT = value; }
        public System.Nullable<DateTime> DAROPENINGDATE { get => _DAROPENINGDATE; set => _DAROPENINGDATE = value; }
        public System.Nullable<DateTime> DAPOPENINGDATE { get => _DAPOPENINGDATE; set => _DAPOPENINGDATE = value; }
        public System.Nullable<DateTime> DCSCREDITREVIEWDATE { get => _DCSCREDITREVIEWDATE; set => _DCSCREDITREVIEWDATE = value; }
        public System.Nullable<DateTime> DARINVDATE { get => _DARINVDATE; set => _DARINVDATE = value; }
        public System.Nullable<short> NAPVALIDATION { get => _NAPVALIDATION; set => _NAPVALIDATION = value; }
        public System.Nullable<short> NARVALIDATION { get => _NARVALIDATION; set => _NARVALIDATION = value; }
        public string CCSIDENTITY { get => _CCSIDENTITY; set => _CCSIDENTITY = value; }
        public string CCSISSUEPLACE { get => _CCSISSUEPLACE; set => _CCSISSUEPLACE = value; }
        public string CCREDITRATINGDESC { get => _CCREDITRATINGDESC; set => _CCREDITRATINGDESC = value; }
        public string CCSSERVICECODE { get => _CCSSERVICECODE; set => _CCSSERVICECODE = value; }
        public string CCUSTSERVICECODE { get => _CCUSTSERVICECODE; set => _CCUSTSERVICECODE = value; }
        public System.Nullable<bool> CCSADDRESSEXISTS { get => _CCSADDRESSEXISTS; set => _CCSADDRESSEXISTS = value; }
        public System.Nullable<bool> CCSISINSTALLMENT { get => _CCSISINSTALLMENT; set => _CCSISINSTALLMENT = value; }
        public System.Nullable<bool> CCSCREDITBLACKLIST { get => _CCSCREDITBLACKLIST; set => _CCSCREDITBLACKLIST = value; }
        public System.Nullable<bool> CCSONETIME { get => _CCSONETIME; set => _CCSONETIME = value; }
        public System.Nullable<bool> CCSONETIMECUST { get => _CCSONETIMECUST; set => _CCSONETIMECUST = value; }
        public System.Nullable<bool> CCSNODRAFTCHQ { get => _CCSNODRAFTCHQ; set => _CCSNODRAFTCHQ = value; }
        public string CCITYCODE { get => _CCITYCODE; set => _CCITYCODE = value; }
        public System.Nullable<short> CCREDITRATING { get => _CCREDITRATING; set => _CCREDITRATING = value; }
    }
    /// <summary>
    /// Fixes the mapped table name as MobileUser regardless of the class name, so renaming the
    /// class does not rename the table.
    /// </summary>
    [Table("MobileUser")]
    public class MobileUserEntity
    {
        /// <summary>
        /// Non-nullable int, unlike MobileUserPreferenceEntity.CUSERID, which is a string; an
        /// unassigned instance reads 0.
        /// </summary>
        private int _CUSERID;

        private string _CUSERNAME;

        private string _CPASSWORD;

        /// <summary>
        /// Nullable int with no range check; null, 0 and negative values are all accepted.
        /// </summary>
        private System.Nullable<Int32> _NUSERLEVEL;

        /// <summary>
        /// System.Nullable&lt;Boolean&gt; is the same type as bool?; each flag through
        /// _L_DISCOUNTUSER is independent, with no rule that one implies or excludes another, so
        /// L_NORMALUSER and L_SUPERVISORUSER may both be true.
        /// </summary>
        private System.Nullable<Boolean> _L_AGENTUSER;

        private System.Nullable<Boolean> _L_BROADCASTGROUPUSER;

        private System.Nullable<Boolean> _L_BROADCASTMSGUSER;

        private System.Nullable<Boolean> _L_COMMISSIONUSER;

        private System.Nullable<Boolean> _L_CREDITUSER;

        private System.Nullable<Boolean> _L_CURRENTREGUSER;

        private System.Nullable<Boolean> _L_CUSTCREDITUSER;

        private System.Nullable<Boolean> _L_CUSTSADDRESSUSER;

        private System.Nullable<Boolean> _L_CUSTSTATEMENTUSER;

        /// <summary>
        /// Its name differs from L_DELETECOMMISSIONUSER in MobileUserPreferenceEntity, so copying
        /// members by name between the two classes leaves this pair unmatched; the same holds for
        /// _L_EDITCOMSSIONUSER below.
        /// </summary>
        private System.Nullable<Boolean> _L_DELETECOMSSIONUSER;

        private System.Nullable<Boolean> _L_DELETECUSTCREDITUSER;

        private System.Nullable<Boolean> _L_DELETECUSTSTATEMENTUSER;

        private System.Nullable<Boolean> _L_DELETEMSG;

        private System.Nullable<Boolean> _L_DELETERECEIPT;

        private System.Nullable<Boolean> _L_DISPLAYHISTORYUSER;

        private System.Nullable<Boolean> _L_EDITCOMSSIONUSER;

        private System.Nullable<Boolean> _L_EDITCURRENTREGUSER;

        private System.Nullable<Boolean> _L_EDITCUSTCREDITUSER;

        private System.Nullable<Boolean> _L_EDITDEFINEULOCATIONUSER;

        private System.Nullable<Boolean> _L_EDITST;

        private System.Nullable<Boolean> _L_EDITSTATEMENTUSER;

        private System.Nullable<Boolean> _L_EXECUTE;

        private System.Nullable<Boolean> _L_FASPOPORTION;

        private System.Nullable<Boolean> _L_FASPOPTIONS;

        private System.Nullable<Boolean> _L_LOCATIONCHANGE;

        private System.Nullable<Boolean> _L_LOCATIONCURRENT;

        private System.Nullable<Boolean> _L_MULTIWG;

        private System.Nullable<Boolean> _L_NORMALUSER;

        private System.Nullable<Boolean> _L_ONLYCURRENTACTION;

        private System.Nullable<Boolean> _L_ONLYSALESMAN;

        private System.Nullable<Boolean> _L_PERMANENTUSER;

        private System.Nullable<Boolean> _L_PRICESCHEMEUSER;

        private System.Nullable<Boolean> _L_QUERYREGCHEATUSER;

        private System.Nullable<Boolean> _L_RECEIPTUSER;

        private System.Nullable<Boolean> _L_REFUNDUSER;

        private System.Nullable<Boolean> _L_REPEATREGI;

        private System.Nullable<Boolean> _L_REPRINTDAILYCHEAT;

        private System.Nullable<Boolean> _L_RETAILFINALPRICE;

        private System.Nullable<Boolean> _L_RETAILPROMOTION;

        private System.Nullable<Boolean> _L_RETAILUSER;

        private System.Nullable<Boolean> _L_ROUNDDOWNUSER;

        private System.Nullable<Boolean> _L_SAVEPIN;

        private System.Nullable<Boolean> _L_SHIPPINGORSER;

        private System.Nullable<Boolean> _L_SHOPPOPTION;

        private System.Nullable<Boolean> _L_STATEMENTAUTOPRINT;

        private System.Nullable<Boolean> _L_SUPERVISORUSER;

        private System.Nullable<Boolean> _L_VOIDUSER;

        private System.Nullable<Boolean> _L_VIEWCOSTUSER;

        private System.Nullable<Boolean> _L_DISCOUNTUSER;

        /// <summary>
        /// Nullable Int32 values through _NUSERGROUPID; none is range-checked, so
        /// NRANGINGSKUFROMQTY may be null or larger than NRANGINGSKUTOQTY without complaint.
        /// </summary>
        private System.Nullable<Int32> _NBACKUPRETAILGROUP;

        private System.Nullable<Int32> _NBRANCHID;

        private System.Nullable<Int32> _NCUSTCATEGORY;

        private System.Nullable<Int32> _NEXIT;

        private System.Nullable<Int32> _NMULTIPLIERUSER;

        private System.Nullable<Int32> _NPOSINSTANCENO;

        private System.Nullable<Int32> _NQUERYTOTALDISCAMTFROMDAY;

        private System.Nullable<Int32> _NQUERYTOTALRETAILAMTFROMDAY;

        private System.Nullable<Int32> _NRANGINGSKUFROMQTY;

        private System.Nullable<Int32> _NRANGINGSKUTOQTY;

        private System.Nullable<Int32> _NREPRINTCHEATTYPE;

        private System.Nullable<Int32> _NSHOPCOMMLOCCODE;

        private System.Nullable<Int32> _NUSERDISCAMTCHK;

        private System.Nullable<Int32> _NUSERGROUPID;

        /// <summary>
        /// String, null until assigned; no lookup or check happens on set.
        /// </summary>
        private string _C_DEFAULTPRICELIST;

        // Public properties over the fields above, for EF and the repositories.
        public int CUSERID { get => _CUSERID; set => _CUSERID = value; }
        public string CUSERNAME { get => _CUSERNAME; set => _CUSERNAME = value; }
        public string CPASSWORD { get => _CPASSWORD; set => _CPASSWORD = value; }
        public System.Nullable<Int32> NUSERLEVEL { get => _NUSERLEVEL; set => _NUSERLEVEL = value; }
        /// <summary>
        /// The L_ properties return the stored bool? as is; callers needing a plain bool must
        /// decide how null counts, for example GetValueOrDefault() gives false for null.
        /// </summary>
        public System.Nullable<Boolean> L_AGENTUSER { get => _L_AGENTUSER; set => _L_AGENTUSER = value; }
        public System.Nullable<Boolean> L_BROADCASTGROUPUSER { get => _L_BROADCASTGROUPUSER; set => _L_BROADCASTGROUPUSER = value; }
        public System.Nullable<Boolean> L_BROADCASTMSGUSER { get => _L_BROADCASTMSGUSER; set => _L_BROADCASTMSGUSER = value; }
        public System.Nullable<Boolean> L_COMMISSIONUSER { get => _L_COMMISSIONUSER; set => _L_COMMISSIONUSER = value; }
        public System.Nullable<Boolean> L_CREDITUSER { get => _L_CREDITUSER; set => _L_CREDITUSER = value; }
        public System.Nullable<Boolean> L_CURRENTREGUSER { get => _L_CURRENTREGUSER; set => _L_CURRENTREGUSER = value; }
        public System.Nullable<Boolean> L_CUSTCREDITUSER { get => _L_CUSTCREDITUSER; set => _L_CUSTCREDITUSER = value; }
        public System.Nullable<Boolean> L_CUSTSADDRESSUSER { get => _L_CUSTSADDRESSUSER; set => _L_CUSTSADDRESSUSER = value; }
        public System.Nullable<Boolean> L_CUSTSTATEMENTUSER { get => _L_CUSTSTATEMENTUSER; set => _L_CUSTSTATEMENTUSER = value; }
        public System.Nullable<Boolean> L_DELETECOMSSIONUSER { get => _L_DELETECOMSSIONUSER; set => _L_DELETECOMSSIONUSER = value; }
        public System.Nullable<Boolean> L_DELETECUSTCREDITUSER { get => _L_DELETECUSTCREDITUSER; set => _L_DELETECUSTCREDITUSER = value; }
        public System.Nullable<Boolean> L_DELETECUSTSTATEMENTUSER { get => _L_DELETECUSTSTATEMENTUSER; set => _L_DELETECUSTSTATEMENTUSER = value; }
        public System.Nullable<Boolean> L_DELETEMSG { get => _L_DELETEMSG; set => _L_DELETEMSG = value; }
        public System.Nullable<Boolean> L_DELETERECEIPT { get => _L_DELETERECEIPT; set => _L_DELETERECEIPT = value; }
        public System.Nullable<Boolean> L_DISPLAYHISTORYUSER { get => _L_DISPLAYHISTORYUSER; set => _L_DISPLAYHISTORYUSER = value; }
        public System.Nullable<Boolean> L_EDITCOMSSIONUSER { get => _L_EDITCOMSSIONUSER; set => _L_EDITCOMSSIONUSER = value; }
        public System.Nullable<Boolean> L_EDITCURRENTREGUSER { get => _L_EDITCURRENTREGUSER; set => _L_EDITCURRENTREGUSER = value; }
        public System.Nullable<Boolean> L_EDITCUSTCREDITUSER { get => _L_EDITCUSTCREDITUSER; set => _L_EDITCUSTCREDITUSER = value; }
        public System.Nullable<Boolean> L_EDITDEFINEULOCATIONUSER { get => _L_EDITDEFINEULOCATIONUSER; set => _L_EDITDEFINEULOCATIONUSER = value; }
        public System.Nullable<Boolean> L_EDITST { get => _L_EDITST; set => _L_EDITST = value; }
        public System.Nullable<Boolean> L_EDITSTATEMENTUSER { get => _L_EDITSTATEMENTUSER; set => _L_EDITSTATEMENTUSER = value; }
        public System.Nullable<Boolean> L_EXECUTE { get => _L_EXECUTE; set => _L_EXECUTE = value; }
        public System.Nullable<Boolean> L_FASPOPORTION { get => _L_FASPOPORTION; set => _L_FASPOPORTION = value; }
        public System.Nullable<Boolean> L_FASPOPTIONS { get => _L_FASPOPTIONS; set => _L_FASPOPTIONS = value; }
        public System.Nullable<Boolean> L_LOCATIONCHANGE { get => _L_LOCATIONCHANGE; set => _L_LOCATIONCHANGE = value; }
        public System.Nullable<Boolean> L_LOCATIONCURRENT { get => _L_LOCATIONCURRENT; set => _L_LOCATIONCURRENT = value; }
        public System.Nullable<Boolean> L_MULTIWG { get => _L_MULTIWG; set => _L_MULTIWG = value; }
        public System.Nullable<Boolean> L_NORMALUSER { get => _L_NORMALUSER; set => _L_NORMALUSER = value; }
        public System.Nullable<Boolean> L_ONLYCURRENTACTION { get => _L_ONLYCURRENTACTION; set => _L_ONLYCURRENTACTION = value; }
        public System.Nullable<Boolean> L_ONLYSALESMAN { get => _L_ONLYSALESMAN; set => _L_ONLYSALESMAN = value; }
        public System.Nullable<Boolean> L_PERMANENTUSER { get => _L_PERMANENTUSER; set => _L_PERMANENTUSER = value; }
        public System.Nullable<Boolean> L_PRICESCHEMEUSER { get => _L_PRICESCHEMEUSER; set => _L_PRICESCHEMEUSER = value; }
        public System.Nullable<Boolean> L_QUERYREGCHEATUSER { get => _L_QUERYREGCHEATUSER; set => _L_QUERYREGCHEATUSER = value; }
        public System.Nullable<Boolean> L_RECEIPTUSER { get => _L_RECEIPTUSER; set => _L_RECEIPTUSER = value; }
        public System.Nullable<Boolean> L_REFUNDUSER { get => _L_REFUNDUSER; set => _L_REFUNDUSER = value; }
        public System.Nullable<Boolean> L_REPEATREGI { get => _L_REPEATREGI; set => _L_REPEATREGI = value; }
        public System.Nullable<Boolean> L_REPRINTDAILYCHEAT { get => _L_REPRINTDAILYCHEAT; set => _L_REPRINTDAILYCHEAT = value; }
        public System.Nullable<Boolean> L_RETAILFINALPRICE { get => _L_RETAILFINALPRICE; set => _L_RETAILFINALPRICE = value; }
        public System.Nullable<Boolean> L_RETAILPROMOTION { get => _L_RETAILPROMOTION; set => _L_RETAILPROMOTION = value; }
        public System.Nullable<Boolean> L_RETAILUSER { get => _L_RETAILUSER; set => _L_RETAILUSER = value; }
        public System.Nullable<Boolean> L_ROUNDDOWNUSER { get => _L_ROUNDDOWNUSER; set => _L_ROUNDDOWNUSER = value; }
        public System.Nullable<Boolean> L_SAVEPIN { get => _L_SAVEPIN; set => _L_SAVEPIN = value; }
        public System.Nullable<Boolean> L_SHIPPINGORSER { get => _L_SHIPPINGORSER; set => _L_SHIPPINGORSER = value; }
        public System.Nullable<Boolean> L_SHOPPOPTION { get => _L_SHOPPOPTION; set => _L_SHOPPOPTION = value; }
        public System.Nullable<Boolean> L_STATEMENTAUTOPRINT { get => _L_STATEMENTAUTOPRINT; set => _L_STATEMENTAUTOPRINT = value; }
        public System.Nullable<Boolean> L_SUPERVISORUSER { get => _L_SUPERVISORUSER; set => _L_SUPERVISORUSER = value; }
        public System.Nullable<Boolean> L_VOIDUSER { get => _L_VOIDUSER; set => _L_VOIDUSER = value; }
        public System.Nullable<Boolean> L_VIEWCOSTUSER { get => _L_VIEWCOSTUSER; set => _L_VIEWCOSTUSER = value; }
        public System.Nullable<Boolean> L_DISCOUNTUSER { get => _L_DISCOUNTUSER; set => _L_DISCOUNTUSER = value; }
        /// <summary>
        /// Returned as stored; GetValueOrDefault() maps null to 0, which can't then be told apart
        /// from an assigned 0.
        /// </summary>
        public System.Nullable<Int32> NBACKUPRETAILGROUP { get => _NBACKUPRETAILGROUP; set => _NBACKUPRETAILGROUP = value; }
        public System.Nullable<Int32> NBRANCHID { get => _NBRANCHID; set => _NBRANCHID = value; }
        public System.Nullable<Int32> NCUSTCATEGORY { get => _NCUSTCATEGORY; set => _NCUSTCATEGORY = value; }
        public System.Nullable<Int32> NEXIT { get => _NEXIT; set => _NEXIT = value; }
        public System.Nullable<Int32> NMULTIPLIERUSER { get => _NMULTIPLIERUSER; set => _NMULTIPLIERUSER = value; }
        public System.Nullable<Int32> NPOSINSTANCENO { get => _NPOSINSTANCENO; set => _NPOSINSTANCENO = value; }
        public System.Nullable<Int32> NQUERYTOTALDISCAMTFROMDAY { get => _NQUERYTOTALDISCAMTFROMDAY; set => _NQUERYTOTALDISCAMTFROMDAY = value; }
        public System.Nullable<Int32> NQUERYTOTALRETAILAMTFROMDAY { get => _NQUERYTOTALRETAILAMTFROMDAY; set => _NQUERYTOTALRETAILAMTFROMDAY = value; }
        public System.Nullable<Int32> NRANGINGSKUFROMQTY { get => _NRANGINGSKUFROMQTY; set => _NRANGINGSKUFROMQTY = value; }
        public System.Nullable<Int32> NRANGINGSKUTOQTY { get => _NRANGINGSKUTOQTY; set => _NRANGINGSKUTOQTY = value; }
        public System.Nullable<Int32> NREPRINTCHEATTYPE { get => _NREPRINTCHEATTYPE; set => _NREPRINTCHEATTYPE = value; }
        public System.Nullable<Int32> NSHOPCOMMLOCCODE { get => _NSHOPCOMMLOCCODE; set => _NSHOPCOMMLOCCODE = value; }
        public System.Nullable<Int32> NUSERDISCAMTCHK { get => _NUSERDISCAMTCHK; set => _NUSERDISCAMTCHK = value; }
        public System.Nullable<Int32> NUSERGROUPID { get => _NUSERGROUPID; set => _NUSERGROUPID = value; }
        public string C_DEFAULTPRICELIST { get => _C_DEFAULTPRICELIST; set => _C_DEFAULTPRICELIST = value; }
    }
    /// <summary>
    /// Fixes the mapped table name as MobileUserPreference regardless of the class name.
    /// </summary>
    [Table("MobileUserPreference")]
    public class MobileUserPreferenceEntity
    {
        /// <summary>
        /// Non-nullable int key-like member, 0 until assigned; it is separate from CUSERID and not
        /// derived from it.
        /// </summary>
        private int _CUNIQUEID;

        /// <summary>
        /// A string here while MobileUserEntity.CUSERID is an int, so matching the two needs a
        /// conversion: int.Parse(null) throws ArgumentNullException, and int.TryParse returns false
        /// for null or non-numeric text.
        /// </summary>
        private string _CUSERID;

        /// <summary>
        /// Holds only what a caller assigns; setting other members never updates it.
        /// </summary>
        private System.Nullable<System.DateTime> _DLASTUPDATED;

        /// <summary>
        /// Nullable ints; null and 0 are distinct, and nothing here checks them against the
        /// C_DEFAULTREG string members below.
        /// </summary>
        private System.Nullable<int> _NREGFROMBRANCHID;

        private System.Nullable<int> _NREGFROMTERMINALID;

        private System.Nullable<int> _NREGLEVEL;

        /// <summary>
        /// String members paired in name with the NREG ids above but stored independently; changing
        /// one side leaves the other unchanged.
        /// </summary>
        private string _C_DEFAULTREGBRANCHCODE;

        private string _C_DEFAULTREGTERMINAL;

        private string _C_LASTBILLLAYOUT;

        /// <summary>
        /// L_COMMISSIONUSER, L_NORMALUSER, L_ONLYSALESMAN, L_EDITCURRENTREGUSER and
        /// L_DELETECUSTSTATEMENTUSER share exact names with MobileUserEntity members, yet are
        /// separate storage; nothing here decides which value applies when the two differ.
        /// </summary>
        private System.Nullable<bool> _L_COMMISSIONUSER;

        private System.Nullable<bool> _L_COUPONUSER;

        private System.Nullable<bool> _L_CUSTADDRESSUSER;

        private System.Nullable<bool> _L_DELETECOMMISSIONUSER;

        private System.Nullable<bool> _L_DELETECUSTADDRESSUSER;

        private System.Nullable<bool> _L_DELETECUSTSTATEMENTUSER;

        private System.Nullable<bool> _L_EDITCOMMISSIONUSER;

        private System.Nullable<bool> _L_EDITCURRENTREGUSER;

        private System.Nullable<bool> _L_INSTAFAILEDUSER;

        private System.Nullable<bool> _L_LOYALTYUSER;

        private System.Nullable<bool> _L_NORMALUSER;

        private System.Nullable<bool> _L_ONLYSALESMAN;

        /// <summary>
        /// Nullable ints with no unit or range fixed here; null must be resolved before arithmetic,
        /// since lifted operators turn any sum with null into null.
        /// </summary>
        private System.Nullable<int> _N_BILLPRINTLAYOUT;

        private System.Nullable<int> _N_VALIDATIONDIALOGTIMEOUT;

        /// <summary>
        /// If used as the digits argument of Math.Round, values outside 0 to 15 throw
        /// ArgumentOutOfRangeException, and a null must be resolved first.
        /// </summary>
        private System.Nullable<int> _NFIXEDDECIMALPLACES;

        private System.Nullable<int> _NLASTBILLREPRINTPAPERSIZE;

        // Public properties over the fields above, for EF and the repositories.
        public int CUNIQUEID { get => _CUNIQUEID; set => _CUNIQUEID = value; }
        /// <summary>
        /// Exposes the string id unchanged; comparisons with MobileUserEntity.CUSERID must convert
        /// one side first.
        /// </summary>
        public string CUSERID { get => _CUSERID; set => _CUSERID = value; }
        public System.Nullable<System.DateTime> DLASTUPDATED { get => _DLASTUPDATED; set => _DLASTUPDATED = value; }
        public System.Nullable<int> NREGFROMBRANCHID { get => _NREGFROMBRANCHID; set => _NREGFROMBRANCHID = value; }
        public System.Nullable<int> NREGFROMTERMINALID { get => _NREGFROMTERMINALID; set => _NREGFROMTERMINALID = value; }
        public System.Nullable<int> NREGLEVEL { get => _NREGLEVEL; set => _NREGLEVEL = value; }
        public string C_DEFAULTREGBRANCHCODE { get => _C_DEFAULTREGBRANCHCODE; set => _C_DEFAULTREGBRANCHCODE = value; }
        public string C_DEFAULTREGTERMINAL { get => _C_DEFAULTREGTERMINAL; set => _C_DEFAULTREGTERMINAL = value; }
        public string C_LASTBILLLAYOUT { get => _C_LASTBILLLAYOUT; set => _C_LASTBILLLAYOUT = value; }
        public System.Nullable<bool> L_COMMISSIONUSER { get => _L_COMMISSIONUSER; set => _L_COMMISSIONUSER = value; }
        public System.Nullable<bool> L_COUPONUSER { get => _L_COUPONUSER; set => _L_COUPONUSER = value; }
        public System.Nullable<bool> L_CUSTADDRESSUSER { get => _L_CUSTADDRESSUSER; set => _L_CUSTADDRESSUSER = value; }
        public System.Nullable<bool> L_DELETECOMMISSIONUSER { get => _L_DELETECOMMISSIONUSER; set => _L_DELETECOMMISSIONUSER = value; }
        public System.Nullable<bool> L_DELETECUSTADDRESSUSER { get => _L_DELETECUSTADDRESSUSER; set => _L_DELETECUSTADDRESSUSER = value; }
        public System.Nullable<bool> L_DELETECUSTSTATEMENTUSER { get => _L_DELETECUSTSTATEMENTUSER; set => _L_DELETECUSTSTATEMENTUSER = value; }
        public System.Nullable<bool> L_EDITCOMMISSIONUSER { get => _L_EDITCOMMISSIONUSER; set => _L_EDITCOMMISSIONUSER = value; }
        public System.Nullable<bool> L_EDITCURRENTREGUSER { get => _L_EDITCURRENTREGUSER; set => _L_EDITCURRENTREGUSER = value; }
        public System.Nullable<bool> L_INSTAFAILEDUSER { get => _L_INSTAFAILEDUSER; set => _L_INSTAFAILEDUSER = value; }
        public System.Nullable<bool> L_LOYALTYUSER { get => _L_LOYALTYUSER; set => _L_LOYALTYUSER = value; }
        public System.Nullable<bool> L_NORMALUSER { get => _L_NORMALUSER; set => _L_NORMALUSER = value; }
        public System.Nullable<bool> L_ONLYSALESMAN { get => _L_ONLYSALESMAN; set => _L_ONLYSALESMAN = value; }
        public System.Nullable<int> N_BILLPRINTLAYOUT { get => _N_BILLPRINTLAYOUT; set => _N_BILLPRINTLAYOUT = value; }
        public System.Nullable<int> N_VALIDATIONDIALOGTIMEOUT { get => _N_VALIDATIONDIALOGTIMEOUT; set => _N_VALIDATIONDIALOGTIMEOUT = value; }
        public System.Nullable<int> NFIXEDDECIMALPLACES { get => _NFIXEDDECIMALPLACES; set => _NFIXEDDECIMALPLACES = value; }
        public System.Nullable<int> NLASTBILLREPRINTPAPERSIZE { get => _NLASTBILLREPRINTPAPERSIZE; set => _NLASTBILLREPRINTPAPERSIZE = value; }
    }
    /// <summary>
    /// Every numeric member here is a non-nullable double or int, so a new instance reads 0 for
    /// each and "unknown" can't be stored apart from zero; only the string members start as null,
    /// and no Table attribute fixes its table name.
    /// </summary>
    public class POSDetEntity
    {
        /// <summary>
        /// Unassigned it reads 0, the same as any other int member of this class.
        /// </summary>
        private int _CUNIQUEID;

        /// <summary>
        /// Non-nullable, so reading a NULL database column into it fails when EF materializes the
        /// row; mapped columns must always hold a number.
        /// </summary>
        private double _NDISCOUNTTOTAL;

        /// <summary>
        /// The two promotion totals are separate fields; neither is derived from the other or from
        /// _NDISCOUNTTOTAL.
        /// </summary>
        private double _NPROMOTIONDISCTOTAL;

        private double _NPROMOTIONDISCTOTAL1;

        /// <summary>
        /// A double, so fractional and negative quantities such as 1.5 or -2 are accepted without
        /// checks.
        /// </summary>
        private double _NQUANTITY;

        /// <summary>
        /// Stored, not computed: changing NQUANTITY from 2 to 3 leaves this value as it was, so a
        /// caller that changes one must update the other itself.
        /// </summary>
        private double _NSELLINGTOTALPRICE;

        private string _CAGENTCODE;

        private string _CCOUPDESCRIPTION;

        private string _CORDERNO;

        private string _CSHIPMENTNO;

        private string _CREMARKS;

        /// <summary>
        /// Non-nullable double; 0 is both its default and a valid assigned value.
        /// </summary>
        private double _NACVALUE;

        /// <summary>
        /// Non-nullable ints through _NITMBONUSPOINTS: a freshly created row carries 0 in each,
        /// which can't be told apart from an assigned 0.
        /// </summary>
        private int _NCHARGEID;

        private int _NDAYSCADUSER4;

        private int _NEXMODE;

        private int _NITEMSTATUS;

        private int _NITMBONUSPOINTS;

        // Public properties over the fields above, for EF and the repositories.
        public int CUNIQUEID { get => _CUNIQUEID; set => _CUNIQUEID = value; }
        /// <summary>
        /// Returns the stored double unchanged; no rounding is applied on get or set.
        /// </summary>
        public double NDISCOUNTTOTAL { get => _NDISCOUNTTOTAL; set => _NDISCOUNTTOTAL = value; }
        public double NPROMOTIONDISCTOTAL { get => _NPROMOTIONDISCTOTAL; set => _NPROMOTIONDISCTOTAL = value; }
        public double NPROMOTIONDISCTOTAL1 { get => _NPROMOTIONDISCTOTAL1; set => _NPROMOTIONDISCTOTAL1 = value; }
        /// <summary>
        /// No guard on set, so zero and negative values pass straight through to storage.
        /// </summary>
        public double NQUANTITY { get => _NQUANTITY; set => _NQUANTITY = value; }
        public double NSELLINGTOTALPRICE { get => _NSELLINGTOTALPRICE; set => _NSELLINGTOTALPRICE = value; }
        public string CAGENTCODE { get => _CAGENTCODE; set => _CAGENTCODE = value; }
        public string CCOUPDESCRIPTION { get => _CCOUPDESCRIPTION; set => _CCOUPDESCRIPTION = value; }
        public string CORDERNO { get => _CORDERNO; set => _CORDERNO = value; }
        public string CSHIPMENTNO { get => _CSHIPMENTNO; set => _CSHIPMENTNO = value; }
        public string CREMARKS { get => _CREMARKS; set => _CREMARKS = value; }
        public double NACVALUE { get => _NACVALUE; set => _NACVALUE = value; }
        /// <summary>
        /// Plain int getters and setters; int has no null, so these can never report a missing
        /// value.
        /// </summary>
        public int NCHARGEID { get => _NCHARGEID; set => _NCHARGEID = value; }
        public int NDAYSCADUSER4 { get => _NDAYSCADUSER4; set => _NDAYSCADUSER4 = value; }
        public int NEXMODE { get => _NEXMODE; set => _NEXMODE = value; }
        public int NITEMSTATUS { get => _NITEMSTATUS; set => _NITEMSTATUS = value; }
        public int NITMBONUSPOINTS { get => _NITMBONUSPOINTS; set => _NITMBONUSPOINTS = value; }
    }
}
