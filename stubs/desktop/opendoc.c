/*
 * Stand-in for the desktop's association of documents (LD_PRELOAD), with desktop/xdg-open.
 * Mono 6.8 runs Process.Start of a document itself and refuses a file without its run bit
 * ("Access denied") instead of handing it to xdg-open. Here a .doc file passes Mono's run
 * check, and running it runs xdg-open, found on PATH, with the file, as a desktop would open it.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <fcntl.h>
#include <string.h>
#include <unistd.h>

static int is_document(const char *path)
{
    size_t n = path == NULL ? 0 : strlen(path);
    return n > 4 && strcasecmp(path + n - 4, ".doc") == 0 && access(path, R_OK) == 0;
}

int faccessat(int dirfd, const char *path, int mode, int flags)
{
    static int (*real_faccessat)(int, const char *, int, int);
    if (real_faccessat == NULL)
        real_faccessat = (int (*)(int, const char *, int, int))dlsym(RTLD_NEXT, "faccessat");
    if (mode == X_OK && is_document(path))
        return 0;
    return real_faccessat(dirfd, path, mode, flags);
}

int access(const char *path, int mode)
{
    return faccessat(AT_FDCWD, path, mode, 0);
}

int execve(const char *path, char *const argv[], char *const envp[])
{
    static int (*real_execve)(const char *, char *const[], char *const[]);
    if (real_execve == NULL)
        real_execve = (int (*)(const char *, char *const[], char *const[]))dlsym(RTLD_NEXT, "execve");
    if (is_document(path)) {
        char *const open_argv[] = { "xdg-open", (char *)path, NULL };
        return execvpe("xdg-open", open_argv, envp);
    }
    return real_execve(path, argv, envp);
}
