
/*
 * Plain settings record for numbering one VchType: name, prefixes, start and destination numbers,
 * class and subclass codes, user-reference fields and screen ranges. It has no logic.
 */
namespace Controller.DTOs
{
    public class VchNumberingConfigDTO
    {
        public int VchType { get; set; }

        public string VchName { get; set; }

        public string VchPrefix { get; set; }

        public int VchStNo { get; set; }

        public string VchDispPrefix { get; set; }

        public int VchDestNo { get; set; }

        /// <summary>
        /// VchFlip is an int here but a bool in VchNumberingDTO and VchSeriesIDDTO, so mapping
        /// between them needs an explicit conversion.
        /// </summary>
        public int VchFlip { get; set; }

        public int VchClass { get; set; }

        public int VchSubClass { get; set; }

        public int VchSubClassDr { get; set; }

        public int VchSubClassCr { get; set; }

        public int VchPrMethod { get; set; }

        public int VchRef { get; set; }

        public int VchClassRef { get; set; }

        public string VchUserRef { get; set; }

        public string VchUserRefValue { get; set; }

        public int VchUserRefType { get; set; }

        /// <summary>
        /// The UDF values are doubles, and each has its own Enabled flag further down; the class
        /// does not tie a value to its flag.
        /// </summary>
        public double VchUserRefUDF1 { get; set; }

        public double VchUserRefUDF2 { get; set; }

        public bool VchUserRefUDF1Enabled { get; set; }

        public bool VchUserRefUDF2Enabled { get; set; }

        public string VchScreensFROM { get; set; }

        public string VchScreensTO { get; set; }

        public bool VchRefsVisible { get; set; }

        public int VchScreenRefIndex { get; set; }

        public int VchClassType { get; set; }
    }
}
