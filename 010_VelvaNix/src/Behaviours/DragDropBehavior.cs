namespace VelvaNix.Behaviours
{
    /// <summary>
    /// The marks a list's drag and drop writes into ValueSelectionViewModel.IsDragged: isDragged
    /// after items were reordered by dragging (the view model then reports the new order),
    /// NotDragged otherwise.
    /// </summary>
    public static class DragDropBehavior
    {
        public const string NotDragged = "NotDragged";
        public const string isDragged = "isDragged";
    }
}
