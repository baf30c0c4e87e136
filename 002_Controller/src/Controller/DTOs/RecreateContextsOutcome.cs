/*
 * Reports how recreating contexts went: a success flag, false by default, and a log string, null
 * by default.
 */
using System.Net.Http;

namespace Controller.DTOs
{
    public class RecreateContextsOutcome
    {
        public bool Ok;
        public string Log;
    }
}
