/*
 * A user control whose entire content and behaviour are declared in XAML, with nothing added in
 * code.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Xceed.Wpf.Toolkit;
using System.Xml.Serialization;
using Tools;
using System.Linq.Expressions;

namespace VelvaNix.View.Modbus 
{
    /// <summary>
    /// Interaction logic for ModbusExtraView.xaml
    /// </summary>
    public partial class ModbusExtraView : UserControl
    {
        #region Constructor and destructor area

        public ModbusExtraView()
        {
            // This builds the XAML-defined visual tree, so no named element may be touched before
            // this call.
            InitializeComponent();
        }
        #endregion
    }
}
