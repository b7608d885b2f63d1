using System.Collections.Immutable;
using EVE_UI_Hierarchy_Viewer.ViewModels;
using Newtonsoft.Json.Linq;
using Xunit;

public class SnapshotJsonTests
{
    [Fact]
    public void Snapshot_json_lands_as_immutable_dictionaries_and_flattens_into_entries()
    {
        // TestSnapshot.Root goes through the same converter and AddParents as a real load, so the
        // parent links and dictionary types here match the app.
        var root = TestSnapshot.Root();
        var overview = root.children![0];
        var entries = overview.dictEntriesOfInterest!;

        Assert.Same(root, overview.parent);
        // Parent links reach through two levels: the Icon's grandparent is Overview.
        Assert.Same(overview, overview.children![1].children![0].parent!.parent);
        Assert.IsType<ImmutableDictionary<string, object>>(entries["bounds"]);
        var ids = Assert.IsType<List<object>>(entries["ids"]);
        Assert.IsAssignableFrom<JToken>(ids[0]);
        Assert.IsType<ImmutableDictionary<string, object>>(ids[1]);
        // Json.NET reads JSON integers as long, so 10 has to be compared as 10L.
        Assert.Equal((10L, 1.5, "Overview"), (entries["_displayX"], entries["scale"], entries["_name"]));

        var list = UIEntry.Create(entries);
        // A nested dictionary flattens into its own entry, followed directly by its keys joined
        // with a backslash.
        Assert.Equal(["bounds", "bounds\\left", "bounds\\top"], list.Select(x => x.Path).Where(x => x.StartsWith("bounds")));
        Assert.True(list.IndexOf(list.Single(x => x.Path == "bounds")) + 1 == list.IndexOf(list.Single(x => x.Path == "bounds\\left")));
        var children = list.Single(x => x.Path == "children");
        Assert.Equal((true, false), (children.HasChildren, children.Interactable));
        var bounds = list.Single(x => x.Path == "bounds");
        Assert.Equal((true, true), (bounds.HasChildren, bounds.Interactable));
        var idsEntry = list.Single(x => x.Path == "ids");
        // A list stays one leaf entry showing its compact JSON, while a dictionary under the key
        // "children" expands but can't be made a request.
        Assert.Equal(("[1,{\"a\":2}]", false, true), (idsEntry.ValueString, idsEntry.HasChildren, idsEntry.Interactable));
        Assert.Equal("1", list.Single(x => x.Path == "children\\x").ValueString);
    }
}
