/*
 * Structs with a fixed field order for passing ASN values to native code. AsnUnion places the
 * integer and the octet string at the same offset, 0, so they share memory. Only the member that
 * matches asnType holds a meaningful value.
 */
using System;
using System.Runtime.InteropServices;

namespace JalvaTec.Core.Net.Protocols.SnmpWindows
{
    [StructLayout(LayoutKind.Sequential)]
    public struct AsnObjectIdentifier
    {
        public uint idLength;
        public IntPtr ids;
    }
    [StructLayout(LayoutKind.Sequential)]
    public struct AsnOctetString
    {
        public IntPtr stream;
        public uint length;

        public bool dynamic;
    }
    [StructLayout(LayoutKind.Explicit)]
    public struct AsnUnion
    {
        [FieldOffset(0)]
        public int number;
        [FieldOffset(0)]
        public AsnOctetString str;
    }
    public struct AsnAny
    {
        public byte asnType;
        public AsnUnion asnValue;
    }
}
