/*
 * Reads a single SNMP value from an agent through the Windows SNMP manager API and returns it as
 * text. SNMPget runs a fixed sequence: open a session, build a one-entry variable binding list
 * from the OID string, send a GET, close the session, then convert and free the binding. The
 * session handle and the binding list are instance fields shared by these steps, so one instance
 * serves one request at a time. The static ReadOID helpers create a fresh instance for each call.
 * Failing steps throw exceptions that carry the Win32 error codes.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Security;
using System.Security.Permissions;

//Somente funciona na Windows
namespace JalvaTec.Core.Net.Protocols.SnmpWindows {
    public class SnmpManager {
        //ASN.1 Basic Encoding Rules universal Tags, defined in section 6.2
        const byte ASN_INTEGER = 0x02;
        const byte ASN_OCTETSTRING = 0x04;

        // ASN.1 application specific Tags, defined in RFC 1442, section 6.1.2.2
        const byte ASN_COUNTER = 0x41;
        const byte ASN_GAUGE = 0x42;
        const byte ASN_IPADDR = 0x40;

        // ASN base type; unknown tags map to this type
        const byte ASN_NULL = 0x05;
        /// <summary>
        /// Request type passed to SnmpMgrRequest for a GET; SnmpRequest also uses it to demand
        /// exactly one returned binding.
        /// </summary>
        const byte SNMP_PDU_GET = (0xA0);

        /// <summary>
        /// Handle returned by SnmpMgrOpen; SnmpClose resets it to IntPtr.Zero, and the catch in
        /// SNMPget closes it if it is still non-zero.
        /// </summary>
        IntPtr session;
        /// <summary>
        /// Its list pointer holds native memory from SnmpUtilMemAlloc. SnmpVarBindListCreate builds
        /// it, SnmpMgrRequest fills it, and SnmpUtilVarBindListFree releases it.
        /// </summary>
        SnmpVarBindList variableBindings;

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern uint GetLastError();

        #region SnmpWindowsAPI

        //Import the functions and structures required form the Snmp managment DLL api.
        [DllImport("mgmtapi.dll", SetLastError = true)]
        public static extern bool SnmpMgrStrToOid(string str, ref AsnObjectIdentifier oid);
        [DllImport("mgmtapi.dll", SetLastError = true)]
        public static extern bool SnmpMgrOidToStr(ref AsnObjectIdentifier oid, IntPtr str);
        [DllImport("mgmtapi.dll", SetLastError = true)]
        public static extern IntPtr SnmpMgrOpen(string lpAgentAddress, string lpAgentCommunity, int nTimeOut, int nRetries);
        [DllImport("mgmtapi.dll", SetLastError = true)]
        public static extern bool SnmpMgrClose(IntPtr session);
        [DllImport("mgmtapi.dll", SetLastError = true)]
        public static extern int SnmpMgrRequest(IntPtr session, byte requestType, ref SnmpVarBindList variableBindings, ref int errorStatus, ref int errorIndex);

        [DllImport("snmpapi.dll", SetLastError = true)]
        public static extern void SnmpUtilVarBindFree(IntPtr pVb);
        [DllImport("snmpapi.dll", SetLastError = true)]
        public static extern void SnmpUtilMemFree(IntPtr pMem);
        [DllImport("snmpapi.dll", SetLastError = true)]
        public static extern IntPtr SnmpUtilMemAlloc(uint nBytes);
        [DllImport("snmpapi.dll", SetLastError = true)]
        public static extern void SnmpUtilVarBindListFree(ref SnmpVarBindList pVbl);
        [DllImport("snmpapi.dll", SetLastError = true)]
        public static extern void SnmpUtilOidFree(ref AsnObjectIdentifier pOid);

        #endregion

        public SnmpManager ()
        {

        }

        public static String ReadOID(String ip, String community, String oid)
        {
            // Strips NUL characters that octet-string values may carry, so "abc\0" becomes "abc".
            return new SnmpManager().SNMPget(ip, community, oid).Replace("\0","");
        }

        public static String ReadOID(String ip, String community, String oid, Boolean clearValue)
        {
            // true routes through the stripping overload; false returns the raw text with any NUL
            // characters kept.
            if (clearValue == true)
            {
                return ReadOID(ip, community, oid);
            }
            else
            {
                return new SnmpManager().SNMPget(ip, community, oid);
            }
            
        }

        void SnmpOpen(string agent, string community)
        {
            // Fixed for every request: a 2000 ms timeout and 3 retries are passed to SnmpMgrOpen.
            int nTimeOut = 2000;
            int nRetries = 3;

            // SnmpMgrOpen returns IntPtr.Zero on failure, and the agent address and community are
            // put into the exception text.
            if((session = SnmpMgrOpen(agent, community, nTimeOut, nRetries)) == IntPtr.Zero )
            {
                SnmpUtilVarBindListFree(ref variableBindings);
                throw new Exception("SnmpMgrOpen fault occurred " + agent + " " + community
                    + "Valores de erro: " + GetLastError().ToString() + ", outro " + Marshal.GetLastWin32Error().ToString());
            }
        }
        void SnmpClose()
        {
            if( !SnmpMgrClose(session) )
            {
                SnmpUtilVarBindListFree(ref variableBindings);
                throw new Exception("SnmpMgrClose fault occurred" 
                    + "Valores de erro: " + GetLastError().ToString() + ", outro " + Marshal.GetLastWin32Error().ToString());
            }
            // Zeroing the handle tells the catch in SNMPget that there is no session left to
            // close.
            session = IntPtr.Zero;
        }

        void SnmpVarBindListCreate(string oidStr)
        {
            // The leading dot makes the OID absolute for SnmpMgrStrToOid, so "1.3.6.1.2.1.1.1.0"
            // becomes ".1.3.6.1.2.1.1.1.0". Without it, the Windows API reads the string as
            // relative to the mib-2 prefix.
            oidStr = "." + oidStr;

            //Initialize the variable binding list.
            variableBindings = new SnmpVarBindList();

            SnmpVarBind varBind = new SnmpVarBind();

            if (!SnmpWindows.SnmpManager.SnmpMgrStrToOid(oidStr, ref varBind.name))
            {
                throw new Exception("Oid fault occurredValores de erro: " + GetLastError().ToString() + ", outro " + Marshal.GetLastWin32Error().ToString());
            }

            //Assign space in a buffer to hold a varbind list.
            IntPtr buffer = SnmpUtilMemAlloc((uint)Marshal.SizeOf(typeof(SnmpVarBind)));

            // On allocation failure, the OID memory from SnmpMgrStrToOid is released before
            // throwing, since no binding list owns it yet.
            if (buffer == IntPtr.Zero)
            {
                //Free the Oid
                SnmpUtilOidFree(ref varBind.name);
                throw new Exception("Oid allocation fault occurred " + "Valores de erro: " + GetLastError().ToString() + ", outro " + Marshal.GetLastWin32Error().ToString());
            }

            //Null the varbind.
            varBind.value.asnType = ASN_NULL;

            //Convert the object structure to a buffer.
            Marshal.StructureToPtr(varBind, buffer, false);

            //Assign the buffers to their respective positions in the structure.
            variableBindings.list = buffer;
            // One entry, matching the single SnmpVarBind copied into the freshly allocated buffer.
            // That buffer held no earlier structure, which is why StructureToPtr is told not to
            // delete old contents.
            variableBindings.len = 1;
        }

        void SnmpRequest(byte requestType)
        {
            int errorStatus = 0;
            int errorIndex = 0;

            // SnmpMgrRequest returns 0 on failure. On success, errorStatus and errorIndex come
            // from the agent's response and the binding list holds the returned value.
            if (SnmpMgrRequest(session, requestType, ref variableBindings, ref errorStatus, ref errorIndex) == 0)
            {
                //Free the binding list.
                SnmpUtilVarBindListFree(ref variableBindings);
                throw new Exception("SnmpMgrRequest fault occurred " + "Valores de erro: " + GetLastError().ToString() + ", outro " + Marshal.GetLastWin32Error().ToString());	
            }

            // noSuchName
            if (errorStatus == 2)
            {
                SnmpUtilVarBindListFree(ref variableBindings);
                throw new Exception("SnmpMgrRequest: variable does not exist " + "Valores de erro: " + GetLastError().ToString() + ", outro " + Marshal.GetLastWin32Error().ToString()); 
            }
            else if (errorStatus > 0)
            {
                //Free the binding list.
                SnmpUtilVarBindListFree(ref variableBindings);
                // Any other nonzero SNMP error status, such as 5 (genErr), is reported together
                // with the 1-based index of the failing binding.
                throw new Exception("SnmpMgrRequest fault occurred " + errorStatus
                + " " + errorIndex + "Valores de erro: " + GetLastError().ToString() + ", outro " + Marshal.GetLastWin32Error().ToString()); 
            }

            if (requestType == SNMP_PDU_GET)
            {
                // One binding was sent, so a GET reply with any other count is rejected before
                // SNMPget reads the first entry.
                if (variableBindings.len != 1)
                {
                    uint unLen = variableBindings.len;
                    //Free the binding list.
                    SnmpUtilVarBindListFree(ref variableBindings);
                    throw new Exception("SNMP: unexpected return length " + unLen + "Valores de erro: " + GetLastError().ToString() + ", outro " + Marshal.GetLastWin32Error().ToString());  
                }
            }
        }

        /// <summary>
        /// Converts the returned value to text. Integer, counter and gauge values print as decimal,
        /// counters and gauges as unsigned.
        /// Octet strings are read as ANSI for their stated length. Any other type, including NULL,
        /// yields an empty string.
        /// </summary>
        string SnmpVarToString(SnmpVarBind varBind)
        {
            string returnValue = "";
            byte type = varBind.value.asnType;

            switch (type)
            {
                case ASN_INTEGER:

                    returnValue += (varBind.value.asnValue.number).ToString();

                    break;

                case ASN_OCTETSTRING:

                    returnValue += Marshal.PtrToStringAnsi(varBind.value.asnValue.str.stream, (int)varBind.value.asnValue.str.length); 
                    break;

                case ASN_COUNTER:

                    // Counters are unsigned, so a stored number of -1 prints as 4294967295 rather
                    // than -1; gauges below are handled the same way.
                    returnValue += ((uint)varBind.value.asnValue.number).ToString();

                    break;

                case ASN_GAUGE:

                    returnValue += ((uint)varBind.value.asnValue.number).ToString();

                    break;

                case ASN_IPADDR:

                    byte[] ipAddressByte = new byte[4];
        
                    Marshal.Copy(varBind.value.asnValue.str.stream, ipAddressByte, 0, 4);
                    returnValue += (ipAddressByte[0]).ToString() + "." + (ipAddressByte[1]).ToString() 
                        + "." + (ipAddressByte[2]).ToString() + "." + (ipAddressByte[3]).ToString();

                    break;

            }
            return returnValue;
        }

        public string SNMPget(string agent, string community, string oidStr)
        {
            try
            {
                SnmpOpen(agent, community);

                SnmpVarBindListCreate(oidStr);

                // Send the request.
                SnmpRequest(SNMP_PDU_GET);

                //Close the handle once all the operations have finished.
                SnmpClose();
                
                //Convert the buffer representing the varbind to a structure.
                SnmpVarBind varObject = (SnmpVarBind)Marshal.PtrToStructure(variableBindings.list, typeof(SnmpVarBind));
                // Conversion must happen before SnmpUtilVarBindListFree, because octet-string and
                // IP address values point into the list's native memory.
                string returnStr = SnmpVarToString(varObject);
                //Free the memory held by the varbind list.

                SnmpUtilVarBindListFree(ref variableBindings);
                return returnStr;

            }
            catch (Exception ex)
            {
                // A failure before SnmpClose leaves the session open.
                if (session != IntPtr.Zero)
                    SnmpMgrClose(session);
                // Only the message is rethrown, inside a new Exception, so callers see a plain
                // Exception whatever the original type was.
                throw new Exception(ex.Message);
            }
        }

    }

}
