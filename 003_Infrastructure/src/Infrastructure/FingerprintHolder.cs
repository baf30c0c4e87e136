/*
 * Wraps a single private byte array and declares no constructor or accessors for it.
 */
using Controller.Constants;
using Controller.DTOs;
using System.Data.SqlClient;

namespace Infrastructure
{
    public class FingerprintHolder
    {
         private byte[] fingerprintBytes;
    }
}
