using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Selvenor.Smartscan.Ui.Views
{
	/// <summary>
	/// Code-behind of the XAML layout for choosing an exam type and its periodicity.
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ExamTypePage : ContentPage
	{
		/// <summary>
		/// Assign the VM, register event handlers.
		/// </summary>
		/// <param name="viewModel">The VM associated with this page.</param>
		public ExamTypePage(object viewModel)
		{
			// Must run before the handler and binding context are set, since it creates
			// periodicitiesList.
			InitializeComponent();

			// Register event handlers:
			Appearing += this.OnExamTypePageAppearing;

			// Make sure our view-model is propegated to any layout-displayed content.
			BindingContext = viewModel;
		}

		private void OnExamTypePageAppearing(object sender, EventArgs e)
		{
			// Refresh/resync the binding:
			var selected = periodicitiesList.SelectedItem;

			// Clearing first makes the reassignment a real change; setting the same item again
			// would raise no change, so the highlighted row and the two-way PeriodicityItem
			// binding would not resync when the page reappears.
			periodicitiesList.SelectedItem = null;
			periodicitiesList.SelectedItem = selected;
		}
	}
}
