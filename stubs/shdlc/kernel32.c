/* Stand-in for Windows' Kernel32.dll, as far as KernelHelper (Melmevan.SHDLC) declares it:
 * LoadLibrary, which sets errno for Marshal.GetLastWin32Error. Built as libKernel32.so; a dllmap
 * next to Melmevan.SHDLC.dll points the Kernel32.dll imports here. LoadLibrary dlopens the unpacked
 * driver globally, so a later DllImport of the driver's name finds it by its soname. The path
 * comes with Windows separators: the backslashes are turned into slashes one by one from the left
 * (the unpack code may have written "x64\ShdlcDriver.dll" as a file name or as a folder and file);
 * of the paths that exist, the one written last is loaded. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdio.h>
#include <string.h>
#include <sys/stat.h>

enum { ERROR_MOD_NOT_FOUND = 126, ERROR_BAD_EXE_FORMAT = 193 };

__attribute__((visibility("default"))) void *LoadLibrary(const char *path)
{
    char p[4096];
    if (!path || strlen(path) >= sizeof p) { errno = ERROR_MOD_NOT_FOUND; return NULL; }
    int n = 0;
    char best[4096] = "";
    struct timespec best_time = { 0, 0 };
    for (const char *c = path; *c; c++) n += *c == '\\';
    for (int k = n; k >= 0; k--) {
        int turned = 0;
        size_t j = 0;
        for (const char *c = path; *c; c++) {
            char ch = *c == '\\' && turned < k ? (turned++, '/') : *c;
            if (ch == '/' && j > 0 && p[j - 1] == '/') continue;     /* "dir\\x64" gives one separator */
            p[j++] = ch;
        }
        p[j] = 0;
        struct stat st;
        if (stat(p, &st) != 0 || !S_ISREG(st.st_mode)) continue;
        if (!best[0] || st.st_mtim.tv_sec > best_time.tv_sec
            || (st.st_mtim.tv_sec == best_time.tv_sec && st.st_mtim.tv_nsec > best_time.tv_nsec)) {
            strcpy(best, p);            /* several spellings exist: the one written last is current */
            best_time = st.st_mtim;
        }
    }
    if (!best[0]) { errno = ERROR_MOD_NOT_FOUND; return NULL; }
    void *h = dlopen(best, RTLD_NOW | RTLD_GLOBAL);
    if (!h) { fprintf(stderr, "LoadLibrary: %s\n", dlerror()); errno = ERROR_BAD_EXE_FORMAT; }
    return h;
}
