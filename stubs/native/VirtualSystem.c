/*
 * VirtualSystem.c - built as libVirtualSystem.so.
 *
 * A stand-in for VirtualSystem.dll, the native DLL of the offline engine (a host
 * program that is not available here). OfflineHost P/Invokes it through
 * OfflineCoreModule and HMISystemModModule (OfflineHostForm.cs); Mono reaches this
 * library through <dllmap dll="VirtualSystem.dll" target="libVirtualSystem.so"/>.
 *
 * What it does, and no more:
 *  - Cores (LoadCore/InitCore/StartCore/StopCore/DeleteCore/FreeCore): a small table.
 *    InitCore pairs the core with the HMI module loaded for the same firmware folder
 *    (its SV_PATH_WEB equals the core's firmware path) and copies its project path,
 *    project name and offline system folder. StartCore creates the five project files
 *    in the project path when they are missing, and migrates older ones: it adds the
 *    tables and columns the manager queries, and records the firmware version of the
 *    offline system folder ("OfflineSystem_1_6_3" -> 1.6.3, "OfflineSystem_0001" ->
 *    1.5) in the Project table.
 *  - HMI modules (LoadHMISystemMod/FreeHMISystemMod/SYV_*): system variables kept per
 *    module. SV_PORT_WEB, unless set, answers $OFFLINE_WEB_PORT or 8080.
 *  - DAT_ExecuteSQL: runs the given SQL on an existing SQLite file and returns the rows
 *    as XML: <ResultSet><Row Col1="v1" Col2="v2"/>...</ResultSet>, one Row a row, one
 *    attribute a column (NULL values are left out), XML-escaped.
 *
 * Booleans are returned as 4-byte ints (the default marshalling of C# bool).
 */
#include <pthread.h>
#include <sqlite3.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

/* Types.SystemVariable (Types.cs): SV_NATIVE_VARS_FIRST = 0x1000, then counting up. */
#define SV_PATH_WEB          0x1002
#define SV_PATH_PROJECT_NAME 0x1003
#define SV_PATH_PROJECT_PATH 0x1004
#define SV_PATH_SYSTEM       0x1007
#define SV_PORT_WEB          0x1012

#define MAX_CORES   16
#define MAX_MODULES 16
#define MAX_VARS    32

struct var { int id; char *value; };
struct module { int id; int nvars; struct var vars[MAX_VARS]; };
struct core {
    int id;
    int state;                       /* 0 loaded, 1 initialised, 2 running */
    char *firmware, *project_path, *project_name, *system_path;
};

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static struct core cores[MAX_CORES];
static struct module modules[MAX_MODULES];
static int next_core_id = 1, next_module_id = 1;   /* ids are never reused */

static char *dupstr(const char *s) { return strdup(s ? s : ""); }

/* A path as given, or with '\' turned into '/' when only that form exists. */
static void resolve_path(const char *in, char *out, size_t n)
{
    struct stat st;
    snprintf(out, n, "%s", in ? in : "");
    if (stat(out, &st) == 0)
        return;
    for (char *p = out; *p; p++)
        if (*p == '\\')
            *p = '/';
}

/* ---------------------------------------------------------------- HMI modules */

static struct module *find_module(int id)
{
    for (int i = 0; id != 0 && i < MAX_MODULES; i++)
        if (modules[i].id == id)
            return &modules[i];
    return NULL;
}

static const char *module_var(struct module *m, int var)
{
    for (int i = 0; i < m->nvars; i++)
        if (m->vars[i].id == var)
            return m->vars[i].value;
    return NULL;
}

int LoadHMISystemMod(const char *path)
{
    int id = 0;
    (void)path;
    pthread_mutex_lock(&lock);
    for (int i = 0; i < MAX_MODULES; i++) {
        if (modules[i].id == 0) {
            modules[i].id = id = next_module_id++;
            modules[i].nvars = 0;
            break;
        }
    }
    pthread_mutex_unlock(&lock);
    return id;
}

void FreeHMISystemMod(int id)
{
    pthread_mutex_lock(&lock);
    struct module *m = find_module(id);
    if (m) {
        for (int i = 0; i < m->nvars; i++)
            free(m->vars[i].value);
        m->nvars = 0;
        m->id = 0;
    }
    pthread_mutex_unlock(&lock);
}

int SYV_SetSystemVariable(int id, const int *var, const char *value)
{
    int ok = 0;
    pthread_mutex_lock(&lock);
    struct module *m = find_module(id);
    if (m && var) {
        int i = 0;
        while (i < m->nvars && m->vars[i].id != *var)
            i++;
        if (i < MAX_VARS) {
            if (i == m->nvars) {
                m->vars[i].id = *var;
                m->vars[i].value = NULL;
                m->nvars++;
            }
            free(m->vars[i].value);
            m->vars[i].value = dupstr(value);
            ok = 1;
        }
    }
    pthread_mutex_unlock(&lock);
    return ok;
}

int SYV_GetSystemVariable(int id, const int *var, char *buf, int size)
{
    char port[16];
    const char *value = NULL;
    int ok = 0;
    pthread_mutex_lock(&lock);
    struct module *m = find_module(id);
    if (m && var) {
        value = module_var(m, *var);
        if (!value && *var == SV_PORT_WEB) {
            const char *env = getenv("OFFLINE_WEB_PORT");
            char *end = NULL;
            long p = env && *env ? strtol(env, &end, 10) : 0;
            snprintf(port, sizeof port, "%ld", (end && *end == '\0' && p > 0 && p < 65536) ? p : 8080L);
            value = port;
        }
    }
    if (buf && size > 0) {
        buf[0] = '\0';
        if (value) {
            size_t n = strlen(value);
            if (n > (size_t)size - 1) {          /* cut, but not inside a UTF-8 character */
                n = (size_t)size - 1;
                while (n > 0 && ((unsigned char)value[n] & 0xC0) == 0x80)
                    n--;
            }
            memcpy(buf, value, n);
            buf[n] = '\0';
            ok = 1;
        }
    }
    pthread_mutex_unlock(&lock);
    return ok;
}

/* ---------------------------------------------------------------- SQL and XML */

struct text { char *p; size_t len, cap; int failed; };

static void put(struct text *t, const char *s, size_t n)
{
    if (t->failed)
        return;
    if (t->len + n + 1 > t->cap) {
        size_t cap = t->cap ? t->cap : 1024;
        while (t->len + n + 1 > cap)
            cap *= 2;
        char *p = realloc(t->p, cap);
        if (!p) { t->failed = 1; return; }
        t->p = p;
        t->cap = cap;
    }
    memcpy(t->p + t->len, s, n);
    t->len += n;
    t->p[t->len] = '\0';
}

static void puts_(struct text *t, const char *s) { put(t, s, strlen(s)); }

static void put_escaped(struct text *t, const char *s)
{
    for (; s && *s; s++) {
        unsigned char c = (unsigned char)*s;
        switch (c) {
        case '&':  puts_(t, "&amp;"); break;
        case '<':  puts_(t, "&lt;"); break;
        case '>':  puts_(t, "&gt;"); break;
        case '"':  puts_(t, "&quot;"); break;
        case '\'': puts_(t, "&apos;"); break;
        case '\t': puts_(t, "&#9;"); break;
        case '\n': puts_(t, "&#10;"); break;
        case '\r': puts_(t, "&#13;"); break;
        default:
            if (c >= 0x20)                   /* other control characters are not XML */
                put(t, s, 1);
        }
    }
}

/* A column name made into an XML attribute name. */
static void xml_name(const char *col, char *out, size_t n)
{
    size_t j = 0;
    if (!col || !*col || !((*col >= 'A' && *col <= 'Z') || (*col >= 'a' && *col <= 'z') ||
                           *col == '_' || (unsigned char)*col >= 0x80))
        out[j++] = '_';
    for (; col && *col && j + 1 < n; col++) {
        unsigned char c = (unsigned char)*col;
        int ok = (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') ||
                 c == '_' || c == '-' || c == '.' || c >= 0x80;
        out[j++] = ok ? (char)c : '_';
    }
    out[j] = '\0';
}

/* Runs every statement of sql; appends the rows of each to t. 0 on any error. */
static int run_sql(sqlite3 *db, const char *sql, struct text *t)
{
    const char *tail = sql;
    while (tail && *tail) {
        sqlite3_stmt *st = NULL;
        if (sqlite3_prepare_v2(db, tail, -1, &st, &tail) != SQLITE_OK)
            return 0;
        if (!st)                              /* blanks or a comment */
            continue;
        int cols = sqlite3_column_count(st), rc;
        char (*names)[128] = cols ? calloc((size_t)cols, sizeof *names) : NULL;
        for (int i = 0; i < cols && names; i++)
            xml_name(sqlite3_column_name(st, i), names[i], sizeof names[i]);
        while ((rc = sqlite3_step(st)) == SQLITE_ROW) {
            puts_(t, "<Row");
            for (int i = 0; i < cols && names; i++) {
                int dup = 0;
                for (int k = 0; k < i && !dup; k++)
                    dup = strcmp(names[k], names[i]) == 0;
                if (dup || sqlite3_column_type(st, i) == SQLITE_NULL)
                    continue;
                puts_(t, " ");
                puts_(t, names[i]);
                puts_(t, "=\"");
                put_escaped(t, (const char *)sqlite3_column_text(st, i));
                puts_(t, "\"");
            }
            puts_(t, "/>");
        }
        free(names);
        sqlite3_finalize(st);
        if (rc != SQLITE_DONE || (cols && !names))
            return 0;
    }
    return 1;
}

int DAT_ExecuteSQL(int id, const char *dbFile, const char *sql, char *xmlResult, int size, int *reqSize)
{
    char path[4096];
    struct text t = { 0 };
    sqlite3 *db = NULL;
    int known, ok = 0;

    pthread_mutex_lock(&lock);
    known = find_module(id) != NULL;
    pthread_mutex_unlock(&lock);

    if (known && dbFile && *dbFile && sql) {
        resolve_path(dbFile, path, sizeof path);
        /* An existing file only: a wrong path must not leave an empty database behind. */
        if (sqlite3_open_v2(path, &db, SQLITE_OPEN_READWRITE, NULL) == SQLITE_OK) {
            sqlite3_busy_timeout(db, 5000);
            puts_(&t, "<ResultSet>");
            ok = run_sql(db, sql, &t);
            puts_(&t, "</ResultSet>");
            ok = ok && !t.failed;
        }
        sqlite3_close(db);
    }

    size_t need = ok ? t.len + 1 : 1;         /* characters, terminator included */
    if (reqSize)
        *reqSize = (int)need;
    if (xmlResult && size > 0)
        xmlResult[0] = '\0';
    if (ok && (!xmlResult || need > (size_t)size))
        ok = 0;                               /* too small: call again with *reqSize */
    else if (ok)
        memcpy(xmlResult, t.p, need);
    free(t.p);
    return ok;
}

/* ---------------------------------------------------------------- cores */

static struct core *find_core(int id)
{
    for (int i = 0; id != 0 && i < MAX_CORES; i++)
        if (cores[i].id == id)
            return &cores[i];
    return NULL;
}

static void clear_core_binding(struct core *c)
{
    free(c->project_path);
    free(c->project_name);
    free(c->system_path);
    c->project_path = c->project_name = c->system_path = NULL;
}

int LoadCore(const char *path)
{
    int id = 0;
    (void)path;
    pthread_mutex_lock(&lock);
    for (int i = 0; i < MAX_CORES; i++) {
        if (cores[i].id == 0) {
            memset(&cores[i], 0, sizeof cores[i]);
            cores[i].id = id = next_core_id++;
            break;
        }
    }
    pthread_mutex_unlock(&lock);
    return id;
}

int FreeCore(int id)
{
    pthread_mutex_lock(&lock);
    struct core *c = find_core(id);
    if (c) {
        clear_core_binding(c);
        free(c->firmware);
        memset(c, 0, sizeof *c);
    }
    pthread_mutex_unlock(&lock);
    return c != NULL;
}

int InitCore(int id, const char *firmwarePath)
{
    int ok = 0;
    pthread_mutex_lock(&lock);
    struct core *c = find_core(id);
    if (c && c->state != 2) {
        /* The HMI module of the same firmware folder, else the one loaded last. */
        struct module *best = NULL, *last = NULL;
        for (int i = 0; i < MAX_MODULES; i++) {
            struct module *m = &modules[i];
            if (m->id == 0)
                continue;
            const char *web = module_var(m, SV_PATH_WEB);
            if (web && firmwarePath && strcmp(web, firmwarePath) == 0 && (!best || m->id > best->id))
                best = m;
            if (!last || m->id > last->id)
                last = m;
        }
        if (!best)
            best = last;
        free(c->firmware);
        c->firmware = dupstr(firmwarePath);
        clear_core_binding(c);
        if (best) {
            c->project_path = dupstr(module_var(best, SV_PATH_PROJECT_PATH));
            c->project_name = dupstr(module_var(best, SV_PATH_PROJECT_NAME));
            c->system_path = dupstr(module_var(best, SV_PATH_SYSTEM));
        }
        c->state = 1;
        ok = 1;
    }
    pthread_mutex_unlock(&lock);
    return ok;
}

/* ".../OfflineSystem_1_6_3" gives 1,6,3; "OfflineSystem_0001" gives 1,5,0 (GetVersionPathID). */
static int firmware_version(const char *system_path, int v[3])
{
    const char *base = system_path, *prefix = "OfflineSystem_";
    for (const char *p = system_path; p && *p; p++)
        if ((*p == '/' || *p == '\\') && p[1] != '\0' && p[1] != '/' && p[1] != '\\')
            base = p + 1;
    if (!base || strncmp(base, prefix, strlen(prefix)) != 0)
        return 0;
    base += strlen(prefix);
    v[0] = v[1] = v[2] = 0;
    if (strncmp(base, "0001", 4) == 0 && (base[4] == '\0' || base[4] == '/' || base[4] == '\\')) {
        v[0] = 1;
        v[1] = 5;
        return 1;
    }
    return sscanf(base, "%d_%d_%d", &v[0], &v[1], &v[2]) >= 2;
}

static int exec(sqlite3 *db, const char *sql) { return sqlite3_exec(db, sql, NULL, NULL, NULL) == SQLITE_OK; }

/* Project.dat: the Project row (created, or migrated to firmware v) and the System row. */
static int make_project_db(sqlite3 *db, const char *name, const int v[3])
{
    static const char *newer[] = { "ProjectVersion1", "ProjectVersion2", "FirmwareVersion1",
                                   "FirmwareVersion2", "FirmwareVersion3" };
    /* Firmware 1.5 keeps the older layout; later ones mark it with SystemVersion -1. */
    int layout17 = !(v[0] == 1 && v[1] == 5 && v[2] == 0);
    char sql[128];
    sqlite3_stmt *st = NULL;
    int ok, before;

    ok = exec(db, "CREATE TABLE IF NOT EXISTS Project (Name TEXT, SystemVersion INTEGER, UserVersion INTEGER);"
                  "CREATE TABLE IF NOT EXISTS System (ModifiedDate TEXT);");
    for (int i = 0; ok && i < 5; i++) {      /* older files lack these: add, ignore "duplicate" */
        snprintf(sql, sizeof sql, "ALTER TABLE Project ADD COLUMN %s INTEGER DEFAULT 0;", newer[i]);
        exec(db, sql);
    }
    before = sqlite3_total_changes(db);
    ok = ok && sqlite3_prepare_v2(db,
        "INSERT INTO Project (Name, SystemVersion, UserVersion, ProjectVersion1, ProjectVersion2,"
        " FirmwareVersion1, FirmwareVersion2, FirmwareVersion3)"
        " SELECT ?1, ?2, 0, 1, 0, ?3, ?4, ?5 WHERE NOT EXISTS (SELECT 1 FROM Project);", -1, &st, NULL) == SQLITE_OK;
    if (ok) {
        sqlite3_bind_text(st, 1, name, -1, SQLITE_TRANSIENT);
        sqlite3_bind_int(st, 2, layout17 ? -1 : 1);
        for (int i = 0; i < 3; i++)
            sqlite3_bind_int(st, 3 + i, v[i]);
        ok = sqlite3_step(st) == SQLITE_DONE;
    }
    sqlite3_finalize(st);
    st = NULL;
    if (ok && layout17) {
        /* Migration: an older project's SystemVersion.UserVersion becomes its project version. */
        ok = exec(db, "UPDATE Project SET ProjectVersion1 = SystemVersion, ProjectVersion2 = UserVersion,"
                      " SystemVersion = -1 WHERE SystemVersion IS NOT -1;");
        ok = ok && sqlite3_prepare_v2(db,
            "UPDATE Project SET FirmwareVersion1 = ?1, FirmwareVersion2 = ?2, FirmwareVersion3 = ?3"
            " WHERE FirmwareVersion1 IS NOT ?1 OR FirmwareVersion2 IS NOT ?2 OR FirmwareVersion3 IS NOT ?3;",
            -1, &st, NULL) == SQLITE_OK;
        if (ok) {
            for (int i = 0; i < 3; i++)
                sqlite3_bind_int(st, 1 + i, v[i]);
            ok = sqlite3_step(st) == SQLITE_DONE;
        }
        sqlite3_finalize(st);
        st = NULL;
    }
    if (ok && sqlite3_total_changes(db) != before)
        ok = exec(db, "UPDATE System SET ModifiedDate = datetime('now');");
    ok = ok && exec(db, "INSERT INTO System (ModifiedDate) SELECT datetime('now')"
                        " WHERE NOT EXISTS (SELECT 1 FROM System);");
    /* The engine runs the project under the name it was given. */
    ok = ok && sqlite3_prepare_v2(db, "UPDATE Project SET Name = ?1 WHERE Name IS NOT ?1;", -1, &st, NULL) == SQLITE_OK;
    if (ok) {
        sqlite3_bind_text(st, 1, name, -1, SQLITE_TRANSIENT);
        ok = sqlite3_step(st) == SQLITE_DONE;
    }
    sqlite3_finalize(st);
    return ok;
}

/* Creates or migrates one of Define.PROJECT_FILENAMES in dir. */
static int make_file(const char *dir, const char *file, const char *name, const int v[3])
{
    char path[4096];
    sqlite3 *db = NULL;
    int ok;

    snprintf(path, sizeof path, "%s/%s", dir, file);
    if (strcmp(file, "ServerMain.opf") == 0 || strcmp(file, "AlarmLog.dat") == 0) {
        FILE *f = fopen(path, "ab");         /* nothing of them is queried: an empty file */
        if (f)
            fclose(f);
        return f != NULL;
    }
    if (sqlite3_open_v2(path, &db, SQLITE_OPEN_READWRITE | SQLITE_OPEN_CREATE, NULL) != SQLITE_OK) {
        sqlite3_close(db);
        return 0;
    }
    sqlite3_busy_timeout(db, 5000);
    ok = exec(db, "BEGIN;");
    if (strcmp(file, "Project.dat") == 0)
        ok = ok && make_project_db(db, name, v);
    else if (strcmp(file, "UserAdmin.dat") == 0)
        ok = ok && exec(db, "CREATE TABLE IF NOT EXISTS System (ModifiedDate TEXT);"
                            "INSERT INTO System (ModifiedDate) SELECT datetime('now')"
                            " WHERE NOT EXISTS (SELECT 1 FROM System);");
    else                                      /* DeviceConfig.dat */
        ok = ok && exec(db, "CREATE TABLE IF NOT EXISTS Channel (driverName TEXT);");
    ok = ok && exec(db, "COMMIT;");
    if (!ok)
        exec(db, "ROLLBACK;");
    sqlite3_close(db);
    return ok;
}

int StartCore(int id)
{
    static const char *files[] = { "Project.dat", "UserAdmin.dat", "DeviceConfig.dat",
                                   "ServerMain.opf", "AlarmLog.dat" };
    char dir[4096];
    const char *name, *why = NULL;
    struct stat st;
    int v[3], ok = 0;

    pthread_mutex_lock(&lock);
    struct core *c = find_core(id);
    if (!c || c->state == 0)
        why = "not initialised";
    else if (c->state == 2)
        ok = 1;
    else if (!c->project_path || !*c->project_path)
        why = "no project path (SV_PATH_PROJECT_PATH)";
    else if (!firmware_version(c->system_path, v))
        why = "no firmware version (SV_PATH_SYSTEM is not .../OfflineSystem_<version>)";
    else {
        resolve_path(c->project_path, dir, sizeof dir);
        size_t n = strlen(dir);
        while (n > 1 && dir[n - 1] == '/')
            dir[--n] = '\0';
        if (stat(dir, &st) != 0 || !S_ISDIR(st.st_mode))
            why = "the project path is not a folder";
        else {
            /* The project's name: the name variable, else the folder's name. */
            name = c->project_name && *c->project_name ? c->project_name
                 : (strrchr(dir, '/') ? strrchr(dir, '/') + 1 : dir);
            ok = 1;
            for (int i = 0; i < 5; i++)
                ok = make_file(dir, files[i], name, v) && ok;
            if (ok)
                c->state = 2;
            else
                why = "cannot create or migrate the project files";
        }
    }
    pthread_mutex_unlock(&lock);
    if (why)
        fprintf(stderr, "VirtualSystem stand-in: StartCore(%d) failed: %s\n", id, why);
    return ok;
}

int StopCore(int id)
{
    pthread_mutex_lock(&lock);
    struct core *c = find_core(id);
    int ok = c && c->state == 2;
    if (ok)
        c->state = 1;
    pthread_mutex_unlock(&lock);
    return ok;
}

/* Back to the loaded state: InitCore and StartCore may follow again. */
int DeleteCore(int id)
{
    pthread_mutex_lock(&lock);
    struct core *c = find_core(id);
    if (c) {
        clear_core_binding(c);
        c->state = 0;
    }
    pthread_mutex_unlock(&lock);
    return c != NULL;
}
