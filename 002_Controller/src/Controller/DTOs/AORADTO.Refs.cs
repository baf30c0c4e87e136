using System.Collections.Generic;

namespace Controller.DTOs
{
    public partial class AORADTO
    {
        /// <summary>The master the references belong to (the account, or the item of pending batch references).</summary>
        public long MasterCode1 { get => accOID; set => accOID = value; }

        /// <summary>The references of the master (null until set).</summary>
        public List<ReferenceDTO> RefArr { get => referenceDTOList; set => referenceDTOList = value; }
    }
}
