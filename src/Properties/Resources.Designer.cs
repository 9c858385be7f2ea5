/*
 * Strongly typed access to the library's own resources (Properties/Resources.resx): the two
 * push-pin images that hkPushPinButton shows for its pinned and unpinned states.
 */
using System.Drawing;
using System.Globalization;
using System.Resources;

namespace CustomControls.Properties
{
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("CustomControls.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static CultureInfo Culture { get; set; }

        internal static Bitmap pushPinIn
        {
            get { return (Bitmap)ResourceManager.GetObject("pushPinIn", Culture); }
        }

        internal static Bitmap pushPinOut
        {
            get { return (Bitmap)ResourceManager.GetObject("pushPinOut", Culture); }
        }
    }
}
