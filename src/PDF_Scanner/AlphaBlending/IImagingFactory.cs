using System;
using System.Runtime.InteropServices;
using PDF_Scanner.AlphaBlending.Native;

namespace PDF_Scanner.AlphaBlending
{
    /// <summary>
    /// The Imaging factory of the device. Calls go by vtable slot, so the methods keep the
    /// device's order; the list stops at the last method the program calls.
    /// </summary>
    [ComImportAttribute]
    [GuidAttribute("327ABDA7-072B-11D3-9D7B-0000F81EF32E")]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIUnknown)]
    [ComVisible(true)]
    public interface IImagingFactory
    {
        /// <summary>
        /// Not used; it holds the first slot.
        /// </summary>
        UInt32 CreateImageFromStream();
        UInt32 CreateImageFromFile([MarshalAs(UnmanagedType.LPWStr)] string filename, out IImage image);
        UInt32 CreateImageFromBuffer(IntPtr buffer, UInt32 size, BufferDisposalFlag disposalFlag, out IImage image);
    }

    /// <summary>
    /// What IImage.GetImageInfo reports about an image.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ImageInfo
    {
        public Guid RawDataFormat;
        public PixelFormatID PixelFormat;
        public uint Width;
        public uint Height;
        public uint TileWidth;
        public uint TileHeight;
        public double Xdpi;
        public double Ydpi;
        public uint Flags;
    }
}
