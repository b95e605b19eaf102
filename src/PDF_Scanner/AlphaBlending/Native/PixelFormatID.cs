using System;
using System.Runtime.InteropServices;

namespace PDF_Scanner.AlphaBlending.Native
{
    /// <summary>
    /// Pixel formats of the Imaging API: bits per pixel in the second byte, flags above it.
    /// </summary>
    public enum PixelFormatID : int
    {
        PixelFormatIndexed = 0x00010000,
        PixelFormatGDI = 0x00020000,
        PixelFormatAlpha = 0x00040000,
        PixelFormatPAlpha = 0x00080000,
        PixelFormatExtended = 0x00100000,
        PixelFormatCanonical = 0x00200000,
        PixelFormatUndefined = 0,
        PixelFormatDontCare = 0,
        PixelFormat1bppIndexed = (1 | (1 << 8) | PixelFormatIndexed | PixelFormatGDI),
        PixelFormat4bppIndexed = (2 | (4 << 8) | PixelFormatIndexed | PixelFormatGDI),
        PixelFormat8bppIndexed = (3 | (8 << 8) | PixelFormatIndexed | PixelFormatGDI),
        PixelFormat16bppRGB555 = (5 | (16 << 8) | PixelFormatGDI),
        PixelFormat16bppRGB565 = (6 | (16 << 8) | PixelFormatGDI),
        PixelFormat16bppARGB1555 = (7 | (16 << 8) | PixelFormatAlpha | PixelFormatGDI),
        PixelFormat24bppRGB = (8 | (24 << 8) | PixelFormatGDI),
        PixelFormat32bppRGB = (9 | (32 << 8) | PixelFormatGDI),
        PixelFormat32bppARGB = (10 | (32 << 8) | PixelFormatAlpha | PixelFormatGDI | PixelFormatCanonical),
        PixelFormat32bppPARGB = (11 | (32 << 8) | PixelFormatAlpha | PixelFormatPAlpha | PixelFormatGDI),
        PixelFormat48bppRGB = (12 | (48 << 8) | PixelFormatExtended),
        PixelFormat64bppARGB = (13 | (64 << 8) | PixelFormatAlpha | PixelFormatCanonical | PixelFormatExtended),
        PixelFormat64bppPARGB = (14 | (64 << 8) | PixelFormatAlpha | PixelFormatPAlpha | PixelFormatExtended)
    }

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
