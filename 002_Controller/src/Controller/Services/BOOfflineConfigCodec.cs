/*
 * Keeps six static read-only marker characters and four fixed three-digit field codes, 001 to 004,
 * as shared values for the codec. The markers can only be assigned while the type initialises.
 */
using System.Security.Cryptography;
using Controller.DTOs;
using Controller.Interfaces;

namespace Controller.Services
{
    public static partial class BOOfflineConfigCodec
    {
        readonly static char s_Marker1;
        readonly static char s_Marker2;
        readonly static char s_Marker3;
        readonly static char s_Marker4;
        readonly static char s_Marker5;
        readonly static char s_Marker6;
        const string FIELD_CODE_1 = "001";
        const string FIELD_CODE_2 = "002";
        const string FIELD_CODE_3 = "003";
        const string FIELD_CODE_4 = "004";
    }
}
