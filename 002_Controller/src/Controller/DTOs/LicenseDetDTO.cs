/*
 * Keeps license number, type, validity text and an active flag in private fields. hddNoNew,
 * machineIdNew, ipInfo and validLicense are public auto-properties.
 */
namespace Controller.DTOs
{
    public class LicenseDetDTO
    {
		private string licenseNo;

		private string licenseType;

		private string validity;

		private bool isActive;

		public string hddNoNew { get; set; }
		public string machineIdNew { get; set; }
		public string ipInfo { get; set; }
		public bool validLicense { get; set; }
	}
}
