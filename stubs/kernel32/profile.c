/*
 * Stand-in for the kernel32.dll INI profile calls that Deployment.IniFiles.NativeMethods declares
 * (GetPrivateProfileSectionNames, GetPrivateProfileSection, GetPrivateProfileString), over a plain
 * read of the file. Built into libkernel32.so with kernel32.c.
 *
 * As on Windows: section and key names match without regard to case; blank lines and lines that
 * start with ';' are skipped; names, keys and values are trimmed of spaces and tabs. Strings are
 * the UTF-8 char* that Mono passes for CharSet.Auto, sizes count bytes. A list (section names, a
 * section's lines) is written NUL-separated and ends with a second NUL; its count leaves out that
 * last NUL. A list cut short returns size - 2, a string cut short size - 1. A path that does not
 * open as it is is tried again with its backslashes as slashes.
 */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

static FILE *open_profile(const char *fileName)
{
    FILE *f;
    char *mapped, *p;

    if (fileName == NULL) {
        return NULL;
    }
    f = fopen(fileName, "r");
    if (f != NULL) {
        return f;
    }
    mapped = strdup(fileName);
    if (mapped == NULL) {
        return NULL;
    }
    for (p = mapped; *p; p++) {
        if (*p == '\\') {
            *p = '/';
        }
    }
    f = fopen(mapped, "r");
    free(mapped);
    return f;
}

/* Trims spaces, tabs and line ends from both ends in place; returns the start. */
static char *trim(char *s)
{
    char *end;

    while (*s == ' ' || *s == '\t') {
        s++;
    }
    end = s + strlen(s);
    while (end > s && (end[-1] == ' ' || end[-1] == '\t' || end[-1] == '\r' || end[-1] == '\n')) {
        *--end = '\0';
    }
    return s;
}

/* The section name of a "[name]" line, or NULL for another line. */
static char *section_name(char *line)
{
    char *close;

    if (*line != '[') {
        return NULL;
    }
    close = strchr(line, ']');
    if (close == NULL) {
        return NULL;
    }
    *close = '\0';
    return trim(line + 1);
}

/* Appends one item and its NUL to a list buffer; returns 0 when it does not fit. */
static int append(char *buffer, unsigned int size, unsigned int *used, const char *item)
{
    size_t length = strlen(item) + 1;

    /* One byte stays free for the list's final NUL. */
    if (*used + length + 1 > size) {
        return 0;
    }
    memcpy(buffer + *used, item, length);
    *used += (unsigned int)length;
    return 1;
}

/* Ends a list buffer: the final NUL, or for a list cut short two NULs at its end. */
static unsigned int finish_list(char *buffer, unsigned int size, unsigned int used, int complete)
{
    if (size == 0) {
        return 0;
    }
    if (!complete) {
        if (size < 2) {
            buffer[0] = '\0';
            return 0;
        }
        buffer[size - 2] = '\0';
        buffer[size - 1] = '\0';
        return size - 2;
    }
    buffer[used] = '\0';
    if (used == 0 && size > 1) {
        buffer[1] = '\0';
    }
    return used;
}

unsigned int GetPrivateProfileSectionNames(char *buffer, unsigned int size, const char *fileName)
{
    char line[4096];
    unsigned int used = 0;
    int complete = 1;
    FILE *f = open_profile(fileName);

    if (f != NULL) {
        while (complete && fgets(line, sizeof line, f) != NULL) {
            char *name = section_name(trim(line));
            if (name != NULL) {
                complete = append(buffer, size, &used, name);
            }
        }
        fclose(f);
    }
    return finish_list(buffer, size, used, complete);
}

unsigned int GetPrivateProfileSection(const char *sectionName, char *buffer, unsigned int size, const char *fileName)
{
    char line[4096];
    unsigned int used = 0;
    int complete = 1, inside = 0;
    FILE *f = open_profile(fileName);

    if (f != NULL) {
        while (complete && fgets(line, sizeof line, f) != NULL) {
            char *text = trim(line);
            char *name = section_name(text);
            if (name != NULL) {
                inside = strcasecmp(name, sectionName) == 0;
            } else if (inside && *text != '\0' && *text != ';') {
                complete = append(buffer, size, &used, text);
            }
        }
        fclose(f);
    }
    return finish_list(buffer, size, used, complete);
}

unsigned int GetPrivateProfileString(const char *sectionName, const char *keyName, const char *defaultValue,
                                     char *buffer, unsigned int size, const char *fileName)
{
    char line[4096];
    const char *value = defaultValue != NULL ? defaultValue : "";
    char *found = NULL;
    size_t length;
    int inside = 0;
    FILE *f = open_profile(fileName);

    if (size == 0) {
        if (f != NULL) {
            fclose(f);
        }
        return 0;
    }
    if (f != NULL) {
        while (found == NULL && fgets(line, sizeof line, f) != NULL) {
            char *text = trim(line);
            char *name = section_name(text);
            if (name != NULL) {
                inside = strcasecmp(name, sectionName) == 0;
            } else if (inside && *text != ';') {
                char *equals = strchr(text, '=');
                if (equals != NULL) {
                    *equals = '\0';
                }
                if (strcasecmp(trim(text), keyName) == 0) {
                    found = strdup(equals != NULL ? trim(equals + 1) : "");
                }
            }
        }
        fclose(f);
    }
    if (found != NULL) {
        value = found;
    }
    length = strlen(value);
    if (length > size - 1) {
        length = size - 1;
    }
    memcpy(buffer, value, length);
    buffer[length] = '\0';
    free(found);
    return (unsigned int)length;
}
