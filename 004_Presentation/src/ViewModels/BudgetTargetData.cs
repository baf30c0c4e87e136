/*
 * Carries a budget-definition choice, an annual figure and one figure per month from April through
 * March. Every value is an unparsed string, so nothing here checks or converts it.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Threading;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using Heimdall;

namespace Presentation.ViewModels
{
    public class BudgetTargetData
    {
        /// <summary>
        /// Like every other member here, this is a plain string, so callers must parse and validate
        /// it themselves.
        /// </summary>
        public string WantToDefineBudgets { get; set; }
        public string AnnualBudget { get; set; }
        public string April { get; set; }
        public string May { get; set; }
        public string June { get; set; }
        public string July { get; set; }
        public string August { get; set; }
        public string September { get; set; }
        public string October { get; set; }
        public string November { get; set; }
        public string December { get; set; }
        public string January { get; set; }
        public string February { get; set; }
        public string March { get; set; }
    }
}
