namespace Microsoft.Windows.Foundation.UndockedRegFreeWinRTCS
{
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Loads the Windows App Runtime when the module loads, before Main starts the Application.
    /// The app project turns off the SDK's own initializer for this one.
    /// </summary>
    internal static class AutoInitialize
    {
        [ModuleInitializer]
        internal static void EnsureWindowsAppRuntimeIsLoaded()
        {
            NativeMethods.WindowsAppRuntime_EnsureIsLoaded();
        }
    }
}
