/*
 * Holds one item line: name, quantity, rate, amount, unit name and weight.
 */
namespace Controller.DTOs
{
    public class MandiItemDetDTO
    {
		private string itemName;

		private double qty;

		private double rate;

		private double amount;

		private string unitName;

		private double weight;
	}
}
