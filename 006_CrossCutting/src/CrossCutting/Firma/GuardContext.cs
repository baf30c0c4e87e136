/*
 * GuardContext holds a fixed identifier, PB1A7530 source and SecureBlob buffer, plus a counter
 * that alone is mutable.
 */
using Domain.DTOs;

namespace CrossCutting.Firma
{
    public class GuardContext
    {
        private readonly int       _identifier;
        private readonly PB1A7530  _source;
        private readonly SecureBlob _buffer;
        private int                _counter;
    }
}
