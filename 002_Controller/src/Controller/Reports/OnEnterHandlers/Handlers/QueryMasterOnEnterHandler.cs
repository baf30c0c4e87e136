/*
 * Turns Enter on a row of the master query report (id 1756) into a two-way choice. ResolveAction
 * keeps the base decision, except that ModifyMaster becomes ShowChoiceDialog. Execute then offers
 * a standard-form choice and an extended-form choice, each carrying its finished result.
 * ExecuteChoice builds the same result directly from a 1-based index. In every handled result,
 * MasterCode is the row's control code and ReturnValue is 1 or 2 for the form.
 */
using System.Collections.Generic;
using Domain.Enums;
using Domain.Enums.Constants;

namespace Controller.Reports.OnEnterHandlers.Handlers
{
    public class QueryMasterOnEnterHandler : DefaultOnEnterHandler
    {
        private const int MODIFY_STD = 1;
        private const int MODIFY_EXT = 2;
        /// <summary>
        /// Report id of the master query screen report.
        /// </summary>
        public const int REPID_QUERY_MASTER = 1756;

        /// <summary>
        /// Enter on a master row asks which form to modify it in.
        /// </summary>
        public override OnEnterActionType ResolveAction(OnEnterContext context)
        {
            OnEnterActionType action = base.ResolveAction(context);
            return action == OnEnterActionType.ModifyMaster ? OnEnterActionType.ShowChoiceDialog : action;
        }

        public override OnEnterActionResult Execute(OnEnterContext context, OnEnterActionType actionType)
        {
            if (actionType != OnEnterActionType.ShowChoiceDialog)
                return base.Execute(context, actionType);
            long mastCode = GetRowLong(context.RowData, COL_CONTROLCODE);
            return new OnEnterActionResult
            {
                Handled = mastCode > 0,
                MasterCode = mastCode,
                Choices = new List<OnEnterUserChoice>
                {
                    new OnEnterUserChoice { Label = "Modify Master", Result = modifyResult(mastCode, MODIFY_STD) },
                    new OnEnterUserChoice { Label = "Modify Master (Extended Form)", Result = modifyResult(mastCode, MODIFY_EXT) },
                }
            };
        }

        /// <summary>
        /// choiceIndex 1 modifies in the standard form, 2 in the extended form.
        /// </summary>
        public override OnEnterActionResult ExecuteChoice(OnEnterContext context, int choiceIndex)
        {
            long mastCode = GetRowLong(context.RowData, COL_CONTROLCODE);
            // Index 0, index 3 or a row without a code gives an unhandled result; choiceIndex 2
            // with code 45 gives ReturnValue 2 and MasterCode 45.
            if (mastCode <= 0 || (choiceIndex != MODIFY_STD && choiceIndex != MODIFY_EXT))
                return new OnEnterActionResult { Handled = false };
            return modifyResult(mastCode, choiceIndex);
        }

        private static OnEnterActionResult modifyResult(long mastCode, int form)
        {
            return new OnEnterActionResult { Handled = true, MasterCode = mastCode, ReturnValue = form };
        }
    }
}
