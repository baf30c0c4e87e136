using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    /// <summary>
    /// Fields only and no members, so these values can be set and read only from inside the class.
    /// Any mapping or binding code has to reach the private fields directly.
    /// </summary>
    public class MasterAddressInfoEntity
    {
        private int _ID;

        private string _CMASTERID;

        private string _CNAME;

        private string _CPERSONTITLE;

        private string _CADDRESS1;

        private string _CADDRESS2;

        private string _CADDRESS3;

        private string _CADDRESS4;

        private string _CPOSTCODE;

        private string _CCOUNTRYCODE;

        private string _CCOUNTRYNAME;

        private string _CSTATECODE;

        private string _CSTATENAME;

        private string _CCITYCODE;

        private string _CCITYNAME;

        private string _CAREACODE;

        private string _CAREANAME;

        private string _CPHONE1;

        private string _CPHONE2;

        private string _CFAX1;

        private string _CFAX2;

        private string _CHP;

        private string _CEMAILADDRESS;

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
        /// The id fields are nullable, so "not set" stays distinct from 0. Code reading them must
        /// check HasValue rather than assume 0 means absent.
        /// </summary>
        private System.Nullable<int> _CCURRENCYID;

        private System.Nullable<int> _CINCOTERMID;

        private System.Nullable<int> _CTERMID;

        private System.Nullable<int> _CSHIPMENTMODEID;

        private System.Nullable<int> _CBANKID;

        private System.Nullable<int> _CBANKACCOUNTID;

        private string _CACCTASSETCODE;

        private string _CACCTREVCODE;

        private string _CMASTERTYPE;

        private string _CBANKACCOUNTNO;

        private string _CBANKACCOUNTTYPE;

        private string _CBANKACCOUNTNAME;

        /// <summary>
        /// All dates here are nullable. A record with no date keeps null instead of
        /// DateTime.MinValue, so comparisons and sorting must handle null first.
        /// </summary>
        private System.Nullable<System.DateTime> _DADDDATE;

        private System.Nullable<System.DateTime> _DLASTUPDATE;

        private System.Nullable<System.DateTime> _EXPORTDATE;

        private System.Nullable<System.DateTime> _IMPORTDATE;

        private System.Nullable<System.DateTime> _EXPIREDDATE;

        private System.Nullable<System.DateTime> _DTCLEARINGEXPIRYDATE;

        private System.Nullable<System.DateTime> _DTCUSTOMSEXPIRYDATE;

        private System.Nullable<System.DateTime> _DTCUSTOMSVALIDITYDATE;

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
        /// This is a nullable double, so null means no value and 0.0 is a real zero. As binary
        /// floating point, a value such as 0.1 is not held exactly.
        /// </summary>
        private System.Nullable<double> _NTOLDISCOUNTVALUE;

        /// <summary>
        /// This is a short, not an int, so values beyond 32767 cannot be stored here.
        /// </summary>
        private System.Nullable<short> _NCURTYPE;

        private string _CBROADCASTVENDOR;

        private string _CONETIMECUST;

        private string _UDF_SINAMEBOARD;

        private string _CTAXID;

        private string _CTAXADDRESS;
        /// <summary>
        /// This is the only reference to another record type in this class. It is an object
        /// reference, not an id, so it can be null when the related record is not loaded.
        /// </summary>
        private Master1Entity _Master1;
    }
    /// <summary>
    /// Running receivable and payable figures. Each kind of document appears twice, once with an OS
    /// suffix and once without, so updates must keep the matching pair in step.
    /// </summary>
    public class MasterSupportEntity
    {
        private int _CUNIQUEID;

        private System.Nullable<int> _CAPINVID;

        private System.Nullable<int> _CARINVID;

        private System.Nullable<int> _CCSBRANCHID;

        private System.Nullable<int> _CCSPERSONID;

        private System.Nullable<int> _CEREBRANCHID;

        private System.Nullable<int> _CERENUMBERID;

        /// <summary>
        /// Amounts are nullable doubles. Summing them with + gives null if any term is null, so
        /// totals need a default such as GetValueOrDefault() before adding.
        /// </summary>
        private System.Nullable<double> _NARINVAMTOS;

        private System.Nullable<double> _NARCRAMTOS;

        private System.Nullable<double> _NARCNAMTOS;

        private System.Nullable<double> _NARDRAMTOS;

        private System.Nullable<double> _NAPINVAMTOS;

        private System.Nullable<double> _NAPDRAMTOS;

        private System.Nullable<double> _NAPCNAMTOS;

        private System.Nullable<double> _NAPCRAMTOS;

        private System.Nullable<double> _NARINVAMT;

        private System.Nullable<double> _NARCRAMT;

        private System.Nullable<double> _NARCNAMT;

        private System.Nullable<double> _NARDRAMT;

        private System.Nullable<double> _NAPINVAMT;

        private System.Nullable<double> _NAPDRAMT;

        private System.Nullable<double> _NAPCNAMT;

        private System.Nullable<double> _NAPCRAMT;

        /// <summary>
        /// Counts are nullable shorts with a maximum of 32767. Incrementing past that wraps to
        /// negative in an unchecked context, or throws in a checked one.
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

        private System.Nullable<DateTime> _DAROPENINGDATE;

        private System.Nullable<DateTime> _DAPOPENINGDATE;

        private System.Nullable<DateTime> _DCSCREDITREVIEWDATE;

        private System.Nullable<DateTime> _DARINVDATE;

        private System.Nullable<short> _NAPVALIDATION;

        private System.Nullable<short> _NARVALIDATION;

        private string _CCSIDENTITY;

        private string _CCSISSUEPLACE;

        private string _CCREDITRATINGDESC;

        private string _CCSSERVICECODE;

        private string _CCUSTSERVICECODE;

        /// <summary>
        /// These flags are tri-state: true, false or null. Testing them with == true treats null
        /// the same as false.
        /// </summary>
        private System.Nullable<bool> _CCSADDRESSEXISTS;

        private System.Nullable<bool> _CCSISINSTALLMENT;

        private System.Nullable<bool> _CCSCREDITBLACKLIST;

        private System.Nullable<bool> _CCSONETIME;

        private System.Nullable<bool> _CCSONETIMECUST;

        private System.Nullable<bool> _CCSNODRAFTCHQ;

        private string _CCITYCODE;

        /// <summary>
        /// This is a short like the counts above, so the same 32767 upper bound applies.
        /// </summary>
        private System.Nullable<short> _CCREDITRATING;
    }
    /// <summary>
    /// The Table attribute fixes the table name, so renaming the class does not change the table it
    /// maps to.
    /// </summary>
    [Table("MobileUser")]
    public class MobileUserEntity
    {
        private int _CUSERID;

        private string _CUSERNAME;

        private string _CPASSWORD;

        /// <summary>
        /// This is a nullable Int32, so a user with no level stored reads as null, not 0.
        /// </summary>
        private System.Nullable<Int32> _NUSERLEVEL;

        /// <summary>
        /// Each right below is a nullable Boolean. A null right has no value of its own, so callers
        /// must choose whether null grants or denies before testing it.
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
        /// The From and To fields below come in pairs. Nothing in this class ensures that the From
        /// value does not exceed the To value.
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

        private string _C_DEFAULTPRICELIST;
    }
    /// <summary>
    /// The Table attribute fixes the table name here too, independent of the class name.
    /// </summary>
    [Table("MobileUserPreference")]
    public class MobileUserPreferenceEntity
    {
        private int _CUNIQUEID;

        /// <summary>
        /// This user id is a string, while the user id in MobileUserEntity is an int. Matching the
        /// two requires a conversion, and any text that does not parse as an int will not match.
        /// </summary>
        private string _CUSERID;

        private System.Nullable<System.DateTime> _DLASTUPDATED;

        private System.Nullable<int> _NREGFROMBRANCHID;

        private System.Nullable<int> _NREGFROMTERMINALID;

        private System.Nullable<int> _NREGLEVEL;

        private string _C_DEFAULTREGBRANCHCODE;

        private string _C_DEFAULTREGTERMINAL;

        private string _C_LASTBILLLAYOUT;

        /// <summary>
        /// Several flags here share names with rights in MobileUserEntity. They are separate
        /// fields, so changing one does not change the other.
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

        private System.Nullable<int> _N_BILLPRINTLAYOUT;

        private System.Nullable<int> _N_VALIDATIONDIALOGTIMEOUT;

        /// <summary>
        /// This is a nullable int. A negative value or null is not rejected here, so code that
        /// rounds with it must bound-check first.
        /// </summary>
        private System.Nullable<int> _NFIXEDDECIMALPLACES;

        private System.Nullable<int> _NLASTBILLREPRINTPAPERSIZE;
    }
    /// <summary>
    /// Unlike the records above, the numeric fields here are not nullable. A new instance starts at
    /// 0 and 0.0, so an unset value cannot be told apart from a real zero.
    /// </summary>
    public class POSDetEntity
    {
        private int _CUNIQUEID;

        private double _NDISCOUNTTOTAL;

        private double _NPROMOTIONDISCTOTAL;

        /// <summary>
        /// This is a second promotion discount total held beside the first. Both are kept
        /// separately and neither is derived from the other here.
        /// </summary>
        private double _NPROMOTIONDISCTOTAL1;

        /// <summary>
        /// The quantity is a double, so fractional quantities are allowed and sums can carry
        /// floating-point rounding.
        /// </summary>
        private double _NQUANTITY;

        private double _NSELLINGTOTALPRICE;

        private string _CAGENTCODE;

        private string _CCOUPDESCRIPTION;

        private string _CORDERNO;

        private string _CSHIPMENTNO;

        private string _CREMARKS;

        private double _NACVALUE;

        /// <summary>
        /// These ints default to 0, so 0 is what any line that never set them will hold.
        /// </summary>
        private int _NCHARGEID;

        private int _NDAYSCADUSER4;

        private int _NEXMODE;

        private int _NITEMSTATUS;

        private int _NITMBONUSPOINTS;
    }
}
