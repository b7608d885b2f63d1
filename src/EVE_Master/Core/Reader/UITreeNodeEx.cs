/*
 * Extension methods over a Sanderling.UITreeNode tree that read values from each node's
 * dictEntriesOfInterest, test nodes against small request strings, and resolve slash-separated
 * paths into chains of nodes. FindByPathHierarchy is the core. It splits the path, checks the
 * first segment against the root, and then resolves each later segment as a step back, a deep
 * search ("-->") or a direct child through GetChild and IsMatch. Each resolved step is stored in a
 * static cache keyed by root node and path prefix, which only ClearCache empties, so it must be
 * cleared once the tree is replaced. The resulting chains feed the rectangle, path-text and Add*
 * helpers.
 */
using EVE_Master.Data.Node.Extension;
using EVE_Master.Data.Primitives;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace EVE_Master.Core.Reader;
#pragma warning disable CS8602 // Dereference of a possibly null reference.
public static class UITreeNodeEx
{
    /// <summary>
    /// The outer key is the root a path was resolved from. The inner key is the cumulative prefix
    /// of segments after the root, such as "/a/b". The value is the nodes that step appended to the
    /// chain.
    /// </summary>
    private static readonly Dictionary<Sanderling.UITreeNode, Dictionary<string, List<Sanderling.UITreeNode>>> cache = [];
    /// <summary>
    /// Fallback from GetDictValueColor when no color can be parsed: white with zero alpha.
    /// </summary>
    public static Data.Primitives.Color ColorTransparent = new(1f, 1f, 1f, 0f);

    public static void ClearCache() => cache.Clear();

    /// <summary>
    /// Depth-first, pre-order search. It stops at the first match and appends the match, then each
    /// ancestor as the recursion unwinds, so the list runs leaf-first. It needs an empty list on
    /// entry, because a non-empty count after a child call is how a match below is detected. It
    /// returns null when nothing matches.
    /// </summary>
    private static List<Sanderling.UITreeNode>? FindInHierarchy(this Sanderling.UITreeNode root, Func<Sanderling.UITreeNode, bool> check, List<Sanderling.UITreeNode>? hierarchy)
    {
        #region Node is null
        if (root == null)
            return null;
        #endregion
        #region Hierarchy is null
        if (hierarchy == null)
            return null;
        #endregion
        #region Check root
        if (check.Invoke(root))
        {
            hierarchy.Add(root);
            return hierarchy;
        }
        #endregion
        #region Check children
        if (root.children != null)
        {
            foreach (var child in root.children)
            {
                FindInHierarchy(child, check, hierarchy);
                // A non-empty list after recursing into this child means the match lies in that
                // subtree. Adding root here extends the chain upward, and returning skips the
                // remaining siblings.
                if ((hierarchy?.Count ?? 0) > 0)
                {
                    hierarchy?.Add(root);
                    return hierarchy;
                }
            }
        }
        #endregion
        return (hierarchy?.Count ?? 0) == 0 ? null : hierarchy;
    }

    /// <summary>
    /// Reverses the leaf-first chain into root-first order. For R &gt; A &gt; B with B matching,
    /// the private search gives [B, A, R] and this returns [R, A, B]. If R itself matches, the
    /// result is [R].
    /// </summary>
    public static List<Sanderling.UITreeNode>? FindInHierarchy(this Sanderling.UITreeNode root, Func<Sanderling.UITreeNode, bool> check)
    {
        var hierarchy = root.FindInHierarchy(check, []);
        hierarchy?.Reverse();
        return (hierarchy?.Count ?? 0) == 0 ? null : hierarchy;
    }

    /// <summary>
    /// Collects every matching node, in pre-order, into one shared list. With a non-null root and
    /// no matches it returns an empty list rather than null.
    /// </summary>
    public static List<Sanderling.UITreeNode>? FindAllAsList(this Sanderling.UITreeNode root, Func<Sanderling.UITreeNode, bool> check, List<Sanderling.UITreeNode>? hierarchy = null)
    {
        #region Node is null
        if (root == null)
            return null;
        #endregion
        #region Hierarchy is null
        hierarchy ??= [];
        #endregion
        #region Check root
        if (check.Invoke(root))
            hierarchy.Add(root);
        #endregion
        #region Check children
        if (root.children != null)
            foreach (var child in root.children)
                child.FindAllAsList(check, hierarchy);
        #endregion
        return hierarchy;
    }

    /// <summary>
    /// Same as FindAllAsList, but each match is paired with its depth. The starting node has the
    /// given depth (0 by default), and its direct children have depth + 1.
    /// </summary>
    public static List<(Sanderling.UITreeNode Node, int Depth)>? FindDeepAllAsList(this Sanderling.UITreeNode root, Func<Sanderling.UITreeNode, bool> check, List<(Sanderling.UITreeNode Node, int Depth)>? hierarchy = null, int depth = 0)
    {
        #region Node is null
        if (root == null)
            return null;
        #endregion
        #region Hierarchy is null
        hierarchy ??= [];
        #endregion
        #region Check root
        if (check.Invoke(root))
            hierarchy.Add((root, depth));
        #endregion
        #region Check children
        if (root.children != null)
            foreach (var child in root.children)
                child.FindDeepAllAsList(check, hierarchy, depth + 1);
        #endregion
        return hierarchy;
    }

    /// <summary>
    /// Follows parent links upward and then reverses, so the list starts at the topmost ancestor
    /// and ends with this node. A node without a parent gives a one-element list.
    /// </summary>
    public static List<Sanderling.UITreeNode> GetHierarchy(this Sanderling.UITreeNode root)
    {
        var hierarchy = new List<Sanderling.UITreeNode>() { root };
        while (root.parent != null)
        {
            hierarchy.Add(root.parent);
            root = root.parent;
        }

        hierarchy.Reverse();

        return hierarchy;
    }

    #region DictEntriesOfInterest Properties

    /// <summary>
    /// Null when the path is empty or does not resolve. Otherwise the token is converted to text by
    /// DictOfInterestsEx.GetValue.
    /// </summary>
    public static string? GetDictValue(this Sanderling.UITreeNode root, string propertyPath)
    {
        var token = root.GetDictValueToken(propertyPath);

        return token == null ? null : DictOfInterestsEx.GetValue(token);
    }

    /// <summary>
    /// A missing path and an unparsable value both give 0, so they cannot be told apart from a real
    /// zero.
    /// </summary>
    public static int GetDictValueInt(this Sanderling.UITreeNode root, string propertyPath)
    {
        var token = root.GetDictValueToken(propertyPath);

        return (token == null ? null : token.ParseInt()) ?? 0;
    }

    /// <summary>
    /// Segments are separated by backslashes. For "a\b", it reads entry "a" of the node's
    /// dictionary and then entry "b" of the dictionary found there. An empty or whitespace-only
    /// path, a missing key or a null value gives null.
    /// </summary>
    public static object? GetDictValueToken(this Sanderling.UITreeNode root, string propertyPath)
    {
        if (string.IsNullOrEmpty(propertyPath?.Trim()))
            return null;

        var propPath = propertyPath.Split(["\\"], StringSplitOptions.None);
        object? output = root?.dictEntriesOfInterest;

        foreach (var prop in propPath)
        {
            if (output == null)
                return null;
            if (output is System.Collections.Immutable.ImmutableDictionary<string, object?> dict)
            {
                if (dict.ContainsKey(prop))
                {
                    output = dict[prop];
                    if (output == null)
                    {
                        return null;
                    }
                }
                else
                    return null;
            }
        }
        return output;
    }

    /// <summary>
    /// Missing or unparsable values become ColorTransparent instead of null.
    /// </summary>
    public static EVE_Master.Data.Primitives.Color GetDictValueColor(this Sanderling.UITreeNode root, string propertyPath)
    {
        var colorOpt = root.GetDictValueToken(propertyPath).ParseColor();

        return colorOpt.HasValue ? colorOpt.Value : ColorTransparent;
    }

    public static string? GetObjectType(this Sanderling.UITreeNode root) => root.pythonObjectTypeName;

    public static ulong GetObjectAddress(this Sanderling.UITreeNode root) => root.pythonObjectAddress;

    /// <summary>
    /// Never null in practice: a missing "_name" becomes "", and that empty string is what the name
    /// matchers compare against.
    /// </summary>
    public static string? GetName(this Sanderling.UITreeNode root) => root.GetDictValue("_name") ?? "";

    /// <summary>
    /// "_setText" takes priority, then "_text", then "".
    /// </summary>
    public static string? GetText(this Sanderling.UITreeNode root) => root.GetDictValue("_setText") ?? root.GetDictValue("_text") ?? "";

    public static string? GetHint(this Sanderling.UITreeNode root) => root.GetDictValue("_hint") ?? "";

    public static int GetX(this Sanderling.UITreeNode root) => root.GetDictValueInt("_displayX");

    public static int GetY(this Sanderling.UITreeNode root) => root.GetDictValueInt("_displayY");

    /// <summary>
    /// Takes the larger of "_width" and "_displayWidth", and a missing entry counts as 0. Height
    /// below follows the same rule.
    /// </summary>
    public static int GetWidth(this Sanderling.UITreeNode root) => Math.Max(root.GetDictValueInt("_width"), root.GetDictValueInt("_displayWidth"));

    public static int GetHeight(this Sanderling.UITreeNode root) => Math.Max(root.GetDictValueInt("_height"), root.GetDictValueInt("_displayHeight"));

    /// <summary>
    /// Position of this node among its parent's children, found by == comparison. Returns -1 when
    /// there is no parent or the node is not found.
    /// </summary>
    public static int GetIndex(this Sanderling.UITreeNode root)
    {
        if (root.parent?.children != null)
        {
            var i = 0;
            foreach (var item in root.parent.children)
            {
                if (item == root)
                {
                    return i;
                }
                i++;
            }
        }
        return -1;
    }
    #endregion

    /// <summary>
    /// Empty segments are kept. A leading "/" therefore yields an empty first segment, which
    /// FindByPathHierarchy reads as "the root itself".
    /// </summary>
    public static string[] SplitRequest(this string uiRequest) => uiRequest.Split([RequestDelimiter], StringSplitOptions.None);

    private const char RequestDelimiter = '/';

    #region FindBy
    /// <summary>
    /// These three return a root-first chain from this node to the first pre-order match, or null.
    /// </summary>
    public static List<Sanderling.UITreeNode>? FindByTypeHierarchy(this Sanderling.UITreeNode root, string type) => root.FindInHierarchy(x => type == x?.GetObjectType());

    public static List<Sanderling.UITreeNode>? FindByNameHierarchy(this Sanderling.UITreeNode root, string name) => root.FindInHierarchy(x => name == x?.GetName());

    /// <summary>
    /// Unlike IsMatchText, both modes here are case-sensitive. fullEqual requires exact equality,
    /// and otherwise a substring is enough.
    /// </summary>
    public static List<Sanderling.UITreeNode>? FindByTextHierarchy(this Sanderling.UITreeNode root, string text, bool fullEqual = true) => root.FindInHierarchy(x =>
    {
        if (fullEqual)
            return text == x?.GetText();
        else if (x == null || x.GetText() == null)
            return false;
        else
            return x.GetText()!.Contains(text);
    });

    /// <summary>
    /// Example "/Layer/--&gt;Btn/[2]": the empty first segment puts the root in the chain. "Layer"
    /// adds the first child matching that request. "--&gt;Btn" adds the whole route down to the
    /// first descendant matching "Btn". "[2]" adds that node's third child. Any failed step returns
    /// null for the whole path.
    /// </summary>
    public static List<Sanderling.UITreeNode>? FindByPathHierarchy(this Sanderling.UITreeNode? root, string path)
    {
        if (root == null)
            return null;

        path ??= "";

        var listPathRoot = path.SplitRequest();

        List<Sanderling.UITreeNode> hierarchyChain = new(listPathRoot.Count());
        Sanderling.UITreeNode currentNode = root;

        //  root
        if (listPathRoot.Count() > 0)
        {
            // If the first segment is non-empty and does not match the root, the root stays out of
            // the chain. That segment is then resolved below as a child request, so the chain
            // starts under the root.
            if (string.IsNullOrEmpty(listPathRoot[0]) || root.IsMatch(listPathRoot[0]))
            {
                hierarchyChain.Add(currentNode);
                listPathRoot = [.. listPathRoot.Skip(1)];
            }
        }

        // Each root gets its own prefix table, created lazily.
        if (!cache.ContainsKey(root))
        {
            cache[root] = [];
        }
        var subCache = cache[root];

        var buffUIRequest = "";
        foreach (var request in listPathRoot)
        {
            // The key grows by one segment each step, so a cached entry always stands for the
            // exact same sequence of steps from this root.
            buffUIRequest += $"{RequestDelimiter}{request}";

            // "<-" removes the last chained node and continues from the one before it. It is
            // cached under the same prefix key as any other step. With fewer than two chained
            // nodes there is none to continue from, and the result is null.
            if (request == "<-") //  return to parent
            {
                if (hierarchyChain.Count < 2)
                    return null;
                hierarchyChain.RemoveAt(hierarchyChain.Count - 1);
                currentNode = hierarchyChain.Last();
            }
            else if (subCache.ContainsKey(buffUIRequest))
            {
                // On a cache hit the stored nodes are reused without checking the tree again.
                hierarchyChain.AddRange(subCache[buffUIRequest]);
                currentNode = hierarchyChain.Last();
            }
            else if (request.StartsWith("-->"))
            {
                // A deep search from the current node. FindInHierarchy returns a root-first chain,
                // so its first element is the current node, which is already in the chain.
                var subRequest = request.Substring(3);
                var subChain = currentNode.FindInHierarchy(x => x?.IsMatch(subRequest) ?? false);

                // A single-element result means the current node itself matched. The search tests
                // the current node before its children, so that ends the step without a
                // descendant, and it fails.
                if (subChain == null || subChain.Count <= 1)
                    return null;

                subChain.RemoveAt(0);

                if (subChain.Any(x => x == null))
                    return null;

                hierarchyChain.AddRange(subChain);
                subCache[buffUIRequest] = subChain;
                currentNode = hierarchyChain.Last();
            }
            else
            {
                // GetChild takes either "[n]" for an index or a request that the first matching
                // direct child must satisfy.
                currentNode = currentNode.GetChild(request)!;
                if (currentNode == null)
                    return null;

                hierarchyChain.Add(currentNode);
                subCache[buffUIRequest] = [currentNode];
            }
        }
        // An empty path splits into one empty segment, so the result is just [root].
        return hierarchyChain;
    }
    #endregion

    /// <summary>
    /// Depth-first, pre-order, first match wins. The comparison is exact and case-sensitive, and it
    /// uses GetName, so a missing name matches "".
    /// </summary>
    public static Sanderling.UITreeNode? FindByName(this Sanderling.UITreeNode root, string name)
    {
        if (root.GetName() == name)
            return root;
        if (root.children != null)
            foreach (var item in root.children)
            {
                var r = FindByName(item, name);
                if (r != null)
                    return r;
            }
        return null;
    }

    #region Matching Attributes
    public static bool IsMatchName(this Sanderling.UITreeNode root, string name) => root.GetName() == name;

    public static bool IsMatchType(this Sanderling.UITreeNode root, string type) => root.GetObjectType() == type;

    /// <summary>
    /// Case-insensitive, through lowercasing both sides. The "Sub" variants below test containment
    /// instead. IsMatchSubHint and IsMatchSubText lowercase both sides, while IsMatchSubName stays
    /// case-sensitive.
    /// </summary>
    public static bool IsMatchText(this Sanderling.UITreeNode root, string text) => root.GetText()?.ToLower() == text.ToLower();

    public static bool IsMatchHint(this Sanderling.UITreeNode root, string hint) => root.GetHint()?.ToLower() == hint.ToLower();

    public static bool IsMatchSubName(this Sanderling.UITreeNode root, string name) => root.GetName()?.Contains(name) ?? name == null;

    public static bool IsMatchSubHint(this Sanderling.UITreeNode root, string hint) => (root.GetHint()?.ToLower() ?? "").Contains(hint.ToLower());

    public static bool IsMatchSubText(this Sanderling.UITreeNode root, string text) => (root.GetText() ?? "").ToLower().Contains(text.ToLower());

    public static bool IsMatchProperty(this Sanderling.UITreeNode root, string propertyRequest)
    {
        var eqIndex = propertyRequest.IndexOf("=");
        // The "=" must not be the first character, and a value must follow it, so "_name=a" is
        // tested. Splitting happens at the first "=" only.
        if (eqIndex > 0 && eqIndex < propertyRequest.Length - 1)
        {
            var path = propertyRequest.Substring(0, eqIndex);
            var value = propertyRequest.Substring(eqIndex + 1);

            // A value wrapped in "@" means case-insensitive containment, so "_name=@ok@" matches
            // any name containing "ok". Any other value needs exact, case-sensitive equality with
            // the text read at the path.
            if (value.Length > 1 && value.StartsWith("@") && value.EndsWith("@"))
            {
                value = value.Substring(1, value.Length - 2);
                return root.GetDictValue(path)?.ToLower()?.Contains(value.ToLower()) ?? false;
            }
            return root.GetDictValue(path) == value;
        }
        return false;
    }
    #endregion

    #region Is Match Request
    /// <summary>
    /// Forms are tried in order and the first that fits wins. A wrapped form of only two
    /// characters, such as "##", fails the length check and falls through to exact name matching.
    /// The ":" form splits on "|" and succeeds if any alternative matches, with each alternative
    /// parsed through IsMatch again.
    /// </summary>
    public static bool IsMatch(this Sanderling.UITreeNode? root, string request)
    {
        if (root == null)
            return false;

        // "->X" tests this node through its children: it is true when any direct child matches X.
        if (request.StartsWith("->"))
        {
            var subRequest = request.Substring(2);

            return root?.children?.Any(x => x?.IsMatch(subRequest) ?? false) ?? false;
        }
        else if (request.StartsWith("?") && request.EndsWith("?") && request.Length > 2) //  ?PropertyPath=Value, ?PropertyPath=@Value@?
            return root.IsMatchProperty(request.Substring(1, request.Length - 2));
        else if (request.StartsWith("$") && request.EndsWith("$") && request.Length > 2) //  $PythonObjectType$
            return root.IsMatchType(request.Substring(1, request.Length - 2));
        else if (request.StartsWith("\"") && request.EndsWith("\"") && request.Length > 2) //  "Text"
            return root.IsMatchText(request.Substring(1, request.Length - 2));
        else if (request.StartsWith("@") && request.EndsWith("@") && request.Length > 2) //  @Text@
            return root.IsMatchSubText(request.Substring(1, request.Length - 2));
        else if (request.StartsWith("^") && request.EndsWith("^") && request.Length > 2) //  ^Hint^
            return root.IsMatchSubHint(request.Substring(1, request.Length - 2));
        else if (request.StartsWith("#") && request.EndsWith("#") && request.Length > 2) //  #Name#
            return root.IsMatchSubName(request.Substring(1, request.Length - 2));
        else if (request.StartsWith(":") && request.EndsWith(":") && request.Length > 2) //  :Or1 in request|Or2 in request|etc:
            return request.Substring(1, request.Length - 2).Split('|').Any(x => root.IsMatch(x));
        else
            return root.IsMatchName(request);
    }
    #endregion

    #region Get Child from Request
    /// <summary>
    /// Returns null when the children array is empty. "[n]" with an integer selects by index. A
    /// bracketed non-integer falls through and is matched as an ordinary request, in practice as a
    /// name.
    /// </summary>
    public static Sanderling.UITreeNode? GetChild(this Sanderling.UITreeNode? root, string request)
    {
        if (root?.children?.Length == 0)
            return null;

        if (request.StartsWith("[") && request.EndsWith("]") && request.Length > 2)
        {
            if (int.TryParse(request.Substring(1, request.Length - 2), out var index))
                return root.GetChildByIndex(index);
        }
        return root?.children?.FirstOrDefault(x => x?.IsMatch(request) ?? false);
    }

    public static Sanderling.UITreeNode? GetChildByName(this Sanderling.UITreeNode? root, string name) => root?.children?.FirstOrDefault(x => x?.IsMatchName(name) ?? false);

    public static Sanderling.UITreeNode? GetChildByType(this Sanderling.UITreeNode? root, string type) => root?.children?.FirstOrDefault(x => x?.IsMatchType(type) ?? false);

    public static Sanderling.UITreeNode? GetChildByText(this Sanderling.UITreeNode? root, string text) => root?.children?.FirstOrDefault(x => x?.IsMatchText(text) ?? false);

    public static Sanderling.UITreeNode? GetChildBySubText(this Sanderling.UITreeNode? root, string text) => root?.children?.FirstOrDefault(x => x?.IsMatchSubText(text) ?? false);

    /// <summary>
    /// Bounds-checked: a negative or too-large index, or missing children, gives null.
    /// </summary>
    public static Sanderling.UITreeNode? GetChildByIndex(this Sanderling.UITreeNode? root, int index)
    {
        if (root?.children != null && index >= 0 && root.children.Length > index)
        {
            return root.children[index];
        }
        return null;
    }

    /// <summary>
    /// The last node of the resolved chain, or null when any step fails.
    /// </summary>
    public static Sanderling.UITreeNode? GetChildByPath(this Sanderling.UITreeNode? root, string path) => root.FindByPathHierarchy(path)?.Last();
    #endregion

    #region Deprecate Bounds
    /// <summary>
    /// Only the node's own "_displayX"/"_displayY" offsets and size, with no parent offsets added.
    /// </summary>
    public static Rectangle? GetRectangleLocal(this Sanderling.UITreeNode? root) => root == null ? null : new Rectangle(root.GetX(), root.GetY(), root.GetWidth(), root.GetHeight());

    /// <summary>
    /// Offsets the child's local rectangle by this node's X and Y only, one level, and gives null
    /// if either node is null.
    /// </summary>
    public static Rectangle? GetRectangleLocal(this Sanderling.UITreeNode? root, Sanderling.UITreeNode child)
    {
        var r = root.GetRectangleLocal();
        var c = child.GetRectangleLocal();
        if (r == null || c == null)
            return null;

        var rectRaw = (Rectangle)c!;
        rectRaw.X += r?.X ?? 0;
        rectRaw.Y += r?.Y ?? 0;

        return rectRaw;
    }

    /// <summary>
    /// Adds up the X and Y of the node and every ancestor through parent links. The size comes from
    /// the node alone. For a node at (5,3) under a parent at (10,20) under a root at (0,0), the
    /// result starts at (15,23).
    /// </summary>
    public static Rectangle? GetRectangle(this Sanderling.UITreeNode root)
    {
        var rectRaw = new Rectangle(0, 0, root.GetWidth(), root.GetHeight());
        var currNode = root;
        while (currNode != null)
        {
            rectRaw.X += currNode.GetX();
            rectRaw.Y += currNode.GetY();
            currNode = currNode.parent;
        }

        return rectRaw;
    }

    /// <summary>
    /// Recursive console dump of a JSON object. Nested objects are indented two more spaces, and
    /// each array element is printed under its "[i]" label.
    /// </summary>
    static void PrintJsonObject(JObject obj, string indent)
    {
        foreach (var prop in obj.Properties())
        {
            Console.WriteLine($"{indent}{prop.Name}: ");

            if (prop.Value.Type == JTokenType.Object)
            {
                PrintJsonObject((JObject)prop.Value, indent + "  ");
            }
            else if (prop.Value.Type == JTokenType.Array)
            {
                int i = 0;
                foreach (var item in prop.Value.Children())
                {
                    Console.WriteLine($"{indent}  [{i}]: ");
                    if (item.Type == JTokenType.Object)
                        PrintJsonObject((JObject)item, indent + "    ");
                    else
                        Console.WriteLine($"{indent}    {item}");
                    i++;
                }
            }
            else
            {
                Console.WriteLine($"{indent}  {prop.Value}");
            }
        }
    }

    /// <summary>
    /// Adds up the local X and Y of every node in the chain and takes the size from the last one.
    /// [R(0,0), A(10,20), B(5,3,40x12)] gives (15,23,40,12). Null nodes are dropped, and an empty
    /// chain gives null.
    /// </summary>
    public static Rectangle? GetRectangle(this List<Sanderling.UITreeNode>? treeNodes)
    {
        if (treeNodes == null)
            return null;

        var boundList = treeNodes.Select(x => x.GetRectangleLocal()).Where(x => x.HasValue).ToList();

        if (boundList.Count == 0)
            return null;

        var rectRaw = (Rectangle)boundList.Last()!;
        rectRaw.X = boundList.Sum(x => x.Value.X);
        rectRaw.Y = boundList.Sum(x => x.Value.Y);
        return rectRaw;
    }
    #endregion

    /// <summary>
    /// Each segment is the node's name, unless the name is empty or a sibling shares it. In that
    /// case it becomes "[index]". For example, the second of two siblings named "item" becomes
    /// "[1]", which FindByPathHierarchy reads back as an index. A node without a parent keeps its
    /// name, so an unnamed root gives an empty first segment, which is read back as the root.
    /// </summary>
    public static string? GetPath(this List<Sanderling.UITreeNode>? treeNodes) => string.Join("/", (treeNodes?.Select(x => x == null ? null : x.parent != null && (x.parent.children?.Sum(c => c.GetName() == x.GetName() ? 1 : 0) > 1 || string.IsNullOrEmpty(x.GetName())) ? $"[{Array.IndexOf(x.parent.children, x)}]" : x.GetName())));

    /// <summary>
    /// Copies the list before appending, so the caller's list is left unchanged.
    /// </summary>
    public static List<Sanderling.UITreeNode>? AddNode(this List<Sanderling.UITreeNode>? treeNodes, Sanderling.UITreeNode node) => treeNodes?.ToList().Append(node).ToList();

    /// <summary>
    /// Returns a new chain extended by the last node's child at that index, or null when the index
    /// is out of range or the child is null.
    /// </summary>
    public static List<Sanderling.UITreeNode>? AddChildByIndex(this List<Sanderling.UITreeNode>? treeNodes, int index) => treeNodes?.Last()?.children is var ch && ch != null && index >= 0 && ch.Length > index && ch[index] is var chN && chN != null ? treeNodes?.Append(chN).ToList() : null;

    public static List<Sanderling.UITreeNode>? AddChildByName(this List<Sanderling.UITreeNode>? treeNodes, string name) => treeNodes?.Last().GetChildByName(name) is var ch && ch != null ? treeNodes?.Append(ch).ToList() : null;

    /// <summary>
    /// Skip(1) drops the chain's first element. That element is the current last node when the path
    /// starts with "/" or with a segment matching it. Returns null if the path fails or adds
    /// nothing.
    /// </summary>
    public static List<Sanderling.UITreeNode>? AddChildrenByPath(this List<Sanderling.UITreeNode>? treeNodes, string path) => treeNodes?.Last().FindByPathHierarchy(path)?.Skip(1) is { } ch && ch.Any(x => x == null) == false && ch.Count() > 0 ? treeNodes?.Concat(ch).ToList() : null;

    /// <summary>
    /// The name search returns a root-first chain starting at the last node, so Skip(1) drops the
    /// node already present.
    /// </summary>
    public static List<Sanderling.UITreeNode>? AddChildrenByFindName(this List<Sanderling.UITreeNode>? treeNodes, string name) => treeNodes?.Last().FindByNameHierarchy(name)?.Skip(1) is { } ch && ch.Any(x => x == null) == false && ch.Count() > 0 ? treeNodes?.Concat(ch).ToList() : null;

    /// <summary>
    /// Shows the type and name of the chain's last node and the absolute rectangle from the chain's
    /// summed offsets, wrapped in &lt;b&gt; tags. An empty chain gives "NOT FOUND".
    /// </summary>
    public static string PrettyString(this List<Sanderling.UITreeNode> ui) => ui?.GetRectangle() is { } r ? $"Type=<b>{ui.Last().GetObjectType()}</b>\n" +
        $"Name=<b>{ui.Last().GetName()}</b>\n" +
        $"X=<b>{r.X}</b>\n" +
        $"Y=<b>{r.Y}</b>\n" +
        $"Width=<b>{r.Width}</b>\n" +
        $"Height=<b>{r.Height}</b>" : "<b>NOT FOUND</b>";

}
