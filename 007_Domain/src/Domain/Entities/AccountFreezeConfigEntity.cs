/*
 * Records, per forms value and featureno, an optional cut-off date held in allowedtill; the
 * lowercase and capitalised properties read and write the same three private fields.
 */
using System;

namespace Domain.Entities
{
    public class AccountFreezeConfigEntity
    {
        private short _forms;
        public short forms { get { return _forms; } set { _forms = value; } }
        private int _featureno;
        public int featureno { get { return _featureno; } set { _featureno = value; } }
        /// <summary>
        /// A null allowedtill is a distinct state from any date and stays null until a caller sets
        /// it.
        /// </summary>
        private DateTime? _allowedtill;
        public DateTime? allowedtill { get { return _allowedtill; } set { _allowedtill = value; } }

        // Public properties over the fields above, for EF and the repositories.
        public short Forms { get => _forms; set => _forms = value; }
        public int Featureno { get => _featureno; set => _featureno = value; }
        public DateTime? Allowedtill { get => _allowedtill; set => _allowedtill = value; }
    }
}
