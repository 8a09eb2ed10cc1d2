/*
 * Stand-in for the Windows mscoree.dll strong name call that dorvodex makes
 * (Microsoft.Web.Deployment.GACHelper.NativeMethods.StrongNameSignatureVerificationEx): it hands
 * the file to Mono's strong name tool, `sn -q -v <file>`, whose exit code 0 means the signature
 * verifies. Built by src/dorvodex.csproj off Windows as libmscoree.so next to the program; the
 * program's dorvodex.exe.config maps mscoree.dll to it (Mono's <dllmap>).
 */
#include <stdint.h>
#include <stdlib.h>
#include <fcntl.h>
#include <unistd.h>
#include <sys/wait.h>

/* A UTF-16 string as a new UTF-8 string (the caller frees it). */
static char *to_utf8(const uint16_t *text)
{
    size_t length = 0, i, o = 0;
    char *result;

    while (text[length]) {
        length++;
    }
    result = malloc(length * 3 + 1);
    if (result == NULL) {
        return NULL;
    }
    for (i = 0; i < length; i++) {
        uint32_t c = text[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < length) {
            c = 0x10000 + ((c - 0xD800) << 10) + (text[++i] - 0xDC00);
        }
        if (c < 0x80) {
            result[o++] = (char)c;
        } else if (c < 0x800) {
            result[o++] = (char)(0xC0 | (c >> 6));
            result[o++] = (char)(0x80 | (c & 0x3F));
        } else if (c < 0x10000) {
            result[o++] = (char)(0xE0 | (c >> 12));
            result[o++] = (char)(0x80 | ((c >> 6) & 0x3F));
            result[o++] = (char)(0x80 | (c & 0x3F));
        } else {
            result[o++] = (char)(0xF0 | (c >> 18));
            result[o++] = (char)(0x80 | ((c >> 12) & 0x3F));
            result[o++] = (char)(0x80 | ((c >> 6) & 0x3F));
            result[o++] = (char)(0x80 | (c & 0x3F));
        }
    }
    result[o] = '\0';
    return result;
}

/*
 * True when the file's strong name signature verifies; *wasVerified is then true as well.
 * Verification always runs (forceVerification is not needed: nothing is skipped here).
 */
unsigned char StrongNameSignatureVerificationEx(const uint16_t *filePath, unsigned char forceVerification, unsigned char *wasVerified)
{
    char *path;
    pid_t child;
    int status = -1;

    (void)forceVerification;
    if (wasVerified != NULL) {
        *wasVerified = 0;
    }
    if (filePath == NULL || (path = to_utf8(filePath)) == NULL) {
        return 0;
    }
    child = fork();
    if (child == 0) {
        int null = open("/dev/null", O_WRONLY);
        if (null >= 0) {
            dup2(null, 1);
            dup2(null, 2);
        }
        execlp("sn", "sn", "-q", "-v", path, (char *)NULL);
        _exit(127);
    }
    free(path);
    if (child < 0 || waitpid(child, &status, 0) < 0 || !WIFEXITED(status) || WEXITSTATUS(status) != 0) {
        return 0;
    }
    if (wasVerified != NULL) {
        *wasVerified = 1;
    }
    return 1;
}
