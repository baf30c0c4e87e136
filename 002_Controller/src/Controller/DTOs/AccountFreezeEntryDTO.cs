/*
 * Holds a group-or-ledger code, a year code, a kind string and a closing date.
 */
#region

using System;

#endregion

namespace Controller.DTOs
{
    public partial class AccountFreezeEntryDTO
    {
        private int _groupOrLedgerCode;
        private int _yearCode;
        private string _isOrKind;
        private DateTime _closingDate;
    }
}
