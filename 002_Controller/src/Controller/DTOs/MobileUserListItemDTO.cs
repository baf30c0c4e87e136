/*
 * Holds one entry in a mobile user list: user name, int user code, mobile number and active flag.
 */
namespace Controller.DTOs
{
    public partial class MobileUserListItemDTO
    {
		private string userName;

		private int userCode;

		private string mobileNo;

		private bool isActive;
	}
}
