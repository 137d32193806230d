/*
 * Static helpers in the style of C memory routines, over byte and char arrays. Copy wraps
 * Array.Copy but does nothing for a zero or negative length. Compare tests whether the rest of b
 * from boffset matches a at aoffset. Search slides that comparison forward to return the first
 * match position or -1. The shorter Search overloads default to the whole array and start position
 * 0. ByteBuffer relies on Copy and Search for its data movement and token lookup.
 */
using System;
using System.Text;

namespace JalvaTec.Core.Net.Protocols.SnmpJalvaTec.Encoding.Asn
{
    /// <summary>
    /// Memory Utility functions library. Because everything in .NET has its own Copy, methods and we assme here that
    /// system arrays use memcopy, we use this class to emulate the behaviour/calls of the C/C++ memory compare and 
    /// search functions.
    /// </summary>
    public class Memory
    {
        /// <summary>
        /// The private constructor prevents instances, since every member is static.
        /// </summary>
        private Memory()
        {
        }

        /// <summary>
        /// Returns true only if every element of b from boffset onward equals a from aoffset
        /// onward; a may have extra elements left over. An offset at or past either array's end
        /// gives false, so an empty b never matches. Example: a={1,2,3,4}, aoffset 1, b={2,3},
        /// boffset 0 compares 2 with 2, then 3 with 3, and returns true.
        /// </summary>
        public static bool Compare(byte[] a, int aoffset, byte[] b, int boffset)
        {
            bool result = false;
            if (aoffset < a.Length && boffset < b.Length)
            {
                // Requires a to have at least as many elements left as b, so a[asp] never runs
                // past a's end inside the loop.
                if ((b.Length - boffset) <= (a.Length - aoffset))
                {
                    int asp = aoffset;
                    result = true;

                    for (int bsp = boffset; result && bsp < b.Length; bsp++)
                    {
                        if (a[asp] != b[bsp]) result = false;
                        asp++;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Char form of Compare with the same offset, length and empty-input rules.
        /// </summary>
        public static bool Compare(char[] a, int aoffset, char[] b, int boffset)
        {
            bool result = false;
            if (aoffset < a.Length && boffset < b.Length)
            {
                if ((b.Length - boffset) <= (a.Length - aoffset))
                {
                    int asp = aoffset;
                    result = true;

                    for (int bsp = boffset; result && bsp < b.Length; bsp++)
                    {
                        if (a[asp] != b[bsp]) result = false;
                        asp++;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Lengths of zero or less are skipped rather than passed to Array.Copy, which would reject
        /// a negative length.
        /// </summary>
        public static void Copy(byte[] source, int sourceindex, byte[] destination, int destinationindex, int length)
        {
            if (length > 0)
            {
                Array.Copy(source, sourceindex, destination, destinationindex, length);
            }
        }

        public static void Copy(char[] source, int sourceindex, char[] destination, int destinationindex, int length)
        {
            if (length > 0)
            {
                Array.Copy(source, sourceindex, destination, destinationindex, length);
            }
        }

        public static int Search(byte[] buffer, byte[] token)
        {
            return Search(buffer, buffer.Length, 0, token);
        }

        public static int Search(char[] buffer, char[] token)
        {
            return Search(buffer, buffer.Length, 0, token);
        }

        public static int Search(byte[] buffer, int size, byte[] token)
        {
            return Search(buffer, size, 0, token);
        }

        public static int Search(char[] buffer, int size, char[] token)
        {
            return Search(buffer, size, 0, token);
        }

        /// <summary>
        /// Linear scan from startposition. size bounds the searched region, so elements at or past
        /// size are ignored even when the array is longer. Example: buffer {5,1,2,1,2}, size 5,
        /// token {1,2}, start 2 checks position 2 (no match), then position 3 (match), and returns
        /// 3.
        /// </summary>
        public static int Search(byte[] buffer, int size, int startposition, byte[] token)
        {

            int foundpos = startposition;
            bool matched = false;

            while (!matched && foundpos < size)
            {
                // Stops as soon as the token would extend past size, giving -1. An empty token
                // also ends with -1, because Compare rejects it at every position.
                if ((foundpos + token.Length) <= size)
                {
                    if (Compare(buffer, foundpos, token, 0))
                    {
                        matched = true;
                    }
                    else
                    {
                        ++foundpos;
                    }
                }
                else
                {
                    break;
                }
            }

            return matched ? foundpos : -1;
        }

        /// <summary>
        /// Char form of Search with the same bounds and return rules.
        /// </summary>
        public static int Search(char[] buffer, int size, int startposition, char[] token)
        {

            int foundpos = startposition;
            bool matched = false;

            while (!matched && foundpos < size)
            {
                if ((foundpos + token.Length) <= size)
                {
                    if (Compare(buffer, foundpos, token, 0))
                    {
                        matched = true;
                    }
                    else
                    {
                        ++foundpos;
                    }
                }
                else
                {
                    break;
                }
            }

            return matched ? foundpos : -1;
        }
    }
}
