/*
 * Holds one balance row for sending as private fields: int and short keys for id, year, period,
 * type, contract and bill number, a reference, a paid status, a selection flag with its reference
 * and an error text.
 */
using System;

namespace Controller.DTOs
{
    public partial class BankRecoSendRowDTO
    {
        private int _BalID;
        private short _BalYear;
        private short _BalPer;
        private short _BalType;
        private short _BalContract;
        private int _BalBillNo;
        /// <summary>
        /// Both dates here are nullable, so a row can lack a date or paid-in date while its short
        /// key fields still default to 0.
        /// </summary>
        private DateTime? _BalDate;
        private string _BalRef;
        private DateTime? _BalPaidInDate;
        private short _BaPaidStatus;
        private bool _BalSelected;
        private string _BalSelectRef;
        private string _DDError;
    }
}
