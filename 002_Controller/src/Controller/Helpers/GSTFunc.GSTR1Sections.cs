using System.Collections.Generic;
using Controller.Constants;

namespace Controller.Helpers
{
    public partial class GSTFunc
    {
        /// <summary>
        /// The sections (tables) of GSTR-1 an e-return can be limited to, for the report options' section list:
        /// "&lt;&lt;--All--&gt;&gt;" first. The IFF e-return (RID_GST_R1_IFF_ERETURN) holds only the B2B
        /// invoices and the registered credit/debit notes (with their amendments); GSTR-1 holds every table.
        /// </summary>
        public static List<string> getGSTR1SectionList(int repId)
        {
            var list = new List<string> { "<<--All-->>" };
            if (repId == RepIDs.RID_GST_R1_IFF_ERETURN)
                list.AddRange(new[] { "B2B", "B2BA", "CDNR", "CDNRA" });
            else
                list.AddRange(new[] { "B2B", "B2BA", "B2CL", "B2CLA", "B2CS", "B2CSA", "CDNR", "CDNRA", "CDNUR", "CDNURA",
                    "EXP", "EXPA", "AT", "ATA", "TXPD", "TXPDA", "NIL", "HSNSUM", "DOCISS" });
            return list;
        }
    }
}
