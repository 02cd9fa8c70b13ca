using System.Drawing;

namespace ConnectorLibrary.Properties
{
    /// <summary>
    /// The images of the library's forms. The original images are not part of the sources, so each one is a blank
    /// 32x32 placeholder.
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap connector_logo_32
        {
            get { return new Bitmap(32, 32); }
        }

        internal static Bitmap ribbon_icon_data_csv
        {
            get { return new Bitmap(32, 32); }
        }

        internal static Bitmap ribbon_icon_data_json
        {
            get { return new Bitmap(32, 32); }
        }

        internal static Bitmap ribbon_icon_data_xml
        {
            get { return new Bitmap(32, 32); }
        }

        internal static Bitmap ribbon_icon_file
        {
            get { return new Bitmap(32, 32); }
        }
    }
}
