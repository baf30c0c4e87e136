/*
 * Holds one row of installation and licence data (product and version, serial number, company
 * address and contacts, install and expiry dates, licence and activation codes, billing figures,
 * usage counts and status flags), together with the IMS action fields for one invoice. Every
 * property except the last six reads and writes a private field with no check or side effect, so a
 * value is read back exactly as it was assigned. The last six are auto-properties with no field in
 * the list. No member depends on another, so properties can be set in any order.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Domain.Entities
{
    public class IMSInfoEntity
    {
        /// <summary>
        /// Held as a short, so Id can only run from -32768 to 32767, and a new instance reads 0
        /// until it is set.
        /// </summary>
        private short id;
        private short productType;
        private short version;
        private string serialNo;
        private string companyName;
        private string address1;
        private string address2;
        private string address3;
        private string city;
        private string state;
        private string phone;
        private string email;
        /// <summary>
        /// Non-nullable, so an instance whose install date was never set holds DateTime.MinValue
        /// rather than null; the same holds for expiryDate, createdOn and modifiedOn.
        /// </summary>
        private DateTime installDate;
        private string installedBy;
        private DateTime expiryDate;
        private string licenceKey;
        private string activationCode;
        private string remarks;
        /// <summary>
        /// Money and rate figures are doubles stored as given, and no member works one out from
        /// another: with Amount 1000 and PaidAmount 400, BalanceAmount still reads whatever was
        /// assigned to it, not 600.
        /// </summary>
        private double rate;
        private double discount;
        private double taxRate;
        private double amount;
        private double paidAmount;
        private double balanceAmount;
        /// <summary>
        /// Short counts top out at 32767; assigning a larger int needs an explicit cast, which in
        /// an unchecked context wraps, so 40000 becomes -25536.
        /// </summary>
        private short userCount;
        private short nodeCount;
        private short companyCount;
        /// <summary>
        /// Plain bools, so every flag reads false on a new instance, and none is derived from
        /// another, such as IsBlocked from IsActive.
        /// </summary>
        private bool isActive;
        private bool isRegistered;
        private bool isNetwork;
        private bool isDemo;
        private bool isBlocked;
        private int loginCount;
        private int voucherCount;
        private int masterCount;
        private int itemCount;
        /// <summary>
        /// Stored beside voucherCount, but nothing here compares the two, so any cap on the voucher
        /// count is applied by whoever reads both.
        /// </summary>
        private int maxVoucherCount;
        private DateTime createdOn;
        private DateTime modifiedOn;
        private string notes;

        // Public properties over the fields above, for EF and the repositories.
        public short Id { get => id; set => id = value; }
        public short ProductType { get => productType; set => productType = value; }
        public short Version { get => version; set => version = value; }
        public string SerialNo { get => serialNo; set => serialNo = value; }
        public string CompanyName { get => companyName; set => companyName = value; }
        public string Address1 { get => address1; set => address1 = value; }
        public string Address2 { get => address2; set => address2 = value; }
        public string Address3 { get => address3; set => address3 = value; }
        public string City { get => city; set => city = value; }
        public string State { get => state; set => state = value; }
        public string Phone { get => phone; set => phone = value; }
        public string Email { get => email; set => email = value; }
        public DateTime InstallDate { get => installDate; set => installDate = value; }
        public string InstalledBy { get => installedBy; set => installedBy = value; }
        public DateTime ExpiryDate { get => expiryDate; set => expiryDate = value; }
        public string LicenceKey { get => licenceKey; set => licenceKey = value; }
        public string ActivationCode { get => activationCode; set => activationCode = value; }
        public string Remarks { get => remarks; set => remarks = value; }
        public double Rate { get => rate; set => rate = value; }
        public double Discount { get => discount; set => discount = value; }
        public double TaxRate { get => taxRate; set => taxRate = value; }
        public double Amount { get => amount; set => amount = value; }
        public double PaidAmount { get => paidAmount; set => paidAmount = value; }
        public double BalanceAmount { get => balanceAmount; set => balanceAmount = value; }
        public short UserCount { get => userCount; set => userCount = value; }
        public short NodeCount { get => nodeCount; set => nodeCount = value; }
        public short CompanyCount { get => companyCount; set => companyCount = value; }
        public bool IsActive { get => isActive; set => isActive = value; }
        public bool IsRegistered { get => isRegistered; set => isRegistered = value; }
        public bool IsNetwork { get => isNetwork; set => isNetwork = value; }
        public bool IsDemo { get => isDemo; set => isDemo = value; }
        public bool IsBlocked { get => isBlocked; set => isBlocked = value; }
        public int LoginCount { get => loginCount; set => loginCount = value; }
        public int VoucherCount { get => voucherCount; set => voucherCount = value; }
        public int MasterCount { get => masterCount; set => masterCount = value; }
        public int ItemCount { get => itemCount; set => itemCount = value; }
        public int MaxVoucherCount { get => maxVoucherCount; set => maxVoucherCount = value; }
        public DateTime CreatedOn { get => createdOn; set => createdOn = value; }
        public DateTime ModifiedOn { get => modifiedOn; set => modifiedOn = value; }
        public string Notes { get => notes; set => notes = value; }

        // The IMS action taken on one invoice of the company (GSTRepository.ITC.cs): the buyer (the company's
        // GSTIN), the supplier's GSTIN, the invoice or note number, its IMS section (1 B2B .. 8 ECOMA), the
        // action code (A, P, R, N) and the financial month of its return period (0 when not known).
        public string BuyerGstin { get; set; }
        public string PartyGstin { get; set; }
        public string InvoiceNo { get; set; }
        public short Section { get; set; }
        /// <summary>
        /// A string rather than a char, so an unset Action is null and a code is compared as text;
        /// for example, "A" and "a" differ under ordinal comparison.
        /// </summary>
        public string Action { get; set; }
        /// <summary>
        /// A short defaults to 0, so an instance whose month was never set reads as the unknown
        /// month described above rather than as any real one.
        /// </summary>
        public short ReturnMonth { get; set; }
    }
}
