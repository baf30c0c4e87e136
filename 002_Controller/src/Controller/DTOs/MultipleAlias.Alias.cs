namespace Controller.DTOs
{
    /// <summary>
    /// One alias of an item as the item's multiple-alias screen edits it: the alias name, the basis
    /// (MultipleAliasBasis) and, per basis, the MRP and sale price of the main unit or the quantity, unit,
    /// sale price and purchase price of the alias.
    /// </summary>
    public partial class MultipleAlias
    {
        public string Alias { get => alias; set => alias = value; }
        public int MultipleAliasBasis { get; set; }
        public double MRP { get => mrp; set => mrp = value; }
        public double SalePriceOfMU { get; set; }
        public double Qty { get; set; }
        public string UnitName { get; set; }
        public double SP { get => salePrice; set => salePrice = value; }
        public double PP { get => purchasePrice; set => purchasePrice = value; }
    }
}
