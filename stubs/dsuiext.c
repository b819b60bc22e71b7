/*
 * Stand-in for dsuiext.dll on machines without Windows or a directory server: DsBrowseForContainerW
 * only, a plain stand-in for the container browser dialog and the directory behind it.
 *
 * The directory is the text file that DSUIEXT_STUB_DIRECTORY names, one container a line:
 * ADsPath, object class and display name, tab-separated; the first line is the root. The user
 * "picks" the container whose ADsPath DSUIEXT_STUB_PICK holds. Each line is offered to the
 * caller's callback as DSBM_QUERYINSERTW with a DSBITEMW (the root with DSBS_ROOT set); the ones
 * it hides are left out. If the picked container was shown, BFFM_SELCHANGED is sent with its path,
 * and if OK is still enabled (the callback may send BFFM_ENABLEOK to the dialog's window) the path,
 * and with DSBI_RETURNOBJECTCLASS the object class, are written back and 1 (OK) is returned.
 * Nothing picked, a hidden one picked or OK disabled: 2 (cancel). No readable file: -1.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "window.h"

#define DSBM_QUERYINSERTW 100
#define BFFM_SELCHANGED 2
#define BFFM_ENABLEOK (0x400 + 101)
#define DSBF_STATE 0x0001
#define DSBS_HIDDEN 0x0002
#define DSBS_ROOT 0x0004
#define DSBI_RETURNOBJECTCLASS 0x01000000

typedef int (*bff_callback)(void *hwnd, uint32_t msg, intptr_t lparam, intptr_t data);

typedef struct {
    int32_t struct_size;
    void *owner;
    uint16_t *caption;
    uint16_t *title;
    uint16_t *root;
    uint16_t *path;
    int32_t path_size;
    uint32_t flags;
    bff_callback callback;
    intptr_t lparam;
    int32_t return_format;
    uint16_t *user_name;
    uint16_t *password;
    uint16_t *object_class;
    int32_t object_class_size;
} DSBROWSEINFOW;

typedef struct {
    uint32_t size;
    uint16_t *ads_path;
    uint16_t *object_class;
    uint32_t mask;
    uint32_t state;
    uint32_t state_mask;
    uint16_t display_name[64];
    uint16_t icon_location[260];
    int32_t icon_res_id;
} DSBITEMW;

typedef struct {
    stub_window window;
    int ok_enabled;
} dialog;

static intptr_t dialog_proc(stub_window *window, uint32_t msg, intptr_t wparam, intptr_t lparam)
{
    (void)lparam;
    if (msg == BFFM_ENABLEOK)
        ((dialog *)window)->ok_enabled = wparam != 0;
    return 0;
}

/* Copies UTF-8 text into a UTF-16 buffer of size units, always terminated. */
static void to_utf16(const char *text, uint16_t *out, size_t size)
{
    const unsigned char *s = (const unsigned char *)text;
    size_t n = 0;
    while (*s && n + 1 < size) {
        uint32_t c = *s++;
        if (c >= 0xE0 && s[0] && s[1]) {
            c = ((c & 0x0F) << 12) | ((s[0] & 0x3F) << 6) | (s[1] & 0x3F);
            s += 2;
        } else if (c >= 0xC0 && s[0]) {
            c = ((c & 0x1F) << 6) | (s[0] & 0x3F);
            s += 1;
        }
        out[n++] = (uint16_t)c;
    }
    out[n] = 0;
}

int DsBrowseForContainerW(DSBROWSEINFOW *info)
{
    const char *file_name = getenv("DSUIEXT_STUB_DIRECTORY");
    const char *pick = getenv("DSUIEXT_STUB_PICK");
    FILE *file = file_name ? fopen(file_name, "r") : NULL;
    if (file == NULL)
        return -1;

    dialog dlg = { { dialog_proc }, 1 };
    char line[1024], picked_class[256] = "";
    int is_root = 1, picked_shown = 0;
    while (fgets(line, sizeof line, file)) {
        line[strcspn(line, "\r\n")] = 0;
        char *path = strtok(line, "\t"), *object_class = strtok(NULL, "\t"), *name = strtok(NULL, "\t");
        if (path == NULL)
            continue;

        uint16_t path16[1024], class16[256];
        DSBITEMW item;
        memset(&item, 0, sizeof item);
        item.size = sizeof item;
        to_utf16(path, path16, 1024);
        to_utf16(object_class ? object_class : "", class16, 256);
        to_utf16(name ? name : "", item.display_name, 64);
        item.ads_path = path16;
        item.object_class = class16;
        if (is_root) {
            item.state = DSBS_ROOT;
            item.state_mask = DSBS_ROOT;
        }
        is_root = 0;

        if (info->callback)
            info->callback(&dlg, DSBM_QUERYINSERTW, (intptr_t)&item, info->lparam);
        int hidden = (item.mask & DSBF_STATE) && (item.state_mask & item.state & DSBS_HIDDEN);
        if (!hidden && pick && strcmp(path, pick) == 0) {
            picked_shown = 1;
            snprintf(picked_class, sizeof picked_class, "%s", object_class ? object_class : "");
        }
    }
    fclose(file);
    if (!picked_shown)
        return 2;

    uint16_t pick16[1024];
    to_utf16(pick, pick16, 1024);
    if (info->callback)
        info->callback(&dlg, BFFM_SELCHANGED, (intptr_t)pick16, info->lparam);
    if (!dlg.ok_enabled)
        return 2;

    if (info->path && info->path_size > 0)
        to_utf16(pick, info->path, (size_t)info->path_size);
    if ((info->flags & DSBI_RETURNOBJECTCLASS) && info->object_class && info->object_class_size > 0)
        to_utf16(picked_class, info->object_class, (size_t)info->object_class_size);
    return 1;
}
