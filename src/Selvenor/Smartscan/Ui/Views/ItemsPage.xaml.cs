/*
 * Tabbed page that posts a MessagingCenter message when it appears, and another whenever the
 * lookup tab becomes selected.
 */
using System;

using Xamarin.Forms;

namespace Selvenor.Smartscan.Ui.Views
{
	public partial class ItemsPage : TabbedPage
	{
		public ItemsPage(object viewModel)
		{
			InitializeComponent();
			this.CurrentPageChanged += OnCurrentPageChanged;
			this.BindingContext = viewModel;
		}

		protected override void OnAppearing()
		{
			MessagingCenter.Send<ItemsPage>(this, Messages.ItemsPageAppearing);
		}

		private void OnCurrentPageChanged(object sender, EventArgs e)
		{
			// This is an exact type match, so a subclass of ItemsLookupPage would send nothing.
			if (this.CurrentPage.GetType() == typeof(ItemsLookupPage))
			{
				MessagingCenter.Send<ItemsPage>(this, Messages.ItemsLookupPageSelected);
			}
		}
	}
}
