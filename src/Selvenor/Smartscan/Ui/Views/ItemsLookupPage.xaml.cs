/*
 * Code-behind for an item lookup page that clears list selections, toggles the filter grid and
 * starts a list refresh from a label tap.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Selvenor.Smartscan.Model;

namespace Selvenor.Smartscan.Ui.Views
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class ItemsLookupPage : ContentPage
  {
    public ItemsLookupPage()
    {
      InitializeComponent();
    }

    public void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
    {
      // Clearing the selection below fires this handler again with null, which returns here.
      if (e.SelectedItem == null) return;

      ((ListView)sender).SelectedItem = null;
    }

    void OnToggleFiltersClicked(object sender, EventArgs e)
    {
      lookupFiltersGrid.IsVisible = !lookupFiltersGrid.IsVisible;
    }

    void OnRefreshLookupLabelTapped(object sender, EventArgs e)
    {
      // Skips a refresh already running.
      if (lookupItemsList.IsRefreshing) return;
      lookupItemsList.BeginRefresh();
    }
  }
}
