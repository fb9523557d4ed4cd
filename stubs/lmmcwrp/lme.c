/* Stand-in for the sync library lmmcwrp.so: message envelope files (lme_*, CSNLME_*).
 * The envelope is this stand-in's own format: the magic LDXLME1, the texts from, to, position,
 * create date, ttl date and subject, the slots (key, value) and the attached files (name, mime
 * type, size, bytes). rewrite gathers what is set and writes the file at close; reset reads it.
 * Slots and objects are numbered from 1. */
#include "lmmcwrp.h"
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

#define MAGIC "LDXLME1\n"
enum { FROM, TO, POSITION, CREATE, TTL, SUBJECT, NCAMPOS };

typedef struct { char *name, *mime, *src; long size, off; } obj;
struct lme {
    char *file, *s[NCAMPOS], **k, **v; obj *o;
    int w, ns, no;
};

int lme_islme(const char *file) {
    char b[8] = {0}; FILE *f = fopen(file ? file : "", "rb");
    if (!f) return 0;
    size_t n = fread(b, 1, 8, f); fclose(f);
    return n == 8 && !memcmp(b, MAGIC, 8);
}
static char *sdup(const char *s) { return strdup(s ? s : ""); }
static void set(LME *h, int i, const char *v) { if (h) { free(h->s[i]); h->s[i] = sdup(v); } }
static const char *get(LME *h, int i) { return h ? h->s[i] : NULL; }

static void fecha(LME *h, int grava) {
    FILE *f = grava ? fopen(h->file, "wb") : NULL;
    if (f) {
        fwrite(MAGIC, 1, 8, f);
        for (int i = 0; i < NCAMPOS; i++) wstr(f, h->s[i], -1);
        wi32(f, h->ns);
        for (int i = 0; i < h->ns; i++) { wstr(f, h->k[i], -1); wstr(f, h->v[i], -1); }
        wi32(f, h->no);
        for (int i = 0; i < h->no; i++) {
            FILE *a = fopen(h->o[i].src, "rb");
            wstr(f, h->o[i].name, -1); wstr(f, h->o[i].mime, -1);
            int64_t n = a && !fseek(a, 0, SEEK_END) ? ftell(a) : 0;
            fwrite(&n, 8, 1, f);
            if (a) { rewind(a); copyn(a, f, n, NULL, NULL); fclose(a); }
        }
        fclose(f);
    }
    for (int i = 0; i < NCAMPOS; i++) free(h->s[i]);
    for (int i = 0; i < h->ns; i++) { free(h->k[i]); free(h->v[i]); }
    for (int i = 0; i < h->no; i++) { free(h->o[i].name); free(h->o[i].mime); free(h->o[i].src); }
    free(h->k); free(h->v); free(h->o); free(h->file); free(h);
}
void CSNLME_lme_close(LME *h) { if (h) fecha(h, h->w); }

LME *CSNLME_rewrite(const char *file) {
    FILE *f = fopen(file ? file : "", "wb"); LME *h;
    if (!f) return NULL;
    fclose(f);
    if ((h = calloc(1, sizeof *h))) { h->file = sdup(file); h->w = 1; }
    return h;
}
LME *CSNLME_reset(const char *file) {
    FILE *f = fopen(file ? file : "", "rb"); LME *h = f ? calloc(1, sizeof *h) : NULL; char b[8]; int ok;
    if (!h) { if (f) fclose(f); return NULL; }
    h->file = sdup(file);
    ok = fread(b, 1, 8, f) == 8 && !memcmp(b, MAGIC, 8);
    for (int i = 0; i < NCAMPOS && ok; i++) ok = (h->s[i] = rstr(f, NULL)) != NULL;
    if (ok && (h->ns = ri32(f)) >= 0) {
        h->k = calloc(h->ns + 1, sizeof *h->k); h->v = calloc(h->ns + 1, sizeof *h->v);
        for (int i = 0; i < h->ns && ok; i++) ok = (h->k[i] = rstr(f, NULL)) && (h->v[i] = rstr(f, NULL));
    } else ok = h->ns = 0;
    if (ok && (h->no = ri32(f)) >= 0) {
        h->o = calloc(h->no + 1, sizeof *h->o);
        for (int i = 0; i < h->no && ok; i++) {
            int64_t n = -1;
            ok = (h->o[i].name = rstr(f, NULL)) && (h->o[i].mime = rstr(f, NULL)) && fread(&n, 8, 1, f) == 1 && n >= 0;
            h->o[i].size = n; h->o[i].off = ftell(f);
            ok = ok && !fseek(f, n, SEEK_CUR);
        }
    } else ok = h->no = 0;
    fclose(f);
    if (!ok) { fecha(h, 0); return NULL; }
    return h;
}

void lme_set_from(LME *h, const char *v) { set(h, FROM, v); }
void lme_set_to(LME *h, const char *v) { set(h, TO, v); }
void lme_set_position(LME *h, const char *v) { set(h, POSITION, v); }
void lme_set_create_date(LME *h, const char *v) { set(h, CREATE, v); }
void lme_set_ttl_date(LME *h, const char *v) { set(h, TTL, v); }
void lme_set_subject(LME *h, const char *v) { set(h, SUBJECT, v); }
const char *lme_get_from(LME *h) { return get(h, FROM); }
const char *lme_get_to(LME *h) { return get(h, TO); }
const char *lme_get_position(LME *h) { return get(h, POSITION); }
const char *lme_get_create_date(LME *h) { return get(h, CREATE); }
const char *lme_get_ttl_date(LME *h) { return get(h, TTL); }
const char *lme_get_subject(LME *h) { return get(h, SUBJECT); }

void lme_set_slot(LME *h, const char *key, const char *val) {
    if (!h) return;
    h->k = realloc(h->k, (h->ns + 1) * sizeof *h->k); h->v = realloc(h->v, (h->ns + 1) * sizeof *h->v);
    h->k[h->ns] = sdup(key); h->v[h->ns++] = sdup(val);
}
int lme_slot_get_count(LME *h) { return h ? h->ns : 0; }
const char *lme_slot_get_key_bynum(LME *h, int n) { return h && n >= 1 && n <= h->ns ? h->k[n - 1] : NULL; }
const char *lme_slot_get_value_bynum(LME *h, int n) { return h && n >= 1 && n <= h->ns ? h->v[n - 1] : NULL; }
const char *lme_slot_get_value_bykey(LME *h, const char *key) {
    for (int i = 0; h && key && i < h->ns; i++) if (!strcmp(h->k[i], key)) return h->v[i];
    return NULL;
}

/* Anexa o arquivo (guardado pelo nome, sem a pasta); o conteúdo é copiado no close. */
int lme_obj_add(LME *h, const char *file, const char *mime) {
    struct stat s;
    if (!h || !h->w || !file || stat(file, &s) || !S_ISREG(s.st_mode)) return 0;
    h->o = realloc(h->o, (h->no + 1) * sizeof *h->o);
    h->o[h->no++] = (obj){sdup(base(file)), sdup(mime), sdup(file), s.st_size, -1};
    return 1;
}
int lme_obj_count(LME *h) { return h ? h->no : 0; }
static obj *ob(LME *h, int n) { return h && n >= 1 && n <= h->no ? &h->o[n - 1] : NULL; }
const char *lme_obj_get_filename(LME *h, int n) { return ob(h, n) ? ob(h, n)->name : NULL; }
const char *lme_obj_get_mimetype(LME *h, int n) { return ob(h, n) ? ob(h, n)->mime : NULL; }
int lme_obj_get_size(LME *h, int n) { return ob(h, n) ? (int)ob(h, n)->size : 0; }
/* Extrai o objeto n para out: dentro da pasta out (se for pasta), senão no arquivo out. */
int lme_obj_extract(LME *h, int n, const char *out) {
    obj *o = ob(h, n); struct stat s; char p[4096]; FILE *i, *f; long c = -1;
    if (!o || !out) return 0;
    if (!stat(out, &s) && S_ISDIR(s.st_mode)) snprintf(p, sizeof p, "%s/%s", out, o->name);
    else snprintf(p, sizeof p, "%s", out);
    if (!(i = fopen(o->off < 0 ? o->src : h->file, "rb"))) return 0;
    if ((f = fopen(p, "wb"))) {
        fseek(i, o->off < 0 ? 0 : o->off, SEEK_SET);
        c = copyn(i, f, o->size, NULL, NULL);
        if (fclose(f)) c = -1;
    }
    fclose(i);
    return c == o->size;
}
int lme_obj_extract_all(LME *h, const char *out) {
    int ok = h != NULL;
    for (int i = 1; h && i <= h->no; i++) ok = lme_obj_extract(h, i, out) && ok;
    return ok;
}
