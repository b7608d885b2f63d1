using System.Drawing;
using EVE_Master.Core.Reader;
using EVE_UI_Hierarchy_Viewer.ViewModels;
using Xunit;

public class ViewModelTests
{
    [Fact]
    public void Load_and_request_fill_the_view_model()
    {
        var viewModel = new HierarchyViewerViewModel();
        // A request before any snapshot resolves to nothing rather than throwing.
        viewModel.SetUIRequest("/Overview");
        Assert.Null(viewModel.Current);

        viewModel.SetSnapshot(TestSnapshot.Load(width: 1920, height: 1080));
        Assert.Equal(new Size(1920, 1080), viewModel.ScreenshotSize);
        viewModel.SetUIRequest("/Overview/[1]");
        // Absolute position: X 10 + 50 = 60, Y 20 + 5 = 25.
        Assert.Equal(new Rectangle(60, 25, 30, 10), viewModel.Current!.Rectangle);
        Assert.Equal(("1", "item", "Button", "Confirm"), (viewModel.CurrentIndex, viewModel.CurrentName, viewModel.CurrentType, viewModel.CurrentHint));
        Assert.Equal("Icon", Assert.Single(viewModel.Children).Type);
        Assert.Contains(viewModel.CurrentEntries, x => x.Path == "count" && x.ValueString == "12");

        viewModel.SetUIRequest("/Nowhere");
        Assert.Null(viewModel.Current);
        // A miss clears every text field to "" and empties both lists.
        Assert.Equal("", viewModel.CurrentIndex + viewModel.CurrentName + viewModel.CurrentType + viewModel.CurrentHint);
        Assert.Empty(viewModel.Children);
        Assert.Empty(viewModel.CurrentEntries);

        viewModel.SetUIRequest("/Chat");
        // The request is kept across snapshots; InvalidateUIRequest resolves "/Chat" again against
        // the new one, giving X 130.
        viewModel.SetSnapshot(TestSnapshot.Load(TestSnapshot.Json.Replace("\"_displayX\": 120", "\"_displayX\": 130")));
        viewModel.InvalidateUIRequest();
        Assert.Equal(130, viewModel.Current!.Rectangle.X);
    }

    [Fact]
    public void Each_interactable_entry_makes_a_request_for_its_node()
    {
        var viewModel = new HierarchyViewerViewModel();
        viewModel.SetSnapshot(TestSnapshot.Load());
        viewModel.SetUIRequest("Desktop/Overview");
        var entries = viewModel.CurrentEntries.Where(x => x.Interactable).ToList();
        // Nested keys count too, with backslash paths.
        Assert.Contains(entries, x => x.Path == "_color\\bPercent");

        foreach (var entry in entries)
        {
            // The request box's text as RichEditBox gives it, the last segment replaced.
            var text = "Desktop\r/Overview\r";
            // Cuts before the last slash and the \r ahead of it, so "Desktop\r/Overview\r" becomes
            // "Desktop/?_color\bPercent=0?".
            text = text[..(text.LastIndexOf('/') - 1)] + $"/?{entry.Path}={entry.ValueString}?";
            viewModel.SetUIRequest(text.Replace("\r", ""));
            Assert.True(viewModel.CurrentName == "Overview", entry.Path);
        }
    }

    [Fact]
    public void Children_grid_segments_find_the_clicked_child()
    {
        var viewModel = new HierarchyViewerViewModel();
        viewModel.SetSnapshot(TestSnapshot.Load());
        viewModel.SetUIRequest("/Overview");
        var label = viewModel.Children[0];
        var button = viewModel.Children[1];

        // Each segment form has to pick the clicked child. The label is taken by name, since
        // "item" resolves to the label before the button.
        foreach (var (clicked, segment) in new[] { (button, $"/[{button.Index}]"), (label, "/" + label.Name), (button, "/$" + button.Type + "$"), (button, "/\"" + button.Text + "\""), (button, "/^" + button.Hint + "^") })
        {
            viewModel.SetUIRequest("/Overview" + segment);
            Assert.Equal(clicked.Rectangle, viewModel.Current?.Rectangle);
        }
    }

    [Fact]
    public void Click_finder_path_resolves_to_the_deepest_node_hit()
    {
        var snapshot = TestSnapshot.Load(width: 400, height: 200);
        var clickFinder = new ClickFinderViewModel();
        clickFinder.SetSnapshot(snapshot);
        Assert.Equal(new Size(400, 200), clickFinder.ScreenshotSize);

        var (x, y) = (65.0, 30.0);
        // Edges are exclusive. At (65, 30) the root, Overview, the button (60..90, 25..35) and the
        // icon (62..70, 27..33) are hit; the label spans 15..55 and Chat starts at 120.
        var hits = clickFinder.Root!.FindDeepAllAsList(ui => ui.GetRectangle().Value is var by && by.X < x && by.Y < y && by.X + by.Width > x && by.Y + by.Height > y)!;
        // The icon, at depth 3, is the deepest hit.
        var deepest = hits.OrderByDescending(hit => hit.Depth).First().Node;
        Assert.Equal(4, hits.Count);
        var path = deepest.GetHierarchy().GetPath()!;

        var viewModel = new HierarchyViewerViewModel();
        viewModel.SetSnapshot(snapshot);
        viewModel.SetUIRequest(path.Substring("Desktop".Length));
        Assert.Equal(new Rectangle(62, 27, 8, 6), viewModel.Current!.Rectangle);
    }
}
