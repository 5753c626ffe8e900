/*
 * Adds a Toast shorthand to IUserDialogs that shows the given text for one second.
 */
using Acr.UserDialogs;

namespace Selvenor.Smartscan.Extensions
{
    using System;

    public static class UserDialogsExtensions
    {
        public static void Toast(this IUserDialogs userDialogs, string description)
            => userDialogs.Toast(new ToastConfig(description)
            {
                Duration = TimeSpan.FromSeconds(1)
            });
    }
}
