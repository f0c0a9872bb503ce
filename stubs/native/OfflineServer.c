/*
 * OfflineServer.c - built as libOfflineServer.so.
 *
 * A stand-in for OfflineServer.dll, the web server DLL of the offline engine (a host
 * program that is not available here). OfflineHost P/Invokes it (OfflineServer.cs);
 * Mono reaches this library through
 * <dllmap dll="OfflineServer.dll" target="libOfflineServer.so"/>.
 *
 * It serves nothing: it only keeps the state the manager asks about. InitServer(dir)
 * records the firmware folder (it must be an existing folder), StartWebServer marks
 * the server running (after InitServer only), StopWebServer marks it stopped,
 * IsWebServerRunning tells which, WebServerConnect answers 1 while it runs, else 0.
 * Booleans are returned as 4-byte ints (the default marshalling of C# bool).
 */
#include <pthread.h>
#include <stdio.h>
#include <string.h>
#include <sys/stat.h>

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static char server_dir[4096];
static int initialised, running;

int InitServer(const char *dir)
{
    char path[4096];
    struct stat st;
    int ok = 0;

    if (dir && *dir) {
        snprintf(path, sizeof path, "%s", dir);
        if (stat(path, &st) != 0)              /* a Windows-style path: try it with '/' */
            for (char *p = path; *p; p++)
                if (*p == '\\')
                    *p = '/';
        ok = stat(path, &st) == 0 && S_ISDIR(st.st_mode);
    }
    pthread_mutex_lock(&lock);
    if (ok) {
        snprintf(server_dir, sizeof server_dir, "%s", path);
        initialised = 1;
    }
    pthread_mutex_unlock(&lock);
    return ok;
}

int StartWebServer(void)
{
    pthread_mutex_lock(&lock);
    if (initialised)
        running = 1;
    int ok = running;
    pthread_mutex_unlock(&lock);
    return ok;
}

int StopWebServer(void)
{
    pthread_mutex_lock(&lock);
    running = 0;
    pthread_mutex_unlock(&lock);
    return 1;
}

int IsWebServerRunning(void)
{
    pthread_mutex_lock(&lock);
    int r = running;
    pthread_mutex_unlock(&lock);
    return r;
}

int WebServerConnect(void)
{
    return IsWebServerRunning();
}
