/*
 * Shows a message dialog for a WinUI window and returns the pending command the user picks.
 */
using Microsoft.UI.Xaml;
using Windows.UI.Popups;
using WinRT.Interop;

namespace EVE_UI_Hierarchy_Viewer.Utils
{
    internal static class Dialogs
    {
        public static Windows.Foundation.IAsyncOperation<IUICommand> Show(
            Window window,
            string title,
            string message)
        {
            var dialog = new MessageDialog(message, title);

            // Binds the dialog to the window's handle, which desktop apps need before showing it.
            InitializeWithWindow.Initialize(dialog, WindowNative.GetWindowHandle(window));

            return dialog.ShowAsync();
        }
    }
}
