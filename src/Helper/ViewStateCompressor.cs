using System.IO;
using System.IO.Compression;
using System.Collections.Generic;


namespace CMS.Util.Helper
{
    /// <summary>
    ///  class that wraps the GZip compression functionality
    /// </summary>
    public class ViewStateCompressor
    {
        /// <summary>
        /// compress buffer
        /// </summary>
        /// <param name="buffer">buffer to compress</param>
        /// <returns></returns>
        public static byte[] Compress(byte[] buffer)
        {
            MemoryStream ms = new MemoryStream();
            // leaveOpen is true so ms stays usable after zip is closed.
            using (GZipStream zip = new GZipStream(ms, CompressionMode.Compress, true))
            {
                zip.Write(buffer, 0, buffer.Length);
                //just make sure it's actually written...
                zip.Close();
                // zip is closed before ToArray, which writes out the final compressed block and
                // footer. Reading ms any earlier would return truncated data.
                return ms.ToArray();
            }
        }



        /// <summary>
        /// inflate buffer
        /// </summary>
        /// <param name="buffer">data to inflate</param>
        /// <returns>inflated data</returns>
        public static byte[] Inflate(byte[] buffer)
        {
            MemoryStream ms = new MemoryStream();
            ms.Write(buffer, 0, buffer.Length); //write the data to a memory stream
            ms.Seek(0, SeekOrigin.Begin);
            //decompress
            GZipStream zip = new GZipStream(ms, CompressionMode.Decompress);

            List<byte> bytes = new List<byte>();
            while (true)
            {
                // Reads one byte at a time until ReadByte returns -1 at end of stream. Data that
                // is not valid GZip throws while reading.
                int b = zip.ReadByte();
                if (b == -1)
                    break; //reached the end...

                bytes.Add((byte)b);
            }            
            return bytes.ToArray();
        }
    }
}
