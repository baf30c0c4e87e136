/*
 * Holds one master record: its short masterType, int code, name, alias, print name and group. It
 * also holds stock, sales and purchase accounts with their separate-account flags, GST number and
 * flag, and contact details. Two AddressDTO fields hold billing and shipping addresses, alongside
 * lock and hide flags and an ApprovalDetailsDTO.
 */
namespace Controller.DTOs
{
    public partial class MCMastDTO
    {
		private short masterType;

		private int code;

		private string name;

		private string alias;

		private string printName;

		private string groupName;

		private string stockAccount;

		private bool separateStockAccount;

		private string salesAccount;

		private string purchaseAccount;

		private bool isSeparateAccounts;

		private string gstNo;

		private bool isGstRegistered;

		private bool hideMaster;

		private string mobileNo;

		private string email;

		private string contactPerson;

		private AddressDTO address;

		private bool isLocked;

		private bool shipToSameAddress;

		private AddressDTO shippingAddress;

		private ApprovalDetailsDTO approvalDetails;
	}
}
