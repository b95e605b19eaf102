using System;
using System.Drawing;
using System.Runtime.InteropServices;
using PDF_Scanner.AlphaBlending.Native;

namespace PDF_Scanner.AlphaBlending
{
    /// <summary>
    /// IBitmapImage interface for bitmap specific functions.
    /// </summary>
    [ComImportAttribute]
    [GuidAttribute("327ABDAA-072B-11D3-9D7B-0000F81EF32E")]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIUnknown)]
    [ComVisible(true)]
    public interface IBitmapImage
    {
        /// <summary>
        /// Gets the size of the bitmap.
        /// </summary>
        /// <param name="size">Size structure to be filled with the bitmap size</param>
        /// <returns>S_OK if size is valid</returns>
        UInt32 GetSize(out Size size);

        /// <summary>
        /// Gets the bitmap's pixel format.
        /// </summary>
        /// <param name="pixelFormat">PixelFormatID enumeration to be filled with the bitmap's pixel format</param>
        /// <returns>S_OK if size is valid</returns>
        UInt32 GetPixelFormatID(out PixelFormatID pixelFormat);


        /// <summary>
        /// Locks the specified portion of a bitmap for direct access into memory.
        /// </summary>
        /// <param name="rect">Rectangle structure that contains the bitmap portion</param>
        /// <param name="flags">Combination of ImageLockMode flags that specify access type</param>
        /// <param name="pixelFormat">a PixelFormatID that specifies the pixel format to use for the resulting surface. If PixelFormatDontCare, the resulting surface uses the bitmap's pixel format</param>
        /// <param name="lockedBitmapData">BitmapData structure to be filled </param>
        UInt32 LockBits(ref Rectangle rect, UInt32 flags, PixelFormatID pixelFormat, out BitmapData lockedBitmapData);

        /// <summary>
        /// Releases all resources and flushes any cached data for a portion of a bitmap.
        /// </summary>
        /// <param name="lockedBitmapData">BitmapData structure that was used to pass attributes of the bitmap portion between LockBits and UnlockBits. The Scan0, Width, and Height members must be unchanged from LockBits call.</param>
        /// <returns>Returns S_OK if the call succeeds</returns>
        UInt32 UnlockBits(ref BitmapData lockedBitmapData);

        /// <summary>
        /// Not implemented
        /// </summary>
        UInt32 GetPalette();

        /// <summary>
        /// Not implemented
        /// </summary>
        UInt32 SetPalette();
    }
}
