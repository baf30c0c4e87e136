/*
 * Identifies a master by int code and short masterType, along with its name and alias.
 */
namespace Controller.DTOs
{
	public class MasterRef
	{
		private int code;

		private short masterType;

		private string name;

		private string alias;
	}
}
