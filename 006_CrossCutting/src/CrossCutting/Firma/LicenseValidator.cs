/*
 * LicenseValidator keeps a status, a failure count with a fixed limit, an elapsed count, a
 * checksum and two SecureBlobs, one readonly and one replaceable.
 */
namespace CrossCutting.Firma
{
    public class LicenseValidator
    {
        private LicenseStatus _status;
        private int _failureCount;
        private readonly int _limit;
        private ulong _elapsed;
        /// <summary>
        /// This readonly object serves as a lock target.
        /// </summary>
        private readonly object _syncRoot;
        private uint _checksum;
        private SecureBlob _currentData;
        private readonly SecureBlob _originalData;

        /// <summary>
        /// SignedEndpoint extends RemoteEndpoint's address and token with a signature name and a
        /// payload.
        /// </summary>
        public class SignedEndpoint : LicenseValidator.RemoteEndpoint
        {
            private string _signatureName;
            private byte[] _payload;
        }

        public class RemoteEndpoint
        {
            private string _address;
            private string _token;
        }
    }
}
