// The BDEP part of the web services stand-in (see Program.cs): a store-and-forward of vouchers between companies by
// their BDEP IDs, in the requests BDEPService posts to /BDEPServices.ashx (one JSON object naming its service code SC
// and the sender's BDEPID; the answer {Success, Message, Value, Number}). Passwords are not checked.
//   SC 8   a company uploads a voucher for RecBDEPID (CompName, VchType, VchNo, Date, Amount, VchData: the voucher's
//          JSON): it is kept for that BDEP ID, given an Id (Number).
//   SC 13  the company of a BDEP ID lists what is kept for it (Value: a JSON array without the voucher data): those not
//          loaded yet, or every one with All.
//   SC 14  it loads one of them by ID (Value: the voucher's JSON); from then on it counts as downloaded (Status 1).
// Any other service code is refused.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace WebServices
{
    static class BDEP
    {
        const int SC_BDEP_SAVE_TRAN_DATA = 8, SC_BDEP_GET_LIST_OF_DATA_AS_RECEIPIENT = 13, SC_BDEP_LOAD_VCH_DATA = 14;

        static JObject reply(bool success, string message, string value = null, long number = 0)
            => new JObject { ["Success"] = success, ["Message"] = message, ["Value"] = value, ["Number"] = number };

        static bool mine(JObject entry, string bdepId) => string.Equals((string)entry["RecBDEPID"], bdepId, StringComparison.OrdinalIgnoreCase);

        public static JObject Serve(JObject req)
        {
            int sc = (int?)req["SC"] ?? 0;
            string bdepId = ((string)req["BDEPID"] ?? "").Trim();
            if (bdepId.Length == 0) return reply(false, "No BDEP ID given.");
            switch (sc)
            {
                case SC_BDEP_SAVE_TRAN_DATA:
                    string to = ((string)req["RecBDEPID"] ?? "").Trim();
                    if (to.Length == 0) return reply(false, "No recipient BDEP ID given.");
                    long id = Program.NextId();
                    Program.State.BDEP.Add(new JObject
                    {
                        ["Id"] = id, ["SenderBDEPID"] = bdepId, ["RecBDEPID"] = to, ["CompName"] = req["CompName"], ["VchType"] = req["VchType"],
                        ["VchNo"] = req["VchNo"], ["Date"] = req["Date"], ["Amount"] = req["Amount"], ["SaveDate"] = DateTime.Now, ["Status"] = 0,
                        ["VchData"] = req["VchData"]
                    });
                    return reply(true, "Voucher uploaded for " + to + ".", null, id);
                case SC_BDEP_GET_LIST_OF_DATA_AS_RECEIPIENT:
                    bool all = (bool?)req["All"] ?? false;
                    var list = new JArray(Program.State.BDEP.Where(e => mine(e, bdepId) && (all || (int)e["Status"] == 0))
                        .Select(e => { var row = (JObject)e.DeepClone(); row.Remove("VchData"); return row; }));
                    return reply(true, "", list.ToString(Newtonsoft.Json.Formatting.None), list.Count);
                case SC_BDEP_LOAD_VCH_DATA:
                    JObject found = Program.State.BDEP.FirstOrDefault(e => mine(e, bdepId) && (long)e["Id"] == ((long?)req["ID"] ?? 0));
                    if (found == null) return reply(false, "No voucher " + req["ID"] + " is kept for " + bdepId + ".");
                    found["Status"] = 1;
                    return reply(true, "", (string)found["VchData"]);
                default:
                    return reply(false, "Service code " + sc + " is not served by the stand-in.");
            }
        }
    }
}
