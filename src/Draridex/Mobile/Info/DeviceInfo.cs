using System;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;

namespace Draridex.Mobile.Info
{
    public class DeviceInfo
    {
        private const uint SPI_GETPLATFORMTYPE = 257;
        private const uint SPI_GETOEMINFO = 258;

        private string _Manufacturer = string.Empty;
        private string _Model = string.Empty;
        private string _Revision = string.Empty;
        private string _SerialNumber = string.Empty;
        private string _SubscriberNumber = string.Empty;

        [DllImport("coredll.dll", EntryPoint = "SystemParametersInfo")]
        private static extern int SystemParametersInfo(uint uiAction, uint uiParam, StringBuilder pvParam, uint fWiniIni);

        /// <summary>
        /// Runs SystemParametersInfo with a 128-character buffer, passing the buffer capacity as
        /// its size and the argument as the action code. A zero return becomes
        /// ArgumentOutOfRangeException; otherwise the buffer text is returned.
        /// </summary>
        private static string GetSystemParameter(uint uiParam)
        {
            StringBuilder buffer = new StringBuilder(128);
            if (SystemParametersInfo(uiParam, (uint)buffer.Capacity, buffer, 0) == 0)
            {
                throw new ArgumentOutOfRangeException("uiParam", "Failed to get system parameter");
            }
            return buffer.ToString();
        }

        private static void GetDeviceInfo(out string manufacturer, out string model, out string revision, out string serialNumber, out string subsciberId)
        {
            IntPtr lineApp;
            int deviceCount;
            int apiVersion = 0x20000;

            Tapi.LINEINITIALIZEEXPARAMS initParams = new Tapi.LINEINITIALIZEEXPARAMS();
            initParams.dwTotalSize = (uint)Marshal.SizeOf(initParams);
            initParams.dwNeededSize = initParams.dwTotalSize;
            initParams.dwOptions = 2;
            initParams.hEvent = IntPtr.Zero;
            initParams.hCompletionPort = IntPtr.Zero;

            int result = Tapi.lineInitializeEx(out lineApp, IntPtr.Zero, IntPtr.Zero, null, out deviceCount, ref apiVersion, ref initParams);
            if (result != 0)
            {
                throw new ApplicationException(string.Format("lineInitializeEx failed!\n\nError Code:{0}", result.ToString()));
            }

            int negotiatedVersion;
            Tapi.LINEEXTENSIONID extensionId;
            // Each failure after lineInitializeEx shuts the TAPI instance down before throwing, so
            // only a run where every step succeeds reaches lineClose and lineShutdown at the end.
            result = Tapi.lineNegotiateAPIVersion(lineApp, 0, 0x10004, 0x20000, out negotiatedVersion, out extensionId);
            if (result != 0)
            {
                Tapi.lineShutdown(lineApp);
                throw new ApplicationException(string.Format("lineNegotiateAPIVersion failed!\n\nError Code: {0}", result.ToString()));
            }

            IntPtr line = IntPtr.Zero;
            result = Tapi.lineOpen(lineApp, 0, out line, negotiatedVersion, 0, IntPtr.Zero, 2, 4, IntPtr.Zero);
            if (result != 0)
            {
                Tapi.lineShutdown(lineApp);
                throw new ApplicationException(string.Format("lineOpen failed!\n\nError Code: {0}", result.ToString()));
            }

            // First call learns the needed size, second call fetches the whole structure
            byte[] buffer = CreateSizedBuffer(Marshal.SizeOf(new Tapi.LINEGENERALINFO()));
            Tapi.lineGetGeneralInfo(line, buffer);
            // The int at byte 4 of the first reply is taken as the size the full structure needs.
            buffer = CreateSizedBuffer(BitConverter.ToInt32(buffer, 4));
            Tapi.lineGetGeneralInfo(line, buffer);

            // Each offset names a size/offset pair in the structure, which ReadInfoString reads.
            // SubscriberNumber keeps the subscriber id exactly as read here, without FixIMEI.
            manufacturer = ReadInfoString(buffer, 12);
            model = ReadInfoString(buffer, 20);
            revision = ReadInfoString(buffer, 28);
            serialNumber = ReadInfoString(buffer, 36);
            subsciberId = ReadInfoString(buffer, 44);

            Tapi.lineClose(line);
            Tapi.lineShutdown(lineApp);

            try
            {
                serialNumber = FixIMEI(serialNumber);
                if (!IsInteger(serialNumber) || !IsGSM)
                {
                    // Any exception in this block, including one from IsGSM, gives the zero form.
                    // Example: serial "35-123" is not all digits, so subscriber id "
                    // 001010123456789 " becomes "imsi_001010123456789". Because the prefix has 5
                    // characters, a trimmed id shorter than 9 characters also falls to the zero
                    // form.
                    serialNumber = "imsi_" + FixIMEI(subsciberId);
                    if (serialNumber.Length < 14)
                    {
                        serialNumber = "imsi_000000000000000";
                    }
                }
            }
            catch (Exception)
            {
                serialNumber = "imsi_000000000000000";
            }
        }

        /// <summary>
        /// Stores the size in the buffer's first 4 bytes in the machine's byte order, as the
        /// leading size field of the structure passed to lineGetGeneralInfo.
        /// </summary>
        private static byte[] CreateSizedBuffer(int size)
        {
            byte[] buffer = new byte[size];
            byte[] sizeBytes = BitConverter.GetBytes(size);
            for (int i = 0; i < sizeBytes.Length; i++)
            {
                buffer[i] = sizeBytes[i];
            }
            return buffer;
        }

        /// <summary>
        /// Reads the byte length at sizeOffset and the start offset 4 bytes later. The length
        /// counts UTF-16 bytes, so 10 bytes give 5 characters. The text is then cut at the first
        /// NUL, so "abc\0\0" yields "abc".
        /// </summary>
        private static string ReadInfoString(byte[] buffer, int sizeOffset)
        {
            int length = BitConverter.ToInt32(buffer, sizeOffset);
            int offset = BitConverter.ToInt32(buffer, sizeOffset + 4);
            string value = Encoding.Unicode.GetString(buffer, offset, length);
            if (value.IndexOf('\0') > -1)
            {
                value = value.Substring(0, value.IndexOf('\0'));
            }
            return value;
        }

        public static bool IsInteger(string value)
        {
            if (value == null || value.Length == 0)
            {
                return false;
            }
            foreach (char c in value)
            {
                if (!char.IsDigit(c))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Null becomes empty; otherwise the value is trimmed and cut to 15 characters, so "
        /// 12345678901234567 " gives "123456789012345".
        /// </summary>
        private static string FixIMEI(string value)
        {
            if (value == null)
            {
                value = string.Empty;
            }
            else
            {
                value = value.Trim();
            }
            if (value.Length > 15)
            {
                value = value.Substring(0, 15);
            }
            return value;
        }

        public string Manufacturer
        {
            get { return _Manufacturer; }
        }

        public string Model
        {
            get { return _Model; }
        }

        public string Revision
        {
            get { return _Revision; }
        }

        public string SerialNumber
        {
            get { return _SerialNumber; }
        }

        public string SubscriberNumber
        {
            get { return _SubscriberNumber; }
        }

        /// <summary>
        /// True only when every bit of the mask is set in the Features value under HKCU
        /// ControlPanel\Phone. A missing key or value throws instead of returning false.
        /// </summary>
        public static bool IsGSM
        {
            get
            {
                int features = 0;
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey("ControlPanel\\Phone"))
                {
                    features = (int)key.GetValue("Features");
                }
                return (features & 33998808) == 33998808;
            }
        }

        public static string OEMInfo
        {
            get { return GetSystemParameter(SPI_GETOEMINFO); }
        }

        /// <summary>
        /// Any exception from GetDeviceInfo propagates, so no partly filled instance is returned.
        /// </summary>
        public static DeviceInfo GetInfo()
        {
            DeviceInfo info = new DeviceInfo();
            GetDeviceInfo(out info._Manufacturer, out info._Model, out info._Revision, out info._SerialNumber, out info._SubscriberNumber);
            return info;
        }
    }
}
