// Plug-in stand-in (stubs/Plugins/lzip): the global lzip class of the Zip/GZip native plug-in,
// handing zlib data on to System.IO.Compression.
using System.IO;
using System.IO.Compression;

public static class lzip {
    /// <summary>Inflates a zlib stream (header, deflate data, checksum).</summary>
    public static byte[] decompressBuffer(byte[] buffer) {
        using (var input = new ZLibStream(new MemoryStream(buffer), CompressionMode.Decompress))
        using (var output = new MemoryStream()) {
            input.CopyTo(output);
            return output.ToArray();
        }
    }
}
