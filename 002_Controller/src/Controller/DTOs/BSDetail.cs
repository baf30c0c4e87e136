/*
 * Holds one BS detail entry: the selected node and its level, its opening, debit, credit and
 * closing balances, the voucher line details and display values. It also links to a BSMastDTO and
 * a SchemeInfoDTO.
 */
using System;

#region UsingDirectives


#endregion

namespace Controller.DTOs
{
    public partial class BSDetail
    {
        private int _selectedNodeID;
        private string _selectedNodeName;
        private string _selectedNodeCode;
        private int _level;
        private string _selectedGroup;
        private double _openingBalance;
        private double _debitBalance;
        private double _creditBalance;
        private double _closingBalance;
        /// <summary>
        /// A plain DateTime, so when unassigned it reads DateTime.MinValue rather than null.
        /// </summary>
        private DateTime _vchDate;
        private string _selectedPage;
        /// <summary>
        /// _display is a short, while _display1 to _display3 are doubles, so they hold different
        /// kinds of value despite the shared stem.
        /// </summary>
        private short _display;
        private bool _hasContra;
        private double _display1;
        private double _display2;
        private double _display3;
        private string _narration;
        private string _vchType;
        private string _vchNo;
        private string _accountName;
        private short _orderNo;
        private int _vchMastId;
        private int _vchTranId;
        private int _vchSeriesId;
        private int _masterID;
        /// <summary>
        /// Short, like AccountDTO._mastType, so a value copied between the two needs no conversion.
        /// </summary>
        private short _masterType;
        /// <summary>
        /// Both types are the Controller.DTOs ones.
        /// </summary>
        private BSMastDTO _selectedBSMastID;
        private SchemeInfoDTO _schemeDetails;
    }
}
