/*
 * Maps a sourceName to a targetName for one master type and master code, with an int mappingType.
 */
namespace Controller.DTOs
{
    public partial class MasterMappingDTO
    {
		private int masterType;

		private string sourceName;

		private string targetName;

		private long masterCode;

		private int mappingType;
	}
}
