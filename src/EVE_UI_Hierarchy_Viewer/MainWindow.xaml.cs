/*
 * Shows a loaded snapshot's screenshot next to an editable UI request: a slash-separated path kept
 * one segment per line in a rich edit box. Request text reaches the shared view model through
 * RefreshCurrentData, which flattens it and then redraws two rectangles over the screenshot: the
 * current target and the selected child. Grid cell edits and entry selections build path segments
 * and write them back through SetFormattedUIRequest. The back button removes the last segment. The
 * click finder window returns a request through a callback. Overlay positions scale snapshot pixel
 * coordinates by the screenshot's displayed width.
 */
using System;
using CommunityToolkit.Mvvm.DependencyInjection;
using EVE_UI_Hierarchy_Viewer.Model;
using EVE_UI_Hierarchy_Viewer.Utils;
using EVE_UI_Hierarchy_Viewer.ViewModels;
using Microsoft.UI;
using Microsoft.UI.Text;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media.Imaging;
using WinRT.Interop;
using CommunityToolkit.WinUI.UI.Controls;

namespace EVE_UI_Hierarchy_Viewer;

public sealed partial class MainWindow : Window
{
    public HierarchyViewerViewModel ViewModel { get; }

    private Snapshot? snapshot;

    public MainWindow()
    {
        this.InitializeComponent();

        // Gets the native AppWindow from this window's handle so the starting size can be set.
        AppWindow.GetFromWindowId(Win32Interop.GetWindowIdFromWindow(WindowNative.GetWindowHandle(this))).Resize(new(1400, 830));

        // Resolves the singleton registered in App, so this window reads and writes the same view
        // model state as any other consumer.
        ViewModel = Ioc.Default.GetService<HierarchyViewerViewModel>()!;
        ExtendsContentIntoTitleBar = true;  // Hides the title bar    
        SetTitleBar(AppTitleBar); // Set the user interface element as title bar
        // Run once here so the selected-item rectangle starts at zero scale while nothing is
        // selected.
        UpdateSelectedScreenshotOverlay();
    }

    /// <summary>
    /// Example: "/a/[2]" becomes "\n/a\n/[2]", and dropping the leading newline leaves "/a" and
    /// "/[2]" on separate lines.
    /// </summary>
    void SetFormattedUIRequest(string text)
    {
        text = text.Replace("\r", "").Replace("\t", "").Replace("\n", "");
        text = text.Replace("/", "\n/");
        if (text.StartsWith('\n'))
        {
            text = text.Substring(1);
        }
        UIRequestEdit.Document.SetText(TextSetOptions.None, text);
    }

    /// <summary>
    /// The view model always gets the request as one line, without the line breaks added for
    /// display.
    /// </summary>
    void RefreshCurrentData(string? request = null)
    {
        if (request is null)
        {
            UIRequestEdit.Document.GetText(TextGetOptions.None, out request);
        }

        ViewModel.SetUIRequest(request.Replace("\r", "").Replace("\t", "").Replace("\n", ""));

        UpdateScreenshotOverlay();
        UpdateSelectedScreenshotOverlay();
    }

    void UpdateScreenshotOverlay()
    {
        UpdateScreenshotOverlay(ViewModel.Current?.Rectangle, ImgScreenshotTarget);

        // The target pulses only while a request exists; checking the clock state keeps a running
        // animation from restarting on every refresh.
        if (ViewModel.UiRequest?.Length > 0)
        {
            if (AnimationScreenshotTarget.GetCurrentState() is not Microsoft.UI.Xaml.Media.Animation.ClockState.Active)
            {
                AnimationScreenshotTarget.Begin();
            }
        }
        else
        {
            AnimationScreenshotTarget.Stop();
            ImgScreenshotTarget.Opacity = 0;
        }
    }

    void UpdateSelectedScreenshotOverlay()
    {
        UpdateScreenshotOverlay(ViewModel.Selected?.Rectangle, ImgSelectedScreenshotTarget);
        AnimationSelectedScreenshotTarget.Begin();
    }

    void UpdateScreenshotOverlay(System.Drawing.Rectangle? rect, Microsoft.UI.Xaml.Shapes.Rectangle uiRectangle)
    {
        if (rect is null)
        {
            uiRectangle.Scale = System.Numerics.Vector3.Zero;
            return;
        }

        // Example: a 1400-pixel-wide screenshot shown 700 wide gives a ratio of 0.5, so a
        // rectangle at left 400 is placed at canvas left 200.
        var scaleRatioUI = ImgScreenshot.ActualWidth / ViewModel.ScreenshotSize.Width;

        // Sizing uses Scale relative to the shape's rendered size. A 200-wide rectangle over a
        // 100-wide shape at ratio 0.5 gets X scale 200/100*0.5 = 1.
        uiRectangle.Scale = new System.Numerics.Vector3(
            (float)(rect.Value.Width / uiRectangle.ActualSize.X * scaleRatioUI),
            (float)(rect.Value.Height / uiRectangle.ActualSize.Y * scaleRatioUI),
            1);

        Canvas.SetLeft(uiRectangle, rect.Value.Left * scaleRatioUI);
        Canvas.SetTop(uiRectangle, rect.Value.Top * scaleRatioUI);
    }

    private async void Button_LoadSnapshot(object sender, RoutedEventArgs e)
    {
        // Cleared first so that a cancelled load leaves no stale snapshot for the click finder.
        snapshot = null;

        var loadedSnapshot =
            await Utils.Utils.LoadSnapshot(this);

        if (loadedSnapshot is null)
            return;

        snapshot = loadedSnapshot;

        ViewModel.SetSnapshot(loadedSnapshot);
        ImgScreenshot.Source = new BitmapImage(new Uri(loadedSnapshot.Screenshot));

        ViewModel.InvalidateUIRequest();
    }

    private void Button_UIRequestBack(object sender, RoutedEventArgs e)
    {
        UIRequestEdit.Document.GetText(TextGetOptions.None, out var text);
        var lastSeparatorIndex = text.LastIndexOf('/');

        if (text.Length <= lastSeparatorIndex)
            return;

        // Without a "/" there is no segment to drop; otherwise "/a\n/b" is cut to "/a\n" and
        // reformatted.
        if (lastSeparatorIndex < 0)
            return;

        SetFormattedUIRequest(text[..lastSeparatorIndex]);
    }

    private void Button_ClickFinder(object sender, RoutedEventArgs e)
    {
        // The snapshot may still be null here; the callback sends the chosen request through the
        // same formatting path.
        var window = new ClickFinderWindow(snapshot, uiRequest =>
        {
            SetFormattedUIRequest(uiRequest);
        });
        window.Activate();
    }

    private void UIRequest_TextChanged(object sender, RoutedEventArgs e)
    {
        (sender as RichEditBox)!.Document.GetText(TextGetOptions.None, out var newText);
        RefreshCurrentData(newText);
    }

    private void RichEditBox_LostFocus(object sender, RoutedEventArgs e)
    {
        (sender as RichEditBox)!.Document.GetText(TextGetOptions.None, out var newText);
        // Formatting can pollute the text when loosing focus.
        SetFormattedUIRequest(newText);
    }

    private void ChildrenDataGrid_PreparingCellForEdit(object sender, DataGridPreparingCellForEditEventArgs e)
    {
        var colIndex = e.Column.DisplayIndex;
        var rowIndex = ChildrenDataGrid.SelectedIndex;
        // The cell edit is cancelled at once and the gesture appends a segment for the clicked
        // column instead: bracketed index, name, $type$, quoted text or ^hint^. Any other column
        // appends nothing.
        ChildrenDataGrid.CancelEdit();

        var clicked = ViewModel.Children[rowIndex];

        var clickedPath =
            colIndex switch
            {
                0 => $"/[{clicked.Index}]",
                1 => "/" + clicked.Name,
                2 => "/$" + clicked.Type + "$",
                3 => "/\"" + clicked.Text + "\"",
                4 => "/^" + clicked.Hint + "^",
                _ => ""
            };

        UIRequestEdit.Document.GetText(TextGetOptions.None, out var text);

        SetFormattedUIRequest(text + clickedPath);
    }

    private void ImgScreenshot_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        UpdateScreenshotOverlay();
        UpdateSelectedScreenshotOverlay();
    }

    private void ChildrenDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // An index of -1 means no row is selected.
        if (ChildrenDataGrid.SelectedIndex < 0)
            ViewModel.Selected = null;
        else
            ViewModel.Selected = ViewModel.Children[ChildrenDataGrid.SelectedIndex];

        UpdateSelectedScreenshotOverlay();
    }

    private void ListView_EntriesSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        var entrySelection = EntriesListView.SelectedIndex;
        var selected = entrySelection >= 0 && entrySelection < ViewModel.CurrentEntries.Count ? ViewModel.CurrentEntries[entrySelection] : null;

        if (selected is null)
            return;

        if (!selected.Interactable)
            return;

        // Only interactable entries produce a segment, in the form "/?path=value?".
        var clickPathSegment = $"/?{selected.Path}={selected.ValueString}?";

        UIRequestEdit.Document.GetText(TextGetOptions.None, out var text);

        // The slice stops one character before the last "/", dropping the newline added by
        // formatting along with the last segment. "/a\n/b" becomes "/a". A lone segment starting
        // at index 0 is kept and the new one is appended.
        var lastSeparatorIndex = text.LastIndexOf('/');
        if (0 < lastSeparatorIndex)
        {
            text = text[..(lastSeparatorIndex - 1)];
        }

        text += clickPathSegment;

        SetFormattedUIRequest(text);
        // Passes the built text directly, without reading it back from the edit box.
        RefreshCurrentData(text);
    }
}
