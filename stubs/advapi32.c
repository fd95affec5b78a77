/* Stand-in for the calls that Privileges makes to Windows' advapi32.dll and kernel32.dll, so that
   the program runs where Windows is not. The build compiles it to libadvapi32.so and libkernel32.so
   beside the exe. It knows the privileges that Form1 asks for and refuses any other. The last error
   is given back in errno, where Mono reads it. */
#include <errno.h>
#include <stdint.h>
#include <string.h>

#define ERROR_INVALID_HANDLE 6
#define ERROR_NOT_ALL_ASSIGNED 1300
#define ERROR_NO_SUCH_PRIVILEGE 1313

typedef struct { uint32_t LowPart; int32_t HighPart; } LUID;
typedef struct { uint32_t PrivilegeCount; LUID Luid; uint32_t Attributes; } TOKEN_PRIVILEGES;

static const char *known[] = { "SeTakeOwnershipPrivilege", "SeSecurityPrivilege", "SeRestorePrivilege", "SeBackupPrivilege" };
static const uint32_t knownCount = sizeof known / sizeof known[0];
static int processToken;

void *GetCurrentProcess(void)
{
    return (void *)-1;
}

int CloseHandle(void *handle)
{
    errno = 0;
    return 1;
}

int OpenProcessToken(void *process, uint32_t desiredAccess, void **tokenHandle)
{
    *tokenHandle = &processToken;
    errno = 0;
    return 1;
}

int LookupPrivilegeValueA(const char *systemName, const char *name, LUID *luid)
{
    for (uint32_t i = 0; i < knownCount; i++)
    {
        if (strcmp(name, known[i]) == 0)
        {
            luid->LowPart = i + 1;
            luid->HighPart = 0;
            errno = 0;
            return 1;
        }
    }
    errno = ERROR_NO_SUCH_PRIVILEGE;
    return 0;
}

int AdjustTokenPrivileges(void *tokenHandle, int disableAll, TOKEN_PRIVILEGES *newState, uint32_t bufferLength, void *previousState, uint32_t *returnLength)
{
    if (tokenHandle != &processToken)
    {
        errno = ERROR_INVALID_HANDLE;
        return 0;
    }
    if (newState->Luid.HighPart != 0 || newState->Luid.LowPart < 1 || newState->Luid.LowPart > knownCount)
        errno = ERROR_NOT_ALL_ASSIGNED;
    else
        errno = 0;
    return 1;
}
