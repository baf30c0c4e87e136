/*
 * One option offered to the user after Enter: its label and the finished result to apply when it
 * is picked. Only those two fields have properties; the rest are not read in this class.
 */
using System.Collections.Generic;

namespace Controller.Reports.OnEnterHandlers
{
    public class OnEnterUserChoice
    {
        private string choiceTitle;
        private OnEnterActionResult actionResult;
        private List<string> choiceRefreshCols;
        private string choiceAccessCommand;
        private string choiceType;
        private List<string> refreshCols;
        private int returnTo;
        private OnEnterContext context;
        private List<string> excludedCols;

        public string Label { get { return choiceTitle; } set { choiceTitle = value; } }
        public OnEnterActionResult Result { get { return actionResult; } set { actionResult = value; } }
    }
}
