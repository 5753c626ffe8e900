/*
 * Lets the user pick an inspection type and a periodicity, and keeps both choices in the shared
 * session so they survive this page. The constructor loads both lists, then restores the session's
 * type, or the first type if none is stored. Setting ExamTypeId writes the type to the session and
 * switches the periodicity to that type's default. Setting PeriodicityItem writes its ID to the
 * session. Because of this chain, the constructor must read the stored periodicity before it
 * restores the type, and apply it afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Selvenor.Smartscan.Models;
using Xamarin.Forms;

namespace Selvenor.Smartscan.ViewModels
{
    internal class ExamTypeViewModel : BaseViewModel
    {
        /// <summary>
        /// Shared session singleton; this view model writes InspectionTypeId and PeriodicityId into
        /// it, so its state outlives the page.
        /// </summary>
        private readonly SessionViewModel sessionViewModel;

        public ExamTypeViewModel()
        {
            sessionViewModel = SessionViewModel.Instance;

            var dataManager = DependencyService.Get<IDataManager>();

            ExamTypesList = dataManager.GetExamTypes();
            PeriodicitiesList = dataManager.GetPeriodicities();


            // Read before ExamTypeId is set, whose change handler puts the type's default
            // periodicity into the session.
            var periodicityId = sessionViewModel.PeriodicityId;

            // A stored ID of 0 means no type was chosen, so the first type is used; a stored ID
            // missing from the list gives null and ExamTypeId 0.
            var type = sessionViewModel.InspectionTypeId == 0
                ? ExamTypesList.FirstOrDefault()
                : ExamTypesList.FirstOrDefault(t => t.ID == sessionViewModel.InspectionTypeId);
            ExamTypeId = type == null ? 0 : type.ID;

            // Nothing chosen yet keeps the type's default periodicity, or else the first one.
            PeriodicityItem = periodicityId == 0
                ? PeriodicityItem ?? PeriodicitiesList.FirstOrDefault()
                : PeriodicitiesList.FirstOrDefault(p => p.ID == periodicityId);
        }

        public const string ExamTypeIdPropertyName = "ExamTypeId";
        private int examTypeId;
        public int ExamTypeId
        {
            get { return examTypeId; }
            // Changing the type resets the periodicity to that type's default; the constructor
            // then puts back the interval the session held before.
            set { SetProperty(ref examTypeId, value, ExamTypeIdPropertyName, OnExamTypeIdChanged); }
        }

        /// <summary>
        /// An unknown type falls back to the first periodicity; a type whose PeriodicityID is not
        /// in the list leaves PeriodicityItem null.
        /// </summary>
        private void OnExamTypeIdChanged()
        {
            sessionViewModel.InspectionTypeId = examTypeId;
            var examType = ExamTypesList.FirstOrDefault(t => t.ID == examTypeId);
            PeriodicityItem = examType == null
                ? PeriodicitiesList.FirstOrDefault()
                : PeriodicitiesList.FirstOrDefault(p => p.ID == examType.PeriodicityID);
        }

        public const string ExamTypesListPropertyName = "ExamTypesList";
        private IList<InspectionType> examTypesList;
        public IList<InspectionType> ExamTypesList
        {
            get { return examTypesList; }
            set { SetProperty(ref examTypesList, value, ExamTypesListPropertyName); }
        }

        public const string PeriodicitiesListPropertyName = "PeriodicitiesList";
        private IList<Periodicity> periodicitiesList;
        public IList<Periodicity> PeriodicitiesList
        {
            get { return periodicitiesList; }
            set { SetProperty(ref periodicitiesList, value, PeriodicitiesListPropertyName); }
        }

        public const string PeriodicityItemPropertyName = "PeriodicityItem";
        private Periodicity periodicityItem;
        public Periodicity PeriodicityItem
        {
            get { return periodicityItem; }
            set { SetProperty(ref periodicityItem, value, PeriodicityItemPropertyName, OnPeriodicityItemChanged); }
        }

        /// <summary>
        /// A null item is stored as 0, the same value the constructor reads as nothing chosen.
        /// </summary>
        public void OnPeriodicityItemChanged()
        {
            sessionViewModel.PeriodicityId = periodicityItem == null ? 0 : periodicityItem.ID;
        }

        private Command nextCommand;
        public Command NextCommand
        {
            get { return nextCommand ?? (nextCommand = new Command(async () => await ExecuteNextCommand())); }
        }

        /// <summary>
        /// A navigation failure is logged and shown to the user instead of escaping the command's
        /// async lambda.
        /// </summary>
        private async Task ExecuteNextCommand()
        {
            try
            {
                await NavigationService.NavigateToAsync<ItemsViewModel>();
            }
            catch (Exception exception)
            {
                Log.Error(exception: exception);
                ShowErrorMessage();
            }
        }
    }
}
