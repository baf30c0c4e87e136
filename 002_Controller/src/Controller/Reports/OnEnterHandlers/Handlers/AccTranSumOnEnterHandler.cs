/*
 * Extends the default Enter handler with five GST cess field ids and a transaction service.
 */
using Controller.DTOs;
using Controller.Services;
using Domain.Entities;

namespace Controller.Reports.OnEnterHandlers.Handlers
{
    public class AccTranSumOnEnterHandler : DefaultOnEnterHandler
    {
        private static readonly int[] GST_CESS_FIELD_IDS = { 316, 324, 326, 332, 334 };
        private readonly TranServices tranServices;
    }
}
