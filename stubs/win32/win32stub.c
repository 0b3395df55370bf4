/*
 * Plain stand-in for the Windows API functions that WinOxy's Win32.cs imports from User32,
 * Kernel32 and Gdi32, which do not exist under Mono. WinOxy.exe.config maps those libraries
 * here (dllmap). Each entry point attaches the calling thread to Mono and hands the call to
 * the managed half, Win32Stub.dll (Win32Stub.cs, beside this library), which passes the
 * messages on to Mono's own window system so that they reach the form's WndProc.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdint.h>
#include <string.h>
#include <mono/jit/jit.h>
#include <mono/metadata/appdomain.h>
#include <mono/metadata/assembly.h>
#include <mono/metadata/object.h>
#include <mono/metadata/threads.h>

static MonoClass *api;
static MonoDomain *api_domain;

/* The managed half is loaded into the calling thread's application domain, where its forms are. */
static MonoClass *get_api(void)
{
    MonoDomain *domain = mono_domain_get();
    if (domain == NULL) {
        domain = mono_get_root_domain();
        mono_thread_attach(domain);
    }
    if (api == NULL || api_domain != domain) {
        Dl_info info;
        char path[4096];
        dladdr((void *)get_api, &info);
        strncpy(path, info.dli_fname, sizeof(path) - 32);
        path[sizeof(path) - 32] = 0;
        char *slash = strrchr(path, '/');
        strcpy(slash ? slash + 1 : path, "Win32Stub.dll");
        MonoAssembly *assembly = mono_domain_assembly_open(domain, path);
        api = mono_class_from_name(mono_assembly_get_image(assembly), "Win32Stub", "Api");
        api_domain = domain;
    }
    return api;
}

/* Calls Win32Stub.Api.<name> with argc arguments; every such method returns int. */
static int call(const char *name, int argc, void **args)
{
    MonoMethod *method = mono_class_get_method_from_name(get_api(), name, argc);
    MonoObject *exc = NULL;
    MonoObject *result = mono_runtime_invoke(method, NULL, args, &exc);
    if (exc != NULL || result == NULL)
        return 0;
    return *(int *)mono_object_unbox(result);
}

int SendMessage(intptr_t hwnd, unsigned int msg, int wparam, int lparam)
{
    void *args[] = { &hwnd, &msg, &wparam, &lparam };
    return call("SendMessage", 4, args);
}

int PostMessage(intptr_t hwnd, unsigned int msg, int wparam, int lparam)
{
    void *args[] = { &hwnd, &msg, &wparam, &lparam };
    return call("PostMessage", 4, args);
}

int GetWindowRect(intptr_t hwnd, intptr_t rect)
{
    void *args[] = { &hwnd, &rect };
    return call("GetWindowRect", 2, args);
}

int EnumWindows(intptr_t callback, int lparam)
{
    void *args[] = { &callback, &lparam };
    return call("EnumWindows", 2, args);
}

int GetWindowText(intptr_t hwnd, char *buffer, int size)
{
    intptr_t text = (intptr_t)buffer;
    void *args[] = { &hwnd, &text, &size };
    return call("GetWindowText", 3, args);
}

int GlobalAddAtom(const char *name)
{
    intptr_t text = (intptr_t)name;
    void *args[] = { &text };
    return call("GlobalAddAtom", 1, args);
}

int GlobalGetAtomName(int atom, char *buffer, int size)
{
    intptr_t text = (intptr_t)buffer;
    void *args[] = { &atom, &text, &size };
    return call("GlobalGetAtomName", 3, args);
}

int GlobalDeleteAtom(int atom)
{
    void *args[] = { &atom };
    return call("GlobalDeleteAtom", 1, args);
}

/* GDI: the bitmap selected into a DC receives WM_PRINT's picture. */
intptr_t SelectObject(intptr_t dc, intptr_t object)
{
    void *args[] = { &dc, &object };
    call("SelectObject", 2, args);
    return object;
}

int DeleteObject(intptr_t object)
{
    void *args[] = { &object };
    return call("DeleteObject", 1, args);
}
