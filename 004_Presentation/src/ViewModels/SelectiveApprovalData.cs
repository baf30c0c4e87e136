using System.Windows;
using System.Windows.Automation.Peers;
using Domain.Entities;
using Controller.Constants;
using Controller;
using Controller.Authorization.AuthServices;
using Controller.Services;
using Controller.Registry;
using Presentation.ViewModels;
using Presentation.Views;
using Presentation.Services;
using System.Windows.Controls;
using System.Linq;
using Presentation.Commands;

namespace Presentation.ViewModels
{
    public class SaConditionData {
        public bool Define;            // a condition is enabled
        public bool SubDefine;         // sub-condition is enabled
        public string Condition = "";  // field name
        /// <summary>
        /// Holds an id for the comparison rule, not the operator symbol.
        /// </summary>
        public string Operator = "";   // rule id
        public string Value = "";      // value1
        public string DrCr = "";       // "dr" / "cr" / ""
        public string Having = "";     // "having" / "on" / ""
        public string AppliedOn = "";  // "Detail Level" / "Master Level" / ""
        public string SubCondition = "";
        public string SubOperator = "";
        public string SubValue = "";
        public string SubDrCr = "";
        public string SubHaving = "";
    }
    public class SelectiveApprovalData
    {
        public bool JoinApplied;
        /// <summary>
        /// Combines Condition1 and Condition2; the value is matched as the text "OR" or "AND".
        /// </summary>
        public string JoinType = "OR";       // "OR" or "AND"
        public bool RangeIsGroup;
        public string MasterGroupName = "";  // chosen item name from the name grid
        /// <summary>
        /// Marks that a selection has been stored, separately from the per-condition Define flags.
        /// </summary>
        public bool HasData;

        public SaConditionData Condition1 = new SaConditionData();
        public SaConditionData Condition2 = new SaConditionData();
    }
}
