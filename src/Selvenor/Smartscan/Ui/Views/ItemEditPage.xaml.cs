/*
 * Builds an item edit page whose table gets an extra "Specific features" section, made from two
 * lists, ExtFields and GroupExtFields, that are read by reflection from whatever view model is
 * passed in. The constructor lays out both lists once, while the loading flag is set. Later
 * binding-context changes rebuild only the group cell. The fields fieldsSection, extFieldsCell and
 * groupExtFieldsCell track what is currently in the table, so old rows can be removed before new
 * ones are added.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;

namespace Selvenor.Smartscan.Ui.Views
{
    public partial class ItemEditPage : ContentPage
    {
        TableSection fieldsSection;
        ViewCell extFieldsCell;
        ViewCell groupExtFieldsCell;
        /// <summary>
        /// True only while the constructor runs; being readonly, it can never change after
        /// construction.
        /// </summary>
        readonly bool loading;

        public ItemEditPage(object viewModel)
        {
            loading = true;

            InitializeComponent();

            // form is built when data is loaded
            LayoutExtFields(viewModel);
            BindingContext = viewModel;

            loading = false;
        }

        void OnGroupExtFieldsBindingContextChanged(object sender, EventArgs e)
        {
            try
            {
                // Skips rebuilding while the constructor is still setting up the page, so the
                // initial layout is not done twice.
                if (loading)
                    return;

                LayoutGroupExtFields();
            }
            catch (Exception)
            {
                UserDialogs.Instance.Alert("Sorry something has gone wrong!", "Error");
            }
        }

        void LayoutExtFields(object viewModel)
        {
            if (viewModel == null)
                return;

            // Both properties are read by name from the view model's runtime type and cast to
            // IList, so any view model used here must expose them.
            var extFields = (IList)viewModel.GetType().GetRuntimeProperty("ExtFields").GetValue(viewModel);
            var groupExtFields = (IList)viewModel.GetType().GetRuntimeProperty("GroupExtFields").GetValue(viewModel);

            if (extFields == null || groupExtFields == null)
                return;

            // The old section is removed first; a new one is only created when one list has
            // entries, so if both are empty no "Specific features" section is left.
            if (fieldsSection != null && mainTable.Root.Contains(fieldsSection))
                mainTable.Root.Remove(fieldsSection);

            if (extFields.Count > 0 || groupExtFields.Count > 0)
            {
                fieldsSection = CreateFieldsSection();
                // Index 2 places the section third in the table root, after the sections already
                // present.
                mainTable.Root.Insert(2, fieldsSection);
            }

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
                return;

            var groupExtFields = (IList)BindingContext.GetType().GetRuntimeProperty("GroupExtFields").GetValue(BindingContext);

            if (groupExtFields == null)
                return;

            // Only the group cell is swapped; the ExtFields cell in the same section is kept.
            if (fieldsSection != null && fieldsSection.Contains(groupExtFieldsCell))
                fieldsSection.Remove(groupExtFieldsCell);

            if (groupExtFields.Count > 0)
            {
                groupExtFieldsCell = CreateGroupExtFieldsCell(groupExtFields);

                // Recreates the section if it was never made or was removed, for example when both
                // lists were empty at construction.
                if (fieldsSection == null || !mainTable.Root.Contains(fieldsSection))
                {
                    fieldsSection = CreateFieldsSection();
                    mainTable.Root.Insert(2, fieldsSection);
                }
                fieldsSection.Add(groupExtFieldsCell);
            }
        }

        static void LayoutExtFields(Grid grid, IEnumerable extFields)
        {
            // Starts at -1 and is increased before use, so the first item goes in row 0, the
            // second in row 1, and so on.
            var rowIdx = -1;
            foreach (var item in extFields)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                rowIdx++;
                var label = new Label();
                // Each label gets its own item as BindingContext, so "Text" resolves on that item
                // and not on the grid's bound list.
                label.SetBinding(Label.TextProperty, "Text");
                label.BindingContext = item;
                Grid.SetRow(label, rowIdx);
                Grid.SetColumn(label, 0);
                grid.Children.Add(label);

                var question = QuestionViewFactory.Make(item);
                Grid.SetRow(question, rowIdx);
                Grid.SetColumn(question, 1);
                grid.Children.Add(question);
            }
        }

        static TableSection CreateFieldsSection()
        {
            var section = new TableSection();
            section.Title = "Specific features";
            return section;
        }

        static ViewCell CreateExtFieldsCell(IEnumerable extFields)
        {
            var grid = new Grid();
            // A 3:2 star split gives the label column 60% of the width and the question column
            // 40%.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            // The grid's context is bound to the list; the rows it contains still use the items
            // they were given directly.
            grid.SetBinding(BindingContextProperty, "ExtFields");
            LayoutExtFields(grid, extFields);
            return new ViewCell { View = grid };
        }

        static ViewCell CreateGroupExtFieldsCell(IEnumerable groupExtFields)
        {
            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            grid.SetBinding(BindingContextProperty, "GroupExtFields");
            LayoutExtFields(grid, groupExtFields);
            return new ViewCell { View = grid };
        }
    }
}
