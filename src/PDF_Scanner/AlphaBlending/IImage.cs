using System;
using System.Runtime.InteropServices;
using System.Drawing;

namespace PDF_Scanner.AlphaBlending
{
    /// <summary>
    /// Main Image interface, provides access to serveral  functions.
    /// </summary>
    [ComImportAttribute]
    [GuidAttribute("327ABDA9-072B-11D3-9D7B-0000F81EF32E")]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIUnknown)]
    [ComVisible(true)]
    public interface IImage
    {
        /// <summary>
        /// Gets the physical with and height of the image, in device pixels
        /// </summary>
        /// <param name="size">Size to be filled with the physical with and height of the image, in device pixels</param>
        /// <returns>S_OK if size is valid</returns>
        UInt32 GetPhysicalDimension(out Size size);

        /// <summary>
        /// Returns the reliable information about the image
        /// </summary>
        /// <param name="info">ImageInfo struct to be filled with information about image</param>
        /// <returns>S_OK if info is valid.</returns>
        UInt32 GetImageInfo(out ImageInfo info);

        /// <summary>
        /// mask on the set operation
        /// </summary>
        /// <param name="flags">Specifies the members to be overridden. If this member is 0xFFFFFFFF, all members are overridden, including members that are not enumerated in this version.</param>
        /// <returns>If successful, returns S_OK.</returns>
        UInt32 SetImageFlags(UInt32 flags);

        /// <summary>
        /// Renders an image at the specified size, using the specified raster operation. The image data is streeached or compressed to fit the specified destination rectangle. The output image is complete when the call returns.
        /// </summary>
        /// <param name="hdc">Handle to the device context in which the image is to be rendered</param>
        /// <param name="dstRect">Rectangle, in device coordinates, where the image is to be drawn</param>
        /// <param name="NULL">Reserved Null</param>
        /// <returns>S_OK if the image was rendered successfully; otherwise, S_FALSE</returns>
        UInt32 Draw(IntPtr hdc, ref Rectangle dstRect, IntPtr NULL);

        /// <summary>
        /// Pushes the image data into an image sink.
        /// </summary>
        UInt32 PushIntoSink();

        /// <summary>
        /// Gets a thumbnail image from this image.
        /// </summary>
        /// <param name="thumbWidth">Desired width of the thumbnail, in pixels</param>
        ///<param name="thumbHeight">Desired height of the thumbnail, in pixels</param>
        /// <param name="thumbImage">Pointer to the newly created thumbnail. The image may be partially decoded when returned.</param>
        /// <returns>S_OK if the method is successful</returns>
        UInt32 GetThumbnail(UInt32 thumbWidth, UInt32 thumbHeight, out IImage thumbImage);
    }
}
