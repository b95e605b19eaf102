/*
 * Holds everything an activation form needs: control flags, product identity, device identity, a
 * statistics file path, whether buying is offered and the trial settings. The copying constructor
 * forwards every field to the full constructor. The short constructor reads the device fields
 * itself from DeviceInfo and AssemblyInfo. The full constructor takes every value exactly as
 * given. All fields are public and writable, so a caller may still change any of them after
 * construction.
 */
using System;

using Draridex.Mobile.Info;

namespace Draridex.Mobile.Activation.Forms
{
    public class ActivationArgs
    {
        // control parameters
        public bool IsFirstScreen;
        public bool IsCDMA;

        // calculate parameters
        public string ProductName;
        public string ProductCode;
        public int ProductLang;
        public Version ProductVersion;
        public string PartnerCode;

        // device unique key
        public string DeviceSerialNumber;
        public string DeviceUID;

        // anti-crack
        public string StatisticsFilename;

        // buy variable
        public bool SupportsBuy;

        // trial mode key
        public string TrialKey;
        public int TrialMaxCount;

        /// <summary>
        /// Forwards each field to the full constructor, so the new object holds the same values and
        /// no device lookup is repeated; Version and string fields end up referring to the same
        /// instances as in args.
        /// </summary>
        public ActivationArgs(ActivationArgs args)
            : this(args.IsFirstScreen, args.IsCDMA,
            args.ProductName, args.ProductCode, args.ProductLang,
            args.ProductVersion, args.PartnerCode,
            args.DeviceSerialNumber, args.DeviceUID, args.StatisticsFilename,
            args.SupportsBuy, args.TrialKey, args.TrialMaxCount)
        {
        }

        /// <summary>
        /// Takes only the product and trial values; IsCDMA, DeviceSerialNumber, DeviceUID and
        /// StatisticsFilename are worked out here from the device.
        /// </summary>
        public ActivationArgs(bool IsFirstScreen,
            string ProductName, string ProductCode, int ProductLang,
            Version ProductVersion, string PartnerCode,
            bool SupportsBuy, string TrialKey, int TrialMaxCount)
        {
            this.IsCDMA = (!DeviceInfo.IsGSM);
            // Any exception while reading the serial number is swallowed, leaving
            // DeviceSerialNumber null while the other fields are still set.
            try
            {
                this.DeviceSerialNumber = DeviceInfo.GetInfo().SerialNumber;
            }
            catch (Exception)
            {
            }

            this.DeviceUID = DeviceInfo.OEMInfo;

            // The statistics file sits in the folder given by AssemblyInfo.Instance.CodeBase and
            // is named after the product; for example, ProductName "PDF Scanner" gives "PDF
            // Scanner.sts", and a null ProductName gives just ".sts".
            this.StatisticsFilename = System.IO.Path.Combine(AssemblyInfo.Instance.CodeBase, ProductName + ".sts");

            this.IsFirstScreen = IsFirstScreen;
            this.ProductName = ProductName;
            this.ProductCode = ProductCode;
            this.ProductLang = ProductLang;
            this.ProductVersion = ProductVersion;
            this.PartnerCode = PartnerCode;
            this.SupportsBuy = SupportsBuy;
            this.TrialKey = TrialKey;
            this.TrialMaxCount = TrialMaxCount;
        }

        /// <summary>
        /// Assigns every value as given with no device calls; the copying constructor relies on
        /// this so that a copy keeps the original's device fields.
        /// </summary>
        public ActivationArgs(bool IsFirstScreen, bool IsCDMA,
            string ProductName, string ProductCode, int ProductLang,
            Version ProductVersion, string PartnerCode,
            string DeviceSerialNumber, string DeviceUID, string StatisticsFilename,
            bool SupportsBuy, string TrialKey, int TrialMaxCount)
        {
            this.IsFirstScreen = IsFirstScreen;
            this.IsCDMA = IsCDMA;
            this.ProductName = ProductName;
            this.ProductCode = ProductCode;
            this.ProductLang = ProductLang;
            this.ProductVersion = ProductVersion;
            this.PartnerCode = PartnerCode;

            this.DeviceSerialNumber = DeviceSerialNumber;
            this.DeviceUID = DeviceUID;
            this.StatisticsFilename = StatisticsFilename;
            this.SupportsBuy = SupportsBuy;
            this.TrialKey = TrialKey;
            this.TrialMaxCount = TrialMaxCount;
        }
    }
}
