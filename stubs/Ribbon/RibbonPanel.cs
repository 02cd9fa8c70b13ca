// Stand-in for the ribbon panel of the ribbon UI library used by QueryBrowserJSONXML (no registry serves it): a plain
// WinForms group box that lays its buttons out from left to right under its title.
using System.Drawing;

namespace System.Windows.Forms
{
    /// <summary>
    /// A titled group of ribbon buttons.
    /// </summary>
    public class RibbonPanel : GroupBox
    {
        private FlowLayoutPanel itemsLayout = new FlowLayoutPanel();

        public bool ButtonMoreVisible { get; set; }
        public Image Image { get; set; }

        public RibbonPanel()
        {
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            itemsLayout.Dock = DockStyle.Fill;
            itemsLayout.AutoSize = true;
            itemsLayout.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            itemsLayout.WrapContents = false;
            Controls.Add(itemsLayout);
        }

        public ControlCollection Items
        {
            get { return itemsLayout.Controls; }
        }

        /// <summary>
        /// Fits the panel around its buttons: the group box's own sizing does not measure a docked child under Mono.
        /// </summary>
        public override Size GetPreferredSize(Size proposedSize)
        {
            Size items = itemsLayout.GetPreferredSize(Size.Empty);
            return new Size(items.Width + Width - DisplayRectangle.Width, items.Height + Height - DisplayRectangle.Height);
        }
    }
}
