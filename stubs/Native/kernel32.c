/*
 * Stands in for kernel32.dll: the resource calls of the client's (003) Utility/XsltReader.cs
 * and Utility/XsdReader.cs (LoadLibrary, LoadLibraryEx, FindResource, SizeofResource,
 * LoadResource, FreeResource, FreeLibrary, CopyMemory) and GetSystemDefaultLCID of
 * Seal/SealFactory.cs. Mapped by <dllmap dll="i:kernel32.dll" target="libkernel32.so" />.
 *
 * Resource DLLs: on this platform a resource DLL is a folder of that name (for example
 * Main/Sydelia.UIResource.Default.dll/) holding one file per resource. The file is named as the
 * resource, compared without regard to case, because the readers upper-case the name they ask
 * for: FindResource(module, "LOGIN.XSLT", 23) finds Sydelia.UIResource.Default.dll/Login.xslt.
 * The readers ask only for type 23 (RT_HTML), so the type is not part of the file name. The
 * file's bytes are the resource's bytes (the readers want them to start with a UTF-8 BOM).
 * A resource stays loaded until FreeLibrary, as in a Windows module.
 */
#define _GNU_SOURCE
#include <dirent.h>
#include <errno.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>

#define ERROR_MOD_NOT_FOUND 126
#define ERROR_RESOURCE_NAME_NOT_FOUND 1814

typedef struct Resource
{
    struct Resource *next;
    char *data;
    int size;
} Resource;

typedef struct Module
{
    char *folder;
    Resource *resources;
} Module;

void *LoadLibraryEx(const char *fileName, void *file, int flags)
{
    struct stat s;
    Module *m;
    if (fileName == NULL || stat(fileName, &s) != 0 || !S_ISDIR(s.st_mode))
    {
        errno = ERROR_MOD_NOT_FOUND;
        return NULL;
    }
    m = calloc(1, sizeof(Module));
    m->folder = strdup(fileName);
    return m;
}

void *LoadLibrary(const char *fileName)
{
    return LoadLibraryEx(fileName, NULL, 0);
}

void *FindResource(Module *m, const char *name, int type)
{
    DIR *dir;
    struct dirent *e;
    Resource *r = NULL;
    if (m == NULL || name == NULL || (dir = opendir(m->folder)) == NULL)
        return NULL;
    while (r == NULL && (e = readdir(dir)) != NULL)
    {
        char *path;
        FILE *f;
        if (strcasecmp(e->d_name, name) != 0 || asprintf(&path, "%s/%s", m->folder, e->d_name) < 0)
            continue;
        if ((f = fopen(path, "rb")) != NULL)
        {
            r = calloc(1, sizeof(Resource));
            fseek(f, 0, SEEK_END);
            r->size = ftell(f);
            rewind(f);
            r->data = malloc(r->size + 1);
            r->size = fread(r->data, 1, r->size, f);
            fclose(f);
            r->next = m->resources;
            m->resources = r;
        }
        free(path);
    }
    closedir(dir);
    if (r == NULL)
        errno = ERROR_RESOURCE_NAME_NOT_FOUND;
    return r;
}

int SizeofResource(Module *m, Resource *r)
{
    return r ? r->size : 0;
}

void *LoadResource(Module *m, Resource *r)
{
    return r ? r->data : NULL;
}

/* Obsolete in Win32: resources are released with their module. */
int FreeResource(void *data)
{
    return 0;
}

int FreeLibrary(Module *m)
{
    if (m == NULL)
        return 0;
    while (m->resources != NULL)
    {
        Resource *r = m->resources;
        m->resources = r->next;
        free(r->data);
        free(r);
    }
    free(m->folder);
    free(m);
    return 1;
}

void CopyMemory(void *destination, const void *source, int length)
{
    if (length > 0)
        memmove(destination, source, length);
}

/* 2052 = zh-CN, the locale the program was made for. */
int GetSystemDefaultLCID(void)
{
    return 2052;
}
