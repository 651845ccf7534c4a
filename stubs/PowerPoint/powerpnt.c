/* Stand-in for PowerPoint's process (POWERPNT), not the real program: these machines lack it.
   Started with no argument by the stand-in Application, it stays until it is killed or until the
   program that started it ends. Started as `POWERPNT /S "file"`, it hands the file to that
   Application: it appends the path to the request file named by POWERPNT_REQUESTS, which the
   Application set in the environment of the program that starts it, and exits. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

int main(int argc, char **argv)
{
    if (argc == 3 && strcmp(argv[1], "/S") == 0)
    {
        const char *requests = getenv("POWERPNT_REQUESTS");
        FILE *file = requests != NULL ? fopen(requests, "a") : NULL;
        if (file == NULL)
        {
            return 1;
        }
        fprintf(file, "%s\n", argv[2]);
        return fclose(file) == 0 ? 0 : 1;
    }
    pid_t parent = getppid();
    while (getppid() == parent)
    {
        sleep(1);
    }
    return 0;
}
