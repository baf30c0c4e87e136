/*
 * Implements IUserControlService over an IUserControlRepository fixed once constructed.
 */
using Controller.Interfaces;
using Domain.DTOs;

namespace Controller.Services
{
    public partial class UserControlService : IUserControlService
    {
        private readonly IUserControlRepository userControlRepository;
    }
}
