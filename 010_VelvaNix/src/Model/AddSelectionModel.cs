namespace VelvaNix.Model
{
    /// <summary>
    /// Special Selection Model for adding a new Item in lists.
    /// </summary>
    public class AddSelectionModel : SelectionModel
    {
        /// <summary>
        /// Marks the placeholder entry used to add a new item to a list.
        /// </summary>
        public override bool IsAddItem => true;

        public AddSelectionModel() : base()
        { }
    }
}
