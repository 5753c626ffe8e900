/*
 * Opens pages for view models by reflection. NavigateToAsync flattens its arguments, builds the
 * view model, finds and builds its page, places it, and only then awaits the view model's
 * InitializeAsync with the same arguments. CurrentNavigation reads Application.Current.MainPage on
 * each call, so it follows the root whenever it is replaced. The class is registered with
 * DependencyService.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Selvenor.Smartscan.ViewModels;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(Selvenor.Smartscan.NavigationService))]

namespace Selvenor.Smartscan
{
    /// <summary>
    /// Shows the page of a view model, found by name: XViewModel is shown by
    /// Selvenor.Smartscan.Ui.Views.XPage. The sign-in and main pages replace the root; the others
    /// are pushed on the navigation page in front (the main page's detail after sign-in).
    /// </summary>
    public class NavigationService : INavigationService
    {
        public Task InitializeAsync() => NavigateToAsync<LoginViewModel>();

        public async Task NavigateToAsync<TViewModel>(params object[] args) where TViewModel : BaseViewModel
        {
            args = ExpandAnonymous(args ?? new object[0]);
            var viewModel = CreateViewModel(typeof(TViewModel), args);
            var page = CreatePage(typeof(TViewModel), viewModel);

            // Replacing MainPage drops the whole previous stack; a MainViewModel page is set bare,
            // and CurrentNavigation then uses its Detail if it is a MasterDetailPage.
            if (viewModel is LoginViewModel)
                Application.Current.MainPage = new NavigationPage(page);
            else if (viewModel is MainViewModel)
                Application.Current.MainPage = page;
            else
                await CurrentNavigation.PushAsync(page);

            await viewModel.InitializeAsync(args);
        }

        public Task NavigateToAsync(Page page) => CurrentNavigation.PushAsync(page);

        public Task RemoveLastFromBackStackAsync()
        {
            var navigation = CurrentNavigation;
            // A modal page is closed before anything on the normal stack; at the root with no
            // modal, nothing is popped.
            if (navigation.ModalStack.Count > 0)
                return navigation.PopModalAsync();
            return navigation.NavigationStack.Count > 1 ? navigation.PopAsync() : Task.CompletedTask;
        }

        public Task RemoveBackStackAsync() => CurrentNavigation.PopToRootAsync();

        private static INavigation CurrentNavigation
        {
            get
            {
                var root = Application.Current.MainPage;
                return ((root as MasterDetailPage)?.Detail ?? root).Navigation;
            }
        }

        /// <summary>
        /// An anonymous object stands for its values, in the order they are written.
        /// </summary>
        private static object[] ExpandAnonymous(object[] args)
        {
            // Only a single non-null argument whose type carries CompilerGeneratedAttribute is
            // expanded; for example, new { id = 5, name = "x" } becomes its two property values.
            if (args.Length != 1 || args[0] == null || !args[0].GetType().IsDefined(typeof(CompilerGeneratedAttribute)))
                return args;
            return args[0].GetType().GetProperties().Select(p => p.GetValue(args[0])).ToArray();
        }

        /// <summary>
        /// Uses the constructor that takes the arguments, the ones left out having defaults;
        /// without one, the parameterless constructor.
        /// </summary>
        private static BaseViewModel CreateViewModel(Type type, object[] args)
        {
            var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            // Constructors with the most parameters are tried first; for example, args [5] and a
            // constructor (int id, string name = null) give the values [5, null].
            foreach (var ctor in type.GetConstructors(flags).OrderByDescending(c => c.GetParameters().Length))
            {
                var parameters = ctor.GetParameters();
                if (parameters.Length < args.Length || parameters.Skip(args.Length).Any(p => !p.HasDefaultValue))
                    continue;
                // A null argument fits any parameter; others must be instances of the parameter
                // type, or of T for a T? parameter, so an int does not fit a long.
                if (!args.Select((a, i) => a == null || (Nullable.GetUnderlyingType(parameters[i].ParameterType) ?? parameters[i].ParameterType).IsInstanceOfType(a)).All(ok => ok))
                    continue;
                var values = args.Concat(parameters.Skip(args.Length).Select(p => p.DefaultValue)).ToArray();
                return (BaseViewModel)ctor.Invoke(values);
            }
            // Reached when no constructor fits; it throws if the type has no parameterless
            // constructor, public or not.
            return (BaseViewModel)Activator.CreateInstance(type, true);
        }

        private static Page CreatePage(Type viewModelType, BaseViewModel viewModel)
        {
            // Every "ViewModel" in the type name is replaced, and only this assembly is searched.
            var pageName = "Selvenor.Smartscan.Ui.Views." + viewModelType.Name.Replace("ViewModel", "Page");
            var pageType = typeof(NavigationService).Assembly.GetType(pageName)
                ?? throw new InvalidOperationException("No page for " + viewModelType.Name);
            // A page that takes one object parameter gets the view model through its constructor;
            // otherwise the view model is set as BindingContext after construction.
            if (pageType.GetConstructor(new[] { typeof(object) }) != null)
                return (Page)Activator.CreateInstance(pageType, viewModel);
            var page = (Page)Activator.CreateInstance(pageType);
            page.BindingContext = viewModel;
            return page;
        }
    }
}
