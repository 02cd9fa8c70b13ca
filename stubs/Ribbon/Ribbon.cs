// Stand-in for the ribbon control of the ribbon UI library used by QueryBrowserJSONXML (no registry serves it): a plain
// WinForms tab control whose pages are the ribbon's tabs.
using System.Drawing;

namespace System.Windows.Forms
{
    /// <summary>
    /// The look of the ribbon's orb button. The form sets it by number only.
    /// </summary>
    public enum RibbonOrbStyle
    {
    }

    /// <summary>
    /// The colour theme of a ribbon. The form sets it by number only.
    /// </summary>
    public enum RibbonTheme
    {
    }

    /// <summary>
    /// A ribbon: a tab control whose tabs hold panels of buttons. The caption bar, orb and theme settings are kept but
    /// not drawn.
    /// </summary>
    public class Ribbon : TabControl
    {
        public bool CaptionBarVisible { get; set; }
        public bool Minimized { get; set; }
        public RibbonOrbDropDown OrbDropDown { get; } = new RibbonOrbDropDown();
        public RibbonOrbStyle OrbStyle { get; set; }
        public bool OrbVisible { get; set; }
        public Font RibbonTabFont { get; set; }
        public Padding TabsMargin { get; set; }
        public int TabSpacing { get; set; }
        public RibbonTheme ThemeColor { get; set; }

        public TabPageCollection Tabs
        {
            get { return TabPages; }
        }
    }

    /// <summary>
    /// The drop down menu of the ribbon's orb button.
    /// </summary>
    public class RibbonOrbDropDown : Control
    {
        public int BorderRoundness { get; set; }
    }
}
