using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace PDF_Scanner.AlphaBlending
{
    public class PlatformAPIs
    {
        /// <summary>
        /// Entry point in the Windows CE core library. Returns nonzero on success and zero on
        /// failure. When source and destination sizes differ, the source rectangle is stretched to
        /// fit.
        /// </summary>
        [DllImport("CoreDll.dll", EntryPoint = "AlphaBlend")]
        public static extern int AlphaBlend(
            IntPtr hdcDest,                 // handle to destination DC
            int xDest,                      // x-coord of upper-left corner
            int yDest,                      // y-coord of upper-left corner
            int cxDest,                     // destination width
            int cyDest,                     // destination height
            IntPtr hdcSrc,                  // handle to source DC
            int xSrc,                       // x-coord of upper-left corner
            int ySrc,                       // y-coord of upper-left corner
            int cxSrc,                      // source width
            int cySrc,                      // source height
            BlendFunction blendFunction);   // alpha-blending function
    }
}
