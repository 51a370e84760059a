/*
 * Stand-in for the loader functions of Windows' kernel32.dll, for running the wrapper on Linux.
 * Built as kernel32.dll.so beside the program, where .NET's DllImport of "kernel32.dll" finds it.
 * It is linked with rpath $ORIGIN, so that dlopen finds Exo_Api.dll in the same folder, as
 * Windows looks in the program's folder.
 */
#include <dlfcn.h>
#include <stddef.h>

void *LoadLibrary(const char *name)
{
    return dlopen(name, RTLD_NOW);
}

void *GetProcAddress(void *module, const char *name)
{
    return dlsym(module, name);
}

int FreeLibrary(void *module)
{
    if (module == NULL)
        return 0;
    return dlclose(module) == 0;
}
