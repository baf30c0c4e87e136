/*
 * Holds one serial-number row for an item. It carries the serial text, the voucher it came from
 * (type, date, code, number), the item, account and material centre, optional quantity and pricing
 * figures, an item serial, batch and date texts, warranty, remarks, narrations, a reference, two
 * custom texts, a status and a source code. The class is partial, so other parts may add members.
 * The part shown only stores each value in its field, with no check and no value derived from
 * another.
 */
using System;

namespace Domain.Entities
{
    public partial class ItemSerialNoEntity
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
        /// <summary>
        /// The figures are nullable, so a row can carry a serial with no quantity or price. Amount
        /// is stored as given, not worked out from Quantity and Price.
        /// </summary>
        private double? quantity;
        private double? altQuantity;
        private double? price;
        private double? amount;
        private double? mrp;
        private double? discount;
        /// <summary>
        /// A non-nullable short, so an unset item serial reads 0, as do Status and SourceCode
        /// below.
        /// </summary>
        private short itemSrNo;
        private string batchNo;
        /// <summary>
        /// Manufacture and expiry dates are strings, unlike Date, so this class does no parsing or
        /// format check, and any ordering by them is by text until they are parsed.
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
        private short status;
        private int sourceCode;

        // Public properties over the fields above, for EF and the repositories.
        public short RecordType { get => recordType; set => recordType = value; }
        public string SerialNo { get => serialNo; set => serialNo = value; }
        public short VoucherType { get => voucherType; set => voucherType = value; }
        public DateTime Date { get => date; set => date = value; }
        public int VoucherCode { get => voucherCode; set => voucherCode = value; }
        public int ItemCode { get => itemCode; set => itemCode = value; }
        public int AccountCode { get => accountCode; set => accountCode = value; }
        public string VoucherNo { get => voucherNo; set => voucherNo = value; }
        public int MaterialCentreCode { get => materialCentreCode; set => materialCentreCode = value; }
        public double? Quantity { get => quantity; set => quantity = value; }
        public double? AltQuantity { get => altQuantity; set => altQuantity = value; }
        public double? Price { get => price; set => price = value; }
        public double? Amount { get => amount; set => amount = value; }
        public double? Mrp { get => mrp; set => mrp = value; }
        public double? Discount { get => discount; set => discount = value; }
        public short ItemSrNo { get => itemSrNo; set => itemSrNo = value; }
        public string BatchNo { get => batchNo; set => batchNo = value; }
        public string MfgDate { get => mfgDate; set => mfgDate = value; }
        public string ExpiryDate { get => expiryDate; set => expiryDate = value; }
        public string Warranty { get => warranty; set => warranty = value; }
        public string Remarks { get => remarks; set => remarks = value; }
        public string Narration1 { get => narration1; set => narration1 = value; }
        public string Narration2 { get => narration2; set => narration2 = value; }
        public string Reference { get => reference; set => reference = value; }
        public string CustomField1 { get => customField1; set => customField1 = value; }
        public string CustomField2 { get => customField2; set => customField2 = value; }
        public short Status { get => status; set => status = value; }
        public int SourceCode { get => sourceCode; set => sourceCode = value; }
    }
}
