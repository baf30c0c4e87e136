/*
 * Small data holders used by master listings and related screens. MastListingBulkLookupData
 * bundles per-page dictionaries, mostly keyed by master code, alongside a few company-wide
 * scalars. SourceCompanyInfo pairs a company name with its database name, and UserWiseResult pairs
 * a user id with a permission flag.
 */
using System.Collections.Generic;
using Domain.Entities;

namespace Controller.Interfaces
{
    /// <summary>
    /// Text-only fields; an address is held as a single string and not split into parts.
    /// </summary>
    public class MCDTO
    {
        public string Name { get; set; }
        public string Alias { get; set; }
        public string PrintName { get; set; }
        public string GroupName { get; set; }
        public string Address { get; set; }
        public string Area { get; set; }
    }

    /// <summary>
    /// Bulk lookup data for a page of master listing results
    /// </summary>
    public class MastListingBulkLookupData
    {
        public Dictionary<int, string> GroupNames { get; set; }
        public Dictionary<int, string> Aliases { get; set; }
        public Dictionary<int, string> PrintNames { get; set; }
        public Dictionary<int, double> OpeningBalances { get; set; }
        public Dictionary<int, MasterAddressInfoEntity> AddressInfos { get; set; }
        /// <summary>
        /// Unlike the other maps, these two are keyed by string and not by master code.
        /// </summary>
        public Dictionary<string, string> StateNames { get; set; }
        public Dictionary<string, string> CountryNames { get; set; }
        public Dictionary<int, string> UnitNames { get; set; }
        public Dictionary<int, string> ParentNames { get; set; }
        public Dictionary<int, string> CategoryNames { get; set; }
        public Dictionary<int, string> StationNames { get; set; }
        /// <summary>
        /// These scalars apply to the whole page rather than to one master, so they sit outside the
        /// per-code dictionaries.
        /// </summary>
        public string DefaultCurrency { get; set; }
        public int DecimalPlaces { get; set; }
        public string CompanyState { get; set; }
        public Dictionary<int, string> GstNumbers { get; set; }
        public Dictionary<int, string> PanNumbers { get; set; }
        public Dictionary<int, double> ClosingBalances { get; set; }
        /// <summary>The items', accounts' and sale/purchase types' records as their screens saved them, keyed by master code.</summary>
        public Dictionary<int, Controller.DTOs.ItemDTO> Items { get; set; }
        /// <summary>
        /// Typed records parallel to Items, each kept in its own dictionary keyed by master code.
        /// </summary>
        public Dictionary<int, Controller.DTOs.AccountDTO> Accounts { get; set; }
        public Dictionary<int, Controller.DTOs.STPTMastDTO> SalePurcTypes { get; set; }
        /// <summary>The brokers' details records (their contact details), keyed by master code.</summary>
        public Dictionary<int, Controller.DTOs.BrokerMastDTO> Brokers { get; set; }
    }

    public class SourceCompanyInfo
    {
        public string CompanyName { get; set; }
        public string DatabaseName { get; set; }
    }

    /// <summary>
    /// Each result pairs one user id with one allow flag, so a list of these answers a permission
    /// question per user.
    /// </summary>
    public class UserWiseResult
    {
        public int UserId { get; set; }
        public bool IsAllowed { get; set; }
    }
}
