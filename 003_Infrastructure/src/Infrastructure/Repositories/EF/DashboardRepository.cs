/*
 * Declares the in-memory row shapes and cached lists the dashboard works from, and the dashboard
 * repository's fields. DashboardDataStore holds lists and int-keyed lookups of voucher,
 * bill-reference, balance, master, address and GST rows, with flags for each kind of change.
 * DashboardRepository keeps its context and connections per instance. Its user-wise code lists,
 * the data store and their loaded flags are static, shared by every instance, with a static lock
 * object beside each group.
 */
using Controller.Interfaces;
using Domain.Entities;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity;
using Domain;
using Domain.Constants;
using Domain.DTO;
using Domain.Enums;
using Domain.Extensions;
using Domain.ViewModels;
using Infrastructure.Constants;
using Infrastructure.Database.DatabaseContext;
using Infrastructure.Initializer;

namespace Infrastructure.Repositories.EF
{
    public partial class DashboardDataStore
    {
        /// <summary>
        /// Vouchers and sale orders are kept in separate lists with the same row shape.
        /// </summary>
        private List<Tran1Row> oTran1;
        private List<Tran1Row> oTSaleOrder;
        private List<Tran2ItemRow> oTran2Item;
        private List<Tran2AccRow> oTran2Acc;
        private List<Tran2AccRow> oTran2AccSaleOrder;
        private List<Tran2ItemRow> oTran2ItemSaleOrder;
        private List<Tran3Row> oTran3;
        private Dictionary<string, Tran4Row> oMap;
        private List<Tran4Row> oVchBills;

        /// <summary>
        /// Lookups keyed by an int code, so a row is found without scanning a list.
        /// </summary>
        private Dictionary<int, Master1Row> oMaster1Lookup;
        private Dictionary<int, Folio1Row> oFolio1Lookup;
        /// <summary>
        /// Balance rows for accounts and for items are held in separate lists of the same shape.
        /// </summary>
        private List<DailySumRow> oBalData;
        private int oMaxFy;
        private bool _loaded;
        private List<MasterSupportRow> oMS;
        private List<VchGSTSumRow> oGSTSum;
        private Dictionary<int, VchOtherInfoRow> oVchOtherInfoLookup;
        private Dictionary<int, MasterAddressInfoRow> oAccAddrLookup;
        private Dictionary<int, Folio1Row> oItemFolio1Lookup;
        private List<DailySumRow> oItemBalData;
        private List<Tran2AccRow> oTran2ACSurch;
        private List<Tran2AccRow> oTran2SExpAcc;
        private bool _hasVoucherDataChanged;
        private bool _hasBalanceDataChanged;
        private bool _hasOtherInfoChanged;
        private bool _hasCriticalChangeSinceLastNotify;

        /// <summary>
        /// Every row class here is a plain class with public fields; they are not entity types, so
        /// the context does not track them.
        /// </summary>
        public class DailySumRow
        {
            public int MasterCode1;
            public int MasterCode2;
            public DateTime Date;
            public double Dr1;
            public double Cr1;
            public double Dr2;
            public double Cr2;
            public double D1;
            public double D2;
            public double D3;
            public double D4;
        }

        /// <summary>
        /// A master code and a fixed set of numbered double fields; a column with no field here
        /// cannot be held.
        /// </summary>
        public class Folio1Row
        {
            public int MasterCode;
            public double D1;
            public double D2;
            public double D3;
            public double D11;
            public double D12;
            public double D13;
            public double D14;
            public double D15;
            public double D16;
            public double D17;
            public double D18;
            public double D19;
            public double D20;
            public double D21;
            public double D23;
            public double D24;
            public double D25;
            public double D26;
            public double D27;
            public double D28;
            public double D29;
            public double D30;
            public double D31;
            public double D32;
            public double D33;
            public double D83;
            public double D84;
            public double D85;
            public double D86;
            public double D87;
            public double D88;
            public double D89;
            public double D90;
            public double D91;
            public double D92;
            public double D93;
            public double D94;
        }

        /// <summary>
        /// Numeric fields are non-nullable, so a null column must become a value when a row is
        /// copied in.
        /// </summary>
        public class Master1Row
        {
            public int Code;
            public string Name;
            public short MasterType;
            public int ParentGrp;
            public short I1;
            public short I3;
            public int I4;
            public short I8;
            public short I10;
            public short I14;
            public double D1;
            public double D4;
            public double D5;
            public double D9;
            public double D22;
            public short CM1;
            public short CM2;
            public bool B11;
            public bool B19;
            public bool B21;
            public bool B26;
            public bool B27;
        }

        /// <summary>
        /// oAccAddrLookup keys these by an int.
        /// </summary>
        public class MasterAddressInfoRow
        {
            public int MasterCode;
            public double Distance;
            public string GSTNo;
        }

        public class MasterSupportRow
        {
            public int MasterCode;
            public int CM1;
            public double D7;
            public DateTime Date;
            public int I1;
        }

        /// <summary>
        /// Dates are non-nullable here, unlike VchHeaderRow's in InvoiceRepository.
        /// </summary>
        public class Tran1Row
        {
            public int VchCode;
            public short VchType;
            public DateTime Date;
            public double VchAmtBaseCur;
            public double VchSalePurcAmt;
            public int VchSeriesCode;
            public int MasterCode1;
            public int MasterCode2;
            public int CM1;
            public short TranType;
            public short ApprovalStatus;
            public double CurConRate;
            public string EInvAckNo;
            public short GSTRectype;
        }

        /// <summary>
        /// One shape serves the account lines, the sale-order account lines and the two other
        /// account-line lists of the store.
        /// </summary>
        public class Tran2AccRow
        {
            public double Value1;
            public int MasterCode1;
            public short VchType;
            public DateTime Date;
            public int VchSeriesCode;
            public int VchCode;
        }

        public class Tran2ItemRow
        {
            public double Value1;
            public double Value2;
            public double Value3;
            public double D6;
            public double D8;
            public double D13;
            public int MasterCode1;
            public int MasterCode2;
            public short VchType;
            public DateTime Date;
            public int VchCode;
            public string VchNo;
            public int SrNo;
            public short CM3;
            public short TranType;
            public double Balance1;
            public int VchSeriesCode;
            public short RecType;
        }

        /// <summary>
        /// DueDate is non-nullable, so a reference with no due date needs a value chosen when it is
        /// copied in.
        /// </summary>
        public class Tran3Row
        {
            public int RefCode;
            public double Value1;
            public double Value2;
            public int MasterCode1;
            public int CM1;
            public DateTime Date;
            public short RecType;
            public short VchType;
            public short TranType;
            public short Method;
            public short ApprovalStatus;
            public int No;
            public int VchCode;
            public int MasterCode2;
            public DateTime DueDate;
        }

        public class Tran4Row
        {
            public double D1;
            public double D2;
            public double D3;
            public int MasterCode1;
            public int MasterCode2;
        }

        /// <summary>
        /// Per-voucher GST totals together with the party, dealer type and GSTIN.
        /// </summary>
        public class VchGSTSumRow
        {
            public int VchCode;
            public int PartyCode;
            public int STPTCode;
            public string VchNo;
            public DateTime VchDate;
            public short VchType;
            public int TypeOfDealer;
            public short RecType;
            public double TaxableAmt;
            public double ActualSaleAmt;
            public double TaxAmt;
            public double TaxAmt1;
            public double SurchargeAmt;
            public double ACessAmt;
            public string GSTIN;
            public int I3;
        }

        /// <summary>
        /// PurchaseBillDate is held as text, not as a date.
        /// </summary>
        public class VchOtherInfoRow
        {
            public int VchCode;
            public string PurchaseBillDate;
            public bool EWayBillReqd;
            public string Form31No;
            public bool EInvoiceReq;
        }
    }

    public partial class DashboardRepository : IDisposable, IDashboardRepository
    {
        /// <summary>
        /// Per-instance fields, next to the static ones below.
        /// </summary>
        private IMasterDbContext oDbContext;
        private DbConnection conn;
        private bool isConnOwned;
        private DbConnection readConn;

        /// <summary>
        /// Static, so these results survive from one repository instance to the next.
        /// </summary>
        private static UserWiseResult lastUserWiseResult;
        private static UserWiseResult prevUserWiseResult;
        /// <summary>
        /// Static user-wise code lists; together with userWiseLoaded, userWiseRestricted and
        /// userWiseLock, all instances share them.
        /// </summary>
        private static List<int> userAccountCodes;
        private static List<int> userItemCodes;
        private static List<int> userGroupCodes;
        private static List<int> userMaterialCenters;
        private static List<int> userVchSeries;
        private static bool userWiseLoaded;
        private static bool userWiseRestricted;
        private static readonly object userWiseLock = new object();

        /// <summary>
        /// Per-instance balance totals, unlike the shared data store.
        /// </summary>
        private double openingBal;
        private double closingBal;
        private double totalDebit;
        private double totalCredit;
        private double netBal;

        /// <summary>
        /// Static, so one data store serves the whole process, with dataStoreLoaded and
        /// dataStoreLock beside it.
        /// </summary>
        private static DashboardDataStore dataStore;
        private static bool dataStoreLoaded;
        private static readonly object dataStoreLock = new object();
        private const int BATCH_SIZE = 500;
        private static int loadVersion;
    }
}
