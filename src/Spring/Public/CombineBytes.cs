/*
 * Copies aCount bytes of a from aOffset, then bCount bytes of b from bOffset, into a new array of
 * exactly aCount + bCount bytes.
 */
using System;

namespace Spring.Public
{
    public static class CombineBytes
    {
        /// <summary>
        /// 合并两段字节
        /// </summary>
        public static byte[] ToArray(byte[] a, int aOffset, int aCount, byte[] b, int bOffset, int bCount)
        {
            byte[] result = new byte[aCount + bCount];
            Buffer.BlockCopy(a, aOffset, result, 0, aCount);
            Buffer.BlockCopy(b, bOffset, result, aCount, bCount);
            return result;
        }
    }
}
