/*
 * Stand-in for the Windows API entry points the back end calls through DllImport (wininet
 * InternetGetConnectedState; kernel32 GetPrivateProfileString, FindFirstFile, FindNextFile,
 * FindClose). Built by the build with gcc as libwinapi.so and mapped with Mono <dllmap> entries
 * in the using assembly's .config. It does the real thing on Linux: connected when a
 * non-loopback interface is up; INI files read; the named pipes \\.\pipe\* listed from Mono's
 * pipe sockets (CoreFxPipe_<name> in the temp folder).
 */
#include <ctype.h>
#include <dirent.h>
#include <fnmatch.h>
#include <ifaddrs.h>
#include <net/if.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

#define INTERNET_CONNECTION_LAN 0x02
#define PIPE_PREFIX "\\\\.\\pipe\\"
#define SOCKET_PREFIX "CoreFxPipe_"

/* wininet: connected when an interface other than loopback is up and running. */
int InternetGetConnectedState(int *flags, int reserved)
{
    struct ifaddrs *list, *i;
    int connected = 0;
    if (flags) *flags = 0;
    if (getifaddrs(&list) != 0) return 0;
    for (i = list; i; i = i->ifa_next)
        if ((i->ifa_flags & IFF_UP) && (i->ifa_flags & IFF_RUNNING) && !(i->ifa_flags & IFF_LOOPBACK))
            connected = 1;
    freeifaddrs(list);
    if (connected && flags) *flags = INTERNET_CONNECTION_LAN;
    return connected;
}

static char *trim(char *s)
{
    char *e;
    while (isspace((unsigned char)*s)) s++;
    e = s + strlen(s);
    while (e > s && isspace((unsigned char)e[-1])) *--e = 0;
    return s;
}

/* Finds key in section; returns 1 and copies the value, 0 when absent. Names ignore case. */
static int ini_find(const char *section, const char *key, const char *path, char *value, size_t size)
{
    char line[4096], *s, *eq;
    int in_section = 0, found = 0;
    FILE *f = fopen(path, "r");
    if (!f) return 0;
    while (!found && fgets(line, sizeof line, f)) {
        s = trim(line);
        if (*s == '[') {
            char *end = strchr(s, ']');
            if (end) *end = 0;
            in_section = strcasecmp(trim(s + 1), section) == 0;
        } else if (in_section && *s != ';' && (eq = strchr(s, '='))) {
            *eq = 0;
            if (strcasecmp(trim(s), key) == 0) {
                snprintf(value, size, "%s", trim(eq + 1));
                found = 1;
            }
        }
    }
    fclose(f);
    return found;
}

/* kernel32: the value of key in section, or def; truncated to size - 1 characters. */
int GetPrivateProfileString(const char *section, const char *key, const char *def,
                            char *ret, int size, const char *path)
{
    char value[4096];
    if (!ret || size <= 0) return 0;
    if (!section || !key || !path || !ini_find(section, key, path, value, sizeof value))
        snprintf(value, sizeof value, "%s", def ? def : "");
    snprintf(ret, (size_t)size, "%s", value);
    return (int)strlen(ret);
}

/* kernel32 WIN32_FIND_DATA with single-byte characters, as Mono marshals CharSet.Auto here. */
typedef struct {
    uint32_t dwFileAttributes;
    uint32_t ftCreationTime[2], ftLastAccessTime[2], ftLastWriteTime[2];
    uint32_t nFileSizeHigh, nFileSizeLow, dwReserved0, dwReserved1;
    char cFileName[260];
    char cAlternateFileName[14];
} WIN32_FIND_DATA;

typedef struct {
    DIR *dir;
    char pattern[260];
} FIND;

static int find_next(FIND *find, WIN32_FIND_DATA *data)
{
    struct dirent *e;
    memset(data, 0, sizeof *data);
    while ((e = readdir(find->dir))) {
        const char *name = e->d_name + strlen(SOCKET_PREFIX);
        if (strncmp(e->d_name, SOCKET_PREFIX, strlen(SOCKET_PREFIX)) == 0 && fnmatch(find->pattern, name, 0) == 0) {
            snprintf(data->cFileName, sizeof data->cFileName, "%s", name);
            return 1;
        }
    }
    return 0;
}

/* kernel32: lists the named pipes matching \\.\pipe\<pattern>; other paths find nothing. */
void *FindFirstFile(const char *name, WIN32_FIND_DATA *data)
{
    const char *tmp = getenv("TMPDIR");
    FIND *find;
    memset(data, 0, sizeof *data);
    if (!name || strncmp(name, PIPE_PREFIX, strlen(PIPE_PREFIX)) != 0) return (void *)-1;
    find = calloc(1, sizeof *find);
    snprintf(find->pattern, sizeof find->pattern, "%s", name + strlen(PIPE_PREFIX));
    find->dir = opendir(tmp && *tmp ? tmp : "/tmp");
    if (!find->dir || !find_next(find, data)) {
        if (find->dir) closedir(find->dir);
        free(find);
        return (void *)-1;
    }
    return find;
}

int FindNextFile(void *handle, WIN32_FIND_DATA *data)
{
    if (!handle || handle == (void *)-1) { memset(data, 0, sizeof *data); return 0; }
    return find_next((FIND *)handle, data);
}

int FindClose(void *handle)
{
    if (!handle || handle == (void *)-1) return 0;
    closedir(((FIND *)handle)->dir);
    free(handle);
    return 1;
}
