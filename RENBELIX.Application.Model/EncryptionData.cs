/*
 * Wraps a single byte array, Hash, so it can be passed as one object.
 */
namespace RENBELIX.Application.Model
{
    public class EncryptionData
    {
        public byte[] Hash { get; set; }
    }
}
