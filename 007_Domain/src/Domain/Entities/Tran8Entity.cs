/*
 * Holds one payment authorisation record: division, counter, login name, machine, and cash,
 * cheque, card and mobile details. Each public property reads and writes one private field
 * directly, with no checks. Non-nullable fields start as 0, false or DateTime.MinValue, and
 * strings start as null.
 */
using System;

namespace Domain.Entities
{
    public class Tran8Entity
    {
        private int YYYYCCCCCCRRRRRRRRRR;
        private short div_Code;
        /// <summary>
        /// Date_Time and Date_Time_System are separate values, and nothing here keeps them in step.
        /// </summary>
        private DateTime date_Time;
        private DateTime date_Time_System;
        private string logOn_name;
        private int auth_Code;
        private int counter_Code;
        /// <summary>
        /// Cash and cheque amounts are int, so they hold whole units only.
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
        /// Card validity and the mobile card serial are free strings, so the type enforces no
        /// format.
        /// </summary>
        private string card_ValidTill;
        private string mobile_Card_Sr_No;

        // Public properties over the fields above, for EF and the repositories.
        public short Div_Code { get => div_Code; set => div_Code = value; }
        /// <summary>
        /// Setting Date_Time writes date_Time directly; the setter does no conversion or
        /// validation.
        /// </summary>
        public DateTime Date_Time { get => date_Time; set => date_Time = value; }
        public DateTime Date_Time_System { get => date_Time_System; set => date_Time_System = value; }
        public string LogOn_name { get => logOn_name; set => logOn_name = value; }
        public int Auth_Code { get => auth_Code; set => auth_Code = value; }
        public int Counter_Code { get => counter_Code; set => counter_Code = value; }
        public int Cash_Amt { get => cash_Amt; set => cash_Amt = value; }
        public string Chq_No { get => chq_No; set => chq_No = value; }
        public int Chq_Amt { get => chq_Amt; set => chq_Amt = value; }
        public string Bank_Name { get => bank_Name; set => bank_Name = value; }
        public DateTime Chq_Date { get => chq_Date; set => chq_Date = value; }
        public string Card_No { get => card_No; set => card_No = value; }
        public DateTime Card_Date { get => card_Date; set => card_Date = value; }
        public string MachineName { get => machineName; set => machineName = value; }
        public DateTime Edc_Time { get => edc_Time; set => edc_Time = value; }
        public short MobileOperator_Ctrl_no { get => mobileOperator_Ctrl_no; set => mobileOperator_Ctrl_no = value; }
        public string Card_ValidTill { get => card_ValidTill; set => card_ValidTill = value; }
        public string Mobile_Card_Sr_No { get => mobile_Card_Sr_No; set => mobile_Card_Sr_No = value; }
    }
}
