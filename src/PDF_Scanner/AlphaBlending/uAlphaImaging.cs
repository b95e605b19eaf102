/*
 * Loads images through a COM imaging factory and draws them onto System.Drawing surfaces.
 * ImageFactory turns a byte array, a stream or a file into an IImage. AlphaGraphics wraps a
 * Graphics and, for each draw, hands its device context to IImage.Draw and releases it afterwards.
 * A typical use is to create the images, open an AlphaGraphics over a bitmap, draw, and then
 * dispose it.
 */
using System;
using System.IO;
using System.Drawing;
using PDF_Scanner.AlphaBlending;
using PDF_Scanner.AlphaBlending.Native;
using System.Runtime.InteropServices;

namespace PDF_Scanner.AlphaBlending
{
    public class ImageFactory
    {
        /// <summary>
        /// One COM factory object is created per ImageFactory and used for every image it creates.
        /// </summary>
        private IImagingFactory _Factory;

        public ImageFactory()
        {
            _Factory = (IImagingFactory)System.Activator.CreateInstance(System.Type.GetTypeFromCLSID(new System.Guid("327ABDA8-072B-11D3-9D7B-0000F81EF32E")));

        }

        public bool CreateImageFromBuffer(byte[] Buffer, out IImage Image)
        {
            // Returns true only when the native call returns HRESULT 0, S_OK. The Image out value
            // is not checked here. The image reads its buffer after this call, so it gets a copy
            // in native memory, which it frees with CoTaskMemFree once it is released.
            IntPtr native = Marshal.AllocCoTaskMem(Buffer.Length);
            Marshal.Copy(Buffer, 0, native, Buffer.Length);
            if (_Factory.CreateImageFromBuffer(native, (UInt32)Buffer.Length, BufferDisposalFlag.BufferDisposalFlagCoTaskMemFree, out Image) == 0)
            {
                return true;
            }
            // Reached only when the native call failed, so the image never took over the buffer,
            // and the copy is freed here instead.
            Marshal.FreeCoTaskMem(native);
            return false;
        }

        /// <summary>
        /// Reads any stream to its end into a buffer, such as a manifest resource stream. The
        /// stream is disposed afterwards.
        /// </summary>
        public bool CreateImageFromStream(System.IO.Stream Stream, out IImage Image)
        {
            // 读入到byte[]
            using (Stream)
            {
                return this.CreateImageFromBuffer(Draridex.Mobile.HelperMethods.Files.ReadToEnd(Stream, 0), out Image);
            }
        }

        /// <summary>
        /// The factory reads the file directly; true only when the native call returns HRESULT 0.
        /// </summary>
        public bool CreateImageFromFile(string Filename, out IImage Image)
        {
            return (_Factory.CreateImageFromFile(Filename, out Image) == 0);
        }
    }

    public class AlphaGraphics : IDisposable
    {
        private System.Drawing.Graphics _Graphics;
        public System.Drawing.Graphics Graphics
        {
            get { return _Graphics; }
        }

        /// <summary>
        /// Private, so instances come only from FromImage or FromGraphics, which reject null first.
        /// </summary>
        private AlphaGraphics(Graphics Graphics)
        {
            _Graphics = Graphics;
        }

        /// <summary>
        /// Creates a new Graphics over the image, and Dispose on this wrapper disposes that
        /// Graphics.
        /// </summary>
        public static AlphaGraphics FromImage(Image Image)
        {
            if (Image == null)
            {
                throw new System.ArgumentNullException("Image is NULL!");
            }
            return new AlphaGraphics(System.Drawing.Graphics.FromImage(Image));
        }

        /// <summary>
        /// Wraps the caller's Graphics without a copy, so disposing this wrapper also disposes the
        /// caller's Graphics.
        /// </summary>
        public static AlphaGraphics FromGraphics(Graphics Graphics)
        {
            if (Graphics == null)
            {
                throw new System.ArgumentNullException("Graphics is NULL!");
            }
            return new AlphaGraphics(Graphics);
        }

        public void DrawImage(IImage image, int x, int y)
        {
            if (Graphics == null)
            {
                throw new System.ArgumentNullException("Graphics is NULL!");
            }

            if (image == null)
            {
                throw new System.ArgumentNullException("Image is NULL!");
            }

            // The HDC locks the Graphics; it must be released before the Graphics is used again,
            // which happens just after the draw.
            IntPtr hdc = Graphics.GetHdc();
            ImageInfo info = new ImageInfo();
            image.GetImageInfo(out info);
            // IImage.Draw reads the rectangle as left, top, right, bottom, so the width and height
            // slots carry the right and bottom edges; a 16x16 image at (10,5) is passed as
            // (10,5,26,21).
            Rectangle rect = new Rectangle(x, y, (int)info.Width + x, (int)info.Height + y);
            image.Draw(hdc, ref rect, IntPtr.Zero);
            Graphics.ReleaseHdc(hdc);
        }

        public void DrawImage(IImage image, Rectangle destRect)
        {
            if (Graphics == null)
            {
                throw new System.ArgumentNullException("Graphics is NULL!");
            }

            if (image == null)
            {
                throw new System.ArgumentNullException("Image is NULL!");
            }

            IntPtr hdc = Graphics.GetHdc();
            // The same conversion for a caller's rectangle: X 2, Y 3, width 10, height 10 becomes
            // (2,3,12,13), with the right and bottom edges in the size slots.
            destRect = new Rectangle(destRect.X, destRect.Y, destRect.Right,  destRect.Bottom);
            image.Draw(hdc, ref destRect, IntPtr.Zero);
            Graphics.ReleaseHdc(hdc);
        }

        public void FlushImage()
        {
        }

        /// <summary>
        /// Disposes the wrapped Graphics in both cases, including one that was passed to
        /// FromGraphics.
        /// </summary>
        public void Dispose()
        {
            if (this._Graphics != null)
            {
                this._Graphics.Dispose();
            }
        }
    }

}
