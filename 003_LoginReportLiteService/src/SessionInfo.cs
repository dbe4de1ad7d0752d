/*
 * Each public Get method passes a session id and an info class to Query. Query calls
 * WTSQuerySessionInformationW for the local server, hands the returned native buffer to a
 * converter lambda that turns it into text, and frees the buffer in a finally block. A failed
 * query gives Constants.NOASIGN instead of an exception, and so does a non-IPv4 client address.
 * getIPAddress works apart from Terminal Services, taking this host's first IPv4 address from DNS.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace LoginReportLiteService
{
    /// <summary>
    /// This host's address and a session's details from Terminal Services (wtsapi32.dll), as text.
    /// </summary>
    class SessionInfo
    {
        /// <summary>
        /// A zero handle means the local server, so every query here concerns sessions on this
        /// machine.
        /// </summary>
        private static readonly IntPtr WTS_CURRENT_SERVER_HANDLE = IntPtr.Zero;
        private const int AF_INET = 2;
        /// <summary>
        /// Indexed by the native protocol type value: 0 is Console, 1 is ICA and 2 is RDP.
        /// </summary>
        private static readonly string[] ClientProtocolNames = { "Console", "ICA", "RDP" };

        private enum WTS_INFO_CLASS
        {
            /// <summary>
            /// These values must match the Windows WTS_INFO_CLASS numbering, because the enum is
            /// passed straight to the native call.
            /// </summary>
            WTSWinStationName = 6,
            WTSConnectState = 8,
            WTSClientName = 10,
            WTSClientAddress = 14,
            WTSClientProtocolType = 16,
        }

        private enum WTS_CONNECTSTATE_CLASS
        {
            /// <summary>
            /// Member order matters: the native state is an int cast to this enum, so WTSActive
            /// must stay at 0 and every name must keep its position.
            /// </summary>
            WTSActive, WTSConnected, WTSConnectQuery, WTSShadow, WTSDisconnected,
            WTSIdle, WTSListen, WTSReset, WTSDown, WTSInit,
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct WTS_CLIENT_ADDRESS
        {
            public int AddressFamily;
            /// <summary>
            /// SizeConst 20 makes the marshaler copy the fixed 20-byte array that follows the
            /// family field.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
            public byte[] Address;
        }

        [DllImport("wtsapi32.dll", EntryPoint = "WTSQuerySessionInformationW")]
        private static extern bool WTSQuerySessionInformation(IntPtr hServer, uint sessionId, WTS_INFO_CLASS wtsInfoClass, out IntPtr ppBuffer, out uint pBytesReturned);

        [DllImport("wtsapi32.dll")]
        private static extern void WTSFreeMemory(IntPtr pMemory);

        public static string getIPAddress()
        {
            // Skips IPv6 entries and returns the first IPv4 address DNS lists for the host name;
            // if there is none, it returns NOASIGN.
            foreach (IPAddress address in Dns.GetHostAddresses(Dns.GetHostName()))
            {
                if (address.AddressFamily == AddressFamily.InterNetwork)
                    return address.ToString();
            }
            return Constants.NOASIGN;
        }

        public static string GetWTSConnectionState(uint sessionId)
        {
            // The buffer holds a 32-bit state; for example, 0 is cast to WTSActive and comes back
            // as the text "WTSActive".
            return Query(sessionId, WTS_INFO_CLASS.WTSConnectState, p => ((WTS_CONNECTSTATE_CLASS)Marshal.ReadInt32(p)).ToString());
        }

        public static string GetWTSWinStationName(uint sessionId)
        {
            // Station and client names come back as UTF-16 strings, so PtrToStringUni reads them.
            return Query(sessionId, WTS_INFO_CLASS.WTSWinStationName, Marshal.PtrToStringUni);
        }

        public static string GetWTSClientProtocolType(uint sessionId)
        {
            // The protocol type is read as a 16-bit value; for example, 2 becomes "RDP".
            return Query(sessionId, WTS_INFO_CLASS.WTSClientProtocolType, p => ClientProtocolNames[Marshal.ReadInt16(p)]);
        }

        public static string GetWTSClientName(uint sessionId)
        {
            return Query(sessionId, WTS_INFO_CLASS.WTSClientName, Marshal.PtrToStringUni);
        }

        public static string GetWTSClientAddress(uint sessionId)
        {
            return Query(sessionId, WTS_INFO_CLASS.WTSClientAddress, p =>
            {
                // For AF_INET the IPv4 address is held in Address[2] to Address[5].
                WTS_CLIENT_ADDRESS address = Marshal.PtrToStructure<WTS_CLIENT_ADDRESS>(p);
                // Any other family, such as IPv6, gives NOASIGN rather than a formatted address.
                if (address.AddressFamily != AF_INET)
                    return Constants.NOASIGN;
                return string.Format("{0}.{1}.{2}.{3}", address.Address[2], address.Address[3], address.Address[4], address.Address[5]);
            });
        }

        // WTSQuerySessionInformationを呼び出し、結果を文字列に変換してからメモリを解放する
        private static string Query(uint sessionId, WTS_INFO_CLASS wtsInfoClass, Func<IntPtr, string> convert)
        {
            IntPtr pBuffer;
            uint bytesReturned;
            // On failure the buffer is neither read nor freed.
            if (!WTSQuerySessionInformation(WTS_CURRENT_SERVER_HANDLE, sessionId, wtsInfoClass, out pBuffer, out bytesReturned))
                return Constants.NOASIGN;
            try
            {
                return convert(pBuffer);
            }
            finally
            {
                // This runs in finally, so the native buffer is released even when convert throws.
                // Convert must therefore finish reading before it returns.
                WTSFreeMemory(pBuffer);
            }
        }
    }
}
