using System;
using System.Collections.Generic;

namespace Presentation.ViewModels
{
    //StockParam Config
    public class StockParamConfigResultEventArgs : EventArgs
    {
        // true = UI Model Dialog Ok clicked true means Saved = true
        // false = UI Model Dialog Cancle clicked false means Saved = false
        public bool Saved { get; }

        // If those 2 UI is true collect Combined data Based colecion
        public List<Controller.Constants.StockParamDetail> StockParamCol { get; set; }

        public StockParamConfigResultEventArgs(bool saved)
        {
            Saved = saved;
            // Always starts with an empty list, so handlers can add to it or read it without a
            // null check, even when Saved is false.
            StockParamCol = new List<Controller.Constants.StockParamDetail>();
        }
    }
}
