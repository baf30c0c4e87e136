/*
 * Holds read-only account and master-service repositories for each instance. Also declares a
 * callback type that takes a message and a caption and answers yes or no as a bool.
 */
using Controller.DTOs;
using Controller.Interfaces;
using Domain.Entities;
using Domain.Enums;

using ACC_CONSTANTS = Domain.Enums.ACCConstants;

namespace Controller.Services
{
    public partial class AccountService
    {
        private readonly IAccountRepository _repository;
        private readonly IMasterServiceRepository _msRepo;
    }
    public delegate bool AskYesNoCallback(string p_Message, string p_Caption);
}
