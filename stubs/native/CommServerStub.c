/*
 * CommServerStub.c: stands in for the COMM Server's COM object, which the OfflineHost manager
 * creates with CoCreateInstance (CLSID {86BAB7CB-374C-4C8A-B1BA-AB53CF028670}) and uses through
 * ICommSetup (UnManaged.cs). The COMM Server is a host program that is not available here.
 * The object keeps one configuration as the bytes of a file:
 *   Load(BSTR file)   reads the file (a file that does not exist is an empty configuration)
 *   Save(BSTR file)   writes the configuration to the file, creating it (empty if empty)
 *   Close()           drops the configuration; the object can Load again
 *   IsValid (get)     VARIANT_TRUE: the stand-in is always there
 * While an object exists, the COMM Server's window "Server Configuration" does (Win32Stub.c).
 * Every method returns an HRESULT. Paths may use '\' (mapped to '/').
 * Built into libWin32Stub.so together with Win32Stub.c, which holds CoCreateInstance.
 */
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <pthread.h>

typedef int32_t HRESULT;
typedef uint16_t WCHAR;
typedef const WCHAR *BSTR;
typedef int16_t VARIANT_BOOL;
typedef struct { uint32_t Data1; uint16_t Data2, Data3; uint8_t Data4[8]; } GUID;

#define INTERNAL __attribute__((visibility("hidden")))

#define S_OK ((HRESULT)0)
#define E_FAIL ((HRESULT)0x80004005)
#define E_POINTER ((HRESULT)0x80004003)
#define E_INVALIDARG ((HRESULT)0x80070057)
#define E_OUTOFMEMORY ((HRESULT)0x8007000E)
#define E_NOINTERFACE ((HRESULT)0x80004002)
#define E_ACCESSDENIED ((HRESULT)0x80070005)
#define HRESULT_PATH_NOT_FOUND ((HRESULT)0x80070003)
#define VARIANT_TRUE ((VARIANT_BOOL)-1)

/* From Win32Stub.c. */
INTERNAL char *w32stub_utf16_to_utf8(const WCHAR *s, size_t n);
INTERNAL char *w32stub_unix_path(const char *path);
INTERNAL void w32stub_commserver_window(int delta);

static const GUID CLSID_CommServer = { 0x86BAB7CB, 0x374C, 0x4C8A, { 0xB1, 0xBA, 0xAB, 0x53, 0xCF, 0x02, 0x86, 0x70 } };
static const GUID IID_IUnknown = { 0x00000000, 0x0000, 0x0000, { 0xC0, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x46 } };
static const GUID IID_ICommSetup = { 0xDE8CD04C, 0x81B3, 0x4B41, { 0x96, 0xFE, 0xE4, 0x6A, 0xC1, 0x71, 0xEE, 0x60 } };

typedef struct CommSetup CommSetup;

/* IUnknown, then ICommSetup in declaration order. */
typedef struct {
    HRESULT (*QueryInterface)(CommSetup *self, const GUID *iid, void **ppv);
    uint32_t (*AddRef)(CommSetup *self);
    uint32_t (*Release)(CommSetup *self);
    HRESULT (*Load)(CommSetup *self, BSTR filename);
    HRESULT (*Save)(CommSetup *self, BSTR filename);
    HRESULT (*Close)(CommSetup *self);
    HRESULT (*get_IsValid)(CommSetup *self, VARIANT_BOOL *valid);
} ICommSetupVtbl;

struct CommSetup {
    const ICommSetupVtbl *vtbl;  /* first: the object's pointer is the interface pointer */
    uint32_t refs;
    pthread_mutex_t lock;
    uint8_t *config;
    size_t config_len;
};

static HRESULT errno_hresult(int err)
{
    return err == EACCES || err == EPERM || err == EROFS ? E_ACCESSDENIED
         : err == ENOENT || err == ENOTDIR ? HRESULT_PATH_NOT_FOUND
         : err == ENOMEM ? E_OUTOFMEMORY : E_FAIL;
}

static char *file_path(BSTR filename)
{
    char *utf8 = filename ? w32stub_utf16_to_utf8(filename, (size_t)-1) : NULL;
    char *path = utf8 ? w32stub_unix_path(utf8) : NULL;
    free(utf8);
    return path;
}

static HRESULT CS_QueryInterface(CommSetup *self, const GUID *iid, void **ppv)
{
    if (!ppv)
        return E_POINTER;
    if (iid && (!memcmp(iid, &IID_IUnknown, sizeof(GUID)) || !memcmp(iid, &IID_ICommSetup, sizeof(GUID)))) {
        self->vtbl->AddRef(self);
        *ppv = self;
        return S_OK;
    }
    *ppv = NULL;
    return E_NOINTERFACE;
}

static uint32_t CS_AddRef(CommSetup *self)
{
    return __atomic_add_fetch(&self->refs, 1, __ATOMIC_SEQ_CST);
}

static uint32_t CS_Release(CommSetup *self)
{
    uint32_t refs = __atomic_sub_fetch(&self->refs, 1, __ATOMIC_SEQ_CST);
    if (!refs) {
        pthread_mutex_destroy(&self->lock);
        free(self->config);
        free(self);
        w32stub_commserver_window(-1);
    }
    return refs;
}

static HRESULT CS_Load(CommSetup *self, BSTR filename)
{
    uint8_t *data = NULL;
    long size = 0;
    HRESULT hr = S_OK;
    char *path = file_path(filename);
    FILE *fp;
    if (!path)
        return filename ? E_OUTOFMEMORY : E_INVALIDARG;
    fp = fopen(path, "rb");
    free(path);
    if (!fp) {
        if (errno != ENOENT)
            return errno_hresult(errno);
    } else {
        if (fseek(fp, 0, SEEK_END) || (size = ftell(fp)) < 0 || fseek(fp, 0, SEEK_SET))
            hr = errno_hresult(errno);
        else if (size && !(data = malloc(size)))
            hr = E_OUTOFMEMORY;
        else if (size && fread(data, 1, size, fp) != (size_t)size)
            hr = E_FAIL;
        fclose(fp);
        if (hr != S_OK) {
            free(data);
            return hr;
        }
    }
    pthread_mutex_lock(&self->lock);
    free(self->config);
    self->config = data;
    self->config_len = (size_t)size;
    pthread_mutex_unlock(&self->lock);
    return S_OK;
}

static HRESULT CS_Save(CommSetup *self, BSTR filename)
{
    HRESULT hr = S_OK;
    char *path = file_path(filename);
    FILE *fp;
    if (!path)
        return filename ? E_OUTOFMEMORY : E_INVALIDARG;
    fp = fopen(path, "wb");
    free(path);
    if (!fp)
        return errno_hresult(errno);
    pthread_mutex_lock(&self->lock);
    if (self->config_len && fwrite(self->config, 1, self->config_len, fp) != self->config_len)
        hr = errno_hresult(errno);
    pthread_mutex_unlock(&self->lock);
    if (fclose(fp) && hr == S_OK)
        hr = errno_hresult(errno);
    return hr;
}

static HRESULT CS_Close(CommSetup *self)
{
    pthread_mutex_lock(&self->lock);
    free(self->config);
    self->config = NULL;
    self->config_len = 0;
    pthread_mutex_unlock(&self->lock);
    return S_OK;
}

static HRESULT CS_get_IsValid(CommSetup *self, VARIANT_BOOL *valid)
{
    (void)self;
    if (!valid)
        return E_POINTER;
    *valid = VARIANT_TRUE;
    return S_OK;
}

static const ICommSetupVtbl commsetup_vtbl = {
    CS_QueryInterface, CS_AddRef, CS_Release, CS_Load, CS_Save, CS_Close, CS_get_IsValid
};

INTERNAL int w32stub_is_commserver_clsid(const GUID *clsid)
{
    return !memcmp(clsid, &CLSID_CommServer, sizeof(GUID));
}

/* A new object, handed out as interface iid (one reference), as a class factory does. */
INTERNAL HRESULT w32stub_commserver_create(const GUID *iid, void **ppv)
{
    HRESULT hr;
    CommSetup *obj = calloc(1, sizeof(CommSetup));
    if (!obj)
        return E_OUTOFMEMORY;
    obj->vtbl = &commsetup_vtbl;
    obj->refs = 1;
    pthread_mutex_init(&obj->lock, NULL);
    w32stub_commserver_window(1);
    hr = obj->vtbl->QueryInterface(obj, iid, ppv);
    obj->vtbl->Release(obj);
    return hr;
}
