using System.Numerics;
using System.Text.RegularExpressions;
using Controller.Interfaces;

namespace Controller.Services
{
    /// <summary>
    /// Item serial numbers of the serial-number entry screens; stored serials go through the master
    /// repository.
    /// </summary>
    public partial class ItemSerialNoService
    {
        private readonly IMasterServiceRepository masterServiceRepository;

        public ItemSerialNoService()
        {
        }

        public ItemSerialNoService(IMasterServiceRepository repository)
        {
            masterServiceRepository = repository;
        }

        /// <summary>
        /// The next serial after the given one: its last run of digits goes up by one, keeping its
        /// width and leading zeros ("SN-0099-A" gives "SN-0100-A", "A99" gives "A100"). A serial
        /// without digits has no next one: "" is returned.
        /// </summary>
        public string GetIncrementedSerialNo(string serialNo)
        {
            if (string.IsNullOrEmpty(serialNo)) return string.Empty;
            Match last = null;
            foreach (Match m in Regex.Matches(serialNo, @"\d+")) last = m;
            if (last == null) return string.Empty;
            string next = (BigInteger.Parse(last.Value) + 1).ToString().PadLeft(last.Length, '0');
            return serialNo.Substring(0, last.Index) + next + serialNo.Substring(last.Index + last.Length);
        }
    }
}
