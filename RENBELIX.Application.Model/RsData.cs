/*
 * Holds the eight byte-array parts of an RSA key under the member names of RSAParameters,
 * including the private parts P, Q, DP, DQ, InverseQ and D. Serializable lets runtime serializers
 * write them.
 */
using System;

namespace RENBELIX.Application.Model
{
    [Serializable]
    public class RsData
    {
        public byte[] Exponent { get; set; }
        public byte[] Modulus { get; set; }
        public byte[] P { get; set; }
        public byte[] Q { get; set; }
        public byte[] DP { get; set; }
        public byte[] DQ { get; set; }
        public byte[] InverseQ { get; set; }
        public byte[] D { get; set; }                       
    }
}
