/*
 * Stand-in for Windows' kernel32, shell32 and user32, so that FileSystemUtilities runs under Mono on Linux.
 * Not Windows: only the entry points that the library's jobs reach under Mono, doing their work on the real
 * file system, with the Win32 error codes in errno. Icons are blank ones made through libgdiplus.
 * FileSystemUtilities.dll.config sends kernel32.dll, shell32.dll and user32.dll here.
 */
#define _GNU_SOURCE
#include <errno.h>
#include <fcntl.h>
#include <stdio.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>

#define ERROR_FILE_NOT_FOUND 2
#define ERROR_PATH_NOT_FOUND 3
#define ERROR_ACCESS_DENIED 5
#define ERROR_INVALID_HANDLE 6
#define ERROR_DIR_NOT_EMPTY 145
#define ERROR_ALREADY_EXISTS 183
#define INVALID_FILE_ATTRIBUTES 0xFFFFFFFFu
#define INVALID_HANDLE_VALUE ((intptr_t)-1)
#define FILE_ATTRIBUTE_HIDDEN 0x2
#define FILE_ATTRIBUTE_DIRECTORY 0x10
#define FILE_ATTRIBUTE_NORMAL 0x80
#define SHGFI_SMALLICON 0x1
#define SHGFI_USEFILEATTRIBUTES 0x10
#define SHGFI_ICON 0x100
#define PIXEL_FORMAT_32BPP_ARGB 0x26200A

/* WIN32_FIND_DATAW */
struct find_data {
    uint32_t attributes;
    uint32_t creation_time[2], last_access_time[2], last_write_time[2];
    uint32_t size_high, size_low, reserved0, reserved1;
    uint16_t name[260], alternate_name[14];
};

/* SHFILEINFOW */
struct shell_file_info {
    void *icon;
    int32_t icon_index;
    uint32_t attributes;
    uint16_t display_name[260], type_name[80];
};

struct gdiplus_startup_input {
    uint32_t version;
    void *callback;
    int suppress_background_thread, suppress_external_codecs;
};

int GdiplusStartup(uintptr_t *token, const struct gdiplus_startup_input *input, void *output);
int GdipCreateBitmapFromScan0(int width, int height, int stride, int format, uint8_t *scan0, void **bitmap);
int GdipCreateHICONFromBitmap(void *bitmap, void **icon);
int GdipDisposeImage(void *image);

/* A path opened up to its last name: the folder that holds it and the name in it. */
struct target {
    char *path;
    int folder;
    const char *name;
};

static intptr_t last_find_handle;

/* A path as the library hands it over (UTF-16, perhaps \\?\ before it, '\' between names) in UTF-8 with '/'. */
static char *to_posix(const uint16_t *path)
{
    size_t length = 0, i;
    char *result, *out;

    if (path[0] == '\\' && path[1] == '\\' && path[2] == '?' && path[3] == '\\')
        path += 4;
    while (path[length])
        length++;
    out = result = malloc(length * 3 + 1);
    for (i = 0; i < length; i++) {
        uint32_t c = path[i] == '\\' ? '/' : path[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < length)
            c = 0x10000 + ((c - 0xD800) << 10) + (path[++i] - 0xDC00);
        if (c < 0x80) {
            *out++ = c;
        } else if (c < 0x800) {
            *out++ = 0xC0 | c >> 6;
            *out++ = 0x80 | (c & 0x3F);
        } else if (c < 0x10000) {
            *out++ = 0xE0 | c >> 12;
            *out++ = 0x80 | (c >> 6 & 0x3F);
            *out++ = 0x80 | (c & 0x3F);
        } else {
            *out++ = 0xF0 | c >> 18;
            *out++ = 0x80 | (c >> 12 & 0x3F);
            *out++ = 0x80 | (c >> 6 & 0x3F);
            *out++ = 0x80 | (c & 0x3F);
        }
    }
    *out = 0;
    return result;
}

/* Opens the folders of the path one at a time, so that paths longer than PATH_MAX work.
   Returns 0, or ERROR_PATH_NOT_FOUND when a folder on the way is missing. */
static int open_target(const uint16_t *path, struct target *target)
{
    char *name, *separator;

    target->path = name = to_posix(path);
    target->folder = open(*name == '/' ? "/" : ".", O_RDONLY | O_DIRECTORY);
    while (*name == '/')
        name++;
    while ((separator = strchr(name, '/')) != NULL) {
        char *next = separator;
        int folder;

        while (*next == '/')
            next++;
        *separator = 0;
        if (!*next)
            break;
        folder = openat(target->folder, name, O_RDONLY | O_DIRECTORY);
        close(target->folder);
        target->folder = folder;
        if (folder < 0)
            return ERROR_PATH_NOT_FOUND;
        name = next;
    }
    target->name = name;
    return 0;
}

static void close_target(struct target *target)
{
    if (target->folder >= 0)
        close(target->folder);
    free(target->path);
}

static int win32_error(int error)
{
    switch (error) {
    case ENOENT:
        return ERROR_FILE_NOT_FOUND;
    case ENOTDIR:
        return ERROR_PATH_NOT_FOUND;
    case EEXIST:
        return ERROR_ALREADY_EXISTS;
    case ENOTEMPTY:
        return ERROR_DIR_NOT_EMPTY;
    default:
        return ERROR_ACCESS_DENIED;
    }
}

/* Opens the path and reads its status: 0, or the Win32 error. */
static int stat_target(const uint16_t *path, struct target *target, struct stat *status)
{
    int error = open_target(path, target);

    if (!error && fstatat(target->folder, target->name, status, 0) != 0)
        error = win32_error(errno);
    return error;
}

static uint32_t attributes(const struct stat *status, const char *name)
{
    return (S_ISDIR(status->st_mode) ? FILE_ATTRIBUTE_DIRECTORY : FILE_ATTRIBUTE_NORMAL)
        | (name[0] == '.' ? FILE_ATTRIBUTE_HIDDEN : 0);
}

/* 100-nanosecond intervals since January 1, 1601 (UTC), low half first. */
static void file_time(struct timespec time, uint32_t *file_time)
{
    uint64_t value = ((uint64_t)time.tv_sec + 11644473600u) * 10000000u + time.tv_nsec / 100;

    file_time[0] = (uint32_t)value;
    file_time[1] = (uint32_t)(value >> 32);
}

uint32_t GetFileAttributesW(const uint16_t *path)
{
    struct target target;
    struct stat status;
    int error = stat_target(path, &target, &status);
    uint32_t result = error ? INVALID_FILE_ATTRIBUTES : attributes(&status, target.name);

    close_target(&target);
    errno = error;
    return result;
}

int CreateDirectoryW(const uint16_t *path, void *security_attributes)
{
    struct target target;
    int error = open_target(path, &target);

    if (!error && mkdirat(target.folder, target.name, 0777) != 0)
        error = win32_error(errno);
    close_target(&target);
    errno = error;
    return !error;
}

int DeleteFileW(const uint16_t *path)
{
    struct target target;
    int error = open_target(path, &target);

    if (!error && unlinkat(target.folder, target.name, 0) != 0)
        error = win32_error(errno);
    close_target(&target);
    errno = error;
    return !error;
}

/* Moves a file or folder; like Windows, it doesn't replace one that exists. */
int MoveFileW(const uint16_t *existing_path, const uint16_t *new_path)
{
    struct target source, destination;
    struct stat status;
    int error = open_target(existing_path, &source);
    int destination_error = open_target(new_path, &destination);

    if (!error)
        error = destination_error;
    if (!error && fstatat(destination.folder, destination.name, &status, AT_SYMLINK_NOFOLLOW) == 0)
        error = ERROR_ALREADY_EXISTS;
    if (!error && renameat(source.folder, source.name, destination.folder, destination.name) != 0)
        error = win32_error(errno);
    close_target(&source);
    close_target(&destination);
    errno = error;
    return !error;
}

/* Finds the one file or folder that the path names (no wildcards). */
intptr_t FindFirstFileExW(const uint16_t *path, int info_level, struct find_data *data, int search_op,
                          void *search_filter, uint32_t additional_flags)
{
    struct target target;
    struct stat status;
    const uint16_t *name = path;
    size_t length = 0;
    int error = stat_target(path, &target, &status);

    if (!error) {
        for (; *path; path++)
            if (*path == '\\' || *path == '/')
                name = path + 1;
        memset(data, 0, sizeof *data);
        data->attributes = attributes(&status, target.name);
        file_time(status.st_ctim, data->creation_time);
        file_time(status.st_atim, data->last_access_time);
        file_time(status.st_mtim, data->last_write_time);
        data->size_high = (uint32_t)((uint64_t)status.st_size >> 32);
        data->size_low = (uint32_t)status.st_size;
        while (name[length] && length < 259)
            data->name[length] = name[length], length++;
    }
    close_target(&target);
    errno = error;
    return error ? INVALID_HANDLE_VALUE : (last_find_handle += 4);
}

/* A search of one name holds nothing open: the handle need only be one that FindFirstFileExW gave. */
int FindClose(intptr_t handle)
{
    int valid = handle > 0 && handle % 4 == 0 && handle <= last_find_handle;

    errno = valid ? 0 : ERROR_INVALID_HANDLE;
    return valid;
}

/* Gives a blank icon, 16 by 16 pixels with SHGFI_SMALLICON, else 32 by 32. Without SHGFI_USEFILEATTRIBUTES the path must exist. */
uintptr_t SHGetFileInfoW(const uint16_t *path, uint32_t file_attributes, struct shell_file_info *info,
                         uint32_t info_size, uint32_t flags)
{
    static uintptr_t gdiplus_token;
    struct gdiplus_startup_input input = { 1, NULL, 0, 0 };
    int size = flags & SHGFI_SMALLICON ? 16 : 32;
    void *bitmap;

    if (!(flags & SHGFI_ICON))
        return 0;
    if (!(flags & SHGFI_USEFILEATTRIBUTES)) {
        struct target target;
        struct stat status;
        int error = stat_target(path, &target, &status);

        close_target(&target);
        if (error)
            return 0;
    }
    if (!gdiplus_token)
        GdiplusStartup(&gdiplus_token, &input, NULL);
    if (GdipCreateBitmapFromScan0(size, size, 0, PIXEL_FORMAT_32BPP_ARGB, NULL, &bitmap) != 0)
        return 0;
    GdipCreateHICONFromBitmap(bitmap, &info->icon);
    GdipDisposeImage(bitmap);
    return info->icon != NULL;
}

int DestroyIcon(void *icon)
{
    return GdipDisposeImage(icon) == 0;
}
