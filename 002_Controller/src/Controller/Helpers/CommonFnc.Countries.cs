using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Controller.Constants;

namespace Controller.Helpers
{
    public static partial class CommonFnc
    {
        // The engine's country numbers (CompSettings.Country) as the code reads them: 1 India, 2 the
        // "NTN" country (Pakistan), 3 Nepal, 13 UAE (its states are "Emirates"), 14 Vietnam.
        private static readonly Dictionary<int, string> CountryNames = new Dictionary<int, string>
        {
            { 1, "India" }, { 2, "Pakistan" }, { 3, "Nepal" }, { 13, "UAE" }, { 14, "Vietnam" }
        };

        // Indian states and territories in GST state-code (TIN digit) order, as CommonFunctions'
        // TIN table names them; the last one is the GST "Other Territory".
        private static readonly string[] IndiaStates =
        {
            "Jammu and Kashmir", "Himachal Pradesh", "Punjab", "Chandigarh", "Uttarakhand", "Haryana", "Delhi",
            "Rajasthan", "Uttar Pradesh", "Bihar", "Sikkim", "Arunachal Pradesh", "Nagaland", "Manipur", "Mizoram",
            "Tripura", "Meghalaya", "Assam", "West Bengal", "Jharkhand", "Odisha", "Chhattisgarh", "Madhya Pradesh",
            "Gujarat", "Daman and Diu", "Dadra and Nagar Haveli", "Maharashtra", "Andhra Pradesh (Old)", "Karnataka",
            "Goa", "Lakshadweep", "Kerala", "Tamil Nadu", "Puducherry", "Andaman and Nicobar Islands", "Telangana",
            "Andhra Pradesh (New)", "Ladakh", "Other Territory"
        };

        private static readonly string[] UaeEmirates =
        {
            "Abu Dhabi", "Dubai", "Sharjah", "Ajman", "Umm Al Quwain", "Ras Al Khaimah", "Fujairah"
        };

        public static ObservableCollection<string> getCountryList() =>
            new ObservableCollection<string>(CountryNames.OrderBy(c => c.Value).Select(c => c.Value));

        /// <summary>Name of an engine country number; "" when unknown.</summary>
        public static string countryCode2Name(int countryCode) =>
            CountryNames.TryGetValue(countryCode, out var name) ? name : "";

        /// <summary>Engine country number of a country name; 0 when unknown.</summary>
        public static int countryName2Code(string countryName)
        {
            var hit = CountryNames.FirstOrDefault(c => string.Equals(c.Value, countryName?.Trim(), StringComparison.OrdinalIgnoreCase));
            return hit.Value == null ? 0 : hit.Key;
        }

        /// <summary>
        /// States of a country (India: the GST states and territories; UAE: the emirates); empty for
        /// others. includeOtherTerritory = false leaves out the GST "Other Territory".
        /// </summary>
        public static ObservableCollection<string> getStatesList(int countryCode, bool includeOtherTerritory = true)
        {
            IEnumerable<string> states = countryCode == COUNTRY.INDIA ? IndiaStates : countryCode == 13 ? UaeEmirates : new string[0];
            if (!includeOtherTerritory) states = states.Where(s => s != "Other Territory");
            return new ObservableCollection<string>(states);
        }
    }
}
