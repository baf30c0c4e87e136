using System.ComponentModel.DataAnnotations;

public partial class da
{
	private void C625E408()
	{
		byte value = C6B59C2F.frf();
		// Cast to sbyte keeps the sign, so byte 0xFF pushes -1, not 255.
		doh.fuu(new da.dh((sbyte)value));
	}

	private void C1009B01()
	{
		// First pop is the right operand; order matters for the pushed sum.
		da.er right = doh.B725188A();
		float left = doh.B725188A().flh();
		float rightValue = right.flh();
		doh.fuu(new da.ep(left + rightValue));
	}
}
