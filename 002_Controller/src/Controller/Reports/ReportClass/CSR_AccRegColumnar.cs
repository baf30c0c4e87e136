using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Domain.DTOs;
using Domain.Entities;
using Domain.Enums;
using Domain.Enums.Constants;
using Domain.Inx.Wheat.Constants;
using Domain.Inx.Wheat.Extensions;
using Heimdall.DBContext;
using System.Collections.Generic;
using System.Security.Cryptography;
using Controller.Interfaces;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Columnar account register.
    /// </summary>
    public class CSR_AccRegColumnar : IScreenReport
    {
        /// <summary>
        /// Limits on columns: 44 by default, 74 dynamic, 207 static in general and 30 static in the
        /// JXL case.
        /// </summary>
        private const int DEF_MAX_COLUMNS = 44;
        private const int MAX_DYNAMIC_COLUMNS = 74;
        private const int JXL_MAX_STATIC_COLUMNS = 30;
        private const int MAX_STATIC_COLUMNS = 207;
        private static readonly HashSet<int> ADDITIONAL_PARAMS_FLDS;
        private RepOptionsDTO repOptions;
        private int recGrp;
        private List<SRFieldInfoDTO> srFields;
        private List<AccRegFldDTO> accRegFlds;
        private bool hasProTaxParam2;
        private int[] greenStaticIncols;
        private long addParamF19n21;
        private bool supportSlAmtSepDispField;
        private int modVchInvalidCols;
        /// <summary>
        /// Working amounts: the plain amount, the rounded amount and the net amount.
        /// </summary>
        private double amt;
        private double amtRnd;
        private double amtNet;
        private int dynamicColCount;
        /// <summary>
        /// The HSN rows and the tax values from the last lookup are kept so the same voucher is not
        /// fetched again.
        /// </summary>
        private List<VchGSTSumItemWiseEntity> cachedHSN;
        private int cachedHsnNo;
        private double cachedIGSTAmt;
        private double cachedIGSTPer;
        private double cachedCGSTAmt;
        /// <summary>
        /// Cached X values for template columns, keyed by column.
        /// </summary>
        private Dictionary<int, double> templateColXValCache;
        /// <summary>
        /// The field groups below are static and decide which extra data has to be loaded for each
        /// column.
        /// </summary>
        private static readonly HashSet<string> AdjRefVchs;
        private static readonly HashSet<int> RateFields;
        private static readonly HashSet<int> QtyFields;
        private static readonly HashSet<int> ExtParamFields;
        private static readonly HashSet<int> GSTOfferFields;
        private static readonly HashSet<int> StockParamFields;
        private static readonly HashSet<int> ChequeFields;
        private static readonly HashSet<int> StockAsClosingOpCsFields;
        private static readonly HashSet<int> GSTAmtOffer;
        private static readonly HashSet<int> TaxParam1Fields;
        private static readonly HashSet<int> TaxParamFields;
        private static readonly HashSet<int> KitBOMFields;
        private static readonly HashSet<int> HSNQtyWsFields;
        private static readonly HashSet<int> MiscFields;
        private static readonly HashSet<int> MiscFields2;
    }
}
