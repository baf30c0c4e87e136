using System;
using Controller.DTOs;
using Newtonsoft.Json;

namespace Controller.Helpers
{
    /// <summary>
    /// Reads the JSON of a voucher or master entered on the mobile app (as the cloud-sync download keeps it) into
    /// the DTOs the voucher and master screens open with.
    /// </summary>
    public static class CloudSyncJsonParser
    {
        /// <summary>
        /// The voucher in json. With useDateParser the dates are texts read by dateParser (a text it cannot read
        /// gives DateTime.MinValue); otherwise JSON dates. Null with the reason in errStr when json is no voucher.
        /// </summary>
        public static InvoiceDTO ParseVoucherData(string json, bool useDateParser, Func<string, DateTime> dateParser, ref string errStr)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                errStr = "Voucher data is empty.";
                return null;
            }
            try
            {
                var settings = new JsonSerializerSettings();
                if (useDateParser && dateParser != null)
                {
                    settings.DateParseHandling = DateParseHandling.None;
                    settings.Converters.Add(new TextDateConverter(dateParser));
                }
                var dto = JsonConvert.DeserializeObject<InvoiceDTO>(json, settings);
                if (dto == null) errStr = "Voucher data is empty.";
                return dto;
            }
            catch (JsonException ex)
            {
                errStr = "Invalid voucher data: " + ex.Message;
                return null;
            }
        }

        /// <summary>The account master in json.</summary>
        public static AccountDTO ParseAccountMaster(string json) => JsonConvert.DeserializeObject<AccountDTO>(json ?? "") ?? new AccountDTO();

        /// <summary>The item master in json.</summary>
        public static ItemDTO ParseItemMaster(string json) => JsonConvert.DeserializeObject<ItemDTO>(json ?? "") ?? new ItemDTO();

        private sealed class TextDateConverter : JsonConverter
        {
            private readonly Func<string, DateTime> parse;

            public TextDateConverter(Func<string, DateTime> parse) { this.parse = parse; }

            public override bool CanConvert(Type objectType) => objectType == typeof(DateTime) || objectType == typeof(DateTime?);

            public override bool CanWrite => false;

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader.TokenType == JsonToken.Null) return objectType == typeof(DateTime?) ? (object)null : DateTime.MinValue;
                if (reader.TokenType == JsonToken.Date) return (DateTime)reader.Value;
                return parse(Convert.ToString(reader.Value));
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new NotSupportedException();
        }
    }
}
