using System.Drawing;
using EVE_Master.Core.Reader;
using Xunit;

public class UITreeNodeExTests
{
    /// <summary>
    /// Forms these cases show: a leading slash or the root's name is optional; name, [index],
    /// $type$, "text", ^hint part^, #name part#, :a|b: alternatives, ?key=value? with a matcher as
    /// value; --&gt; searches all depths; &lt;- climbs to the parent but not to the root; any
    /// unmatched segment gives null.
    /// </summary>
    [Theory]
    [InlineData("/Overview", 2ul)]
    [InlineData("Overview", 2ul)]
    [InlineData("Desktop/Overview/[1]", 4ul)]
    [InlineData("Desktop", 1ul)]
    [InlineData("/$Window$", 2ul)]
    [InlineData("/Overview/\"warp to\"", 3ul)]
    [InlineData("/Overview/@OK@", 4ul)]
    [InlineData("/Overview/^conf^", 4ul)]
    [InlineData("/#hat#", 6ul)]
    [InlineData("/:Missing|Chat:", 6ul)]
    [InlineData("/Overview/?count=12?", 4ul)]
    [InlineData("/Overview/?_hint=@CONF@?", 4ul)]
    [InlineData("/->$Button$", 2ul)]
    [InlineData("/-->$Icon$", 5ul)]
    [InlineData("/-->$Icon$/<-", 4ul)]
    [InlineData("Overview/<-", null)]
    [InlineData("/<-", null)]
    [InlineData("/Missing", null)]
    [InlineData("/Overview/[7]", null)]
    [InlineData("/-->#Nowhere#", null)]
    public void Request_forms_find_their_node(string request, ulong? address)
    {
        Assert.Equal(address, TestSnapshot.Root().GetChildByPath(request)?.GetObjectAddress());
    }

    [Fact]
    public void FindByPathHierarchy_gives_the_chain_and_caches_each_root_until_ClearCache()
    {
        var root = TestSnapshot.Root();
        Assert.Equal([1ul, 2ul, 4ul, 5ul], root.FindByPathHierarchy("/Overview/-->$Icon$")!.Select(x => x.GetObjectAddress()));

        var chat = root.GetChildByPath("/Chat")!;
        chat.dictEntriesOfInterest = chat.dictEntriesOfInterest!.SetItem("_name", "Renamed");
        // Lookups are cached per root and request, so the renamed node still answers to its old
        // path until ClearCache.
        Assert.Same(chat, root.GetChildByPath("/Chat"));
        // ClearCache is static and drops the cache for every root.
        UITreeNodeEx.ClearCache();
        Assert.Null(root.GetChildByPath("/Chat"));
        Assert.Same(chat, root.GetChildByPath("/Renamed"));
    }

    [Fact]
    public void Finders_search_depth_first()
    {
        var root = TestSnapshot.Root();
        Assert.Equal([1ul, 2ul, 4ul], root.FindByTextHierarchy("Ok")!.Select(x => x.GetObjectAddress()));
        // Part matching here is case-sensitive: the label's "Warp To" holds only a lowercase o, so
        // the button's "Ok" is the first hit.
        Assert.Equal([1ul, 2ul, 4ul], root.FindByTextHierarchy("O", fullEqual: false)!.Select(x => x.GetObjectAddress()));
        Assert.Equal([1ul, 2ul, 3ul], root.FindByNameHierarchy("item")!.Select(x => x.GetObjectAddress()));
        Assert.Equal([1ul, 2ul], root.FindByTypeHierarchy("Window")!.Select(x => x.GetObjectAddress()));
        Assert.Null(root.FindInHierarchy(x => x.GetName() == "Nowhere"));
        Assert.Equal([2ul, 6ul], root.FindAllAsList(x => x.GetObjectType() == "Window")!.Select(x => x.GetObjectAddress()));
        // The root is depth 0, so Overview's children sit at 2.
        Assert.Equal([(3ul, 2), (4ul, 2), (5ul, 3)], root.FindDeepAllAsList(x => x.GetObjectType() is "Label" or "Button" or "Icon")!.Select(x => (x.Node.GetObjectAddress(), x.Depth)));
        Assert.Equal(6ul, root.FindByName("Chat")!.GetObjectAddress());
        Assert.Null(root.FindByName("Nowhere"));

        var overview = root.GetChildByName("Overview")!;
        Assert.Same(overview, root.GetChildByType("Window"));
        // GetChildByText and GetChildBySubText both ignore case, unlike the fullEqual: false
        // search above.
        Assert.Equal(3ul, overview.GetChildByText("WARP TO")!.GetObjectAddress());
        Assert.Equal(3ul, overview.GetChildBySubText("warp")!.GetObjectAddress());
        // Indexes are zero-based; one past the last child gives null.
        Assert.Equal(4ul, overview.GetChildByIndex(1)!.GetObjectAddress());
        Assert.Null(overview.GetChildByIndex(2));
    }

    [Fact]
    public void Properties_read_dictEntriesOfInterest()
    {
        var root = TestSnapshot.Root();
        var overview = root.children![0];
        var label = overview.children![0];
        var button = overview.children[1];

        // _setText wins over _text; a node with neither gives "".
        Assert.Equal(("Warp To", "Ok", ""), (label.GetText(), button.GetText(), root.GetText()));
        Assert.Equal(("Overview", "Window", "Overview Window"), (overview.GetName(), overview.GetObjectType(), overview.GetHint()));
        Assert.Equal("", button.children![0].GetName());
        Assert.Equal(1ul, root.GetObjectAddress());
        Assert.Equal("12", button.GetDictValue("count"));
        // A nested value comes back as compact JSON; a backslash path reads inside it.
        Assert.Equal("{\"int_low32\":7}", overview.GetDictValue("pickState"));
        Assert.Equal("10", overview.GetDictValue("bounds\\left"));
        Assert.Null(overview.GetDictValue("bounds\\right"));

        Assert.Equal(12, button.GetDictValueInt("count"));
        // int_low32 is read out of a dictionary value, 1.5 loses its fraction, and text or a
        // missing key gives 0.
        Assert.Equal(7, overview.GetDictValueInt("pickState"));
        Assert.Equal(1, overview.GetDictValueInt("scale"));
        Assert.Equal(0, overview.GetDictValueInt("_name"));
        Assert.Equal(0, overview.GetDictValueInt("missing"));

        // Percent entries scale to 0..1: r 50 → 0.5, g 25 → 0.25, b 0, a 100 → 1. A dictionary
        // without them, or a missing key, gives ColorTransparent.
        Assert.Equal(new EVE_Master.Data.Primitives.Color(0.5f, 0.25f, 0f, 1f), overview.GetDictValueColor("_color"));
        Assert.Equal(UITreeNodeEx.ColorTransparent, overview.GetDictValueColor("bounds"));
        Assert.Equal(UITreeNodeEx.ColorTransparent, label.GetDictValueColor("_color"));

        // Width comes from _displayWidth (120) ahead of _width (100).
        Assert.Equal((10, 20, 120, 50), (overview.GetX(), overview.GetY(), overview.GetWidth(), overview.GetHeight()));
        // GetIndex is the position among siblings; the root has none and gives -1.
        Assert.Equal((0, 1, -1), (label.GetIndex(), button.GetIndex(), root.GetIndex()));
    }

    [Fact]
    public void Rectangles_add_the_ancestors_offsets()
    {
        var root = TestSnapshot.Root();
        var icon = root.GetChildByPath("/-->$Icon$")!;
        // Ancestor offsets add up: X 10 + 50 + 2 = 62, Y 20 + 5 + 2 = 27. The root has no
        // _displayX or _displayY and adds 0.
        Assert.Equal(new Rectangle(62, 27, 8, 6), icon.GetRectangle());
        Assert.Equal(new Rectangle(62, 27, 8, 6), icon.GetHierarchy().GetRectangle());
        Assert.Equal(new Rectangle(2, 2, 8, 6), icon.GetRectangleLocal());
        // Offsets from the button down to the icon: 50 + 2 = 52, 5 + 2 = 7.
        Assert.Equal(new Rectangle(52, 7, 8, 6), icon.parent.GetRectangleLocal(icon));
        Assert.Null(((List<Sanderling.UITreeNode>?)null).GetRectangle());
    }

    [Fact]
    public void Paths_and_chains()
    {
        var root = TestSnapshot.Root();
        var icon = root.GetChildByPath("/-->$Icon$")!;

        var path = icon.GetHierarchy().GetPath()!;
        // Overview is written by name; the button, whose name "item" the label shares, and the
        // nameless icon are written by index.
        Assert.Equal("Desktop/Overview/[1]/[0]", path);
        // A path without the root's name still resolves from the root.
        Assert.Same(icon, root.GetChildByPath(path.Substring("Desktop".Length)));
        root.dictEntriesOfInterest = root.dictEntriesOfInterest!.SetItem("_name", "");
        // With an empty root name the path starts at the slash.
        Assert.Equal("/Overview/[1]/[0]", icon.GetHierarchy().GetPath());

        var chain = new List<Sanderling.UITreeNode> { root };
        // These calls return a new chain and leave the given one as it was, which the later calls,
        // all starting from the root, rely on.
        Assert.Equal([1ul, 6ul], chain.AddNode(root.children![1])!.Select(x => x.GetObjectAddress()));
        Assert.Single(chain);
        Assert.Equal([1ul, 2ul], chain.AddChildByIndex(0)!.Select(x => x.GetObjectAddress()));
        Assert.Null(chain.AddChildByIndex(2));
        Assert.Equal([1ul, 6ul], chain.AddChildByName("Chat")!.Select(x => x.GetObjectAddress()));
        Assert.Null(chain.AddChildByName("Nowhere"));
        Assert.Equal([1ul, 2ul, 4ul, 5ul], chain.AddChildrenByPath("/Overview/[1]/[0]")!.Select(x => x.GetObjectAddress()));
        Assert.Null(chain.AddChildrenByPath("/Nowhere"));
        Assert.Equal([1ul, 2ul, 3ul], chain.AddChildrenByFindName("item")!.Select(x => x.GetObjectAddress()));
        // Only descendants are searched, so the root's own name doesn't match.
        Assert.Null(chain.AddChildrenByFindName("Desktop"));

        // PrettyString describes the chain's last node with its absolute X and Y.
        Assert.Equal("Type=<b>Icon</b>\nName=<b></b>\nX=<b>62</b>\nY=<b>27</b>\nWidth=<b>8</b>\nHeight=<b>6</b>", icon.GetHierarchy().PrettyString());
        Assert.Equal("<b>NOT FOUND</b>", ((List<Sanderling.UITreeNode>)null!).PrettyString());
    }
}
