/*
 * Declares the native TAPI calls and structs that DeviceInfo uses to read the general info of line
 * device 0. TAPI needs them in this order: lineInitializeEx gives an app handle,
 * lineNegotiateAPIVersion agrees on a version for the device, and lineOpen gives a line handle.
 * Then lineGetGeneralInfo fills a buffer, and lineClose and lineShutdown release both handles.
 */
using System;
using System.Runtime.InteropServices;

namespace Draridex.Mobile.Info
{
    /// <summary>
    /// The TAPI calls DeviceInfo makes to read line device 0, from the phone's libraries.
    /// </summary>
    internal static class Tapi
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct LINEINITIALIZEEXPARAMS
        {
            /// <summary>
            /// The caller sets dwTotalSize to the struct's byte size before calling
            /// lineInitializeEx.
            /// </summary>
            public uint dwTotalSize;
            public uint dwNeededSize;
            public uint dwUsedSize;
            public uint dwOptions;
            public IntPtr hEvent;
            public uint dwCompletionKey;

            /// <summary>
            /// Shares its place with hEvent, as the union in the native struct does.
            /// </summary>
            public IntPtr hCompletionPort
            {
                get { return hEvent; }
                set { hEvent = value; }
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct LINEEXTENSIONID
        {
            /// <summary>
            /// lineNegotiateAPIVersion fills these four values with the device's extension ID.
            /// </summary>
            public uint dwExtensionID0;
            public uint dwExtensionID1;
            public uint dwExtensionID2;
            public uint dwExtensionID3;
        }

        /// <summary>
        /// Each string is a (size, offset) pair of byte counts into the same buffer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct LINEGENERALINFO
        {
            /// <summary>
            /// The caller sets dwTotalSize to the length of the whole buffer; when that is too
            /// small, TAPI reports the length it wants in dwNeededSize.
            /// </summary>
            public uint dwTotalSize;
            public uint dwNeededSize;
            public uint dwUsedSize;
            public uint dwManufacturerSize;
            public uint dwManufacturerOffset;
            public uint dwModelSize;
            public uint dwModelOffset;
            public uint dwRevisionSize;
            public uint dwRevisionOffset;
            public uint dwSerialNumberSize;
            public uint dwSerialNumberOffset;
            public uint dwSubscriberNumberSize;
            public uint dwSubscriberNumberOffset;
        }

        [DllImport("coredll.dll")]
        public static extern int lineInitializeEx(out IntPtr lphLineApp, IntPtr hInstance, IntPtr lpfnCallback, [MarshalAs(UnmanagedType.LPWStr)] string lpszFriendlyAppName, out int lpdwNumDevs, ref int lpdwAPIVersion, ref LINEINITIALIZEEXPARAMS lpLineInitializeExParams);

        [DllImport("coredll.dll")]
        public static extern int lineNegotiateAPIVersion(IntPtr hLineApp, int dwDeviceID, int dwAPILowVersion, int dwAPIHighVersion, out int lpdwAPIVersion, out LINEEXTENSIONID lpExtensionID);

        [DllImport("coredll.dll")]
        public static extern int lineOpen(IntPtr hLineApp, int dwDeviceID, out IntPtr lphLine, int dwAPIVersion, int dwExtVersion, IntPtr dwCallbackInstance, int dwPrivileges, int dwMediaModes, IntPtr lpCallParams);

        /// <summary>
        /// Takes a byte array rather than LINEGENERALINFO, so the strings placed after the fixed
        /// fields fit in the same buffer; the array's first bytes follow the struct's layout. This
        /// call comes from cellcore.dll, the others from coredll.dll.
        /// </summary>
        [DllImport("cellcore.dll")]
        public static extern int lineGetGeneralInfo(IntPtr hLine, [In, Out] byte[] lpLineGeneralInfo);

        [DllImport("coredll.dll")]
        public static extern int lineClose(IntPtr hLine);

        [DllImport("coredll.dll")]
        public static extern int lineShutdown(IntPtr hLineApp);
    }
}
