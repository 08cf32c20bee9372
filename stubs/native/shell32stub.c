/* Stand-in for the Windows shell32 SHGetSpecialFolderPath (ANSI form), which AllShareDMS.exe -install
   calls for the user's video folder. Maps the shell folder ids the program asks for onto folders under
   $HOME, as Mono does for Environment.GetFolderPath. Built by build.sh, mapped by stubs/dllmap.config. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

int SHGetSpecialFolderPath(void *hwnd, char *path, int folder, int create)
{
    const char *home = getenv("HOME"), *sub;
    switch (folder) {
    case 0x05: sub = "Documents"; break; /* CSIDL_PERSONAL */
    case 0x0d: sub = "Music"; break;     /* CSIDL_MYMUSIC */
    case 0x0e: sub = "Videos"; break;    /* CSIDL_MYVIDEO */
    case 0x27: sub = "Pictures"; break;  /* CSIDL_MYPICTURES */
    default: return 0;
    }
    if (!home || !path) return 0;
    snprintf(path, 260, "%s/%s", home, sub);
    if (create) mkdir(path, 0755);
    return 1;
}
