namespace PlatformCommon
{
    /// <summary>
    /// CRC-32 (IEEE) as a HashAlgorithm, from the Crc32.NET package; the hash is the CRC with its
    /// most significant byte first.
    /// </summary>
    public class Crc32 : Force.Crc32.Crc32Algorithm
    {
    }
}
