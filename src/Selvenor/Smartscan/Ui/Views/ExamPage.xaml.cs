/*
 * Builds a "Questions" table section at run time from a view model's ExamQuestions and
 * DefectQuestions lists, which it reads by reflection. When the handler runs, LayoutQuestions
 * swaps out any earlier section for a new one at index 2 of the table root. It adds a grid cell of
 * exam questions, and when defect questions exist it also adds a switch cell and a grid cell of
 * defect questions. Each grid row shows a question's text, an answer view and a notes view, and a
 * bold header row goes in wherever HeaderID changes. The switch is bound to AnyDefect and shows or
 * hides the defect cell through the table decorator.
 */
using System;
using System.Collections;
using System.Reflection;

using Xamarin.Forms;

using Acr.UserDialogs;

using Selvenor.Smartscan.Ui.Behaviors;

namespace Selvenor.Smartscan.Ui.Views
{
	public partial class ExamPage : ContentPage
	{
		readonly TableViewDecorator mainTableDecorator;
		/// <summary>
		/// These fields keep the latest section and cells, so a later layout can remove the old
		/// section and the toggle handler can reach the defect cell.
		/// </summary>
		TableSection questionsSection;
		ViewCell defectQuestionsCell;
		ViewCell examQuestionsCell;
		ViewCell anyDefectSwitchCell;
		Switch anyDefectSwitch;

		public ExamPage (object viewModel)
		{
			InitializeComponent ();

			// This is created after InitializeComponent, because mainTable exists only once the
			// XAML is loaded.
			mainTableDecorator = new TableViewDecorator (mainTable);

			// This is set last, since a context change can reach the handler, which uses
			// mainTableDecorator.
			BindingContext = viewModel;
		}

		/// <summary>
		/// With a null context, the handler returns at once and no questions are laid out.
		/// </summary>
		public ExamPage() : this(null)
		{
		}

		/// <summary>
		/// Raised by the hidden StackLayouts bound to ExamQuestions and DefectQuestions, so the
		/// questions are laid out whenever either property's value changes. It reads the page's
		/// BindingContext, not the sender's.
		/// </summary>
		void OnExamQuestionsBindingContextChanged(object sender, EventArgs e)
		{
			try
			{
				if (BindingContext == null)
				{
					return;
				}

				LayoutQuestions (BindingContext);
			}
			catch (Exception)
			{
				// Any failure during layout ends in this alert and does not propagate, such as a
				// property not found by reflection or a HeaderID that isn't an int.
				UserDialogs.Instance.Alert ("Sorry something has gone wrong!", "Error", null);
			}
		}

		void OnAnyDefectSwitchToggled(object sender, ToggledEventArgs e)
		{
			if (e.Value) {
				mainTableDecorator.ShowCell (questionsSection, defectQuestionsCell);
			} else {
				mainTableDecorator.HideCell (questionsSection, defectQuestionsCell);
			}
		}

		void LayoutQuestions(object viewModel)
		{
			if (viewModel == null) 
			{
				return;
			}
			IList examQuestions = (IList)viewModel.GetType ().GetRuntimeProperty ("ExamQuestions").GetValue (viewModel);
			IList defectQuestions = (IList)viewModel.GetType ().GetRuntimeProperty ("DefectQuestions").GetValue (viewModel);

			// If either list is null, nothing changes and any section already shown stays in
			// place.
			if (examQuestions == null || defectQuestions == null) 
			{
				return;
			}
			// The old section is replaced only when at least one question exists. If both lists
			// are empty, the earlier section stays and the blocks below add nothing to it.
			if (examQuestions.Count > 0 || defectQuestions.Count > 0) 
			{
				var root = mainTableDecorator.GetRoot();

				if (questionsSection != null && root.Contains (questionsSection)) 
				{
					root.Remove (questionsSection);
				}
				questionsSection = CreateQuestionsSection ();

				// Index 2 puts the section after the root's first two sections.
				root.Insert (2, questionsSection);
			}
			if (examQuestions.Count > 0) 
			{
				examQuestionsCell = CreateExamQuestionsCell (examQuestions);

				questionsSection.Add (examQuestionsCell);
			}
			if (defectQuestions.Count > 0) 
			{
				CreateAnyDefectSwitchCell ();
				questionsSection.Add (anyDefectSwitchCell);

				defectQuestionsCell = CreateDefectQuestionsCell (defectQuestions);

				questionsSection.Add (defectQuestionsCell);

				// This applies the switch's current value once, so the defect cell starts shown or
				// hidden to match it.
				OnAnyDefectSwitchToggled (anyDefectSwitch, new ToggledEventArgs (anyDefectSwitch.IsToggled));
			}
		}

		static void LayoutQuestions (Grid grid, IEnumerable questionDtos)
		{
			// Row starts at -1 and is incremented before each use, so the first row is 0. For
			// HeaderIDs 5, 5, 7 with names, the rows are header 0, questions 1 and 2, header 3,
			// question 4.
			int row = -1;
			var lastHeaderId = -1;

			foreach (object dto in questionDtos) 
			{
				int headerId = (int)dto.GetType ().GetRuntimeProperty ("HeaderID").GetValue(dto);

				if (headerId != lastHeaderId) 
				{
					lastHeaderId = headerId;

					string name = (string)dto.GetType ().GetRuntimeProperty ("HeaderName").GetValue(dto);

					// An empty name adds no header row, but lastHeaderId still changes, so later
					// questions with the same id get no header.
					if (!string.IsNullOrEmpty (name)) 
					{
						var header= new Label ()
						{
							Text = name,
							FontAttributes = FontAttributes.Bold
						};

						grid.RowDefinitions.Add(new RowDefinition () { Height = GridLength.Auto });
						row++;

						Grid.SetRow (header, row);
						Grid.SetColumn (header, 0);
						Grid.SetColumnSpan (header, 3);
						grid.Children.Add (header);
					}
				}

				grid.RowDefinitions.Add(new RowDefinition () { Height = GridLength.Auto });
				row++;

				var label = new Label ();

				label.SetBinding (Label.TextProperty, "Text");
				// An explicit context keeps the label bound to its own question rather than the
				// grid's inherited context.
				label.BindingContext = dto;

				Grid.SetRow (label, row);
				Grid.SetColumn (label, 0);

				grid.Children.Add (label);

				View answerView = QuestionViewFactory.Make (dto);
		
				Grid.SetRow (answerView, row);
				Grid.SetColumn (answerView, 1);

				grid.Children.Add (answerView);

				View notesView = QuestionViewFactory.AppendNotesView (dto);

				Grid.SetRow (notesView, row);
				Grid.SetColumn (notesView, 2);

				grid.Children.Add (notesView);
			}
		}

		static TableSection CreateQuestionsSection()
		{
			return new TableSection () 
			{
				Title = "Questions"
			};
		}

		static ViewCell CreateExamQuestionsCell(IEnumerable examQuestions)
		{
			var grid = new Grid () 
			{ 
				ColumnDefinitions = 
				{ 
					new ColumnDefinition () { Width = new GridLength (3, GridUnitType.Star) },
					new ColumnDefinition () { Width = new GridLength (2, GridUnitType.Star) },
					new ColumnDefinition () { Width = GridLength.Auto }
				}
			};

			grid.SetBinding (BindingContextProperty, "ExamQuestions");

			LayoutQuestions (grid, examQuestions);

			return new ViewCell () 
			{
				View = grid
			};
		}

		void CreateAnyDefectSwitchCell()
		{
			anyDefectSwitch = new Switch () 
			{
				HorizontalOptions = LayoutOptions.StartAndExpand,
				VerticalOptions = LayoutOptions.Center
			};

			anyDefectSwitch.SetBinding (Switch.IsToggledProperty, "AnyDefect");
			// Each call creates a new switch and subscribes to it, so only the newest switch
			// drives the defect cell.
			anyDefectSwitch.Toggled += OnAnyDefectSwitchToggled;

			var label = new Label () 
			{ 
				Text = "Any defect?"
			};

			var stack = new StackLayout() 
			{ 
				Orientation = StackOrientation.Horizontal,
				Spacing = 10,
				Children = { label, anyDefectSwitch } 
			};

			anyDefectSwitchCell = new ViewCell () 
			{
				View = stack
			};
		}

		static ViewCell CreateDefectQuestionsCell(IEnumerable defectQuestions)
		{
			var grid = new Grid () 
			{ 
				ColumnDefinitions = 
				{ 
					new ColumnDefinition () { Width = new GridLength (3, GridUnitType.Star) },
					new ColumnDefinition () { Width = new GridLength (2, GridUnitType.Star) },
					new ColumnDefinition () { Width = GridLength.Auto }
				}
			};
			grid.SetBinding (BindingContextProperty, "DefectQuestions");

			LayoutQuestions (grid, defectQuestions);

			return new ViewCell () 
			{
				View = grid
			};
		}
	}
}
