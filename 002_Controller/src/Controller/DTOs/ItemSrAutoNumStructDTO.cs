using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// Auto-numbering structure string together with its component breakdown.
    /// </summary>
    public class ItemSrAutoNumStructDTO
    {
		private string structure;

		private List<CompDetails> components;
	}
}
