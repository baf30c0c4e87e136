using System.ComponentModel.DataAnnotations;

public partial class da {
    private void due() {
        // Operand is read as signed 16-bit; the next line reinterprets its bits.
        short value = C6B59C2F.frc();
        // Cast keeps the bits, so -1 becomes 65535 when pushed.
        doh.fuu(new da.db((ushort)value));
    }
}
