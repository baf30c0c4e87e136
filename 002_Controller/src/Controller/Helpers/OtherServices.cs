using Controller.DTOs;
using Controller.Interfaces;
using System.Net.NetworkInformation;
using System.Data.Entity;
using Controller.Helpers;




namespace Controller.Helpers
{
    /// <summary>
    /// Holds repositories in static fields, so every instance shares the same ones.
    /// </summary>
    public class OtherServices
    {
        private static IMasterServiceRepository busyWSObj;
        private static IMastListingRepository objML;
        private static IItemRepository objI;
    }
}
