/*
 * Plain data for one navigation entry: its display name and whether it is enabled.
 */
namespace VelvaNix.ViewModel
{
    public class NavigationItem
    {
        #region Properties

        public string Name { get; set; }

        public bool IsActive { get; set; }

        #endregion
    }
}
