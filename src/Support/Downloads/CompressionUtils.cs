/*
 * Wraps GZip compression and decompression for streams and byte arrays. The stream overloads only
 * wrap the caller's stream in a GZipStream, leaving the caller to read, write and close it. The
 * byte-array overloads do the whole transform in memory and return null on null input or on any
 * exception, so callers must check for null rather than catch.
 */
using System;
using System.Collections;
using System.IO;
using System.IO.Compression;

namespace Pelleren.Support.Downloads
{
    public class CompressionUtils
    {
        // The output stream will have at most 1K of buffer
        // for the decompressed output data.
        private const int OUTPUT_BLOCK_SIZE = 1024;

        //---------------------------------------------------------------------
        public static Stream Compress(Stream plain)
        {
            // leaveOpen is true, so closing the returned stream writes the GZip footer but keeps
            // plain open, and the compressed bytes can still be read from it.
            return new GZipStream(plain, CompressionMode.Compress, true);
        }
        //---------------------------------------------------------------------
        public static byte[] Compress(byte[] plain)
        {
            if (plain == null)
            {
                return null;
            }

            byte[] result;

            try
            {
                MemoryStream csInput = new MemoryStream();

                GZipStream toCompress = new GZipStream(csInput, CompressionMode.Compress, true);

                toCompress.Write(plain, 0, plain.Length);
                // Close must come before csInput is read, because GZipStream writes its last block
                // and footer only on close; leaveOpen keeps csInput usable after that.
                toCompress.Close();

                result = new byte[csInput.Length];

                csInput.Position = 0;
                csInput.Read(result, 0, (int)csInput.Length);
            }
            catch (Exception)
            {
                return null;
            }

            return result;
        }
        //---------------------------------------------------------------------
        public static Stream Decompress(Stream ms)
        {
            // leaveOpen is not set, so disposing the returned stream also closes ms.
            return new GZipStream(ms, CompressionMode.Decompress);
        }
        //---------------------------------------------------------------------
        public static byte[] Decompress(byte[] comp)
        {
            if (comp == null)
            {
                return null;
            }

            // The output size is unknown, so decompressed data is collected in fixed 1 KB blocks,
            // each filled until the stream ends.
            ArrayList blocks = new ArrayList();
            try
            {
                byte[] block;
                int blockLength;

                using (GZipStream uncompress = new GZipStream(new MemoryStream(comp),
                                                              CompressionMode.Decompress))
                {
                    do
                    {
                        block = new byte[OUTPUT_BLOCK_SIZE];

                        int readLength;
                        blockLength = 0;
                        // Read may return fewer bytes than asked for, so reading continues until
                        // the block is full or Read returns 0 at the end of the stream.
                        while ((blockLength < OUTPUT_BLOCK_SIZE) &&
                               ((readLength = uncompress.Read(block, blockLength, OUTPUT_BLOCK_SIZE - blockLength)) > 0))
                        {
                            blockLength += readLength;
                        }

                        // A block shorter than 1024 bytes ends the loop; if the output is an exact
                        // multiple of 1024, one extra block with blockLength 0 is added.
                        blocks.Add(block);
                    }
                    while (blockLength == OUTPUT_BLOCK_SIZE);
                }

                // Now we know the length of the output stream, and each block contains
                // a chunk of the output. So we create a single output buffer and fill
                // it from each element in 'blocks'.
                byte[] decomp = new byte[(blocks.Count - 1) * OUTPUT_BLOCK_SIZE + blockLength];
                int outputIdx = 0;

                // Example: 2500 output bytes give blocks of 1024, 1024 and 452, so the buffer
                // holds (3 - 1) * 1024 + 452 = 2500 bytes.
                for (int blockIdx = 0; blockIdx < blocks.Count; blockIdx++)
                {
                    byte[] outputBlock = (byte[])blocks[blockIdx];

                    // Only the last block can be partly filled, so only it is copied by
                    // blockLength.
                    if (blockIdx + 1 < blocks.Count)
                    {
                        Array.Copy(outputBlock, 0, decomp, outputIdx, outputBlock.Length);
                    }
                    else
                    {
                        Array.Copy(outputBlock, 0, decomp, outputIdx, blockLength);
                    }

                    outputIdx += outputBlock.Length;
                }

                return decomp;
            }
            catch
            {
                return null;
            }
        }
    }
}
