/*
 * Turns a nested dictionary into a flat, path-sorted list of key/value rows, recursing into nested
 * dictionaries so each row carries its backslash-joined path from the top.
 */
using EVE_Master.Data.Node.Extension;
using System.Collections.Immutable;

namespace EVE_UI_Hierarchy_Viewer.ViewModels
{
    public class UIEntry
    {
        public string Key { get; private set; }
        public string ValueString { get; private set; }
        public object Value { get; private set; }
        public bool HasChildren { get; private set; }
        public string Path { get; private set; }
        public bool Interactable { get; private set; } = true;

        public UIEntry(string key, object entry, string path = "")
        {
            this.Key = key;
            // Joins with a backslash except at the top, e.g. path "a" and key "b" give "a\b",
            // while an empty path gives just "b".
            this.Path = path + (path.Length == 0 ? "" : "\\") + this.Key;
            this.ValueString = DictOfInterestsEx.GetValue(entry);
            this.Value = entry;

            this.HasChildren = false;
            this.Interactable = true;

            if (entry is ImmutableDictionary<string, object>)
            {
                this.HasChildren = true;
                // Nested dictionaries under the key "children" are still listed but marked not
                // interactable.
                this.Interactable = this.Key != "children";
            }
        }

        public static List<UIEntry> Create(ImmutableDictionary<string, object> dictEntriesOfInterest, string path = "")
        {
            var list = new List<UIEntry>();
            foreach (var entry in dictEntriesOfInterest)
            {
                var uiEntry = new UIEntry(entry.Key, entry.Value, path);
                list.Add(uiEntry);
                if (uiEntry.HasChildren && entry.Value is ImmutableDictionary<string, object> dict)
                {
                    list.AddRange(Create(dict, uiEntry.Path));
                }
            }

            // Sorting by full path puts a parent row before its children, because a prefix sorts
            // before any longer string.
            return list
                .OrderBy(x => x.Path)
                .ToList();
        }
    }
}
