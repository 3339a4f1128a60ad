/*
 * Packs two byte arrays into one buffer as [length of array1][array1][array2], and Split unpacks
 * that same layout. The two methods must therefore agree on the one-byte prefix.
 */
using System;

namespace Utils
{
    public class ByteArraysMerger
    {
        const int lengthFieldSizeBytes = 1;
        /// <summary>
        /// The prefix is a single byte, so the first array can hold at most 255 bytes.
        /// </summary>
        const int maxArray1Length = 255;

        public byte[] Merge(byte[] array1, byte[] array2)
        {
            if (array1.Length > maxArray1Length)
            {
                throw new ArgumentOutOfRangeException("array1");
            }

            byte[] mergedArray = new byte[array1.Length + array2.Length + lengthFieldSizeBytes];
            // Example: a 3-byte array1 and a 2-byte array2 give a 6-byte result whose first byte
            // is 3.
            mergedArray[0] = (byte)(array1.Length);
            Array.Copy(array1, 0, mergedArray, lengthFieldSizeBytes, array1.Length);
            Array.Copy(array2, 0, mergedArray, array1.Length + lengthFieldSizeBytes, array2.Length);
            return mergedArray;
        }

        public void Split(byte[] arrayToSplit, out byte[] array1, out byte[] array2)
        {
            if (arrayToSplit.Length < lengthFieldSizeBytes)
            {
                throw new ArgumentOutOfRangeException("arrayToSplit");
            }

            // The prefix is read as 0..255. If it is larger than the bytes that follow,
            // array2Length goes negative and the input is rejected below.
            int array1Length = arrayToSplit[0];
            int array2Length = arrayToSplit.Length - lengthFieldSizeBytes - array1Length;
            if (array2Length < 0)
            {
                throw new ArgumentOutOfRangeException("arrayToSplit");
            }

            array1 = new byte[array1Length];
            array2 = new byte[array2Length];

            Array.Copy(arrayToSplit, lengthFieldSizeBytes, array1, 0, array1Length);
            Array.Copy(arrayToSplit, lengthFieldSizeBytes + array1Length, array2, 0, array2Length);
        }
    }
}
