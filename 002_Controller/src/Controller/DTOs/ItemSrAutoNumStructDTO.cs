/*
 * Pairs a structure string with its list of CompDetails components.
 */
using System.Collections.Generic;

namespace Controller.DTOs
{
    public partial class ItemSrAutoNumStructDTO
    {
		private string structure;

		private List<CompDetails> components;
	}
}
