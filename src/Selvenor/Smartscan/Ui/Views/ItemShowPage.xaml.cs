/*
 * A Xamarin.Forms page that uses any view model as its binding context and, whenever a table
 * section's binding context becomes a list, fills the section with one row per item, showing its
 * Text and its Answer.
 */
using System;

using Xamarin.Forms;

namespace Selvenor.Smartscan.Ui.Views
{
	public partial class ItemShowPage : ContentPage
	{
		public ItemShowPage(object viewModel)
		{
			InitializeComponent();
			BindingContext = viewModel;
		}
		private void OnExtFieldAnswersSectionBindingContextChanged(object sender, System.EventArgs e)
		{
			var section = sender as TableSection;
			if (null == section || null == section.BindingContext)
			{
				return;
			}

			// A context that is not a non-generic IList, such as a single object, leaves the
			// section unchanged.
			var data = section.BindingContext as System.Collections.IList;
			if (null == data)
			{
				return;
			}

			section.Clear();
			foreach (var d in data)
			{
				Label labelNameCell = new Label();
				labelNameCell.SetBinding(Label.TextProperty, "Text");
				labelNameCell.BindingContext = d;

				// EndAndExpand pushes the answer to the far right of the row, across from the
				// name.
				Label labelAnswerCell = new Label { HorizontalOptions = LayoutOptions.EndAndExpand };
				labelAnswerCell.SetBinding(Label.TextProperty, "Answer");
				labelAnswerCell.BindingContext = d;

				StackLayout infoLayout = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					Children = { labelNameCell, labelAnswerCell }
				};

				ViewCell cell = new ViewCell { View = infoLayout };

				extFieldAnswersSection.Add(cell);
			}
		}
	}
}
