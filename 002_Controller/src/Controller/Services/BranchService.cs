using Domain.Entities;

using Controller.DTOs;
using Controller.Interfaces;
using Controller.Categories;

namespace Controller.Services
{
    public class BranchService
    {
        /// <summary>
        /// Repository injected so the service stays free of storage details.
        /// </summary>
        private readonly IBranchRepository _repository;
    }
}
