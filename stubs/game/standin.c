/* Stand-in for the game's executables (Crysis.exe, the dedicated servers, the joystick tester,
   the actionmapper and dxdiag): appends how it was started (its path, its arguments and its
   working folder) to "<its path>.log", then stays running for a few seconds (STANDIN_SECONDS, 4 by default). */
#include <stdio.h>
#include <string.h>
#include <stdlib.h>
#include <unistd.h>

int main(int argc, char **argv)
{
    char self[4096], cwd[4096], log[4200];
    ssize_t n = readlink("/proc/self/exe", self, sizeof self - 1);
    self[n < 0 ? 0 : n] = '\0';
    snprintf(log, sizeof log, "%s.log", self);
    FILE *f = fopen(log, "a");
    if (f) {
        fprintf(f, "path=%s\ncwd=%s\nargs=", self, getcwd(cwd, sizeof cwd) ? cwd : "?");
        for (int i = 1; i < argc; i++)
            fprintf(f, i > 1 ? " %s" : "%s", argv[i]);
        fprintf(f, "\n");
        fclose(f);
    }
    const char *seconds = getenv("STANDIN_SECONDS");
    sleep(seconds ? atoi(seconds) : 4);
    return 0;
}
