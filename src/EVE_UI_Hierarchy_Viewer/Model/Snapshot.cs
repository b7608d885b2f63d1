/*
 * Groups one loaded snapshot's name, parsed UI tree root and screenshot file path.
 */
using Sanderling;

namespace EVE_UI_Hierarchy_Viewer.Model
{
    public class Snapshot
    {
        public string Name { get; set; }
        public UITreeNode? Root { get; set; }
        public string Screenshot { get; set; }
    }
}
