// Stand-in for OxyPlot.Wpf (not served): the XAML namespace the program's views use for it.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://oxyplot.org/wpf", "OxyPlot.Wpf")]
[assembly: XmlnsPrefix("http://oxyplot.org/wpf", "oxy")]
