/// <summary>
/// Manual Pinvoke declaration.
/// Include only those declarations that you need.
/// See declarations in .../Microsoft.Windows.Foundation.UndockedRegFreeWinRT.targets
/// to obtain a way to generate these declarations for all supported bootstrapper DLLs.
/// </summary>
///
namespace Microsoft.Windows.Foundation.UndockedRegFreeWinRTCS
{
    using System;
    using System.Runtime.InteropServices;
    internal static partial class NativeMethods
    {
        /// <summary>
        /// Declared by hand to load the Windows App Runtime. ExactSpelling prevents an A/W suffix
        /// lookup, and the returned Int32 is a status code.
        /// </summary>
        [DllImport("Microsoft.WindowsAppRuntime.dll", ExactSpelling = true, CharSet = CharSet.Unicode)]
        internal static extern Int32 WindowsAppRuntime_EnsureIsLoaded();
    }
}
