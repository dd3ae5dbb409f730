/*
 * Groups the signed hash, key byte arrays, signature text and key-info text for a pension signing
 * call; all members start null.
 */
using System;

namespace RENBELIX.Application.Model.Pension
{
    [Serializable()]
    public class PensionRENBELIXCommonData
    {
        public byte[] signedHash { get; set; }
        public byte[] exponent { get; set; }
        public byte[] modulus { get; set; }
        public byte[] pubKeyBytesData { get; set; }
        public string strDigitalSignature { get; set; }
        public string strKeyInfoData { get; set; }
    }
}
