using System;
namespace DemoSSTS {
    /// <summary>
    /// Static helpers for formatting and byte order.
    /// </summary>
    public class UTILITY
    {
        /// <summary>
        /// Generates the hexa equivalent of the byte array 
        /// </summary>
        /// <param name="readFromTag">
        /// readFromTag : array of bytes 
        /// </param>
        /// <returns> 
        /// string containing a list of bytes in hexadecimal format
        /// </returns>
        public static string ReadDataToHEX(byte[] readFromTag)
        {
            string idInHEX = "";
            for (int i = 0; i < readFromTag.Length; i++)
            {
                // Each byte becomes two uppercase hex digits plus a space, so {0x0A, 0xFF} gives
                // "0A FF ".
                idInHEX = idInHEX + String.Format("{0,2:X2} ", readFromTag[i]);
            }
            return idInHEX;
        }


        /// <summary>
        ///Reverse low-hi
        /// <para>Reverse the content of arrays of bytes to obtain hi-low representation from low-hi encoding.  </para>
        /// <para>example : {0x23,0x48} (low-hi) from temperature -0.25°C become {0x48,0x23}</para>
        /// </summary>
        /// <param name="var">array of bytes</param>
        /// <returns><see cref="ushort"/> reversed array of bytes</returns>
        public static ushort ReverseBytes(ushort var)
        {
            // Swaps the two bytes of a word: 0x2348 becomes 0x4823.
            return (ushort)((var >> 8) | (var << 8));
        }


    }

}
