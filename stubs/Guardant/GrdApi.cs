// Stand-in for the Guardant USB licence key and its native API (a device, not rebuilt here).
// It always reports that no key is present, so every call but the clean-up fails.
namespace Guardant
{
    public static unsafe class GrdApi
    {
        public const int GrdE_OK = 0;
        public const int GrdE_DongleNotFound = 7;

        public static void* GrdCreateHandle() { return null; }
        public static int GrdCheck(void* hGrd) { return GrdE_DongleNotFound; }
        public static int GrdRead(void* hGrd, int cell, uint password, uint* value) { return GrdE_DongleNotFound; }
        public static int GrdWrite(void* hGrd, int cell, uint password, uint value) { return GrdE_DongleNotFound; }
        public static int GrdLogout(void* hGrd, int mode) { return GrdE_DongleNotFound; }
        public static int GrdCloseHandle(void* hGrd) { return GrdE_OK; }
        public static int GrdCleanup() { return GrdE_OK; }
    }
}
