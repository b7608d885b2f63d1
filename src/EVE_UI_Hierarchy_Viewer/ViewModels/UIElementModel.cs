/*
 * Flattens one UI tree node into read-only display fields, fixed at construction, alongside the
 * index the caller assigns it.
 */
using EVE_Master.Core.Reader;
using Sanderling;
using System.Drawing;

namespace EVE_UI_Hierarchy_Viewer.ViewModels
{
    public class UIElementModel
    {
        public int Index { get; private set; }
        public string Name { get; private set; }
        public string Type { get; private set; }
        public string Text { get; private set; }
        public string Hint { get; private set; }
        public Rectangle Rectangle { get; private set; }

        public UIElementModel(UITreeNode? uiTreeNode, int index)
        {
            this.Index = index;
            // A null node, or a null result from any getter, falls back to an empty string or an
            // empty rectangle, so none of these properties is null.
            this.Name = uiTreeNode?.GetName() ?? "";
            this.Type = uiTreeNode?.GetObjectType() ?? "";
            this.Text = uiTreeNode?.GetText() ?? "";
            this.Hint = uiTreeNode?.GetHint() ?? "";
            this.Rectangle = uiTreeNode?.GetRectangle() ?? new Rectangle();
        }
    }
}
