using CommunityToolkit.Mvvm.ComponentModel;
using EVE_Master.Core.Reader;
using EVE_UI_Hierarchy_Viewer.Model;
using System.Collections.ObjectModel;
using System.Drawing;

namespace EVE_UI_Hierarchy_Viewer.ViewModels
{
    /// <summary>
    /// The main window's state: the loaded snapshot, the UI request and the node it finds.
    /// </summary>
    public class HierarchyViewerViewModel : ObservableObject
    {
        private Snapshot? snapshot;
        private string currentIndex = "";
        private string currentName = "";
        private string currentType = "";
        private string currentHint = "";

        public string? UiRequest { get; private set; }
        public Size ScreenshotSize { get; private set; }
        public UIElementModel? Current { get; private set; }
        public UIElementModel? Selected { get; set; }

        /// <summary>
        /// Filled in place, since the window binds them once.
        /// </summary>
        public ObservableCollection<UIEntry> CurrentEntries { get; } = [];
        public ObservableCollection<UIElementModel> Children { get; } = [];

        public string CurrentIndex { get => currentIndex; private set => SetProperty(ref currentIndex, value); }
        public string CurrentName { get => currentName; private set => SetProperty(ref currentName, value); }
        public string CurrentType { get => currentType; private set => SetProperty(ref currentType, value); }
        public string CurrentHint { get => currentHint; private set => SetProperty(ref currentHint, value); }

        public void SetSnapshot(Snapshot snapshot)
        {
            this.snapshot = snapshot;
            ScreenshotSize = Utils.Utils.GetImageSize(snapshot.Screenshot);
        }

        /// <summary>
        /// Resolves the request against the snapshot's root; when nothing matches, or no snapshot
        /// is loaded, everything is left empty.
        /// </summary>
        public void SetUIRequest(string request)
        {
            UiRequest = request;
            var node = snapshot?.Root.GetChildByPath(request);

            Current = node == null ? null : new UIElementModel(node, node.GetIndex());
            CurrentIndex = Current?.Index.ToString() ?? "";
            CurrentName = Current?.Name ?? "";
            CurrentType = Current?.Type ?? "";
            CurrentHint = Current?.Hint ?? "";

            Children.Clear();
            CurrentEntries.Clear();
            if (node == null)
            {
                return;
            }

            for (var i = 0; i < (node.children?.Length ?? 0); i++)
            {
                Children.Add(new UIElementModel(node.children![i], i));
            }
            if (node.dictEntriesOfInterest != null)
            {
                foreach (var entry in UIEntry.Create(node.dictEntriesOfInterest))
                {
                    CurrentEntries.Add(entry);
                }
            }
        }

        /// <summary>
        /// Resolves the kept request again, against a newly loaded snapshot.
        /// </summary>
        public void InvalidateUIRequest()
        {
            SetUIRequest(UiRequest ?? "");
        }
    }
}
