/*
 * Pairs one alias string with a description string.
 */
namespace Controller.DTOs
{
    public class MultiAliasDTO
    {
		private string alias;

		private string description;
	}
}
