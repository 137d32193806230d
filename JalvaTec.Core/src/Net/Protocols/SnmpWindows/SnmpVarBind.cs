/*
 * Pairs an object identifier with its value; the list type holds a pointer and an element count.
 */
using System;

namespace JalvaTec.Core.Net.Protocols.SnmpWindows
{
    public struct SnmpVarBind
    {
        public AsnObjectIdentifier name;
        public AsnAny value;
    }

    public struct SnmpVarBindList
    {
        public IntPtr list;
        public uint len;
    }
}
