/*
 * Shows a snapshot's screenshot and lets the user click it to find every UI node whose bounds
 * contain the clicked point. A click maps the pointer position from displayed pixels back to
 * screenshot pixels. It fills the view model's Elements list with the matching nodes, deepest
 * first, and selects the first one. The selected element's rectangle is drawn over the image by
 * scaling and positioning a XAML rectangle, and this is redone when the image resizes or the list
 * selection changes. A select button passes the element's path to the callback given at
 * construction, then closes the window.
 */
using EVE_Master.Core.Reader;

using EVE_UI_Hierarchy_Viewer.ViewModels;

using CommunityToolkit.Mvvm.DependencyInjection;

using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using System.Drawing;
using System.Linq;
using System.Numerics;
using Windows.Graphics;

namespace EVE_UI_Hierarchy_Viewer {
    public sealed partial class ClickFinderWindow : Window {
        /// <summary>
        /// Receives the chosen path; when null, a select click only closes the window.
        /// </summary>
        private System.Action<string> onSelected;

        public ClickFinderViewModel ViewModel { get; }

        public ClickFinderWindow(EVE_UI_Hierarchy_Viewer.Model.Snapshot snapshot, System.Action<string> onSelected) {
            this.InitializeComponent();
            this.onSelected = onSelected;
            AppWindow.GetFromWindowId(Microsoft.UI.Win32Interop.GetWindowIdFromWindow(WinRT.Interop.WindowNative.GetWindowHandle(this)))
                .Resize(new SizeInt32(1400, 830));

            // The view model comes from the default service container and gets the snapshot before
            // the first overlay update, which reads its state.
            ViewModel = Ioc.Default.GetService<ClickFinderViewModel>();
            ViewModel.SetSnapshot(snapshot);
            ImgScreenshot.Source = new BitmapImage(new System.Uri(snapshot.Screenshot));

            this.ExtendsContentIntoTitleBar = true;
            this.SetTitleBar(AppTitleBar);
            UpdateSelectedScreenshotOverlay();
        }

        private void UpdateSelectedScreenshotOverlay() {
            UpdateScreenshotOverlay(ViewModel.Selected?.Rectangle, ImgSelectedScreenshotTarget);
            AnimationSelectedScreenshotTarget.Begin();
        }

        /// <summary>
        /// Scale converts screenshot pixels to displayed pixels. For example, a 1920-wide
        /// screenshot shown 960 wide gives 0.5, so a 400-wide rect over a 100-wide shape scales it
        /// by 400/100*0.5 = 2, and a Left of 300 places it at 150. A missing rect hides the shape
        /// by scaling it to zero.
        /// </summary>
        private void UpdateScreenshotOverlay(Rectangle? rect, Microsoft.UI.Xaml.Shapes.Rectangle uiRectangle) {
            if (!rect.HasValue) {
                uiRectangle.Scale = Vector3.Zero;
                return;
            }

            double scale = ImgScreenshot.ActualWidth / ViewModel.ScreenshotSize.Width;
            uiRectangle.Scale = new Vector3(
                (float)(rect.Value.Width / uiRectangle.ActualSize.X * scale),
                (float)(rect.Value.Height / uiRectangle.ActualSize.Y * scale), 1
                );
            Canvas.SetLeft(uiRectangle, rect.Value.Left * scale);
            Canvas.SetTop(uiRectangle, rect.Value.Top * scale);
        }

        /// <summary>
        /// Scale depends on the rendered image width, so the overlay is recomputed after each
        /// layout size change, including the first one.
        /// </summary>
        private void ImgScreenshot_SizeChanged(object sender, SizeChangedEventArgs e) {
            UpdateSelectedScreenshotOverlay();
        }

        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // An index of -1 or one past the end of the list leaves the current selection
            // unchanged.
            int selectedIndex = ChildrenList.SelectedIndex;
            var uiRequest = selectedIndex >= 0 &&
                            selectedIndex < ViewModel.Elements.Count
                          ? ViewModel.Elements[selectedIndex]
                          : null;
            if (uiRequest == null) {
                return;
            }

            ViewModel.Selected = uiRequest;
            UpdateSelectedScreenshotOverlay();
        }

        private void ImgScreenshot_PointerPressed(object sender, PointerRoutedEventArgs e) {
            ViewModel.Selected = null;
            ViewModel.Elements.Clear();

            var pos = e.GetCurrentPoint(ImgScreenshot).Position;
            var scale = ImgScreenshot.ActualWidth / ViewModel.ScreenshotSize.Width;
            // Dividing by scale maps back to screenshot pixels, the space that node rectangles
            // use.
            double x = pos.X / scale;
            double y = pos.Y / scale;

            // Edges are exclusive, so a click exactly on a border does not hit that node.
            var hits = ViewModel.Root.FindDeepAllAsList(
                ui => ui.GetRectangle().Value is var bounds &&
                      bounds.X < x && bounds.Y < y &&
                      bounds.X + bounds.Width > x && bounds.Y + bounds.Height > y);
            // Sorts by depth in descending order, with ties broken by path in
            // descending order. The first entry becomes the default selection.
            hits.Sort((l, r) =>
                r.Depth.CompareTo(l.Depth) != 0
                    ? r.Depth.CompareTo(l.Depth)
                    : r.Node.GetHierarchy().GetPath().CompareTo(l.Node.GetHierarchy().GetPath()));

            foreach (var item in hits.Select(ui => ui.Node).Select(ui => new ClickFinderUIRequest(ui.GetHierarchy().GetPath(), ui.GetRectangle().Value)).ToList()) {
                ViewModel.Elements.Add(item);
            }

            ViewModel.Selected = ViewModel.Elements.FirstOrDefault();
            UpdateSelectedScreenshotOverlay();
        }

        private void ButtonSelect_Click(object sender, RoutedEventArgs e) {
            if (sender is Button button && button.Tag is ClickFinderUIRequest uiRequest) {
                // A leading "Desktop" is stripped from the path before it is passed on; other
                // paths are passed unchanged.
                if (uiRequest.UIRequest.StartsWith("Desktop")) {
                    onSelected?.Invoke(uiRequest.UIRequest.Substring("Desktop".Length));
                }
                else {
                    onSelected?.Invoke(uiRequest.UIRequest);
                }

                Close();
            }
        }
    }
}
