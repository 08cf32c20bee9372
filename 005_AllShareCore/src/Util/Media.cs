/*
 * Loads an image from a file path or a MemoryStream into a frozen WPF BitmapSource by way of GDI+.
 * Both overloads decode with System.Drawing.Bitmap and copy the pixels into a BitmapSource from
 * the bitmap's HBITMAP. They then free that handle with DeleteObject and freeze the result. Any
 * exception yields null instead.
 */
using System;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System.Windows;

using System.Runtime.InteropServices;
using System.Windows.Media;
using System.IO;

using System.Windows.Media.Animation;



namespace AllShareCore.Util
{
    public static class Media
    {
        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        public static BitmapSource LoadImage(string path)
        {
            BitmapSource bitmapImage;
            try
            {
                using (System.Drawing.Bitmap gdiImage = new System.Drawing.Bitmap(path))
                {
                    // GetHbitmap allocates a GDI handle that the garbage collector doesn't track,
                    // so DeleteObject must release it once CreateBitmapSourceFromHBitmap has made
                    // its copy.
                    IntPtr hBitmap = gdiImage.GetHbitmap();
                    bitmapImage = Imaging.CreateBitmapSourceFromHBitmap(hBitmap,
                        IntPtr.Zero, Int32Rect.Empty,
                        BitmapSizeOptions.FromEmptyOptions());
                    DeleteObject(hBitmap);
                }

                // A frozen BitmapSource is read-only and can be used from threads other than the
                // one that created it.
                if (bitmapImage.CanFreeze)
                    bitmapImage.Freeze();
            }
            catch
            {
                return null;
            }


            return bitmapImage;
        }

        public static BitmapSource LoadImage(MemoryStream stream)
        {
            BitmapSource bitmapImage;
            try
            {
                using (System.Drawing.Bitmap gdiImage = new System.Drawing.Bitmap(stream))
                {
                    IntPtr hBitmap = gdiImage.GetHbitmap();
                    bitmapImage = Imaging.CreateBitmapSourceFromHBitmap(hBitmap,
                        IntPtr.Zero, Int32Rect.Empty,
                        BitmapSizeOptions.FromEmptyOptions());
                    DeleteObject(hBitmap);
                }

                if (bitmapImage.CanFreeze)
                    bitmapImage.Freeze();
            }
            catch
            {
                return null;
            }

            return bitmapImage;
        }
    }
}
