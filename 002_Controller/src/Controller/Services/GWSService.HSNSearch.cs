// Stand-in: HSN/SAC codes are searched on the GST, e-invoice or e-way bill portal through the GST web service; that
// client is not in this tree, so the search reports that it is not available and returns no codes.
using System.Collections.Generic;
using System.Threading.Tasks;
using Controller.DTOs;

namespace Controller.Services
{
    public partial class GWSService
    {
        /// <summary>
        /// HSN/SAC codes matching the text (searchType 2 by code, 1 by description) on the portal (1 GST, 2 e-invoice,
        /// 3 e-way bill). Returns (success, codes, message). Stand-in: not successful.
        /// </summary>
        public Task<(bool isSuccess, List<HSNSearchResultDTO> data, string apiMsg)> searchHSNList(string text, int searchType, int portal)
        {
            return Task.FromResult((false, new List<HSNSearchResultDTO>(), "Searching HSN/SAC codes on the portal is not available in this build (no GST portal client)."));
        }
    }
}
