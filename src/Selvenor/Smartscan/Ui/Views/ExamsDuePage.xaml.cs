/*
 * Shows a tabbed page of due exams bound to the given view model, and sends a MessagingCenter
 * message whenever the overdue, today or soon tab becomes current.
 */
using System;
using Xamarin.Forms;

namespace Selvenor.Smartscan.Ui.Views
{
	public partial class ExamsDuePage : TabbedPage
	{
		public ExamsDuePage(object viewModel)
		{
			InitializeComponent ();
			this.CurrentPageChanged += OnCurrentPageChanged;
			BindingContext = viewModel;
		}

		protected override void OnAppearing ()
		{
			base.OnAppearing();
			// Each time the page appears it returns to the today tab, which sends the today
			// message if another tab was selected.
			CurrentPage = TodaydueTabPage;
		}
		
		void OnCurrentPageChanged (object sender, EventArgs e)
		{
			// No tab message is sent while there is no binding context, for example when a null
			// view model was passed in.
			if (BindingContext == null)
				return;

			if (CurrentPage == OverdueTabPage)
				MessagingCenter.Send<ExamsDuePage> (this, Messages.OverdueTabPageSelected);

			if (CurrentPage == TodaydueTabPage)
				MessagingCenter.Send<ExamsDuePage> (this, Messages.TodaydueTabPageSelected);

			if (CurrentPage == SoondueTabPage)
				MessagingCenter.Send<ExamsDuePage> (this, Messages.SoondueTabPageSelected);
		}
	}
}
