/*
 * Holds one clearing row as private fields; both dates are nullable DateTime, so null marks an
 * unset date, while the long and int ids and the int cleared marker default to 0.
 */
using System;

namespace Controller.DTOs
{
    public class BankRecoClearRowDTO
    {
        private DateTime? _DateCleared;
        private long _ID;
        private DateTime? _DateCreated;
        private int _KnwID;
        private string _SelectedRef;
        private int _InvStmID;
        private int _Cleared;
        private long _BankID;
        private long _RowID;
    }
}
