/*
 * Stand-in for the Windows advapi32.dll token calls that dorvodex makes to start a child process
 * (Microsoft.Web.Deployment.ProcessInfoWrapper.NativeMethods), implemented over POSIX. Built by
 * src/dorvodex.csproj off Windows as libadvapi32.so next to the program, linked to
 * libkernel32.so (stubs/kernel32); the program's .config maps advapi32.dll to it.
 *
 * A process here has one user and its threads never impersonate, so:
 *   OpenThreadToken      fails with ERROR_NO_TOKEN: the thread runs as the process
 *   DuplicateTokenEx     gives a new token handle (closed by CloseHandle)
 *   CreateProcessAsUser  starts the child as CreateProcess does, as the same user
 */
#include <errno.h>
#include <stdint.h>

#define FALSE 0
#define TRUE 1
#define ERROR_NOT_ENOUGH_MEMORY 8
#define ERROR_NO_TOKEN 1008

extern intptr_t StandInNewTokenHandle(void);
extern int CreateProcess(const char *application, const char *command_line, void *process_attributes,
                         void *thread_attributes, int inherit_handles, uint32_t flags, void *environment,
                         const char *directory, const void *startup, void *information);

int OpenThreadToken(intptr_t thread, uint32_t access, int open_as_self, intptr_t *token)
{
    *token = 0;
    errno = ERROR_NO_TOKEN;
    return FALSE;
}

int DuplicateTokenEx(intptr_t token, uint32_t access, void *attributes, int level, int type, intptr_t *new_token)
{
    *new_token = StandInNewTokenHandle();
    if (*new_token == 0) {
        errno = ERROR_NOT_ENOUGH_MEMORY;
        return FALSE;
    }
    return TRUE;
}

int CreateProcessAsUser(intptr_t token, const char *application, const char *command_line, void *process_attributes,
                        void *thread_attributes, int inherit_handles, uint32_t flags, void *environment,
                        const char *directory, const void *startup, void *information)
{
    return CreateProcess(application, command_line, process_attributes, thread_attributes, inherit_handles,
                         flags, environment, directory, startup, information);
}
