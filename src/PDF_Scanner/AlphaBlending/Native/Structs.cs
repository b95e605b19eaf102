/*
 * Declares the image COM interface by GUID and vtable order, plus interpolation constants; the
 * runtime calls these methods by slot in declaration order, so reordering or removing one reaches
 * the wrong native entry.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;

namespace PDF_Scanner.AlphaBlending.Native
{
    [ComImportAttribute]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIUnknown)]
    [GuidAttribute("327ABDA9-072B-11D3-9D7B-0000F81EF32E")]
    [ComVisible(true)]
    public interface IImage
    {
        uint GetPhysicalDimension(out Size size);
        uint GetImageInfo(out ImageInfo info);
        uint SetImageFlags(uint flags);
        uint Draw(IntPtr hdc, ref Rectangle dstRect, IntPtr NULL);
        uint PushIntoSink();
        uint GetThumbnail(uint thumbWidth, uint thumbHeight, out IImage thumbImage);
    }

    public enum InterpolationHint
    {
        InterpolationHintDefault,
        InterpolationHintNearestNeighbor,
        InterpolationHintBilinear,
        InterpolationHintAveraging,
        InterpolationHintBicubic
    }
}
