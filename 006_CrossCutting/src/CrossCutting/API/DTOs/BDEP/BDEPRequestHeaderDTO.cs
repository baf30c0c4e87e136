/*
 * Holds the values of one request header as private strings. These cover caller identity and
 * names, original and additional documents, channel, location and device, transaction and account
 * details, personal and contact data, staff and application info, and process and response status.
 * Each value is its own field, with no validation, parsing or default beyond null.
 */
namespace CrossCutting.API.DTOs.BDEP
{
    public class BDEPRequestHeaderDTO
    {
        private string _secondLastName;
        private string _city;
        private string _password;
        private string _additionalDocumentReferenceID;
        private string _region;
        private string _originalDocumentType;
        private string _originalDocumentNumber;
        private string _user;
        private string _client;
        private string _staffIndicator;
        private string _subsidiary;
        private string _holdingName;
        private string _empowermentCode;
        private string _additionalDocumentNumber;
        private string _commercialInvoice;
        private string _referralGuide;
        private string _impexDocumentNumber;
        private string _nameSubModel;
        /// <summary>
        /// Latitude and longitude are kept as text, so no coordinate range or numeric format is
        /// checked here.
        /// </summary>
        private string _latitude;
        private string _channel;
        private string _jrcCode;
        private string _cboc;
        private string _originalDocumentCurrency;
        private string _firstLastName;
        private string _names;
        private string _emblem;
        private string _originalDocumentCountry;
        private string _indLongTerm;
        private string _clientId;
        /// <summary>
        /// _city1 is a distinct field from _city, and nothing in this class ties or synchronises
        /// the two values.
        /// </summary>
        private string _city1;
        /// <summary>
        /// The record count is a string and is never parsed, so an empty or non-numeric count is
        /// stored as given.
        /// </summary>
        private string _recordCount;
        private string _branch;
        private string _fullName;
        private string _longitude;
        private string _channelCode;
        private string _programer;
        private string _nameModel;
        private string _serviceCode;
        private string _ipAddress;
        private string _entityId;
        private string _commerceCode;
        private string _adminInfo;
        private string _companyId;
        private string _areaCode;
        private string _sector;
        private string _area;
        private string _nameModelCRM;
        private string _documentType;
        private string _documentNumber;
        private string _transactionId;
        /// <summary>
        /// Transaction date and time are held in two separate strings, with no format imposed on
        /// either.
        /// </summary>
        private string _transactionDate;
        private string _transactionTime;
        private string _requestId;
        private string _sessionId;
        private string _terminal;
        private string _operationCode;
        private string _productCode;
        private string _currency;
        /// <summary>
        /// Amount and currency are separate strings, and the amount is not parsed, so decimals and
        /// signs pass through unchanged.
        /// </summary>
        private string _amount;
        private string _accountNumber;
        private string _accountType;
        private string _phoneNumber;
        private string _email;
        private string _address;
        private string _district;
        private string _province;
        private string _country;
        private string _postalCode;
        private string _birthDate;
        private string _gender;
        private string _maritalStatus;
        private string _nationality;
        private string _occupation;
        private string _income;
        private string _segment;
        private string _agency;
        private string _officeCode;
        private string _executiveCode;
        private string _executiveName;
        private string _operatorCode;
        private string _userType;
        private string _profile;
        private string _role;
        /// <summary>
        /// The token, like _password, is an ordinary string field with no special handling in this
        /// class.
        /// </summary>
        private string _token;
        private string _applicationId;
        private string _applicationName;
        private string _version;
        private string _deviceId;
        private string _macAddress;
        private string _hostName;
        private string _language;
        private string _timeZone;
        private string _requestDate;
        private string _responseCode;
        private string _responseMessage;
        private string _referenceNumber;
        private string _externalReference;
        private string _processCode;
        private string _subProcessCode;
        private string _flowCode;
        private string _stage;
        /// <summary>
        /// Status and observation close the process group with stage, flow and sub-process codes,
        /// all free-form strings.
        /// </summary>
        private string _status;
        private string _observation;
    }
}
