/*
 * Holds one account's sub-ledger details for passing between views: the account name and its
 * SubLedgerItems, the Vch date, code and type, ParentGLCode, and the amount and currency fields.
 * It has no behaviour; every member is a plain settable property.
 */
using System;
using System.Collections.ObjectModel;

namespace Presentation.ViewModels
{
    public class SubLedgerDetailsData
    {
        public string   AccountName             { get; set; }

        public ObservableCollection<SubLedgerItem> SubLedgerItems          { get; set; }

        public DateTime VchDate                 { get; set; }

        public double   AccAmount               { get; set; }

        public object   AccEntryData            { get; set; }

        public int      ParentGLCode            { get; set; }

        public string   TranCurSymbol           { get; set; } = "";

        /// <summary>
        /// Defaults to 1, and TranCurSymbol defaults to an empty string, so an instance built
        /// without setting them still has a factor of 1 and a non-null symbol.
        /// </summary>
        public double   ConFactorBasePerAlt     { get; set; } = 1;

        public long     VchCode                 { get; set; }

        public int      VchType                 { get; set; }

        public int      AmountType              { get; set; }
    }
}
