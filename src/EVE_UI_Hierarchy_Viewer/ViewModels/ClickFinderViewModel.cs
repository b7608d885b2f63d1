using EVE_UI_Hierarchy_Viewer.Model;
using Sanderling;
using System.Collections.ObjectModel;
using System.Drawing;

namespace EVE_UI_Hierarchy_Viewer.ViewModels
{
    /// <summary>
    /// The click finder window's state: the tree it hit-tests and the paths of the nodes hit.
    /// </summary>
    public class ClickFinderViewModel
    {
        public UITreeNode? Root { get; private set; }
        public Size ScreenshotSize { get; private set; }
        public ObservableCollection<ClickFinderUIRequest> Elements { get; } = [];
        public ClickFinderUIRequest? Selected { get; set; }

        public void SetSnapshot(Snapshot snapshot)
        {
            Root = snapshot.Root;
            ScreenshotSize = Utils.Utils.GetImageSize(snapshot.Screenshot);
        }
    }
}
