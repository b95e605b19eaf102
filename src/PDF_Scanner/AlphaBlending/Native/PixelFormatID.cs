using System;
using System.Runtime.InteropServices;

namespace PDF_Scanner.AlphaBlending.Native
{
    /// <summary>
    /// BitmapData structure is similar to BitmapData of the .NET Compact Framework.
    /// </summary>
	[StructLayout(LayoutKind.Sequential)]
    public struct BitmapData
    {

        /// <summary>
        /// Width, in pixels, of the bitmap portion
        /// </summary>
        public uint Width;

        /// <summary>
        /// Height, in pixels, of the bitmap portion
        /// </summary>
        public uint Height;

        /// <summary>
        /// Stride of the bitmap portion
        /// </summary>
        public Int32 Stride;

        /// <summary>
        /// Pixel format of the bitmap portion. Must be a 16 bits-per-pixel format, 24 bits-per-pixel format, 32 bits-per-pixel format or a subset of the PremultipliedAlpha-formats (See: MS docs)
        /// </summary>
        public PixelFormatID PixelFormat;

        /// <summary>
        /// Address of the pixel data.
        /// </summary>
        public IntPtr Scan0;

        /// <summary>
        /// Reserved, must be zero.
        /// </summary>
        public IntPtr Reserved;
    }

    /// <summary>
    /// Names the call used to free a buffer. The flag must match how that buffer was allocated,
    /// since each call frees only its own allocator's memory.
    /// </summary>
    public enum BufferDisposalFlag
    {
        /// <summary>
        /// Zero: no release call is named, so the buffer stays with its owner.
        /// </summary>
        BufferDisposalFlagNone,
        /// <summary>
        /// Calls GlobalFree
        /// </summary>
        BufferDisposalFlagGlobalFree,
        /// <summary>
        /// Calls CoTaskMemFree
        /// </summary>
        BufferDisposalFlagCoTaskMemFree,
        /// <summary>
        /// Calls UnmapViewOfFile
        /// </summary>
        BufferDisposalFlagUnmapView
    }
}
