/* Stand-in for the native developer logger NativeLog.dll, whose SetNativeDevLog StatisticsGraphics'
   Main calls with the log file name (ResourcesDepository "DeveloperNativeLog"). It keeps its own copy
   of the name (the caller frees the buffer straight after) and writes an opening line to that file.
   StatisticsGraphics' build compiles it with gcc into bin/libNativeLog.so, which Mono loads for
   "NativeLog.dll". */
#include <stdio.h>
#include <string.h>
#include <time.h>

static char devLogPath[4096];

void SetNativeDevLog(const char* settings)
{
    FILE* log;
    time_t now = time(NULL);
    char stamp[32];

    strncpy(devLogPath, settings, sizeof(devLogPath) - 1);
    log = fopen(devLogPath, "a");
    if (log == NULL)
        return;
    strftime(stamp, sizeof(stamp), "%Y-%m-%d %H:%M:%S", localtime(&now));
    fprintf(log, "%s native developer log opened\n", stamp);
    fclose(log);
}
