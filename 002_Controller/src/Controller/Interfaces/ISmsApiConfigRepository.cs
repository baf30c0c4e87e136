/*
 * Declares loading, listing, saving and deleting named SmsApiDTO configurations; one save overload
 * also takes oldNameIfAny, and failures come back through the ref errorMessage.
 */
using Controller.DTOs;
using System.Collections.Generic;

namespace Controller.Interfaces
{
    public interface ISmsApiConfigRepository
    {
        SmsApiDTO LoadSmsApiConfig(string SmsApiConfigName);
        List<string> GetAllSmsApiNames();
        bool SaveSmsApiConfig(SmsApiDTO smsApiDTO, int method, ref string errorMessage);
        bool SaveSmsApiConfig(SmsApiDTO smsApiDTO, int method, string oldNameIfAny, ref string errorMessage);
        bool DeleteSmsApiConfig(string SmsApiConfigName, ref string errorMessage);
    }
}
