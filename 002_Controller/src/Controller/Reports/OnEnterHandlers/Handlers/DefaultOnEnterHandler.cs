using System;
using System.Data;

namespace Controller.Reports.OnEnterHandlers.Handlers
{
    /// <summary>
    /// Enter handler used for every report without its own handler, and the base of the
    /// report-specific ones: a row that carries a voucher code (hidden column _VchCode) opens that
    /// voucher; a row with only a control code (_ControlCode) opens the master; otherwise Enter
    /// does nothing.
    /// </summary>
    public class DefaultOnEnterHandler : IOnEnterHandler
    {
        protected const string COL_VCHCODE = "_VchCode";
        protected const string COL_CONTROLCODE = "_ControlCode";

        public virtual OnEnterActionType ResolveAction(OnEnterContext context)
        {
            if (context == null || context.RowData == null)
                return OnEnterActionType.None;
            if (GetRowLong(context.RowData, COL_VCHCODE) > 0)
                return OnEnterActionType.OpenVoucher;
            if (GetRowLong(context.RowData, COL_CONTROLCODE) > 0)
                return OnEnterActionType.ModifyMaster;
            return OnEnterActionType.None;
        }

        public virtual OnEnterActionResult Execute(OnEnterContext context, OnEnterActionType actionType)
        {
            switch (actionType)
            {
                case OnEnterActionType.OpenVoucher:
                    long vchCode = GetRowLong(context.RowData, COL_VCHCODE);
                    return new OnEnterActionResult { Handled = vchCode > 0, VchCode = vchCode };
                case OnEnterActionType.ModifyMaster:
                    long mastCode = GetRowLong(context.RowData, COL_CONTROLCODE);
                    return new OnEnterActionResult { Handled = mastCode > 0, MasterCode = mastCode };
                case OnEnterActionType.OpenChoiceDialog:
                    return ExecuteChoice(context, context.ChoiceIndex);
                default:
                    return new OnEnterActionResult { Handled = false };
            }
        }

        public virtual OnEnterActionResult ExecuteChoice(OnEnterContext context, int choiceIndex)
        {
            return new OnEnterActionResult { Handled = false };
        }

        /// <summary>
        /// Value of a hidden column of the clicked row; 0 when the row has no such column or it
        /// is empty.
        /// </summary>
        protected static long GetRowLong(DataRowView row, string column)
        {
            if (row == null || row.Row == null || !row.Row.Table.Columns.Contains(column))
                return 0;
            object v = row[column];
            return v == null || v is DBNull ? 0 : Convert.ToInt64(v);
        }
    }
}
