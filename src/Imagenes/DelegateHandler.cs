/*
 * Declares a delegate that takes an IntPtr handle and returns a System.Drawing.Bitmap.
 */
using System;

namespace BelneTra.Imagenes
{
    public delegate System.Drawing.Bitmap CaptureHandleDelegateHandler(IntPtr handle);
}
