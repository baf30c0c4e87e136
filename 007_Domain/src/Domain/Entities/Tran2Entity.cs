/*
 * Holds one bill or slip header as plain data. It covers customer, counter and bill numbers,
 * totals, collections by cash, cheque, card, coupon and voucher with their rounding amounts,
 * per-item and per-box charges, TCS values and status flags. None of the private fields is
 * nullable. An unset number therefore reads 0, an unset flag false and an unset time
 * DateTime.MinValue, and only the strings can be null. The one public property, a nullable
 * MasterCode1, has its own backing storage, separate from the fields.
 */
using System;

namespace Domain.Entities
{
    public partial class Tran2Entity
    {
        private short DIV_CODE_MAST_2024;
        private int SLIP_NO_2024;
        private int COUNTER_NO_2024;
        private int CUST_CODE_2024;
        private short Type_Of_Sale_2024;
        private short Supervisor_Code_2024;
        /// <summary>
        /// Time_2024 and Sale_Time_2024 are two independent DateTime fields, and nothing here keeps
        /// them equal.
        /// </summary>
        private DateTime Time_2024;
        private string Cheque_DD_No_2024;
        private int Bill_No_2024;
        private double Serv_Chg_Amount_2024;
        private double Discount_2024;
        private double Sub_Total_2024;
        /// <summary>
        /// The subtotal-plus-rounding value is stored, not computed. It keeps whatever was assigned
        /// and does not follow later changes to Sub_Total_2024 or Cash_Round_2024.
        /// </summary>
        private double Sub_Total_Plus_Cash_Round_2024;
        private double Cash_Collected_2024;
        private double CNDN_AMT_RND_2024;
        private double Cheque_Collected_2024;
        private double Cheque_Amount_2024;
        private double Card_Amount_2024;
        private double Coupon_Amount_2024;
        private string Cheque_AgainstBank_2024;
        private double Total_TCS_Amount_2024;
        private double Bank_Amount_2024;
        private double But_Get_Back_Amount_2024;
        private double Card_Collected_2024;
        /// <summary>
        /// The actual amounts with and without cash rounding are separate stored values, and
        /// nothing here checks that they differ by Cash_Round_2024.
        /// </summary>
        private double Actual_Amount_Without_CashRound_2024;
        private double Cash_Round_2024;
        private double Cheq_Round_2024;
        private double Card_Round_2024;
        private double Coupon_Round_2024;
        private double Tot_Return_Amount_2024;
        private double Voucher_Amount_2024;
        private double Prepaid_Card_2024;
        private double DEPT_RECOVERY_AMOUNT_2024;
        private double Card_Adj_Amt_2024;
        private double Card_Adj_Rnd_2024;
        private double Opening_Bal_2024;
        private double Closing_Bal_2024;
        private double Address_Disc_Perc_2024;
        private double Address_Disc_Amt_2024;
        private double Address_Oth_Chrgs_2024;
        private double Address_Holding_Chrgs_2024;
        private double Address_Exchange_Per_Item_2024;
        private double Address_Pack_Per_Item_2024;
        private double Address_Freight_Per_Item_2024;
        private double Address_Loading_Per_Item_2024;
        private double Address_Unloading_Per_Item_2024;
        private double Unloading_Per_Box_2024;
        private double Loading_Per_Box_2024;
        private double Address_Handling_Per_Item_2024;
        private double Box_Packing_Per_Box_2024;
        private double Box_Packing_Per_Item_2024;
        private double The_Box_Packing_Charges_Per_Box_2024;
        private double CLost_Ty_Handling_Charges_Per_Box_2024;
        private double Set_TCS_Tax_Rate_2024;
        private double Total_TCS_Tax_Rate_2024;
        private double Tot_TCS_Amount_2024;
        private double AC_Person_Total_2024;
        private double Cash_Round_By_User_Value_2024;
        private double Actual_Amount_2024;
        private short DownLoaded_2024;
        private short BuyGroupCode_2024;
        private short Logon_Dept_code_2024;
        private short Mobile_Oper_code_2024;
        private short DeactivateEmployeeCode_2024;
        private short Cust_Arr_col_Numb_2024;
        /// <summary>
        /// IsPosted_2024 and IsCancelled_2024 are short, not bool. Any value from -32,768 to 32,767
        /// fits, and the type does not limit them to 0 and 1.
        /// </summary>
        private short IsPosted_2024;
        private short IsCancelled_2024;
        private short ManualVatCtrl_No_2024;
        private short Sb_Act_Indx_Code_2024;
        private int Hold_Shipment_No_2024;
        private int Pre_Book_Ord_No_2024;
        /// <summary>
        /// These amounts are int, so they hold no fractional part. Assigning 12.75 needs an
        /// explicit cast, and (int)12.75 truncates to 12.
        /// </summary>
        private int Wastage_Emis_Amount_2024;
        private int Dhamaka_Amount_2024;
        private int Card_Commission_Amount_2024;
        private int TChc_2024;
        private int Cash_Deposit_Amount_2024;
        private int Smart_Save_Amount_2024;
        private int Xbox_Amount_2024;
        private int Postage_Charge_2024;
        private int Bill_Series_No_2024;
        private int Token_No_2024;
        /// <summary>
        /// Bool flags start false, so a fresh object reads as not a credit sale, not printed and
        /// not synced until it is set otherwise.
        /// </summary>
        private bool Print_With_Item_Detail_2024;
        private bool Is_MrPro_Card_Flag_2024;
        private bool Is_DHamaka_Delivery_2024;
        private bool Ewallet_Transaction_2024;
        private bool Is_BillMovment_2024;
        private bool Transaction_Done_On_FbarCode_2024;
        private bool Is_AppExchange_2024;
        private bool Is_Credit_Sale_2024;
        private DateTime Sale_Time_2024;
        private short Tran_Ds_Tran_Type_Code_2024;
        private short C_Emi_Month_2024;
        private string Wee_Code_2024;
        private string Buygroupmix_Or_Proportionwise_2024;
        private string C_Bar_Code_No_2024;
        private string Member_Customer_Mobile_No_2024;
        private short Posted_Flat_Card_2024;
        private bool Is_Return_Cash_Card_2024;
        private bool Is_Bill_Printed_2024;
        private short Bal_Cust_Ctrl_No_2024;
        private string Remarks_2024;
        private short Shift_No_2024;
        private bool Is_Synced_2024;
        /// <summary>
        /// The machine name is a string and stays null until assigned.
        /// </summary>
        private string Machine_Name_2024;

        // Voucher line column the screens read by this name.
        public int? MasterCode1 { get; set; }
    }
}
