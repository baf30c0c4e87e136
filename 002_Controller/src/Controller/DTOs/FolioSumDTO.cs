/*
 * Holds double arrays, most of them paired with a twin whose name ends in an underscore, plus one
 * balance quantity and a pair of bool flags.
 */
namespace Controller.DTOs
{
    public partial class FolioSumDTO
    {
        /// <summary>
        /// Every array is null until assigned, and this type does not fix its length, so readers
        /// must check both before indexing.
        /// </summary>
        public double[] At_ { get; set; }
        public double[] At { get; set; }
        public double[] Wt { get; set; }
        public double[] Wt_ { get; set; }
        public double[] Cr { get; set; }
        public double[] Cr_ { get; set; }
        public double[] Dr { get; set; }
        public double[] Dr_ { get; set; }
        public double[] CrQty { get; set; }
        public double[] CrQty_ { get; set; }
        public double[] DrQty { get; set; }
        public double[] DrQty_ { get; set; }
        public double[] strgCr { get; set; }
        public double[] strgCr_ { get; set; }
        public double[] strgDr { get; set; }
        public double[] strgDr_ { get; set; }
        public double[] strgCrQty { get; set; }
        public double[] strgDrQty { get; set; }
        public double BalQty { get; set; }
        public bool IsDr_ { get; set; }
        public bool IsDr { get; set; }
    }
}
