/* Stand-in for the Windows shell's SHFormatDrive (shell32.dll), which Linux lacks; gpslog.exe.config maps
   shell32.dll to this library. "Formatting" a stand-in camera card (see stubs/cards/DriveInfo.cs) empties
   its folder: drive number n (0 = A) is the card folder /<letter>/, and only a folder that the setting
   CAMERA_CARDS names as a card is touched. Returns the format id asked for, or SHFMT_ERROR (0xFFFFFFFF)
   when the drive is no card, SHFMT_NOFORMAT (0xFFFFFFFD) when it cannot be emptied. */
#define _XOPEN_SOURCE 500
#include <ftw.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define SHFMT_ERROR 0xFFFFFFFFu
#define SHFMT_NOFORMAT 0xFFFFFFFDu

static int failed;

static int remove_entry(const char *path, const struct stat *sb, int flag, struct FTW *ftw)
{
    (void)sb; (void)flag;
    if (ftw->level > 0 && remove(path) != 0)
        failed = 1;
    return 0;
}

static int is_card(const char *root)
{
    const char *cards = getenv("CAMERA_CARDS");
    size_t len = strlen(root) - 1;  /* "/E" without the last slash */
    const char *p = cards;
    while (p != NULL && *p != '\0') {
        if (strncmp(p, root, len) == 0 && (p[len] == '/' || p[len] == '='))
            return 1;
        p = strchr(p, ';');
        if (p != NULL)
            p++;
    }
    return 0;
}

unsigned int SHFormatDrive(void *hwnd, unsigned int drive, unsigned int fmtID, unsigned int options)
{
    char root[4];
    (void)hwnd; (void)options;
    if (drive > 25)
        return SHFMT_ERROR;
    snprintf(root, sizeof root, "/%c/", 'A' + drive);
    if (!is_card(root))
        return SHFMT_ERROR;
    failed = 0;
    if (nftw(root, remove_entry, 16, FTW_DEPTH | FTW_PHYS) != 0 || failed)
        return SHFMT_NOFORMAT;
    return fmtID;
}
