// Stand-in for the ribbon button of the ribbon UI library used by QueryBrowserJSONXML (no registry serves it): a plain
// WinForms check box drawn as a button, with its image above its text.
using System.Drawing;

namespace System.Windows.Forms
{
    /// <summary>
    /// The smallest size a ribbon element is drawn at.
    /// </summary>
    public enum RibbonElementSizeMode
    {
        Large
    }

    /// <summary>
    /// A ribbon button. Clicking it raises Click only; Checked is set by the form's code.
    /// </summary>
    public class RibbonButton : CheckBox
    {
        public Image LargeImage { get; set; }
        public Image SmallImage { get; set; }
        public RibbonElementSizeMode MinSizeMode { get; set; }
        public string ToolTip { get; set; }
        public string ToolTipTitle { get; set; }

        public RibbonButton()
        {
            Appearance = Appearance.Button;
            AutoCheck = false;
            AutoSize = true;
            TextImageRelation = TextImageRelation.ImageAboveText;
        }
    }
}
