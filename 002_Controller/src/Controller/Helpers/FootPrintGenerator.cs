/*
 * Holds table definitions, value sets and counts, fixed two-digit table ids, and two control
 * characters used as field and row separators.
 */
using System.Collections.Generic;

namespace Controller.Helpers
{
    public class FootPrintGenerator
    {
        private List<string> _tableDefns;

        private List<object> _fldValSet;

        private List<int> _fldValCount;

        public const string TABLEID_MASTER1 = "01";

        public const string TABLEID_FOLIO1 = "02";

        public const string TABLEID_CONFIG = "03";

        public const char FIELD_SEPARATOR = '\u0006';

        public const char ROW_SEPARATOR = '\u0002';
    }
}
