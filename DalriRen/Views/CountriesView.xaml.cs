/*
 * Code-behind for the countries view; it only loads its XAML and adds no behaviour.
 */
using DalriRen.Common.Interfaces.IViews;

namespace DalriRen.Views
{
    /// <summary>
    /// Interaction logic for CountriesView.xaml
    /// </summary>
    public partial class CountriesView : BaseUserControl, ICountriesView
    {
        public CountriesView()
        {
            this.InitializeComponent();
        }

    }
}
