// Stand-in for the ribbon tab of the ribbon UI library used by QueryBrowserJSONXML (no registry serves it): a plain
// WinForms tab page that lays its panels out from left to right.
namespace System.Windows.Forms
{
    /// <summary>
    /// A tab of a ribbon, holding panels side by side.
    /// </summary>
    public class RibbonTab : TabPage
    {
        private FlowLayoutPanel panelsLayout = new FlowLayoutPanel();

        public string ToolTip { get; set; }
        public string ToolTipTitle { get; set; }

        public RibbonTab()
        {
            panelsLayout.Dock = DockStyle.Fill;
            panelsLayout.WrapContents = false;
            Controls.Add(panelsLayout);
        }

        public ControlCollection Panels
        {
            get { return panelsLayout.Controls; }
        }
    }
}
