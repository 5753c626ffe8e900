using System;

namespace Selvenor.Smartscan.ViewModels
{
    /// <summary>
    /// ViewModel for ItemShowPage.
    /// </summary>
    internal class ItemShowViewModel : BaseViewModel
    {
        /// <summary>
        /// Provides the ItemShowPage with information about the item it is supposed to see an overview of.
        /// </summary>
        public ItemShowDto Item { get; set; }

        /// <summary>
        /// The SessionViewModel that the page is referencing.
        /// </summary>
        private readonly SessionViewModel sessionViewModel;
        
        /// <summary>
        /// Creates a new instance of the ItemShowViewModel and loads the details of the given item.
        /// </summary>
        public ItemShowViewModel (Guid id)
        {
            sessionViewModel = SessionViewModel.Instance;
            // DependencyService resolves IDataManager from whatever implementation the platform
            // registered.
            var dataManager = Xamarin.Forms.DependencyService.Get<IDataManager>();
            // The item is fetched synchronously inside the constructor, so the page gets a filled
            // Item as soon as this object exists; the details always match the id passed in.
            Item = dataManager.GetItemDetails(id);
        }
    }
}
