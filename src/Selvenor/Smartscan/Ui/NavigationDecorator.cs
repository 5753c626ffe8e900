using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Selvenor.Smartscan.Ui
{
    /// <summary>
    /// Base decoration class for <see cref="INavigation"/> implementation.
    /// </summary>
    public abstract class NavigationDecorator : INavigation
    {
        /// <summary>
        /// Holds refrence to real navigation provided by Forms.
        /// </summary>
        private readonly INavigation nav;

        /// <summary>
        /// Initializes a new instance of the <see cref="NavigationDecorator"/> class.
        /// </summary>
        /// <param name="navigation">The real navigation provided by Forms</param>
        protected NavigationDecorator(INavigation navigation)
        {
            // Must not be null, because every member forwards to it without a check.
            this.nav = navigation;
        }

        /// <summary>
        /// This will remove a <see cref="Page"/>If Pages.Remove(Page) is used directly then RemoveRequested will not be called.
        /// </summary>
        /// <param name="page">The page that is to be removed</param>
        public void RemovePage(Page page)
        {
            // Not virtual, unlike the push and pop members, so subclasses cannot intercept page
            // removal.
            this.nav.RemovePage(page);
        }

        /// <summary>
        /// Insert a Page into the current navigation stack.
        /// </summary>
        /// <param name="page">The page to be inserted.</param>
        /// <param name="before">The page that will be followed by <paramref name="page"/></param>
        public virtual void InsertPageBefore(Page page, Page before)
        {
            // The page lands directly below before. before must already be in the navigation
            // stack.
            this.nav.InsertPageBefore(page, before);
        }

        /// <summary>
        /// Pushes the asynchronous.
        /// </summary>
        /// <param name="page">The page.</param>
        /// <returns>The task.</returns>
        public virtual Task PushAsync(Page page)
        {
            // The overloads without animated call the wrapped overload without animated, not the
            // ones below. Overriding only the animated form will not catch these calls.
            return this.nav.PushAsync(page);
        }

        /// <summary>
        /// Pops away the asynchronous.
        /// </summary>
        /// <returns>The task.</returns>
        public virtual Task<Page> PopAsync()
        {
            // The wrapped task is returned unchanged, so callers await the real transition.
            // Overrides should keep returning it.
            return this.nav.PopAsync();
        }

        /// <summary>
        /// Pops to root view asynchronous.
        /// </summary>
        /// <returns>The task.</returns>
        public virtual Task PopToRootAsync()
        {
            return this.nav.PopToRootAsync();
        }

        /// <summary>
        /// Pushes the modal asynchronous.
        /// </summary>
        /// <param name="page">The page.</param>
        /// <returns>The task.</returns>
        public virtual Task PushModalAsync(Page page)
        {
            return this.nav.PushModalAsync(page);
        }

        /// <summary>
        /// Pops the modal stack asynchronous.
        /// </summary>
        /// <returns>The task.</returns>
        public virtual Task<Page> PopModalAsync()
        {
            return this.nav.PopModalAsync();
        }

        /// <summary>
        /// Pushes the asynchronous.
        /// </summary>
        /// <param name="page">The page.</param>
        /// <param name="animated">if set to <c>true</c> [animated].</param>
        /// <returns>The task.</returns>
        public virtual Task PushAsync(Page page, bool animated)
        {
            return this.nav.PushAsync(page, animated);
        }

        /// <summary>
        /// Pops away the asynchronous.
        /// </summary>
        /// <param name="animated">if set to <c>true</c> [animated].</param>
        /// <returns>The task.</returns>
        public virtual Task<Page> PopAsync(bool animated)
        {
            return this.nav.PopAsync(animated);
        }

        /// <summary>
        /// Pops to root view asynchronous.
        /// </summary>
        /// <param name="animated">if set to <c>true</c> [animated].</param>
        /// <returns>The task.</returns>
        public virtual Task PopToRootAsync(bool animated)
        {
            return this.nav.PopToRootAsync(animated);
        }

        /// <summary>
        /// Pushes the modal asynchronous.
        /// </summary>
        /// <param name="page">The page.</param>
        /// <param name="animated">if set to <c>true</c> [animated].</param>
        /// <returns>The task.</returns>
        public virtual Task PushModalAsync(Page page, bool animated)
        {
            return this.nav.PushModalAsync(page, animated);
        }

        /// <summary>
        /// Pops the modal stack asynchronous.
        /// </summary>
        /// <param name="animated">if set to <c>true</c> [animated].</param>
        /// <returns>The task.</returns>
        public virtual Task<Page> PopModalAsync(bool animated)
        {
            return this.nav.PopModalAsync(animated);
        }

        /// <summary>
        /// Gets the <see cref="IReadOnlyList{Page}"/> representing the navigation stack.
        /// </summary>
        /// <value>The navigation stack.</value>
        public IReadOnlyList<Page> NavigationStack
        {
            // Read live from the wrapped navigation, so it also shows pages pushed on it directly,
            // bypassing this decorator.
            get { return this.nav.NavigationStack; }
        }

        /// <summary>
        /// Gets the <see cref="IReadOnlyList{Page}"/> representing the the modal stack.
        /// </summary>
        /// <value>The modal stack.</value>
        public IReadOnlyList<Page> ModalStack
        {
            // Not virtual, like NavigationStack and RemovePage.
            get { return this.nav.ModalStack; }
        }
    }
}
