/*
 * SMS sending state: flags for enabled, auto-send, silent and in-progress sending, a list of
 * collected SmsResponseDTO results, and callbacks for showing messages and asking yes-or-no
 * questions.
 */
using System.Collections.Generic;
using Domain.DTOs;
using System.Net.Http;
using Newtonsoft.Json;
using CrossCutting.API.Http.Classes;

namespace Controller.Services
{
    public partial class SmsService
    {
        private bool isEnabled;

        private bool isAutoSend;

        private bool isSilent;

        private bool isSending;

        private List<SmsResponseDTO> smsResponses;

        private ShowMessageCallback showMessage;

        private AskYesNoCallback askYesNo;
    }
}
