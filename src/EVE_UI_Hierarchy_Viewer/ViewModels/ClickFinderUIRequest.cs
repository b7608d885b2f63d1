using System.Drawing;

namespace EVE_UI_Hierarchy_Viewer.ViewModels
{
    /// <summary>
    /// One node hit by a click: its UI request path and its rectangle on the screenshot.
    /// </summary>
    public class ClickFinderUIRequest
    {
        public string UIRequest { get; private set; }
        public Rectangle Rectangle { get; private set; }

        public ClickFinderUIRequest(string uIRequest, Rectangle rectangle)
        {
            this.UIRequest = uIRequest;
            this.Rectangle = rectangle;
        }
    }
}
