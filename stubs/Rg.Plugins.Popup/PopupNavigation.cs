// Stand-in for Rg.Plugins.Popup's PopupNavigation: a stack of popups over the app's main page.
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    public class PopupNavigation
    {
        public static PopupNavigation Instance { get; } = new PopupNavigation();

        private readonly List<PopupPage> pilha = new List<PopupPage>();

        // The screen shows the last one (the top).
        public IReadOnlyList<PopupPage> PopupStack => pilha.AsReadOnly();

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            // A popup sits outside the navigation stack, so its own Navigation.PushAsync is handed
            // on to the app's main page (its NavigationPage).
            page.NavigationProxy.Inner = Application.Current?.MainPage?.Navigation;
            pilha.Add(page);
            page.SendAppearing();
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            // Some callers pop again after their popup has closed; an empty stack is left as is.
            if (pilha.Count > 0)
            {
                var page = pilha[pilha.Count - 1];
                pilha.RemoveAt(pilha.Count - 1);
                page.SendDisappearing();
            }
            return Task.CompletedTask;
        }
    }
}
