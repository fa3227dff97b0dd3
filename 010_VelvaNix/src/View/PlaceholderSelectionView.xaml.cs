using System;
using System.Windows;
using System.Windows.Controls;
using DadexModels.XmlResources;


namespace VelvaNix.View
{
    /// <summary>
    ///     Interaction logic for PlaceholderSelectionView.xaml
    /// </summary>
    public partial class PlaceholderSelectionView
    {
        #region C'toren

        /// <summary>
        /// The Window base type comes from the XAML root element of this partial class.
        /// </summary>
        public PlaceholderSelectionView()
        {
            InitializeComponent();
        }


        #endregion

        /// <summary>
        /// Double-click, Insert and Insert (Enter): nothing here reaches Word, so the chosen
        /// placeholder goes to the clipboard (with a line break for Insert (Enter)), to be pasted
        /// into the template.
        /// </summary>
        private void Insert(object sender, RoutedEventArgs e)
        {
            if (placeholderList.SelectedItem is PlaceholderItem item)
                Clipboard.SetText(sender == menuInsertENTER ? item.Placeholder + Environment.NewLine : item.Placeholder);
        }
    }
}
