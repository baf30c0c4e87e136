using System.Linq;

namespace Infrastructure.Repositories.EF
{
    public partial class GSTRepository
    {
        /// <summary>Record type of the IMS data among the kept GST return files (GSTRepository.Returns.cs).</summary>
        private const short RECTYPE_IMS = 176;

        /// <summary>
        /// Whether the last IMS action of the company (GSTIN gstin) was a download, so the IMS status of its invoices
        /// may be tagged in the books: an IMS download is kept (the IMS file that SaveGSTReturnFile stores). The IMS
        /// upload (GSTFunc.uploadIMSData) sends nothing in this tree and so records no later action.
        /// </summary>
        public bool chkIfIMSLastActionDownload(string gstin)
            => oDbcontext.GSTR2AInfoSet.Any(f => f.EntryType == RECTYPE_IMS);
    }
}
