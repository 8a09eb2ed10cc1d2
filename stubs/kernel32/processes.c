/*
 * Stand-in for the Windows kernel32.dll process calls that dorvodex makes to run a child process
 * (Microsoft.Web.Deployment.ProcessInfoWrapper.NativeMethods, SafeIntPtrHandle.SafeNativeMethods),
 * implemented over POSIX. Part of libkernel32.so (see kernel32.c).
 *
 *   CreateProcess       fork; the child waits on a pipe until ResumeThread (CREATE_SUSPENDED),
 *                       then takes its standard handles, its job's memory limit and execs
 *                       (a .exe under mono)
 *   ResumeThread        lets the suspended child go on
 *   CreatePipe          a pipe, opened through Mono's own file layer (System.IO.MonoIO) so that
 *                       FileStream takes its ends
 *   DuplicateHandle     a pipe end: a fresh descriptor from Mono, made a copy with dup2
 *   CreateJobObject, SetInformationJobObject, AssignProcessToJobObject
 *                       a job holds the memory limit (RLIMIT_AS in the child); POSIX has no CPU
 *                       rate cap, so that one is accepted and not applied
 *   OpenProcess, WaitForSingleObject, GetExitCodeProcess, TerminateProcess (the process group)
 *   GetCurrentProcess, GetCurrentThread (pseudo handles), CloseHandle
 *
 * Process, thread, job and token handles are slots of a small table, numbered from HANDLE_BASE so
 * they never look like a file descriptor. Pipe handles are Mono's: file descriptors.
 * Errors: the Windows error code goes to errno (SetLastError=true).
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <fcntl.h>
#include <limits.h>
#include <pthread.h>
#include <signal.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/resource.h>
#include <sys/stat.h>
#include <sys/syscall.h>
#include <sys/wait.h>
#include <time.h>
#include <unistd.h>

#define TRUE 1
#define FALSE 0
#define ERROR_FILE_NOT_FOUND 2
#define ERROR_INVALID_HANDLE 6
#define ERROR_NOT_ENOUGH_MEMORY 8
#define ERROR_INVALID_PARAMETER 87
#define ERROR_DIRECTORY 267
#define WAIT_OBJECT_0 0
#define WAIT_TIMEOUT 258
#define WAIT_FAILED 0xFFFFFFFF
#define STILL_ACTIVE 259
#define CREATE_SUSPENDED 0x4
#define STARTF_USESTDHANDLES 0x100
#define JOB_LIMIT_PROCESS_MEMORY 0x100
#define JOB_LIMIT_JOB_MEMORY 0x200
#define JOB_EXTENDED_LIMIT_INFORMATION 9

#define HANDLE_BASE 0x40000000
#define MAX_HANDLES 256

enum kind { FREE, PROCESS, THREAD, JOB, TOKEN };

/* One child; shared by its process and thread handles, freed when none is left. */
struct child {
    pid_t pid;
    int resume_fd;          /* write end of the pipe the suspended child waits on, or -1 */
    int exited;
    int exit_code;
    int terminate_code;     /* set by TerminateProcess */
    int terminated;
    int64_t memory_limit;   /* bytes, 0 for none; from its job */
    int refs;
};

struct slot {
    enum kind kind;
    struct child *child;    /* PROCESS, THREAD */
    int64_t memory_limit;   /* JOB */
};

static struct slot slots[MAX_HANDLES];
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

/* Windows structures, as laid out on 64-bit Windows. */
typedef struct {
    uint32_t cb;
    void *reserved, *desktop, *title;
    uint32_t x, y, xsize, ysize, xchars, ychars, fill, flags;
    uint16_t show, reserved2;
    void *reserved3;
    intptr_t std_input, std_output, std_error;
} STARTUPINFO;

typedef struct {
    intptr_t process, thread;
    uint32_t process_id, thread_id;
} PROCESS_INFORMATION;

typedef struct {
    int64_t per_process_time, per_job_time;
    uint32_t flags;
    size_t min_ws, max_ws;
    uint32_t active_processes;
    size_t affinity;
    uint32_t priority, scheduling;
    uint64_t io[6];
    size_t process_memory, job_memory, peak_process, peak_job;
} JOB_EXTENDED_LIMITS;

static int fail(int error)
{
    errno = error;
    return FALSE;
}

/* A new table handle, or 0 when the table is full. Called with the lock held. */
static intptr_t new_handle(enum kind kind, struct child *child)
{
    int i;
    for (i = 0; i < MAX_HANDLES; i++) {
        if (slots[i].kind == FREE) {
            slots[i].kind = kind;
            slots[i].child = child;
            slots[i].memory_limit = 0;
            if (child != NULL)
                child->refs++;
            return HANDLE_BASE + i;
        }
    }
    return 0;
}

/* The slot of a table handle of the given kind, or NULL. Called with the lock held. */
static struct slot *get_slot(intptr_t handle, enum kind kind)
{
    intptr_t i = handle - HANDLE_BASE;
    if (i < 0 || i >= MAX_HANDLES || slots[i].kind == FREE)
        return NULL;
    if (kind != FREE && slots[i].kind != kind)
        return NULL;
    return &slots[i];
}

static void release_child(struct child *child)
{
    if (child == NULL || --child->refs > 0)
        return;
    if (child->resume_fd >= 0)
        close(child->resume_fd);
    free(child);
}

int CloseHandle(intptr_t handle)
{
    struct slot *slot;
    pthread_mutex_lock(&lock);
    slot = get_slot(handle, FREE);
    if (slot != NULL) {
        release_child(slot->child);
        slot->kind = FREE;
        slot->child = NULL;
    }
    pthread_mutex_unlock(&lock);
    return slot != NULL ? TRUE : fail(ERROR_INVALID_HANDLE);
}

intptr_t GetCurrentProcess(void)
{
    return -1;
}

intptr_t GetCurrentThread(void)
{
    return -2;
}

/* ---- Pipes: through Mono, whose FileStream accepts only descriptors its file layer knows. ---- */

typedef void *(*get_corlib_fn)(void);
typedef void *(*class_from_name_fn)(void *, const char *, const char *);
typedef void *(*method_from_name_fn)(void *, const char *, int);
typedef void *(*runtime_invoke_fn)(void *, void *, void **, void **);
typedef void *(*object_unbox_fn)(void *);

/* Calls the static System.IO.MonoIO method with its arguments; TRUE when it returned true. */
static int call_mono_io(const char *name, int count, void **args)
{
    get_corlib_fn get_corlib = (get_corlib_fn)dlsym(RTLD_DEFAULT, "mono_get_corlib");
    class_from_name_fn class_from_name = (class_from_name_fn)dlsym(RTLD_DEFAULT, "mono_class_from_name");
    method_from_name_fn method_from_name = (method_from_name_fn)dlsym(RTLD_DEFAULT, "mono_class_get_method_from_name");
    runtime_invoke_fn runtime_invoke = (runtime_invoke_fn)dlsym(RTLD_DEFAULT, "mono_runtime_invoke");
    object_unbox_fn object_unbox = (object_unbox_fn)dlsym(RTLD_DEFAULT, "mono_object_unbox");
    void *klass, *method, *result, *exception = NULL;

    if (!get_corlib || !class_from_name || !method_from_name || !runtime_invoke || !object_unbox)
        return fail(ERROR_INVALID_PARAMETER);
    klass = class_from_name(get_corlib(), "System.IO", "MonoIO");
    method = klass ? method_from_name(klass, name, count) : NULL;
    if (method == NULL)
        return fail(ERROR_INVALID_PARAMETER);
    result = runtime_invoke(method, NULL, args, &exception);
    if (exception != NULL || result == NULL || !*(uint8_t *)object_unbox(result))
        return fail(ERROR_INVALID_HANDLE);
    return TRUE;
}

int CreatePipe(intptr_t *read_end, intptr_t *write_end, void *attributes, uint32_t size)
{
    int32_t error = 0;
    void *args[3] = { read_end, write_end, &error };
    return call_mono_io("CreatePipe", 3, args);
}

/*
 * A second handle to the same pipe end: a fresh pipe from Mono, whose end of the same direction is
 * made a copy of the source with dup2; the other fresh end is closed through Mono.
 */
int DuplicateHandle(intptr_t source_process, intptr_t source, intptr_t target_process, intptr_t *target,
                    uint32_t access, int inherit, uint32_t options)
{
    intptr_t fresh_read, fresh_write, unused;
    int32_t error = 0;
    int writes = (fcntl((int)source, F_GETFL) & O_ACCMODE) == O_WRONLY;
    void *close_args[2] = { &unused, &error };

    if (!CreatePipe(&fresh_read, &fresh_write, NULL, 0))
        return FALSE;
    *target = writes ? fresh_write : fresh_read;
    unused = writes ? fresh_read : fresh_write;
    call_mono_io("Close", 2, close_args);
    if (dup2((int)source, (int)*target) < 0) {
        close_args[0] = target;
        call_mono_io("Close", 2, close_args);
        return fail(ERROR_INVALID_HANDLE);
    }
    return TRUE;
}

/* ---- Jobs ---- */

intptr_t CreateJobObject(void *attributes, const char *name)
{
    intptr_t handle;
    pthread_mutex_lock(&lock);
    handle = new_handle(JOB, NULL);
    pthread_mutex_unlock(&lock);
    if (handle == 0)
        errno = ERROR_NOT_ENOUGH_MEMORY;
    return handle;
}

int SetInformationJobObject(intptr_t job, int info_class, const void *info, uint32_t length)
{
    struct slot *slot;
    pthread_mutex_lock(&lock);
    slot = get_slot(job, JOB);
    if (slot != NULL && info_class == JOB_EXTENDED_LIMIT_INFORMATION && length >= sizeof(JOB_EXTENDED_LIMITS)) {
        const JOB_EXTENDED_LIMITS *limits = (const JOB_EXTENDED_LIMITS *)info;
        slot->memory_limit = 0;
        if (limits->flags & JOB_LIMIT_PROCESS_MEMORY)
            slot->memory_limit = (int64_t)limits->process_memory;
        else if (limits->flags & JOB_LIMIT_JOB_MEMORY)
            slot->memory_limit = (int64_t)limits->job_memory;
    }
    pthread_mutex_unlock(&lock);
    return slot != NULL ? TRUE : fail(ERROR_INVALID_HANDLE);
}

int AssignProcessToJobObject(intptr_t job, intptr_t process)
{
    struct slot *job_slot, *process_slot;
    pthread_mutex_lock(&lock);
    job_slot = get_slot(job, JOB);
    process_slot = get_slot(process, PROCESS);
    if (job_slot != NULL && process_slot != NULL)
        process_slot->child->memory_limit = job_slot->memory_limit;
    pthread_mutex_unlock(&lock);
    return job_slot != NULL && process_slot != NULL ? TRUE : fail(ERROR_INVALID_HANDLE);
}

/* ---- Starting a child ---- */

/*
 * Splits a Windows command line into arguments: blanks separate them, double quotes group blanks
 * into one and are dropped, a backslash before a double quote makes it literal. Returns a
 * NULL-terminated array in one allocation.
 */
static char **split_command_line(const char *line)
{
    size_t length = strlen(line);
    char **argv = malloc((length / 2 + 2) * sizeof(char *) + length + 1);
    char *out, *start;
    int argc = 0, quoted = 0;

    if (argv == NULL)
        return NULL;
    out = (char *)(argv + length / 2 + 2);
    while (*line) {
        while (*line == ' ' || *line == '\t')
            line++;
        if (!*line)
            break;
        start = out;
        while (*line && (quoted || (*line != ' ' && *line != '\t'))) {
            if (line[0] == '\\' && line[1] == '"') {
                *out++ = '"';
                line += 2;
            } else if (*line == '"') {
                quoted = !quoted;
                line++;
            } else {
                *out++ = *line++;
            }
        }
        *out++ = '\0';
        argv[argc++] = start;
    }
    argv[argc] = NULL;
    return argv;
}

/* The program to run: the given path, or the first argument looked up on PATH. */
/* A .NET program (a path ending in .exe): it runs under Mono. */
static int is_assembly(const char *path)
{
    size_t n = strlen(path);
    return n > 4 && strcasecmp(path + n - 4, ".exe") == 0;
}

static char *find_program(const char *application, const char *first)
{
    const char *path = getenv("PATH");
    char candidate[PATH_MAX];

    if (application != NULL)
        return access(application, X_OK) == 0 ? strdup(application) : NULL;
    if (first == NULL)
        return NULL;
    if (strchr(first, '/') != NULL)
        return access(first, X_OK) == 0 || (is_assembly(first) && access(first, R_OK) == 0) ? strdup(first) : NULL;
    while (path != NULL && *path) {
        size_t n = strcspn(path, ":");
        if (n > 0 && snprintf(candidate, sizeof candidate, "%.*s/%s", (int)n, path, first) < (int)sizeof candidate
            && access(candidate, X_OK) == 0)
            return strdup(candidate);
        path += n + (path[n] == ':');
    }
    return NULL;
}

/* In the child: waits to be resumed, takes its limits and handles, and runs the program. */
static void run_child(int resume_fd, const STARTUPINFO *startup, const char *program, char **argv, const char *directory)
{
    int64_t memory_limit;
    struct rlimit limit;
    int fd;

    setpgid(0, 0);
    if (read(resume_fd, &memory_limit, sizeof memory_limit) != sizeof memory_limit)
        _exit(1);
    if (startup != NULL && (startup->flags & STARTF_USESTDHANDLES)) {
        dup2((int)startup->std_input, 0);
        dup2((int)startup->std_output, 1);
        dup2((int)startup->std_error, 2);
    }
    if (syscall(SYS_close_range, 3, ~0U, 0) != 0)
        for (fd = 3; fd < 65536; fd++)
            close(fd);
    if (memory_limit > 0) {
        limit.rlim_cur = limit.rlim_max = (rlim_t)memory_limit;
        setrlimit(RLIMIT_AS, &limit);
    }
    if (directory != NULL && chdir(directory) != 0)
        _exit(127);
    if (is_assembly(program)) {
        size_t n = 0;
        char **mono_argv;
        while (argv[n] != NULL)
            n++;
        mono_argv = calloc(n + 2, sizeof *mono_argv);
        mono_argv[0] = "mono";
        mono_argv[1] = (char *)program;
        memcpy(mono_argv + 2, argv + 1, n * sizeof *argv);
        execvp("mono", mono_argv);
        _exit(127);
    }
    execv(program, argv);
    _exit(127);
}

int CreateProcess(const char *application, const char *command_line, void *process_attributes,
                  void *thread_attributes, int inherit_handles, uint32_t flags, void *environment,
                  const char *directory, const STARTUPINFO *startup, PROCESS_INFORMATION *information)
{
    char **argv = split_command_line(command_line != NULL ? command_line : "");
    char *program, *c;
    /* The program's Windows path: its backslashes are slashes here. */
    for (c = argv != NULL ? argv[0] : NULL; c != NULL && *c; c++)
        if (*c == '\\')
            *c = '/';
    program = argv != NULL ? find_program(application, argv[0]) : NULL;
    struct stat st;
    struct child *child;
    int resume[2];
    pid_t pid;
    int64_t none = 0;

    if (argv == NULL || program == NULL) {
        free(argv);
        return fail(ERROR_FILE_NOT_FOUND);
    }
    if (argv[0] == NULL) {
        argv[0] = program;
        argv[1] = NULL;
    }
    if (directory != NULL && (stat(directory, &st) != 0 || !S_ISDIR(st.st_mode))) {
        free(argv);
        free(program);
        return fail(ERROR_DIRECTORY);
    }
    child = calloc(1, sizeof *child);
    if (child == NULL || pipe(resume) != 0) {
        free(child);
        free(argv);
        free(program);
        return fail(ERROR_NOT_ENOUGH_MEMORY);
    }
    pid = fork();
    if (pid == 0) {
        close(resume[1]);
        run_child(resume[0], startup, program, argv, directory);
    }
    close(resume[0]);
    free(argv);
    free(program);
    if (pid < 0) {
        close(resume[1]);
        free(child);
        return fail(ERROR_NOT_ENOUGH_MEMORY);
    }
    setpgid(pid, pid);
    fcntl(resume[1], F_SETFD, FD_CLOEXEC);
    child->pid = pid;
    child->resume_fd = resume[1];

    pthread_mutex_lock(&lock);
    information->process = new_handle(PROCESS, child);
    information->thread = new_handle(THREAD, child);
    pthread_mutex_unlock(&lock);
    information->process_id = (uint32_t)pid;
    information->thread_id = (uint32_t)pid;
    if (!(flags & CREATE_SUSPENDED)) {
        if (write(resume[1], &none, sizeof none) != sizeof none)
            return fail(ERROR_INVALID_HANDLE);
    }
    return TRUE;
}

/* Returns the previous suspend count: 1 for a child still waiting, 0 for one already running. */
int ResumeThread(intptr_t thread)
{
    struct slot *slot;
    int previous = -1;
    pthread_mutex_lock(&lock);
    slot = get_slot(thread, THREAD);
    if (slot != NULL) {
        struct child *child = slot->child;
        previous = 0;
        if (child->resume_fd >= 0) {
            previous = write(child->resume_fd, &child->memory_limit, sizeof child->memory_limit) == sizeof child->memory_limit ? 1 : -1;
            close(child->resume_fd);
            child->resume_fd = -1;
        }
    }
    pthread_mutex_unlock(&lock);
    if (previous < 0)
        errno = ERROR_INVALID_HANDLE;
    return previous;
}

/* ---- Waiting and ending ---- */

intptr_t OpenProcess(uint32_t access, int inherit, uint32_t process_id)
{
    intptr_t handle = 0;
    int i;
    pthread_mutex_lock(&lock);
    for (i = 0; i < MAX_HANDLES; i++) {
        if (slots[i].kind == PROCESS && slots[i].child->pid == (pid_t)process_id) {
            handle = new_handle(PROCESS, slots[i].child);
            break;
        }
    }
    pthread_mutex_unlock(&lock);
    if (handle == 0)
        errno = ERROR_INVALID_PARAMETER;
    return handle;
}

/* Reaps the child when it has ended. Called with the lock held. */
static void poll_child(struct child *child)
{
    int status;
    if (child->exited || waitpid(child->pid, &status, WNOHANG) != child->pid)
        return;
    child->exited = 1;
    if (child->terminated)
        child->exit_code = child->terminate_code;
    else if (WIFEXITED(status))
        child->exit_code = WEXITSTATUS(status);
    else
        child->exit_code = 128 + WTERMSIG(status);
}

uint32_t WaitForSingleObject(intptr_t handle, uint32_t milliseconds)
{
    struct timespec step = { 0, 10 * 1000 * 1000 };
    uint32_t waited = 0;
    for (;;) {
        struct slot *slot;
        int exited;
        pthread_mutex_lock(&lock);
        slot = get_slot(handle, PROCESS);
        if (slot != NULL) {
            poll_child(slot->child);
            exited = slot->child->exited;
        }
        pthread_mutex_unlock(&lock);
        if (slot == NULL) {
            errno = ERROR_INVALID_HANDLE;
            return WAIT_FAILED;
        }
        if (exited)
            return WAIT_OBJECT_0;
        if (milliseconds != 0xFFFFFFFF && waited >= milliseconds)
            return WAIT_TIMEOUT;
        nanosleep(&step, NULL);
        waited += 10;
    }
}

int GetExitCodeProcess(intptr_t process, int32_t *exit_code)
{
    struct slot *slot;
    pthread_mutex_lock(&lock);
    slot = get_slot(process, PROCESS);
    if (slot != NULL) {
        poll_child(slot->child);
        *exit_code = slot->child->exited ? slot->child->exit_code : STILL_ACTIVE;
    }
    pthread_mutex_unlock(&lock);
    return slot != NULL ? TRUE : fail(ERROR_INVALID_HANDLE);
}

/* Ends the child and what it started (its process group) with the given exit code. */
int TerminateProcess(intptr_t process, int32_t exit_code)
{
    struct slot *slot;
    pthread_mutex_lock(&lock);
    slot = get_slot(process, PROCESS);
    if (slot != NULL && !slot->child->exited) {
        slot->child->terminated = 1;
        slot->child->terminate_code = exit_code;
        kill(-slot->child->pid, SIGKILL);
        waitpid(slot->child->pid, NULL, 0);
        slot->child->exited = 1;
        slot->child->exit_code = exit_code;
    }
    pthread_mutex_unlock(&lock);
    return slot != NULL ? TRUE : fail(ERROR_INVALID_HANDLE);
}

/* ---- For the advapi32 stand-in: a token handle ---- */

intptr_t StandInNewTokenHandle(void)
{
    intptr_t handle;
    pthread_mutex_lock(&lock);
    handle = new_handle(TOKEN, NULL);
    pthread_mutex_unlock(&lock);
    return handle;
}
