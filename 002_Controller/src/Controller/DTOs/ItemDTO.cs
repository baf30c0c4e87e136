/*
 * Holds one item's data as private instance fields, with no methods or constructors, so nothing is
 * computed and no call order applies. The fields cover identity and naming strings, category and
 * image references, prices and tax rates as double, stock and status flags as bool, lists of
 * tagging, price and stock records, and a nested type for price-wise tax figures. No field has an
 * initializer. Each reference field, including every List and AddressDTO, starts as null, and each
 * numeric or bool field starts as zero or false until something assigns it.
 */
using System.Collections.Generic;

namespace Controller.DTOs
{
    public partial class ItemDTO
    {
        /// <summary>
        /// _manufacturerInfo and _imageCategoryInfo share the AddressDTO type and both begin null,
        /// so a reader must check them before dereferencing.
        /// </summary>
        private AddressDTO _manufacturerInfo;
        /// <summary>
        /// _itemMode, _itemType, _assemblyItemType, _itemMainType and _tabId are short, holding
        /// -32768 to 32767; storing an int here needs an explicit cast, and an unchecked cast of
        /// 40000 wraps to -25536.
        /// </summary>
        private short _itemMode;
        private int _itemId;
        private short _itemType;
        private string _modelCode;
        private string _itemName;
        private string _ledgerAlias;
        private string _nameInOtherLanguages;
        private string _categoryCode;
        private string _categoryName;
        private string _categoryAlias;
        private bool _isItemCategory;
        private string _clsModelCode;
        private string _assemblyItemModelCode;
        private AddressDTO _imageCategoryInfo;
        private string _itemNameInSearchHints;
        private string _catalogueNameInSearchHints;
        private string _itemCodeInSearchHints;
        private string _assemblyItemName;
        private string _groupName;
        /// <summary>
        /// Amounts such as _itemMRP, _exclusivePrice and _floorPrice are binary double, so 0.1 +
        /// 0.2 gives 0.30000000000000004; round before display and compare with a tolerance.
        /// </summary>
        private double _itemMRP;
        private double _exclusivePrice;
        private short _assemblyItemType;
        private double _floorPrice;
        private int _mfgYearId;
        private string _labelContent;
        private string _barcodeContent;
        private string _barcodeTypeCode;
        private string _imageFile;
        private bool _activeStatus;
        private bool _freezeStatus;
        private bool _isNegativeStock;
        private bool _noTxnExistStatus;
        private bool _remarksMandatory;
        private bool _isEdited;
        private int _createdBy;
        private int _approvedBy;
        private int _modifiedBy;
        /// <summary>
        /// _categoryId is long while _itemId is int, so copying a category id above 2147483647 into
        /// an int field with a cast loses its upper bits.
        /// </summary>
        private long _categoryId;
        private string _itemDescription;
        private bool _isAssemblyItem;
        private double _reorderLevel;
        private int _unitId;
        private bool _batchRequired;
        private bool _expiryRequired;
        private bool _serialNoRequired;
        private int _shelfLifeDays;
        private short _warrantyYears;
        private short _warrantyMonths;
        private int _brandId;
        private int _makeId;
        /// <summary>
        /// The rate fields _cgstPer through _cessPer and the per-unit amounts after them are
        /// independent doubles; nothing in this class links them or limits their range.
        /// </summary>
        private double _cgstPer;
        private double _sgstPer;
        private double _igstPer;
        private double _utgstPer;
        private double _cessPer;
        private double _cessAmtPerUnit;
        private double _addCessAmtPerUnit;
        private double _purcRateExclTax;
        private bool _isHaveChild;
        private double _avgCost;
        private double _purcRateRatio;
        private double _sellRateExclTax;
        private short _mfgyear;
        private short _mfgmonth;
        /// <summary>
        /// Like every List field here, _dateWiseHSNInfo is null until assigned, so calling Add on
        /// it first throws NullReferenceException.
        /// </summary>
        private List<DateWiseHSN> _dateWiseHSNInfo;
        private double _minRackStock;
        private double _maxRackStock;
        private string _hsnCode;
        private string _itemHSNName;
        private bool _effectOnGP;
        private List<SaleDiscStructTaggingInfo> _saleDiscStructTaggingInfo;
        private bool _SelfDisc;
        private List<PurcDiscStructTaggingInfo> _purcDiscStructTaggingInfo;
        private double _purSelfDiscPer;
        private double _purSelfDiscAmt;
        private string _itemOPLocCode;
        private string _itemOPMCLocCode;
        private bool _markupStat;
        private List<SaleMarkupStructTaggingInfo> _saleMarkupStructTaggingInfo;
        private bool _purcMarkupStat;
        private List<PurcMarkupStructTaggingInfo> _purcMarkupStructTaggingInfo;
        private bool _applySalePriceCalc;
        private bool _excl;
        private bool _incl;
        private double _gpAmtForMargin;
        private double _saleQtyForMargin;
        private double _handlingCharges;
        private double _currentSaleMarkupPer;
        private double _currentSaleMarkupAmt;
        private double _currentPurcMarkupPer;
        private double _currentPurcMarkupAmt;
        private double _freightCharges;
        private bool _isPriceWiseTax;
        /// <summary>
        /// _currentPriceWiseTax and _lastPriceWiseTax each refer to a separate PriceWiseTaxInfoDTO,
        /// and both begin null.
        /// </summary>
        private PriceWiseTaxInfoDTO _currentPriceWiseTax;
        private PriceWiseTaxInfoDTO _lastPriceWiseTax;
        private int _belongStoreId;
        private bool _loWStock;
        private bool _saleMaterial;
        private int _curUseCompanyId;
        private int _itemGroupId;
        private int _discountHsnId;
        private string _packageUnit;
        private string _alternateUnit;
        private string _sizeName;
        private short _itemMainType;
        private bool _itemHasVariants;
        private bool _purcMaterial;
        private bool _consumableMaterial;
        private bool _isService;
        private string _directLedAliasCode;
        private bool _compLedStatus;
        private string _compLedAliasCode;
        private List<int> _purcMarkupParamIds;
        private int _purcMarkUpStructureID;
        private bool _isDominantItem;
        private string _imageUrl;
        private bool _discountAbsorbStatus;
        private bool _groupStock;
        private bool _assignPriceAfterInwardStatus;
        private bool _assignPriceAfterSalesStatus;
        private short _tabId;
        private bool _isImportedItem;
        private double _discountValue;
        private double _costPriceDiffPer;
        /// <summary>
        /// _mOQ is double and can hold fractional quantities, while _qty and _packingQty are int
        /// and hold whole numbers only.
        /// </summary>
        private double _mOQ;
        private int _discountType;
        private int _discStructTypId;
        private int _markupStructTypId;

        private List<MCWiseCriticalInfo> _MCWiseCriticalInfo;
        private List<OPMCStockDetail> _OPMCStockDetail;
        private List<BranchWisePriceInfo> _branchWisePriceInfo;
        private List<SaleMultiPricesInfo> _saleMultiPricesInfo;
        private List<PurcMultiPricesInfo> _purcMultiPricesInfo;
        private List<MultipleAlias> _multipleAlias;

        private string _categoryFullPath;
        private long _categoryParentId;
        private string _clsInvModelCode;
        private string _assmInvModelCode;
        private string _imagePath;
        private bool _hasVariants;
        private bool _itemHaveSize;
        private int _tenantId;
        private string _imageFileName;
        private int _qty;
        private bool _multiPacking;
        private int _uIDTypId;
        private bool _statSign;
        private int _noOfDecimals;
        private bool _hsnwiseExpense;
        private int _uomId;
        private int _altUomId;
        private string _uOMCode;
        private int _packingQty;
        private bool _discShareInPercentage;
        private List<CompDetails> _compDetails;
        private int _branchId;
        private int _finYearId;
        private double _conversionRate;
        private int _colourId;
        private int _sizeId;
        private int _yearId;
        private int _rackId;
        private int _binId;
        private int _supplierId;
        private int _manufacturerId;
        private bool _hSNInEntryTransactions;
        private string _assemblyItemHSNCode;
        private bool _instockEditItem;
        private bool _purcRateCostingCalcForTC;
        private double _itemWeight;
        private int _compId;
        private bool _approvalRequired;
        private int _masterTypId;
        private List<ParamStockDetails> _paramStockDetails;
        /// <summary>
        /// _approvalDetails is a single reference rather than a list, so it holds one
        /// ApprovalDetailsDTO per item and begins null.
        /// </summary>
        private ApprovalDetailsDTO _approvalDetails;

        /// <summary>
        /// Outside code names this nested public type ItemDTO.PriceWiseTaxInfoDTO. It has seven
        /// double fields and two int fields, all starting at zero.
        /// </summary>
        public class PriceWiseTaxInfoDTO
        {
            private double _landingCost;
            private double _profitPer;
            private double _profitAmt;
            private double _exclPrice;
            private double _sgstPer;
            private double _cgstPer;
            private int _chlnJwDocId;
            private int _chlnJwManualSlNo;
            private double _inclPrice;
        }
    }
}
