/*
 * Exposes a native registration check, given a count of shops, to managed callers through
 * P/Invoke.
 */
namespace StatisticsGraphicsInfrastructure
{
    using System.Runtime.InteropServices;

    public static class LicenseChecker
    {
        private const string CryptedLibrary = @"CryptedLibrary.dll";

        /// <summary>
        /// The native library is located and loaded on the first call, not at startup.
        /// </summary>
        [DllImport(CryptedLibrary)]
        public static extern void CheckRegistration(int count_of_shops);
    }
}
