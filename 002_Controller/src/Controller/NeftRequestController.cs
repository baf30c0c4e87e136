/*
 * Serves NEFT payment operations: approval requests that depend on the current creation status,
 * log saving on a background thread, NEFT file downloads, and paged queries and problem-reason
 * edits passed through to services. Most methods delegate to the _neftService field. The download
 * methods first obtain transaction ids, either from their input or from the unit of work's
 * PolicyService, and then hand those ids to a file generator.
 */
using CrossCutting;
using Domain.Common;
using Domain.Dtos.Neft;
using Domain.Exceptions;
using Domain.Services.Neft;
using Infrastructure.ConfigManager;
using Infrastructure.Loggin;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Linq;
using System.Threading.Tasks;
using System.Transactions;
using System.Web.Mvc;

namespace Controller
{
    public partial class NeftRequestController
    {
        /// <summary>
        /// Service used for the creation-status check, the approval request, verification messages,
        /// paged queries and problem-reason changes.
        /// </summary>
        private readonly NeftService _neftService;
        /// <summary>
        /// Unit of work giving access to PolicyService, which turns policy input into transaction
        /// ids, and to the NeftService that builds the selected-payments file.
        /// </summary>
        private readonly UnitOfWork _uow;

        /// <summary>
        /// Calls AddMutliTranferStatus only while the service reports IN_CREATION. REQUEST_SENT and
        /// SENDING return a failed result with a message, so a request already sent or still in
        /// progress is not passed on again. Any other status returns the newly constructed JResult
        /// unchanged.
        /// </summary>
        public async Task<JResult> AddMutliTranferStatusAndSendEmail(MutliTranferStatusDto model)
        {
            JResult jResult = new JResult();
            switch (_neftService.CheckCreationStatus(model))
            {
                case NeftCreationStatus.IN_CREATION:
                    jResult = await _neftService.AddMutliTranferStatus(model);
                    break;
                case NeftCreationStatus.REQUEST_SENT:
                    jResult.Success = false;
                    jResult.Message = "This Approval request has already been sent.";
                    break;
                case NeftCreationStatus.SENDING:
                    jResult.Success = false;
                    jResult.Message = "Approval request is still being processed. Please wait...";
                    break;
                default:
                    break;
            }
            return jResult;
        }

        /// <summary>
        /// Runs the synchronous NeftLogService.SaveNeftLog on a thread-pool thread. Any exception
        /// is logged and turned into false, so a logging failure never reaches the caller as an
        /// exception.
        /// </summary>
        private static async Task<bool> SaveNeftLogAsync(int model, int? accountId, long? id = null)
        {
            return await Task.Run(() =>
            {
                try
                {
                    NeftLogService.SaveNeftLog(model, accountId, id);
                    return true;
                }
                catch (Exception exception)
                {
                    Logger.Log(exception);
                    return false;
                }
            });
        }

        /// <summary>
        /// Awaits the helper but drops its bool, so callers cannot tell whether the log was saved.
        /// </summary>
        public async Task SaveNeftLog(int model, int? accountId, long? id = null)
        {
            await SaveNeftLogAsync(model, accountId, id);
        }

        /// <summary>
        /// Passes the given ids straight through with transaction type "I", whereas the maturity
        /// download resolves its ids first.
        /// </summary>
        public async Task<byte[]> DownloadInNeft(string cdTrans_ids, int? accountId, int guId, int? geCode)
        {
            var result = await GetNeftFile(cdTrans_ids, "I", accountId, guId, geCode);

            return result;
        }

        public async Task<byte[]> DownloadMaturityNeft(string polNumbers, int? accountId, int guId, int? geCode)
        {
            // Policy numbers are resolved to transaction ids by the policy service before the file
            // is built.
            var ids = await _uow.PolicyService.GetMaturityTransIdsAsync(polNumbers, accountId, guId, geCode);

            // Only accountId is forwarded here. guId and geCode take part in the id lookup above
            // but are not passed to GetNeftFile.
            var result = await GetNeftFile(ids, "M", accountId);

            return result;
        }

        public async Task<string> GetVerificationMessageAsync(string cdTransIds, string transType, int guId, int? geCode)
        {
            return await _neftService.GetVerificationMessageAsync(cdTransIds, transType, guId, geCode);
        }

        public async Task<byte[]> DownloadSelectedNeftAsync(List<PolicyDetailDto> policies)
        {
            // The whole policy list is serialized to JSON and sent as one payment sequence. The
            // service returns rows whose TransID values become the string ids for the file.
            string paySequence = JsonConvert.SerializeObject(policies);
            var resultData = await _uow.PolicyService.ProcessNeftPaymentSequenceAsync(paySequence);

            var transIds = resultData.Select(r => r.TransID.ToString()).ToList();

            // The file comes from the unit of work's NeftService, not the _neftService field.
            return await _uow.NeftService.GenerateNeftFileAsync(transIds);
        }

        /// <summary>
        /// Like the other paged queries below, returns the service's paged result as it is.
        /// </summary>
        public async Task<PagedList<ApprovedPolicyDto>> GetApprovedPayablesPagedListAsync(ApprovedPolicyRequest filter)
        {
            var result = await _neftService.GetApprovedPayablesPagedListAsync(filter);
            return result;
        }

        public async Task<PagedList<SOAPolicyDetailDto>> GetSOAPolicyDetailsPagedListAsync(string cdTransId, SOAPolicyRequest model)
        {
            var result = await _neftService.GetSOAPolicyDetailsPagedListAsync(cdTransId, model);
            return result;
        }

        public async Task<PagedList<NeftHistoryDto>> GetNeftPaymentHistoryPagedListAsync(NeftHistoryRequest filter)
        {
            var result = await _neftService.GetNeftPaymentHistoryPagedListAsync(filter);
            return result;
        }

        public async Task<PagedList<NeftHistoryDto>> GetNeftVarificationHistoryPagedListAsync(NeftHistoryRequest filter)
        {
            var result = await _neftService.GetNeftVarificationHistoryPagedListAsync(filter);
            return result;
        }

        public async Task<List<NeftProblemReasonDto>> GetAllNeftProblemReasonListAsync(string status)
        {
            return await _neftService.GetAllNeftProblemReasonListAsync(status);
        }

        /// <summary>
        /// The JResult created here is replaced by the service result, and the same holds for edit
        /// and delete below.
        /// </summary>
        public async Task<JResult> AddNeftProblemReasonAsync(NeftProblemReasonDto model)
        {
            JResult jResult = new JResult();
            jResult = await _neftService.AddNeftProblemReasonAsync(model);
            return jResult;
        }

        public async Task<JResult> EditNeftProblemReasonAsync(NeftProblemReasonDto model)
        {
            JResult jResult = new JResult();
            jResult = await _neftService.EditNeftProblemReasonAsync(model);
            return jResult;
        }

        public async Task<JResult> DeleteNeftProblemReasonAsync(NeftProblemReasonDto model)
        {
            JResult jResult = new JResult();
            jResult = await _neftService.DeleteNeftProblemReasonAsync(model);
            return jResult;
        }
    }
}
