/*
 * Carries one address record with contact, shipping and delivery-tracking, bank and
 * tax-registration details as private fields of a partial class. Text fields start as null and
 * codes at 0. Nullable dates and the transport flag start as null. Extra values hang off an
 * OptionalFieldsDTO.
 */
#region

using System;

#endregion

namespace Controller.DTOs
{
    public partial class AddressDTO
    {
        private string _addressLine1;
        private string _addressLine2;
        private string _addressLine3;
        private string _addressLine4;
        private string _addressLine5;
        private string _pIN;
        /// <summary>
        /// Country and state codes are long, not nullable, so an unassigned code reads 0 rather
        /// than null.
        /// </summary>
        private long _countryCode;
        private string _eMail;
        private long _stateCode;
        private string _cc;
        private string _buyerPlace;
        private string _mobile;
        private string _buyerState;
        private string _telephone;
        private string _transport;
        private string _vehicleNo;
        /// <summary>
        /// Three-state flag: true, false, or null when no choice has been stored.
        /// </summary>
        private bool? _withTransport;
        private string _deliveryType;
        private string _goDownName;
        private string _destination;
        private string _packing;
        private string _delivery;
        private string _sONo;
        private string _receivedBy;
        private string _bookNo;
        private string _srNo;
        private string _kindAttention;
        private string _accountGroup;
        private string _courierName;
        private string _parcelType;
        private string _grFormNo;
        /// <summary>
        /// The GR and LR dates are strings, unlike the DateTime? fields below, so this class stores
        /// them as text with no date checking.
        /// </summary>
        private string _grDate;
        private string _deliveryPartner;
        private string _deliveryStatus;
        private string _receiptNo;
        private string _lrNo;
        private string _lrDate;
        private string _eWayBillNo;
        /// <summary>
        /// _taxID is a double while _taxNo is a string; a double holds whole numbers exactly only
        /// up to 2^53, which is 9,007,199,254,740,992.
        /// </summary>
        private double _taxID;
        private string _taxNo;
        private string _tracking;
        /// <summary>
        /// Every date from here is nullable, so null marks a step with no time recorded instead of
        /// a DateTime.MinValue placeholder.
        /// </summary>
        private DateTime? _shippingDate;
        private DateTime? _endDate;
        private DateTime? _reachedDate;
        private DateTime? _receivedDate;
        private DateTime? _paymentDate;
        private DateTime? _approxDate;
        private DateTime? _dispatchDate;
        private DateTime? _deliveriedDate;
        private string _banAcNo;
        private string _banName;
        private string _ifsc;
        private string _swiftCode;
        private string _branchName;
        private string _bankAddr;
        private string _intermediaryBank;
        private string _branchCode;
        private string _bankAddr2;
        private string _interSWIFT;
        private string _panNo;
        private string _gstNo;
        private string _beneficiaryName;
        private string _beneficiaryAddress;
        private OptionalFieldsDTO _optionalFields;
        private string _deliverByRoad;
        private string _pickUpLocation;
    }
}
