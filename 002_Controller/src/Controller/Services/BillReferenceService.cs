/*
 * Holds one read-only invoice repository for each bill-reference service instance.
 */
using Controller.DTOs;
using Controller.Interfaces;
using Domain.Enums;
using System.Transactions;

namespace Controller.Services
{
    public partial class BillReferenceService
    {
        private readonly IInvoiceRepository _repo;
    }
}
