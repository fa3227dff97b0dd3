using System.Windows.Controls;

namespace VelvaNix.View.Common
{
    /// <summary>
    /// The frame around a shown picture (SelectedImageView).
    /// </summary>
    public class ZoomBorder : Border
    {
    }
}
