using System;
using System.ComponentModel.DataAnnotations;

namespace Domain.Entities
{
    /// <summary>
    /// The non-nullable fields cannot record "not set": unset numbers read 0, flags false, dates
    /// DateTime.MinValue.
    /// </summary>
    public class IMSInfoEntity
    {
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
        /// Unset dates read as DateTime.MinValue, indistinguishable from a stored minimum date.
        /// </summary>
        private DateTime installDate;
        private string installedBy;
        private DateTime expiryDate;
        private string licenceKey;
        private string activationCode;
        private string remarks;
        private double rate;
        private double discount;
        private double taxRate;
        private double amount;
        private double paidAmount;
        /// <summary>
        /// Stored on its own; nothing in this class ties it to amount minus paidAmount, so callers
        /// keep the three consistent.
        /// </summary>
        private double balanceAmount;
        private short userCount;
        private short nodeCount;
        private short companyCount;
        /// <summary>
        /// These flags are independent fields; no rule here stops, say, isDemo and isRegistered
        /// both being true.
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
        private int maxVoucherCount;
        private DateTime createdOn;
        private DateTime modifiedOn;
        private string notes;
    }
}
