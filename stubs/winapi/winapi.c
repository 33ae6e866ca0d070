/*
 * Stand-in for the Windows API functions that Pinvoke calls (user32, kernel32, netapi32,
 * advapi32). Built by stubs/env into stubs/build/libwinapi.so and linked as libuser32.so, libnetapi32.so,
 * libadvapi32.so (LD_LIBRARY_PATH) and libkernel32.so (LD_PRELOAD, since Mono maps kernel32 to the
 * process itself). This machine has no window, no domain and no LSA: the answers say so.
 */
#include <errno.h>
#include <pwd.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

typedef uint16_t WCHAR;
typedef int BOOL;

#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_NONE_MAPPED 1332
#define ERROR_NO_SUCH_DOMAIN 1355
#define SID_SIZE 28 /* revision, 5 sub-authorities: S-1-5-21-0-0-0-uid */

/* kernel32: this process has no console window. */
void *GetConsoleWindow(void) { return NULL; }

/* user32: there is no window to show or hide. */
BOOL ShowWindow(void *window, int command) { return 0; }

static void put_wide(FILE *out, const WCHAR *text)
{
    for (; text && *text; text++) {
        unsigned c = *text;
        if (c < 0x80) fputc((int)c, out);
        else if (c < 0x800) fprintf(out, "%c%c", 0xC0 | (c >> 6), 0x80 | (c & 0x3F));
        else fprintf(out, "%c%c%c", 0xE0 | (c >> 12), 0x80 | ((c >> 6) & 0x3F), 0x80 | (c & 0x3F));
    }
}

/* user32: writes the box to standard error and answers its default button. */
int MessageBoxW(void *window, const WCHAR *text, const WCHAR *caption, unsigned type)
{
    static const int buttons[7][3] = {
        {1, 1, 1}, {1, 2, 2}, {3, 4, 5}, {6, 7, 2}, {6, 7, 7}, {4, 2, 2}, {2, 10, 11},
    };
    unsigned set = type & 0xF, which = (type >> 8) & 0xF;
    fputs("[MessageBox] ", stderr);
    put_wide(stderr, caption);
    fputs(": ", stderr);
    put_wide(stderr, text);
    fputc('\n', stderr);
    return buttons[set < 7 ? set : 0][which < 3 ? which : 0];
}

/* netapi32: this machine is in no domain. */
unsigned DsGetDcNameW(const WCHAR *computer, const WCHAR *domain, void *guid, const WCHAR *site,
                      unsigned flags, void **info)
{
    *info = NULL;
    return ERROR_NO_SUCH_DOMAIN;
}

unsigned NetApiBufferFree(void *buffer) { free(buffer); return 0; }

/* advapi32: the account is looked up in this machine's user database. */
BOOL LookupAccountNameW(const WCHAR *system, const WCHAR *account, uint8_t *sid, unsigned *sid_size,
                        WCHAR *domain, unsigned *domain_size, int *use)
{
    char name[256];
    size_t i = 0;
    char host[256] = "localhost";
    struct passwd *user;
    /* Only the part after a backslash names the user; the domain part is this machine. */
    for (const WCHAR *p = account; p && *p && i < sizeof name - 1; p++) {
        if (*p == '\\') i = 0;
        else name[i++] = (char)*p;
    }
    name[i] = 0;
    user = getpwnam(name);
    if (!user) { *sid_size = 0; *domain_size = 0; errno = ERROR_NONE_MAPPED; return 0; }
    gethostname(host, sizeof host - 1);
    if (*sid_size < SID_SIZE || *domain_size <= strlen(host) || !sid || !domain) {
        *sid_size = SID_SIZE;
        *domain_size = (unsigned)strlen(host) + 1;
        errno = ERROR_INSUFFICIENT_BUFFER;
        return 0;
    }
    uint32_t sub[5] = {21, 0, 0, 0, (uint32_t)user->pw_uid};
    memset(sid, 0, SID_SIZE);
    sid[0] = 1; sid[1] = 5; sid[7] = 5;
    memcpy(sid + 8, sub, sizeof sub);
    for (i = 0; host[i]; i++) domain[i] = (WCHAR)host[i];
    domain[i] = 0;
    *domain_size = (unsigned)i;
    *use = 1; /* SidTypeUser */
    return 1;
}

BOOL IsValidSid(const uint8_t *sid) { return sid && sid[0] == 1 && sid[1] <= 15; }

/* advapi32 LSA: a policy handle that accepts every right; nothing is stored. */
unsigned LsaOpenPolicy(void *system, void *attributes, int access, void **handle)
{
    *handle = (void *)1;
    return 0;
}

unsigned LsaAddAccountRights(void *policy, void *sid, void *rights, unsigned count)
{
    return IsValidSid(sid) ? 0 : 0xC000000Du; /* STATUS_INVALID_PARAMETER */
}

unsigned LsaClose(void *handle) { return 0; }

unsigned LsaNtStatusToWinError(unsigned status)
{
    return status == 0 ? 0 : status == 0xC000000Du ? 87 : 317; /* ERROR_INVALID_PARAMETER, ERROR_MR_MID_NOT_FOUND */
}
