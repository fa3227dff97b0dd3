/*
 * Code-behind for a set of WPF user controls, most of which only call InitializeComponent to build
 * their XAML-defined content. The settings view also fills a combo box with the CSV separator
 * choices and keeps the shared AppSettingsModel.Instance.CommaSeparator in step with the user's
 * pick. Its Loaded handler adds the items before setting SelectedIndex, because an index only
 * refers to an entry once that entry exists.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using VelvaNix.Extension;

namespace VelvaNix.View
{
	public partial class DataExchangeGeneralView : UserControl
	{
		public DataExchangeGeneralView()
		{
			// InitializeComponent creates the elements declared in the matching XAML; without it
			// the control would render empty.
			InitializeComponent();
		}
	}
	public partial class DataExchangeToDeviceView : UserControl
	{
		public DataExchangeToDeviceView()
		{
			InitializeComponent();
		}
	}
	public partial class SavedTableView : UserControl
	{
		public SavedTableView()
		{
			InitializeComponent();
		}
	}
	public partial class ModbusExtrasView : UserControl
	{
		public ModbusExtrasView()
		{
			InitializeComponent();
		}
	}
	public partial class ModbusExtraView : UserControl
	{
		public ModbusExtraView()
		{
			InitializeComponent();
		}
	}
	public partial class ExtrasLiveView : UserControl
	{
		public ExtrasLiveView()
		{
			InitializeComponent();
		}
	}
	public partial class AppSettingsView : UserControl
	{
		public AppSettingsView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Items are added in enum declaration order, shown via ToFriendlyString, and the stored
		/// separator is then selected by its integer value, so item position N must correspond to
		/// the enum member with value N.
		/// </summary>
		private void CsvCommaSeparator_Loaded(object sender, RoutedEventArgs e)
		{
			foreach (var item in from en in Enum.GetValues(typeof(VelvaNix.Model.AppSettingsModel.CSVSeparator)).Cast<Enum>()
				select new
				{
					ID = en
				})
			{
				string value = ((VelvaNix.Model.AppSettingsModel.CSVSeparator)item.ID).ToFriendlyString();
				csvCommaSeparator.Items.Add(value);
			}
			((ComboBox)sender).SelectedIndex = (int)VelvaNix.Model.AppSettingsModel.Instance.CommaSeparator;
		}

		/// <summary>
		/// Maps the index straight back to the enum; setting SelectedIndex in the Loaded handler
		/// also raises this, writing the same stored value back.
		/// </summary>
		private void CsvCommaSeparator_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			int selectedIndex = ((ComboBox)sender).SelectedIndex;
			VelvaNix.Model.AppSettingsModel.Instance.CommaSeparator = (VelvaNix.Model.AppSettingsModel.CSVSeparator)selectedIndex;
		}
	}
	public partial class ConfirmMeasurementView : UserControl
	{
		public ConfirmMeasurementView()
		{
			InitializeComponent();
		}
	}
	public partial class CSVExportView : UserControl
	{
		public CSVExportView()
		{
			InitializeComponent();
		}
	}
	public partial class CSVImportFileView : UserControl
	{
		public CSVImportFileView()
		{
			InitializeComponent();
		}
	}
	public partial class CSVImportSelectionView : UserControl
	{
		public CSVImportSelectionView()
		{
			InitializeComponent();
		}
	}
	public partial class CSVImportView : UserControl
	{
		public CSVImportView()
		{
			InitializeComponent();
		}
	}
	public partial class CustomerAddressView : UserControl
	{
		public CustomerAddressView()
		{
			InitializeComponent();
		}
	}
	public partial class CustomerPresenterView : UserControl
	{
		public CustomerPresenterView()
		{
			InitializeComponent();
		}
	}
	public partial class CustomerView : UserControl
	{
		public CustomerView()
		{
			InitializeComponent();
		}
	}
	public partial class DataExchangeFromDeviceView : UserControl
	{
		public DataExchangeFromDeviceView()
		{
			InitializeComponent();
		}
	}
}
