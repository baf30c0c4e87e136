/*
 * Holds one sale or return line as plain data: shop, counter, customer, slip, item and size
 * numbers, sale and upload times, amounts, and manual bill details. Its fields are non-nullable,
 * so unset numbers read 0 and unset times DateTime.MinValue.
 */
using System;

namespace Domain.Entities
{
    public partial class Tran3Entity
    {
        private int YYYYCCCCCCRRRRRRRRRR;
        private short Shop_No;
        private short Counter_No;
        private int Customer_No;
        private short Sale_Type;
        private int Slip_No;
        private int Class_No;
        private int Item_Code;
        private short Sale_Size;
        private DateTime Sale_Date;
        private DateTime UploadDateTime_ITEM_STORED;
        private string IMEINO;
        private short IS_Scanned;
        private short Return_Type;
        private int Sale_Ret_Stock;
        private double Customer_Amount;
        private double Amount_To_Pay;
        private double Quantity;
        private double Bill_Amount;
        private double Bill_TCS_Amount;
        private double Bill_Total_Amount;
        private short BOGO_CODE;
        private DateTime Manual_Bill_No_Date;
        private short Manual_Bill_No_S_Y_No;
        /// <summary>
        /// The manual bill number is kept both as a string and in separate numeric and date fields,
        /// and nothing here keeps the two forms in step.
        /// </summary>
        private int Manual_Bill_No_No;
        private int Manual_Bill_No_No_S_Y_R;
        private int OFFR_ID;
        private short BTQN;
        private double BTQN_RATE;
        private string Manual_Bill_No;
        /// <summary>
        /// Net_Amount is an int while the bill amounts are double, so it can hold no fractional
        /// part.
        /// </summary>
        private int Net_Amount;
        private short Total_TCS_Percentage;
        private int INTM_ID;
    }
}
