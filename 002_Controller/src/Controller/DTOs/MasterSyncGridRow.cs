/*
 * Gives one grid row per master type, with its name, a selection flag and separate add, modify and
 * delete sync switches.
 */
namespace Controller.DTOs
{
    public partial class MasterSyncGridRow
    {
		private int masterType;

		private string masterName;

		private bool isSelected;

		private bool syncAdd;

		private bool syncModify;

		private bool syncDelete;
	}
}
