/*
 * Contract for inflating zlib-compressed bytes into a byte array.
 */
namespace Data
{
    public interface IArchiver
    {
        byte[] decompressZlib(byte[] byteArray);
    }
}
