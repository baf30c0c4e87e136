/*
 * Pairs a status string and a message string for one SMS response.
 */
using Domain.DTOs;
using Newtonsoft.Json;

namespace Controller.Services
{
    public class SmsResponseDTO
    {
        private string status;
        private string message;
    }
}
