/*
 * Declares six classes holding only private state: byte buffers in SecureBlob and KeyMaterial, a
 * string-to-uint index, a seeded uint-to-uint map, a static uint table, and a cipher state of two
 * uint arrays.
 */
namespace CrossCutting.Firma
{
    public class SecureBlob
    {
        private byte[] _data;
    }

    public class NameIndex
    {
        private readonly System.Collections.Generic.Dictionary<string, uint> _entries;
    }

    public class KeyMap
    {
        /// <summary>
        /// The seed is readonly, while the map's contents stay mutable through the dictionary.
        /// </summary>
        private readonly uint _seed;
        private readonly System.Collections.Generic.Dictionary<uint, uint> _map;
    }

    public static class ChecksumTable
    {
        private static uint[] _table;
    }

    internal class CipherState
    {
        private uint[] _state;
        private uint[] _key;
    }

    public class KeyMaterial
    {
        private byte[] _data;
    }
}
