/*
 * Declares the private state of one account record as fields of a partial class. It covers names,
 * balances, credit and interest figures, tax codes, flags and many link IDs. A nested class holds
 * a valuation method's type and name against a master ID. No field has an initialiser, so
 * reference-typed members (lists, AddressDTO, ApprovalDetailsDTO) read null and value types read 0
 * or false until assigned.
 */
#region

using System.Collections.Generic;
using System.Resources;

#endregion

namespace Controller.DTOs
{
    public partial class AccountDTO
    {
        /// <summary>
        /// Nested type with three private fields and no constructor, so its valuation type, name
        /// and master ID start as 0, null and 0.
        /// </summary>
        public class MasterSeriesGroupDTO
        {
            private int _valuationMethodType;
            private string _valuationMethodName;
            private int _mastID;
        }

        private short _mastType;
        private int _acid;
        private bool _dispInventory;
        private string _acName;
        private string _legalName;
        private string _acAlias;
        private string _groupName;
        /// <summary>
        /// Nullable, so null is kept apart from a group ID of 0; reading .Value while it is null
        /// throws InvalidOperationException.
        /// </summary>
        private int? _defaultGID;

        /// <summary>
        /// Balances here are double, a binary type: 0.1 + 0.2 gives 0.30000000000000004, so sums of
        /// these values may not match a decimal total exactly.
        /// </summary>
        private double _currentBalance;
        private double _openingBalance;

        private bool _isCashOrBankCategory;
        private bool _isCustomer;
        private string _accountType;

        private bool _maintainBillByBill;
        private int _acDefaultInstCode;
        private double _creditLimit;
        private bool _isMultiCompany;
        private bool _isMultiCurrency;
        private string _accountTypeClsMain;
        /// <summary>
        /// Collections such as this one start as null, not as an empty list, because nothing here
        /// creates them.
        /// </summary>
        private List<MultipleAlias> _multipleAlias;
        private AddressDTO _address;
        private List<BillByBillDetDto> _balanceBills;
        /// <summary>
        /// _balance and _changedBalance share the element type OpDetailDTO; assigning one list
        /// object to both would make a change through either field visible through the other.
        /// </summary>
        private List<OpDetailDTO> _balance;
        private List<OpDetailDTO> _changedBalance;
        private int _sID;
        private bool _fromServer;
        private List<AccOpBalMultiCurrDTO> _currencyBalances;
        private bool _forceCheckBalance;
        private bool _isRegionChecked;
        private int _hoBalanceRegID;
        private int _selectedHOBalanceRegID;
        private bool _isAuthoriseOnHOBalance;
        private double _intAccrued;
        private double _intPaid;
        private double _currIntAccrued;
        private double _currIntPaid;
        private double _advanceAmtFromDB;
        private bool _allowChkDup;
        private bool _chkDupDoneOnce;
        private bool _showDeletedAccounts;
        private string _salesPurchaseType;
        private int _accountTypeAutoID;
        private int _locationID;
        private bool _showRules;
        private string _subLedType;
        private string _superCatGroupGUID;
        private int _suggestForID;
        private int _subLedTypeID;
        private string _salesPersonType;
        /// <summary>
        /// These link, parent, guardian and reference IDs are long while most IDs in this class are
        /// int; an unchecked cast to int keeps only the low 32 bits, so 2,147,483,648 becomes
        /// -2,147,483,648.
        /// </summary>
        private long _linkRegAccountID;
        private long _linkAccountID;
        private int _paymentTermID;
        private long _parentAccountID;
        private long _guardian;
        private long _lastModified;
        private bool _visaExpiryRequired;
        private string _accountTagID;
        private string _interBranchAccountType;
        private string _subledgerCode;
        private string _businessLocation;
        private int _subscriptionPlanID;
        private int _tallyServicePackID;
        private bool _isPerpectiveAccount;
        private string _priceListIDs;
        private string _legalNameInArabic;
        private bool _accIsAuthorised;
        private string _accountVerificationStatus;
        private ApprovalDetailsDTO _pendingApproval;
        private bool _isNant;
        private bool _isVendor;
        private bool _isEmployee;
        private bool _plAccount;
        private long _refAccountID;
        private long _refRegID;
        private bool _isTDSOverridden;
        private bool _esi;
        private string _accountType2;
        private string _interBranchAccountGUID;
        private bool _isTCSOverridden;
        private string _poBox;
        private string _website;
        private string _alterID;
        private string _creditPeriod;
        private int _billCreditPeriod;
        private string _fGCBatch;
        private double _interestRate;
        private double _discountPercent;
        private int _billWiseEntryMethod;
        private string _multiAdd;
        private string _replicaID;
        private string _paymentMethodGUID;
        private string _hsn;
        private List<DateWiseHSN> _dateWiseHSNList;
        private int _accountClsID;
        private int _acDefaultSalesGroupCode;
        private bool _rootLocationApplicable;
        private bool _roundPayable;
        private bool _beforeTax;
        private int _localTaxCategoryCode;
        private int _localTaxPercent;
        private string _purchaseType;
        private int _groupCode;
        private string _purchaseTypeGUID;
        private string _salesTypeGUID;
        /// <summary>
        /// Nullable short codes: null is kept apart from 0, and a set value lies between -32,768
        /// and 32,767.
        /// </summary>
        private short? _localSalesTaxCategoryCode;
        private short? _localPurchaseTaxCategoryCode;
    }
}
