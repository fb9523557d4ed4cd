/* Stand-in for the sync library lmmcwrp.so: data packages (ZFX_*, CSZFX_*) of SQLite tables.
 * The package is this stand-in's own format, written and read by it alone: the magic LDXZFX1, then
 * per table a record '1' (name, CREATE TABLE sql, column names), one record '4' per row (each value
 * typed: null, integer, real, text, blob) and '5' at its end; '9' ends the package. The record
 * marks are the LMMRecID_* chars that the import reports. Import creates a missing table and
 * replaces the rows of each table in the package with the package's rows, in one transaction. */
#include "lmmcwrp.h"
#include <sqlite3.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define MAGIC "LDXZFX1\n"

typedef struct {
    sqlite3 *db; FILE *f, *log; lmm_cb cb;
    char table[256], state; int recs;
} ZFX;

static void st(ZFX *z, char s) { z->state = s; if (z->cb) z->cb(z); }

int zfxidentify(const char *file) {
    char b[8] = {0}; FILE *f = fopen(file ? file : "", "rb");
    if (!f) return 0;
    size_t n = fread(b, 1, 8, f); fclose(f);
    return n == 8 && !memcmp(b, MAGIC, 8);
}

/* ---- exportação ---- */
void CSZFX_Export_Close(ZFX *z) {
    if (!z) return;
    if (z->f) { putc('9', z->f); fclose(z->f); }
    sqlite3_close(z->db); free(z);
}
ZFX *CSZFX_Export_Open(const char *file, const char *db) {
    ZFX *z = calloc(1, sizeof *z);
    if (!z) return NULL;
    if (sqlite3_open_v2(db ? db : "", &z->db, SQLITE_OPEN_READONLY, NULL) || !(z->f = fopen(file ? file : "", "wb"))) {
        CSZFX_Export_Close(z); return NULL;
    }
    sqlite3_busy_timeout(z->db, 5000);
    fwrite(MAGIC, 1, 8, z->f);
    return z;
}
/* Anexa ao pacote as linhas de "SELECT * FROM tabela <where>"; dict (o dicionário de dados) não é usado. */
int CSZFX_Export_Attach_Table(ZFX *z, const char *t, const char *where, const char *dict) {
    sqlite3_stmt *q = NULL, *c = NULL; int n, rc, ok = 0; (void)dict;
    if (!z || !z->f || !t) return 0;
    char *sql = sqlite3_mprintf("SELECT * FROM \"%w\" %s", t, where ? where : "");
    if (sqlite3_prepare_v2(z->db, "SELECT sql FROM sqlite_master WHERE type = 'table' AND name = ?", -1, &c, NULL) == SQLITE_OK
        && sqlite3_bind_text(c, 1, t, -1, SQLITE_STATIC) == SQLITE_OK && sqlite3_step(c) == SQLITE_ROW
        && sqlite3_prepare_v2(z->db, sql, -1, &q, NULL) == SQLITE_OK) {
        putc('1', z->f); wstr(z->f, t, -1); wstr(z->f, (const char *)sqlite3_column_text(c, 0), -1);
        wi32(z->f, n = sqlite3_column_count(q));
        for (int i = 0; i < n; i++) wstr(z->f, sqlite3_column_name(q, i), -1);
        while ((rc = sqlite3_step(q)) == SQLITE_ROW) {
            putc('4', z->f);
            for (int i = 0; i < n; i++) {
                int ty = sqlite3_column_type(q, i); int64_t v; double d;
                putc(ty, z->f);
                if (ty == SQLITE_INTEGER) { v = sqlite3_column_int64(q, i); fwrite(&v, 8, 1, z->f); }
                else if (ty == SQLITE_FLOAT) { d = sqlite3_column_double(q, i); fwrite(&d, 8, 1, z->f); }
                else if (ty == SQLITE_TEXT) wstr(z->f, (const char *)sqlite3_column_text(q, i), sqlite3_column_bytes(q, i));
                else if (ty == SQLITE_BLOB) wstr(z->f, sqlite3_column_blob(q, i), sqlite3_column_bytes(q, i));
            }
        }
        putc('5', z->f);
        ok = rc == SQLITE_DONE && !ferror(z->f);
    }
    sqlite3_finalize(c); sqlite3_finalize(q); sqlite3_free(sql);
    return ok;
}

/* ---- importação ---- */
ZFX *CSZFX_Import_Open(const char *db, const char *log, lmm_cb cb) {
    ZFX *z = calloc(1, sizeof *z);
    if (!z) return NULL;
    if (sqlite3_open(db ? db : "", &z->db)) { sqlite3_close(z->db); free(z); return NULL; }
    sqlite3_busy_timeout(z->db, 5000);
    if (log && *log) z->log = fopen(log, "a");
    z->cb = cb;
    return z;
}
void CSZFX_SetCSCallback(ZFX *z, lmm_cb cb) { if (z) z->cb = cb; }
const char *CSZFX_Import_Table(ZFX *z) { return z ? z->table : ""; }
int CSZFX_Import_Records(ZFX *z) { return z ? z->recs : 0; }
char CSZFX_Import_Proc_State(ZFX *z) { return z ? z->state : 0; }
void ZFX_Import_Close(ZFX *z) {
    if (!z) return;
    if (z->log) fclose(z->log);
    sqlite3_close(z->db); free(z);
}
/* Lê uma tabela do pacote (depois do '1') para o banco. */
static int table(ZFX *z, FILE *f) {
    char *t = rstr(f, NULL), *cr = rstr(f, NULL), *c, *del; int n = ri32(f), ok = 0, k;
    sqlite3_stmt *q = NULL, *e = NULL; sqlite3_str *ins = sqlite3_str_new(z->db);
    if (!t || !cr || n < 1) goto fim;
    snprintf(z->table, sizeof z->table, "%s", t); z->recs = 0;
    st(z, '1');
    del = sqlite3_mprintf("DELETE FROM \"%w\"", t);
    if (sqlite3_prepare_v2(z->db, "SELECT 1 FROM sqlite_master WHERE type = 'table' AND name = ?", -1, &e, NULL) == SQLITE_OK)
        sqlite3_bind_text(e, 1, t, -1, SQLITE_STATIC);
    k = e && sqlite3_step(e) == SQLITE_ROW;
    ok = (k || sqlite3_exec(z->db, cr, NULL, NULL, NULL) == SQLITE_OK) && sqlite3_exec(z->db, del, NULL, NULL, NULL) == SQLITE_OK;
    sqlite3_free(del);
    sqlite3_str_appendf(ins, "INSERT INTO \"%w\" (", t);
    for (int i = 0; i < n; i++) { c = rstr(f, NULL); sqlite3_str_appendf(ins, "%s\"%w\"", i ? ", " : "", c ? c : ""); ok = ok && c; free(c); }
    sqlite3_str_appendall(ins, ") VALUES (");
    for (int i = 0; i < n; i++) sqlite3_str_appendall(ins, i ? ", ?" : "?");
    sqlite3_str_appendall(ins, ")");
    if (!ok || sqlite3_prepare_v2(z->db, sqlite3_str_value(ins), -1, &q, NULL) != SQLITE_OK) { ok = 0; goto fim; }
    while (ok && (k = getc(f)) == '4') {
        for (int i = 1; i <= n && ok; i++) {
            int ty = getc(f), l; int64_t v; double d; char *s;
            if (ty == SQLITE_INTEGER) ok = fread(&v, 8, 1, f) == 1 && !sqlite3_bind_int64(q, i, v);
            else if (ty == SQLITE_FLOAT) ok = fread(&d, 8, 1, f) == 1 && !sqlite3_bind_double(q, i, d);
            else if (ty == SQLITE_TEXT) ok = (s = rstr(f, &l)) && !sqlite3_bind_text(q, i, s, l, free);
            else if (ty == SQLITE_BLOB) ok = (s = rstr(f, &l)) && !sqlite3_bind_blob(q, i, s, l, free);
            else ok = ty == SQLITE_NULL && !sqlite3_bind_null(q, i);
        }
        ok = ok && sqlite3_step(q) == SQLITE_DONE && sqlite3_reset(q) == SQLITE_OK;
        if (ok && ++z->recs % 100 == 0) st(z, '4');
    }
    ok = ok && k == '5';
    if (ok) { st(z, '4'); st(z, '5'); }
fim:
    if (z->log) fprintf(z->log, "%s: %d registros%s%s\n", t ? t : "?", z->recs, ok ? "" : " - erro: ", ok ? "" : sqlite3_errmsg(z->db));
    sqlite3_finalize(e); sqlite3_finalize(q); sqlite3_free(sqlite3_str_finish(ins)); free(t); free(cr);
    return ok;
}
int ZFX_Import(ZFX *z, const char *file) {
    char b[8]; int c = 0, ok; FILE *f;
    if (!z || !(f = fopen(file ? file : "", "rb"))) return 0;
    ok = fread(b, 1, 8, f) == 8 && !memcmp(b, MAGIC, 8) && sqlite3_exec(z->db, "BEGIN", NULL, NULL, NULL) == SQLITE_OK;
    if (ok) st(z, '0');
    while (ok && (c = getc(f)) == '1') ok = table(z, f);
    fclose(f);
    if (ok && c == '9' && sqlite3_exec(z->db, "COMMIT", NULL, NULL, NULL) == SQLITE_OK) { st(z, '9'); return 1; }
    sqlite3_exec(z->db, "ROLLBACK", NULL, NULL, NULL);
    return 0;
}
