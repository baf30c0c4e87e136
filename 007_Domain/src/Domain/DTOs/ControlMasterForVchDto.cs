/*
 * Holds one control's serial number, a merge-half-quantity flag, a component type code, and the
 * serial number of its default component value.
 */
namespace Domain.DTOs
{
    public class ControlMasterForVchDto
    {
        public int Sno { get; set; }
        public bool MergeHalfQty { get; set; }
        public int ControlCompType { get; set; }
        public long DefaultCompValueSno { get; set; }
    }
}
