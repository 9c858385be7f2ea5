/*
 * Keeps a drag going past a screen edge. When the point lies within 20 pixels of an edge of the
 * monitor containing it, the cursor jumps to 20 pixels inside the opposite edge of that same
 * monitor, and the caller's point is updated through ref. At most one axis wraps per call,
 * horizontal first, and the result is true only when the cursor moved.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;    // for screen bounds
using System.Drawing;          // for point

namespace CustomControls
{
    public static class hkScreenUtils
    {
        //
        // For use in sliders and draggable scrollbars. If you are at the bottom of the screen, moving the mouse only allows you to clamp
        // the wrap to a valid screen point. This function wraps the mouse to the top of the screen in preparation for farther jumps on
        // the next iteration. Nice, canned-feeling, seamless wrapping slider drags.
        //
        public static bool WrapMouseToScreen(ref Point pt)
        {
            // First we find out what screens the mouse is in, then move the mouse inside those confines.
            List< Rectangle > allScreenBounds = GetScreenBounds();

            // A point on no screen is left alone. With overlapping bounds, the first containing
            // screen in Screen.AllScreens order wins.
            foreach (Rectangle screenBounds in allScreenBounds)
            {
                if (screenBounds.Contains(pt))
                {
                    // left side: wrap from left to right
                    if (pt.X < screenBounds.Left + 20)
                    {
                        // Example: a screen with Left 0 and Width 1920, and pt.X 10. Since 10 <
                        // 20, X becomes 1900. Exactly 1900 is not past the right threshold, so the
                        // next call does not bounce the cursor back; the reverse jump lands at 20.
                        pt.X = screenBounds.Left + screenBounds.Width - 20;
                        MoveMouseCursor(pt);
                        return true;
                    }
                    // Right side: wrap from right to left
                    else if (pt.X > screenBounds.Left + screenBounds.Width - 20)
                    {
                        pt.X = screenBounds.Left + 20;
                        MoveMouseCursor(pt);
                        return true;
                    }
                    // top side: wrap from top to bottom
                    if (pt.Y < screenBounds.Top + 20)
                    {
                        pt.Y = screenBounds.Top + screenBounds.Height - 20;
                        MoveMouseCursor(pt);
                        return true;
                    }
                    // bottom side: wrap from bottom to top
                    else if (pt.Y > screenBounds.Top + screenBounds.Height - 20)
                    {
                        pt.Y = screenBounds.Top + 20;
                        MoveMouseCursor(pt);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// One rectangle per monitor in virtual-screen coordinates, which can be negative for
        /// monitors left of or above the primary one.
        /// </summary>
        private static List< Rectangle > GetScreenBounds()
        {
            List< Rectangle > allScreenBounds = new List< Rectangle >();
            foreach (Screen screen in Screen.AllScreens)
            {
                allScreenBounds.Add(screen.Bounds);
            }
            return allScreenBounds;
        }

        private static void MoveMouseCursor(Point pt)
        {
            Cursor.Position = pt;
        }
    }
}
