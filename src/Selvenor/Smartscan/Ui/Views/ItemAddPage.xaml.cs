/*
 * Builds the "Specific features" section of this page's table from two lists, ExtFields and
 * GroupExtFields, which it reads from the view model by reflection. Each non-empty list becomes a
 * cell holding a two-column grid, with one row per item: a label bound to the item's Text, then a
 * view that QuestionViewFactory makes for it. The constructor lays out both lists. Binding-context
 * changes can rebuild either the whole section or only the group cell, and the section object and
 * its cells live in fields between passes.
 */
using Acr.UserDialogs;
using System;
using System.Collections;
using System.Reflection;
using Xamarin.Forms;

namespace Selvenor.Smartscan.Ui.Views
{
	public partial class ItemAddPage : ContentPage
	{
		TableSection fieldsSection;
		ViewCell extFieldsCell;
		ViewCell groupExtFieldsCell;

		public ItemAddPage(object viewModel)
		{
			InitializeComponent();

			// Passes the view model directly because BindingContext is only assigned on the next
			// line.
			LayoutExtFields(viewModel);
			BindingContext = viewModel;
		}

		void OnExtFieldsBindingContextChanged(object sender, EventArgs e)
		{
			try
			{
				if (BindingContext == null)
				{
					return;
				}

				LayoutExtFields(BindingContext);
			}
			catch (Exception)
			{
				UserDialogs.Instance.Alert("Sorry something has gone wrong!", "Error");
			}
		}

		void OnGroupExtFieldsBindingContextChanged(object sender, EventArgs e)
		{
			try
			{
				LayoutGroupExtFields();
			}
			catch (Exception)
			{
				UserDialogs.Instance.Alert("Sorry something has gone wrong!", "Error");
			}
		}


		/// <summary>
		/// Does nothing if either list is null, so the old section then stays in place.
		/// </summary>
		void LayoutExtFields(object viewModel)
		{
			if (viewModel == null)
			{
				return;
			}

			IList extFields = (IList)viewModel.GetType().GetRuntimeProperty("ExtFields").GetValue(viewModel);
			IList groupExtFields = (IList)viewModel.GetType().GetRuntimeProperty("GroupExtFields").GetValue(viewModel);
			if (extFields == null || groupExtFields == null)
			{
				return;
			}

			// The section is removed before it is rebuilt, so a later layout pass does not
			// leave a second "Specific features" section, nor an old one when both lists are empty.
			if (fieldsSection != null && mainTable.Root.Contains(fieldsSection))
			{
				mainTable.Root.Remove(fieldsSection);
			}
			if (extFields.Count > 0 || groupExtFields.Count > 0)
			{
				fieldsSection = CreateFieldsSection();
				// Index 2 puts the section third, so the root must already hold at least two
				// sections.
				mainTable.Root.Insert(2, fieldsSection);
			}
			// If this branch runs, fieldsSection was just created above, since a non-zero count
			// also passed the earlier check.
			if (extFields.Count > 0)
			{
				extFieldsCell = CreateExtFieldsCell(extFields);
				fieldsSection.Add(extFieldsCell);
			}
			if (groupExtFields.Count > 0)
			{
				groupExtFieldsCell = CreateGroupExtFieldsCell(groupExtFields);
				fieldsSection.Add(groupExtFieldsCell);
			}
		}

		void LayoutGroupExtFields()
		{
			if (BindingContext == null)
			{
				return;
			}

			var groupExtFields = (IList)BindingContext.GetType().GetRuntimeProperty("GroupExtFields").GetValue(BindingContext);
			if (groupExtFields == null)
			{
				return;
			}

			// Only the group cell is replaced. If the group list is now empty, the ext cell stays,
			// and if there is no ext cell, an empty titled section stays.
			if (fieldsSection != null && fieldsSection.Contains(groupExtFieldsCell))
			{
				fieldsSection.Remove(groupExtFieldsCell);
			}

			if (groupExtFields.Count > 0)
			{
				groupExtFieldsCell = CreateGroupExtFieldsCell(groupExtFields);
				// Recreates the section if an earlier pass never added it or removed it.
				if (fieldsSection == null || !mainTable.Root.Contains(fieldsSection))
				{
					fieldsSection = CreateFieldsSection();
					mainTable.Root.Insert(2, fieldsSection);
				}
				fieldsSection.Add(groupExtFieldsCell);
			}
		}

		static void LayoutExtFields(Grid grid, System.Collections.IEnumerable extFields)
		{
			// Starts at -1 so the first increment gives row 0; three items fill rows 0, 1 and 2.
			var rowNo = -1;
			foreach (var item in extFields)
			{
				grid.RowDefinitions.Add(new RowDefinition
				{
					Height = GridLength.Auto,
				});
				rowNo += 1;

				var label = new Label();
				label.SetBinding(Label.TextProperty, "Text");
				// The explicit context ties the label to this one item rather than to the grid's
				// bound list.
				label.BindingContext = item;
				Grid.SetRow(label, rowNo);
				Grid.SetColumn(label, 0);
				grid.Children.Add(label);


				View view = QuestionViewFactory.Make(item);
				Grid.SetRow(view, rowNo);
				Grid.SetColumn(view, 1);
				grid.Children.Add(view);
			}
		}

		static TableSection CreateFieldsSection()
		{
			return new TableSection
			{
				Title = "Specific features",
			};
		}

		static ViewCell CreateExtFieldsCell(System.Collections.IEnumerable extFields)
		{
			var grid = new Grid();
			// With star widths of 3 and 2, labels take 60% of the width and answer views take 40%.
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
			// The grid's context follows the page's ExtFields list, while its children keep their
			// own per-item contexts.
			grid.SetBinding(BindableObject.BindingContextProperty, "ExtFields");
			LayoutExtFields(grid, extFields);

			return new ViewCell
			{
				View = grid,
			};
		}

		static ViewCell CreateGroupExtFieldsCell(System.Collections.IEnumerable groupExtFields)
		{
			var grid = new Grid();
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
			grid.SetBinding(BindableObject.BindingContextProperty, "GroupExtFields");
			LayoutExtFields(grid, groupExtFields);

			return new ViewCell
			{
				View = grid,
			};
		}
	}
}
