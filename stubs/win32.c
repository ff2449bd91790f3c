/*
 * Stand-in for the parts of Windows' shell32 and user32 that FastOpen calls. The build makes
 * libShell32.so and libuser32.so from this file, beside FastOpen.exe, where Mono looks for
 * "Shell32.dll" and "user32.dll".
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

#define CSIDL_DESKTOPDIRECTORY 0x0010

/* shell32: no shell icons here, so no file info is given. */
int SHGetFileInfo(const char *path, unsigned int attributes, void *info, unsigned int size, unsigned int flags)
{
	return 0;
}

/* shell32: the desktop folder is $HOME/Desktop where it exists; no other special folder is known. */
int SHGetSpecialFolderPath(void *owner, char *path, int folder, int create)
{
	const char *home = getenv("HOME");
	struct stat st;
	char dir[260];

	if (folder != CSIDL_DESKTOPDIRECTORY || home == NULL)
		return 0;
	snprintf(dir, sizeof dir, "%s/Desktop", home);
	if (stat(dir, &st) != 0 || !S_ISDIR(st.st_mode))
		return 0;
	strcpy(path, dir);
	return 1;
}
