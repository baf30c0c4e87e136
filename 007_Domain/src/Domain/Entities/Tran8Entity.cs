using System;

namespace Domain.Entities
{
    /// <summary>
    /// Payment detail record covering cash, cheque, card and mobile payment fields.
    /// </summary>
    public class Tran8Entity
    {
        private int YYYYCCCCCCRRRRRRRRRR;
        private short div_Code;
        /// <summary>
        /// Keeps both a date_Time and a date_Time_System value.
        /// </summary>
        private DateTime date_Time;
        private DateTime date_Time_System;
        private string logOn_name;
        private int auth_Code;
        private int counter_Code;
        /// <summary>
        /// The cash and cheque amounts are ints, so they hold whole values only.
        /// </summary>
        private int cash_Amt;
        private string chq_No;
        private int chq_Amt;
        private string bank_Name;
        private DateTime chq_Date;
        private string card_No;
        private DateTime card_Date;
        private string machineName;
        private DateTime edc_Time;
        private short mobileOperator_Ctrl_no;
        /// <summary>
        /// The card's valid-till value is a string, while card_Date is a DateTime.
        /// </summary>
        private string card_ValidTill;
        private string mobile_Card_Sr_No;
    }
}
