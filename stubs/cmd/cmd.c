/*
 * Stand-in for the Windows command interpreter (%COMSPEC%, cmd.exe) that runCommand starts with
 * the command line `/c "<command>"`. Like cmd.exe it looks through its whole command line, the
 * first word included (the caller passes no program name), for /c or /C; the words after it,
 * joined by blanks, go to /bin/sh -c, whose exit code is the command's. Without /c it exits with 1.
 * Built by src/dorvodex.csproj off Windows as `cmd` next to the program; the program sets COMSPEC
 * to it when the environment names none.
 */
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

int main(int argc, char **argv)
{
    int i, j;
    size_t length = 1;
    char *command;

    for (i = 0; i < argc; i++) {
        if (strcmp(argv[i], "/c") == 0 || strcmp(argv[i], "/C") == 0)
            break;
    }
    if (i == argc)
        return 1;
    for (j = i + 1; j < argc; j++)
        length += strlen(argv[j]) + 1;
    command = calloc(length, 1);
    if (command == NULL)
        return 1;
    for (j = i + 1; j < argc; j++) {
        if (j > i + 1)
            strcat(command, " ");
        strcat(command, argv[j]);
    }
    execl("/bin/sh", "sh", "-c", command, (char *)NULL);
    return 127;
}
