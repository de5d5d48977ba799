/*
 * Implements IArchiver by passing a zlib-compressed byte array to lzip.decompressBuffer and
 * returning its result.
 */
using JetBrains.Annotations;

namespace Data
{
 	public class IonicArchiver : IArchiver
	{
        //---------------------------------------------------------------------
        // Constructor
        //---------------------------------------------------------------------

        public IonicArchiver()
		{
		}

        //---------------------------------------------------------------------
        // Public
        //---------------------------------------------------------------------

        public byte[] decompressZlib([CanBeNull] byte[]bytesIn)
        {
            // A null input comes back as null without reaching the decompressor, which matches the
            // CanBeNull annotation.
            if( bytesIn == null )
                return null;
           
           return lzip.decompressBuffer(bytesIn);
        }

    }
}
