using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace XPromterLite.Tools
{
    /// <summary>
    /// Front of the native prompter renderer. CreatePromter opens the prompter window, which draws
    /// the text strips it is handed and scrolls them while playing; it asks for the strip it needs
    /// through the DelRequireTextureEvent callback. Every other call takes the handle it returned.
    /// </summary>
    public class XPromterLiteTool
    {
        private const string RenderDll = "XPromterRender.dll";

        public enum EPlayState
        {
            Stop = 0,
            Play = 1,
            Pause = 2
        }

        /// <summary>
        /// Asks for the strip of the text starting at content row ypos, height rows high, with a
        /// preview copy scaled by scale.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DelRequireTextureEvent(int ypos, int height, double scale);

        [DllImport(RenderDll, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr CreatePromter(IntPtr parent, IntPtr previewHandle, int x, int y, int width, int height, DelRequireTextureEvent requireTexture);

        [DllImport(RenderDll, CallingConvention = CallingConvention.Cdecl)]
        public static extern void DeletePromter(IntPtr handle);

        /// <summary>
        /// Hands over the strip starting at content row ypos, and its preview copy; each buffer
        /// holds its height rows of stride bytes, 32 bits a pixel.
        /// </summary>
        [DllImport(RenderDll, CallingConvention = CallingConvention.Cdecl)]
        public static extern void UpdateTexture(IntPtr handle, byte[] data, int stride, int ypos, int height, byte[] previewData, int previewStride, int previewYpos, int previewHeight);

        /// <summary>
        /// Hands over an image of width × height pixels, 32 bits each, drawn over the text; index 1
        /// is the cue.
        /// </summary>
        [DllImport(RenderDll, CallingConvention = CallingConvention.Cdecl)]
        public static extern void UpdateImageTexture(IntPtr handle, byte[] data, int index, int width, int height);

        [DllImport(RenderDll, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetSpeed(IntPtr handle, int speed);

        [DllImport(RenderDll, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetSpeed(IntPtr handle);

        /// <summary>
        /// The content row at the top of the prompter.
        /// </summary>
        [DllImport(RenderDll, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetCurPos(IntPtr handle, int pos);

        [DllImport(RenderDll, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetCurPos(IntPtr handle);

        [DllImport(RenderDll, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetMirror(IntPtr handle, int mirror);

        [DllImport(RenderDll, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetMirror(IntPtr handle);

        /// <summary>
        /// The height of the whole text, in rows.
        /// </summary>
        [DllImport(RenderDll, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetGlobalHeight(IntPtr handle, int height);

        [DllImport(RenderDll, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetGlobalHeight(IntPtr handle);

        [DllImport(RenderDll, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetPlayState(IntPtr handle, EPlayState state);

        [DllImport(RenderDll, CallingConvention = CallingConvention.Cdecl)]
        public static extern EPlayState GetPlayState(IntPtr handle);

        /// <summary>
        /// 1: at the end of the text, playing starts again from the top.
        /// </summary>
        [DllImport(RenderDll, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetLoopMode(IntPtr handle, int loop);

        /// <summary>
        /// Moves the prompter window's top-left corner to x, y on the screen.
        /// </summary>
        [DllImport(RenderDll, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetPromterPos(IntPtr handle, int x, int y);

        /// <summary>
        /// The element as laid out, rendered into a 96-dpi, 32-bit bitmap of its size.
        /// </summary>
        public static RenderTargetBitmap CreateScreenshotMeasure(FrameworkElement element)
        {
            return CreateScreenshot(element, 1);
        }

        /// <summary>
        /// The element as laid out, rendered at its size into main and scaled by scale into preview.
        /// </summary>
        public static void CreateScreenshotMeasureWithScale(FrameworkElement element, double scale, out RenderTargetBitmap main, out RenderTargetBitmap preview)
        {
            main = CreateScreenshot(element, 1);
            preview = CreateScreenshot(element, scale);
        }

        /// <summary>
        /// Drawn through a VisualBrush, so the element's place in its window does not shift the
        /// picture.
        /// </summary>
        private static RenderTargetBitmap CreateScreenshot(FrameworkElement element, double scale)
        {
            int width = Math.Max(1, (int)(element.ActualWidth * scale));
            int height = Math.Max(1, (int)(element.ActualHeight * scale));
            DrawingVisual visual = new DrawingVisual();
            using (DrawingContext context = visual.RenderOpen())
            {
                context.DrawRectangle(new VisualBrush(element), null, new Rect(0, 0, width, height));
            }
            RenderTargetBitmap bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            return bitmap;
        }
    }
}
