using System.Collections.Immutable;

namespace Sanderling
{
    /// <summary>
    /// One node of the snapshot's UI tree; the fields are named as the snapshot JSON's keys.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class UITreeNode
    {
        public ulong pythonObjectAddress;
        public string? pythonObjectTypeName;
        public ImmutableDictionary<string, object>? dictEntriesOfInterest;
        public UITreeNode[]? children;

        /// <summary>
        /// Not in the JSON; set after loading.
        /// </summary>
        public UITreeNode? parent;
    }
}
