/*
 * Service holding API and master-service repositories, both fixed once constructed, plus a default
 * flag value of 1.
 */
using Controller.DTOs;
using Controller.Interfaces;

namespace Controller.Services
{
    public class OtherServices
    {
        private readonly IApiRepository apiRepository;
        private readonly IMasterServiceRepository masterServiceRepository;

        private const int DefaultFlag = 1;
    }
}
