/*
 * Holds twenty-six optional discount values as separate properties, Discount1 through Discount26,
 * rather than as an array or list. Code that reads or fills them has to name each property in
 * turn. The type has no behaviour of its own and sets no values.
 */
using System;

namespace Controller.DTOs
{
    public class DiscountsDateWise
    {
        /// <summary>
        /// Each property is Nullable&lt;double&gt;, so null marks a missing value and stays
        /// distinct from an explicit 0 discount; every property starts as null.
        /// </summary>
        public Nullable<double> Discount1 { get; set; }
        public Nullable<double> Discount2 { get; set; }
        public Nullable<double> Discount3 { get; set; }
        public Nullable<double> Discount4 { get; set; }
        public Nullable<double> Discount5 { get; set; }
        public Nullable<double> Discount6 { get; set; }
        public Nullable<double> Discount7 { get; set; }
        public Nullable<double> Discount8 { get; set; }
        public Nullable<double> Discount9 { get; set; }
        public Nullable<double> Discount10 { get; set; }
        public Nullable<double> Discount11 { get; set; }
        public Nullable<double> Discount12 { get; set; }
        public Nullable<double> Discount13 { get; set; }
        public Nullable<double> Discount14 { get; set; }
        public Nullable<double> Discount15 { get; set; }
        public Nullable<double> Discount16 { get; set; }
        public Nullable<double> Discount17 { get; set; }
        public Nullable<double> Discount18 { get; set; }
        public Nullable<double> Discount19 { get; set; }
        public Nullable<double> Discount20 { get; set; }
        public Nullable<double> Discount21 { get; set; }
        public Nullable<double> Discount22 { get; set; }
        public Nullable<double> Discount23 { get; set; }
        public Nullable<double> Discount24 { get; set; }
        public Nullable<double> Discount25 { get; set; }
        public Nullable<double> Discount26 { get; set; }
    }
}
