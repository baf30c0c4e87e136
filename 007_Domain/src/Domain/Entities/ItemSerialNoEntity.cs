using System;

namespace Domain.Entities
{
    /// <summary>
    /// Quantities and amounts are nullable, while codes and itemSrNo are not and read 0 when unset.
    /// </summary>
    public class ItemSerialNoEntity
    {
        private short recordType;
        private string serialNo;
        private short voucherType;
        private DateTime date;
        private int voucherCode;
        private int itemCode;
        private int accountCode;
        private string voucherNo;
        private int materialCentreCode;
        private double? quantity;
        private double? altQuantity;
        private double? price;
        private double? amount;
        private double? mrp;
        private double? discount;
        private short itemSrNo;
        private string batchNo;
        /// <summary>
        /// Dates here are held as text, not DateTime, so any format or ordering rule lives outside
        /// this class.
        /// </summary>
        private string mfgDate;
        private string expiryDate;
        private string warranty;
        private string remarks;
        private string narration1;
        private string narration2;
        private string reference;
        private string customField1;
        private string customField2;
        /// <summary>
        /// A plain short; no set of allowed values is defined here.
        /// </summary>
        private short status;
        private int sourceCode;
    }
}
