/*
 * One master-control right: whether it is enabled, the right code with its default, the master
 * code, year and department numbers, and the archived state.
 */
using Domain.Enums;

namespace Controller.Authorization.UserDTOs
{
    public partial class MasterControl
    {
        public bool Enabled { get; set; }

        public MasterControlType RightCode { get; set; }

        public MasterControlType DefaultRightCode { get; set; }

        public int MasterCode { get; set; }

        public int FdYr { get; set; }

        public int AcYear { get; set; }

        public int Deptt { get; set; }

        public bool IsArchived { get; set; }
    }
}
