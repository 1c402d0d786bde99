/*
 * Serves the images the controls use. On every read, each property builds a new, empty 32-bit ARGB
 * bitmap whose size is the number at the end of its name. Nothing is cached or shared, so each
 * caller owns the bitmap it gets and should dispose of it.
 */
using System.Drawing;

namespace BelneTra.Properties
{
    /// <summary>
    /// Images of the controls: blank placeholders of the size each name gives.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// Two reads give two different objects, so comparing a control's image with this property
        /// by reference never matches.
        /// </summary>
        internal static Bitmap Export_16 { get { return new Bitmap(16, 16); } }
        internal static Bitmap Row_20 { get { return new Bitmap(20, 20); } }
        internal static Bitmap Search_24 { get { return new Bitmap(24, 24); } }
        internal static Bitmap Calculator_24 { get { return new Bitmap(24, 24); } }
        internal static Bitmap ColumnDelete_24 { get { return new Bitmap(24, 24); } }
        internal static Bitmap Filter_24 { get { return new Bitmap(24, 24); } }
        internal static Bitmap Print_Preview_24 { get { return new Bitmap(24, 24); } }
        internal static Bitmap Add_24 { get { return new Bitmap(24, 24); } }
        internal static Bitmap Modify_24 { get { return new Bitmap(24, 24); } }
        internal static Bitmap Erase_24 { get { return new Bitmap(24, 24); } }
        internal static Bitmap OK_32 { get { return new Bitmap(32, 32); } }
        internal static Bitmap Send_32 { get { return new Bitmap(32, 32); } }
        /// <summary>
        /// Info, Warning and Error each come in the four sizes 16, 24, 32 and 48, so a caller can
        /// pick the size it needs.
        /// </summary>
        internal static Bitmap Info_16 { get { return new Bitmap(16, 16); } }
        internal static Bitmap Info_24 { get { return new Bitmap(24, 24); } }
        internal static Bitmap Info_32 { get { return new Bitmap(32, 32); } }
        internal static Bitmap Info_48 { get { return new Bitmap(48, 48); } }
        internal static Bitmap Warning_16 { get { return new Bitmap(16, 16); } }
        internal static Bitmap Warning_24 { get { return new Bitmap(24, 24); } }
        internal static Bitmap Warning_32 { get { return new Bitmap(32, 32); } }
        internal static Bitmap Warning_48 { get { return new Bitmap(48, 48); } }
        internal static Bitmap Error_16 { get { return new Bitmap(16, 16); } }
        internal static Bitmap Error_24 { get { return new Bitmap(24, 24); } }
        internal static Bitmap Error_32 { get { return new Bitmap(32, 32); } }
        internal static Bitmap Error_48 { get { return new Bitmap(48, 48); } }
        /// <summary>
        /// Unlike the others, this name carries no size; it gives a 128 by 128 bitmap.
        /// </summary>
        internal static Bitmap unknown { get { return new Bitmap(128, 128); } }
        /// <summary>
        /// This name also has no size suffix; it gives 32 by 32.
        /// </summary>
        internal static Bitmap agt_print { get { return new Bitmap(32, 32); } }
    }
}
