/*
 * Holds one read-only branch repository for each service instance.
 */
using Domain.Entities;

using Controller.DTOs;
using Controller.Interfaces;

namespace Controller.Services
{
    public partial class BranchService
    {
        private readonly IBranchRepository _repository;
    }
}
