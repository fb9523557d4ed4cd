/* Stand-in for the sync library lmmcwrp.so: the client of the LMMS server (MMC_*) and the utilities.
 * The server is a folder on this machine, given by the setting LMMCWRP_SERVER_DIR (default:
 * lmms-server under the working folder). Connect succeeds only to a loopback address with that
 * folder present; login only for a "user:password" line of its file "users". The remote
 * directories are its subfolders: LOG, UPLOAD, DOWNLOAD, ENV, SQL, SYNC, and <user>/POBOX,
 * <user>/RUN, <user>/MAIL. Exec knows "envproc" (delivers the envelope sent as input to the POBOX
 * of its recipient) and the ldxproc commands "carga", "descarga", "atualret" plus the names listed
 * in the file "commands": the input goes to UPLOAD as <user>_<command>_<n>_<input name>, and the
 * output is the reply the server holds in <user>/RUN/<command><extension of the output>. */
#define _GNU_SOURCE
#include "lmmcwrp.h"
#include <arpa/inet.h>
#include <dirent.h>
#include <fnmatch.h>
#include <limits.h>
#include <stdarg.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>
#include <time.h>
#include <unistd.h>

/* ---- comuns ---- */
void wi32(FILE *f, int v) { fwrite(&v, 4, 1, f); }
int ri32(FILE *f) { int v = -1; return fread(&v, 4, 1, f) == 1 ? v : -1; }
void wstr(FILE *f, const char *s, int n) {
    if (!s) s = "";
    if (n < 0) n = strlen(s);
    wi32(f, n); fwrite(s, 1, n, f);
}
char *rstr(FILE *f, int *n) {
    int l = ri32(f); char *s;
    if (l < 0 || !(s = malloc(l + 1))) return NULL;
    if (fread(s, 1, l, f) != (size_t)l) { free(s); return NULL; }
    s[l] = 0; if (n) *n = l;
    return s;
}
long copyn(FILE *in, FILE *out, long n, void (*blk)(void *, long), void *arg) {
    char b[65536]; long t = 0; size_t r;
    while ((n < 0 || t < n) && (r = fread(b, 1, n < 0 || n - t > (long)sizeof b ? sizeof b : (size_t)(n - t), in)) > 0) {
        if (fwrite(b, 1, r, out) != r) return -1;
        t += r;
        if (blk) blk(arg, t);
    }
    return t;
}
const char *base(const char *p) { const char *s = strrchr(p ? p : "", '/'); return s ? s + 1 : (p ? p : ""); }

/* ---- utilitários ---- */
unsigned StrCRC32(const char *s) {
    static unsigned t[256]; unsigned c = 0xFFFFFFFFu;
    if (!t[1]) for (unsigned i = 0; i < 256; i++) { unsigned k = i; for (int j = 0; j < 8; j++) k = k & 1 ? 0xEDB88320u ^ (k >> 1) : k >> 1; t[i] = k; }
    for (; s && *s; s++) c = t[(c ^ (unsigned char)*s) & 0xFF] ^ (c >> 8);
    return c ^ 0xFFFFFFFFu;
}

/* MD5 (RFC 1321) */
typedef struct { uint32_t h[4]; uint64_t n; unsigned char b[64]; } md5;
static const uint32_t MK[64] = {
    0xd76aa478,0xe8c7b756,0x242070db,0xc1bdceee,0xf57c0faf,0x4787c62a,0xa8304613,0xfd469501,0x698098d8,0x8b44f7af,0xffff5bb1,0x895cd7be,0x6b901122,0xfd987193,0xa679438e,0x49b40821,
    0xf61e2562,0xc040b340,0x265e5a51,0xe9b6c7aa,0xd62f105d,0x02441453,0xd8a1e681,0xe7d3fbc8,0x21e1cde6,0xc33707d6,0xf4d50d87,0x455a14ed,0xa9e3e905,0xfcefa3f8,0x676f02d9,0x8d2a4c8a,
    0xfffa3942,0x8771f681,0x6d9d6122,0xfde5380c,0xa4beea44,0x4bdecfa9,0xf6bb4b60,0xbebfbc70,0x289b7ec6,0xeaa127fa,0xd4ef3085,0x04881d05,0xd9d4d039,0xe6db99e5,0x1fa27cf8,0xc4ac5665,
    0xf4292244,0x432aff97,0xab9423a7,0xfc93a039,0x655b59c3,0x8f0ccc92,0xffeff47d,0x85845dd1,0x6fa87e4f,0xfe2ce6e0,0xa3014314,0x4e0811a1,0xf7537e82,0xbd3af235,0x2ad7d2bb,0xeb86d391};
static const unsigned char MS[16] = {7,12,17,22,5,9,14,20,4,11,16,23,6,10,15,21};
static void md5_blk(md5 *c) {
    uint32_t m[16], a = c->h[0], b = c->h[1], cc = c->h[2], d = c->h[3], f, t; int g;
    for (int i = 0; i < 16; i++) m[i] = c->b[i*4] | c->b[i*4+1] << 8 | c->b[i*4+2] << 16 | (uint32_t)c->b[i*4+3] << 24;
    for (int i = 0; i < 64; i++) {
        if (i < 16) { f = (b & cc) | (~b & d); g = i; }
        else if (i < 32) { f = (d & b) | (~d & cc); g = (5*i + 1) % 16; }
        else if (i < 48) { f = b ^ cc ^ d; g = (3*i + 5) % 16; }
        else { f = cc ^ (b | ~d); g = (7*i) % 16; }
        t = d; d = cc; cc = b;
        f += a + MK[i] + m[g]; b += f << MS[i/16*4 + i%4] | f >> (32 - MS[i/16*4 + i%4]); a = t;
    }
    c->h[0] += a; c->h[1] += b; c->h[2] += cc; c->h[3] += d;
}
static void md5_init(md5 *c) { c->h[0] = 0x67452301; c->h[1] = 0xefcdab89; c->h[2] = 0x98badcfe; c->h[3] = 0x10325476; c->n = 0; }
static void md5_add(md5 *c, const void *p, size_t n) {
    for (size_t i = 0; i < n; i++) { c->b[c->n++ % 64] = ((const unsigned char *)p)[i]; if (c->n % 64 == 0) md5_blk(c); }
}
static void md5_hex(md5 *c, char *out) {
    uint64_t bits = c->n * 8; unsigned char z = 0x80;
    md5_add(c, &z, 1); z = 0;
    while (c->n % 64 != 56) md5_add(c, &z, 1);
    for (int i = 0; i < 8; i++) { z = bits >> (8*i); md5_add(c, &z, 1); }
    for (int i = 0; i < 16; i++) sprintf(out + 2*i, "%02x", (c->h[i/4] >> (8*(i%4))) & 0xFF);
}

/* Senha cifrada: "<sal>$<md5 de sal+senha>", com sal de 8 dígitos hexadecimais aleatórios. */
static void cryptsalt(const char *salt, const char *pw, char *out) {
    md5 c; md5_init(&c); md5_add(&c, salt, 8); md5_add(&c, pw ? pw : "", strlen(pw ? pw : ""));
    memcpy(out, salt, 8); out[8] = '$'; md5_hex(&c, out + 9);
}
char *passwdcrypt(const char *pw) {
    static __thread char out[48]; unsigned r = 0; char salt[9];
    if (getentropy(&r, sizeof r)) r = (unsigned)time(NULL) ^ (unsigned)getpid() << 16;
    sprintf(salt, "%08x", r); cryptsalt(salt, pw, out);
    return out;
}
int passwdcmp(const char *pw, const char *crypted) {
    char out[48];
    if (!crypted || strlen(crypted) != 41 || crypted[8] != '$') return 0;
    cryptsalt(crypted, pw, out);
    return strcmp(out, crypted) == 0;
}
char *StrUTF8ToPC1252(const char *s) {
    static const unsigned short hi[32] = {0x20AC,0,0x201A,0x0192,0x201E,0x2026,0x2020,0x2021,0x02C6,0x2030,0x0160,0x2039,0x0152,0,0x017D,0,
                                          0,0x2018,0x2019,0x201C,0x201D,0x2022,0x2013,0x2014,0x02DC,0x2122,0x0161,0x203A,0x0153,0,0x017E,0x0178};
    const unsigned char *p = (const unsigned char *)(s ? s : ""); char *o = malloc(strlen((const char *)p) + 1), *q = o;
    while (o && *p) {
        unsigned u = *p++; int k = u >= 0xF0 ? 3 : u >= 0xE0 ? 2 : u >= 0xC0 ? 1 : 0;
        if (k) u &= 0x3F >> k;
        while (k-- && (*p & 0xC0) == 0x80) u = u << 6 | (*p++ & 0x3F);
        int c = u < 0x80 || (u >= 0xA0 && u <= 0xFF) ? (int)u : '?';
        for (int i = 0; i < 32 && c == '?'; i++) if (hi[i] == u) c = 0x80 + i;
        *q++ = c;
    }
    if (o) *q = 0;
    return o;
}
void StrFree(char *s) { free(s); }
int mystrlen(const char *s) { return s ? (int)strlen(s) : 0; }
/* syncfs(): grava no disco o que o sistema guarda em memória (a de libc toma um fd; esta, nenhum). */
void lmm_syncfs(void) __asm__("syncfs");
void lmm_syncfs(void) { sync(); }

/* ---- cliente do servidor (MMC_*) ---- */
typedef struct {
    char root[PATH_MAX], user[256], resp[512], err[PATH_MAX * 2], dbg[PATH_MAX];
    int conn, logged, profile, timeout, state;
    lmm_cb cb;
    char name[256], date[16], time[16]; int size, transf;          /* arquivo em transferência */
    char fdir[PATH_MAX], mask[256], fname[256], fdate[16], ftime[16]; /* busca */
    int fsize, fn, fi; struct dirent **fl;
} MMC;

static const char *DIRS[] = {0, "LOG", "UPLOAD", "DOWNLOAD", "ENV", "SQL", "POBOX", "RUN", "MAIL", "SYNC"};

static void dbg(MMC *m, const char *s) {
    FILE *f = *m->dbg ? fopen(m->dbg, "a") : NULL;
    if (f) { fprintf(f, "%ld %s\n", (long)time(NULL), s); fclose(f); }
}
static int fail(MMC *m, const char *fmt, ...) {
    va_list a; va_start(a, fmt); vsnprintf(m->err, sizeof m->err, fmt, a); va_end(a);
    dbg(m, m->err);
    return 0;
}
static void prog(MMC *m, int st) { m->state = st; if (m->cb) m->cb(m); }
static void blk(void *m, long t) { ((MMC *)m)->transf = t; prog(m, ((MMC *)m)->state / 100 * 100 + 2); }
static void stamp(time_t t, char *d, char *h) { struct tm tm; localtime_r(&t, &tm); strftime(d, 16, "%Y%m%d", &tm); strftime(h, 16, "%H%M%S", &tm); }
static int isdir(const char *p) { struct stat s; return !stat(p, &s) && S_ISDIR(s.st_mode); }
static int isfile(const char *p) { struct stat s; return !stat(p, &s) && S_ISREG(s.st_mode); }

/* Linha "user:password" do arquivo users com o usuário (sem distinguir caixa) e, se dada, a senha. */
static int finduser(MMC *m, const char *user, const char *pw, char *canon) {
    char p[PATH_MAX + 8], l[1024]; int ok = 0; FILE *f;
    snprintf(p, sizeof p, "%s/users", m->root);
    if (!(f = fopen(p, "r"))) return 0;
    while (!ok && fgets(l, sizeof l, f)) {
        char *c = strchr(l, ':'); if (!c) continue;
        *c++ = 0; c[strcspn(c, "\r\n")] = 0;
        if (*l && !strcasecmp(l, user ? user : "") && (!pw || !strcmp(c, pw))) { ok = 1; snprintf(canon, 256, "%.255s", l); }
    }
    fclose(f);
    return ok;
}
/* Caminho do diretório remoto d (de user, nos diretórios por usuário), criado se faltar; com f, do arquivo f nele. */
static int rpath(MMC *m, const char *user, int d, const char *f, char *out) {
    if (!m->logged) return fail(m, "Usuário não logado no servidor");
    if (d < 1 || d > 9) return fail(m, "Diretório remoto inválido: %d", d);
    if (f && (!*f || strchr(f, '/') || !strcmp(f, ".") || !strcmp(f, ".."))) return fail(m, "Nome de arquivo inválido: %s", f);
    if (d >= 6 && d <= 8) { snprintf(out, PATH_MAX, "%s/%s", m->root, user); mkdir(out, 0777); }
    else snprintf(out, PATH_MAX, "%s", m->root);
    size_t n = strlen(out);
    snprintf(out + n, PATH_MAX - n, "/%s", DIRS[d]); mkdir(out, 0777);
    if (f) { n = strlen(out); snprintf(out + n, PATH_MAX - n, "/%s", f); }
    return 1;
}
/* Transfere src para dst (de from em diante) com o andamento base (200 envio, 300 recebimento). */
static int xfer(MMC *m, const char *src, const char *dst, int st, long from, const char *name) {
    struct stat s; FILE *i = NULL, *o = NULL; long n = -1;
    snprintf(m->name, sizeof m->name, "%s", name); m->size = m->transf = 0;
    prog(m, st);
    if (stat(src, &s) || !S_ISREG(s.st_mode) || !(i = fopen(src, "rb"))) return fail(m, "Arquivo não encontrado: %s", name);
    if (from > s.st_size) from = 0;
    if (!(o = fopen(dst, from ? "ab" : "wb"))) { fclose(i); return fail(m, "Não foi possível gravar %s", dst); }
    m->size = s.st_size; m->transf = from; stamp(s.st_mtime, m->date, m->time);
    prog(m, st + 1);
    fseek(i, from, SEEK_SET);
    n = copyn(i, o, -1, blk, m);
    fclose(i); n = fclose(o) || n < 0 ? -1 : n + from;
    prog(m, st + 3);
    if (n != s.st_size) return fail(m, "Falha ao transferir %s", name);
    prog(m, st + 4);
    return 1;
}

void *MMC_Create(void) { MMC *m = calloc(1, sizeof *m); if (m) m->timeout = 60; return m; }
void MMC_FindClose(MMC *m);
void MMC_Destroy(MMC *m) { if (m) { MMC_FindClose(m); free(m); } }
void MMC_SetProfile(MMC *m, int p) { m->profile = p; }
void MMC_SetMessage(MMC *m, void *h, int n) { (void)m; (void)h; (void)n; }
void MMC_SetTimeout(MMC *m, int t) { m->timeout = t; }
void MMC_SetDebug(MMC *m, const char *f) { snprintf(m->dbg, sizeof m->dbg, "%s", f ? f : ""); }
void MMC_SetCSCallback(MMC *m, lmm_cb cb) { m->cb = cb; }
const char *MMC_ServerVer(MMC *m) { (void)m; return "LMMS stand-in 1.0"; }
const char *MMC_ClientVer(MMC *m) { (void)m; return "lmmcwrp stand-in 1.0"; }
const char *MMC_Response(MMC *m) { return m->resp; }
const char *MMC_ErrorMsg(MMC *m) { return m->err; }
int MMC_Status(MMC *m) { return m->conn + m->logged; }
int MMC_Proc_State(MMC *m) { return m->state; }
const char *MMC_File_Name(MMC *m) { return m->name; }
int MMC_File_Size(MMC *m) { return m->size; }
const char *MMC_File_Date(MMC *m) { return m->date; }
const char *MMC_File_Time(MMC *m) { return m->time; }
int MMC_File_Transf(MMC *m) { return m->transf; }

int MMC_Connect(MMC *m, const char *ip, const char *port, const char *secret) {
    const char *d = getenv("LMMCWRP_SERVER_DIR"); struct in_addr a4; struct in6_addr a6;
    (void)port; (void)secret;
    m->conn = m->logged = 0; *m->err = 0;
    if (!d || !*d) d = "lmms-server";
    if (!ip || !((inet_pton(AF_INET, ip, &a4) == 1 && ntohl(a4.s_addr) >> 24 == 127) || !strcasecmp(ip, "localhost")
                 || (inet_pton(AF_INET6, ip, &a6) == 1 && IN6_IS_ADDR_LOOPBACK(&a6))))
        return fail(m, "Servidor %s fora deste computador", ip ? ip : "");
    if (!realpath(d, m->root) || !isdir(m->root)) return fail(m, "A pasta do servidor %s não existe", d);
    m->conn = 1; dbg(m, "connect");
    return 1;
}
void MMC_Disconnect(MMC *m) { m->conn = m->logged = 0; }
int MMC_Login(MMC *m, const char *user, const char *pw) {
    m->logged = 0;
    if (!m->conn) return fail(m, "Não conectado ao servidor");
    if (!finduser(m, user, pw ? pw : "", m->user)) return fail(m, "Usuário ou senha inválidos: %s", user ? user : "");
    return m->logged = 1;
}
int MMC_Quit(MMC *m) { int l = m->logged; m->logged = 0; return l; }
static int now(MMC *m, int utc) {
    time_t t = time(NULL); struct tm tm;
    if (!m->conn) return fail(m, "Não conectado ao servidor");
    strftime(m->resp, sizeof m->resp, "%Y%m%d%H%M%S", utc ? gmtime_r(&t, &tm) : localtime_r(&t, &tm));
    return 1;
}
int MMC_DateTime(MMC *m) { return now(m, 0); }
int MMC_DateTime_UTC(MMC *m) { return now(m, 1); }
int MMC_Uniq(MMC *m) {
    static unsigned seq; struct timespec t; clock_gettime(CLOCK_REALTIME, &t);
    if (!m->conn) return fail(m, "Não conectado ao servidor");
    snprintf(m->resp, sizeof m->resp, "%lx%05lx%04x%04x", (long)t.tv_sec, t.tv_nsec / 10000, (unsigned)getpid() & 0xFFFF, ++seq & 0xFFFF);
    return 1;
}
int MMC_FileExists(MMC *m, int d, const char *f) { char p[PATH_MAX]; return rpath(m, m->user, d, f, p) && isfile(p); }
int MMC_FileDelete(MMC *m, int d, const char *f) {
    char p[PATH_MAX];
    return rpath(m, m->user, d, f, p) && (!unlink(p) || fail(m, "Não foi possível apagar %s", f));
}
int MMC_FileCmp(MMC *m, const char *local, int d, const char *f) {
    char p[PATH_MAX], a[65536], b[65536]; FILE *x, *y; size_t n, k; int eq = 1;
    if (!rpath(m, m->user, d, f, p) || !(x = fopen(local ? local : "", "rb"))) return 0;
    if (!(y = fopen(p, "rb"))) { fclose(x); return 0; }
    do { n = fread(a, 1, sizeof a, x); k = fread(b, 1, sizeof b, y); eq = n == k && !memcmp(a, b, n); } while (eq && n);
    fclose(x); fclose(y);
    return eq;
}
int MMC_MD5FileSum(MMC *m, int d, const char *f) {
    char p[PATH_MAX], b[65536]; FILE *x; size_t n; md5 c;
    if (!rpath(m, m->user, d, f, p)) return 0;
    if (!(x = fopen(p, "rb"))) return fail(m, "Arquivo não encontrado: %s", f);
    md5_init(&c);
    while ((n = fread(b, 1, sizeof b, x)) > 0) md5_add(&c, b, n);
    fclose(x); md5_hex(&c, m->resp);
    return 1;
}

/* Busca: 0 quando há um arquivo (seus dados em FindFileName/Size/Date/Time), -1 quando não há mais. */
int MMC_FindNext(MMC *m) {
    char p[PATH_MAX + 256]; struct stat s;
    while (m->fi < m->fn) {
        const char *n = m->fl[m->fi++]->d_name;
        snprintf(p, sizeof p, "%s/%s", m->fdir, n);
        if (fnmatch(m->mask, n, FNM_CASEFOLD) || stat(p, &s) || !S_ISREG(s.st_mode)) continue;
        snprintf(m->fname, sizeof m->fname, "%s", n); m->fsize = s.st_size; stamp(s.st_mtime, m->fdate, m->ftime);
        return 0;
    }
    return -1;
}
void MMC_FindClose(MMC *m) {
    for (int i = 0; i < m->fn; i++) free(m->fl[i]);
    free(m->fl); m->fl = NULL; m->fn = m->fi = 0; *m->fname = 0;
}
int MMC_FindFirst(MMC *m, int d, const char *mask) {
    MMC_FindClose(m);
    if (!rpath(m, m->user, d, NULL, m->fdir)) return -1;
    snprintf(m->mask, sizeof m->mask, "%s", mask && *mask ? mask : "*");
    if ((m->fn = scandir(m->fdir, &m->fl, NULL, alphasort)) < 0) { m->fn = 0; return -1; }
    return MMC_FindNext(m);
}
const char *MMC_FindFileName(MMC *m) { return m->fname; }
int MMC_FindFileSize(MMC *m) { return m->fsize; }
const char *MMC_FindFileDate(MMC *m) { return m->fdate; }
const char *MMC_FindFileTime(MMC *m) { return m->ftime; }

int MMC_SendFile(MMC *m, const char *local, int d, const char *f) {
    char p[PATH_MAX];
    return rpath(m, m->user, d, f, p) && xfer(m, local ? local : "", p, 200, 0, f);
}
int MMC_GetFile(MMC *m, int d, const char *f, const char *local) {
    char p[PATH_MAX];
    return rpath(m, m->user, d, f, p) && xfer(m, p, local ? local : "", 300, 0, f);
}
/* Download em fatias: continua de onde o arquivo local parou. 0 = sucesso. */
int MMC_SliceDownload(MMC *m, int d, const char *f, const char *local) {
    char p[PATH_MAX]; struct stat s;
    long from = local && !stat(local, &s) ? s.st_size : 0;
    return rpath(m, m->user, d, f, p) && xfer(m, p, local ? local : "", 300, from, f) ? 0 : -1;
}

/* Comandos ldxproc que o servidor conhece: os fixos e os do arquivo commands. */
static int known(MMC *m, const char *cmd) {
    static const char *fixos[] = {"carga", "descarga", "atualret"};
    char p[PATH_MAX + 16], l[256]; int ok = 0; FILE *f;
    for (int i = 0; i < 3; i++) if (!strcmp(cmd, fixos[i])) return 1;
    snprintf(p, sizeof p, "%s/commands", m->root);
    if ((f = fopen(p, "r"))) {
        while (!ok && fgets(l, sizeof l, f)) { l[strcspn(l, "\r\n")] = 0; ok = *l && !strcmp(l, cmd); }
        fclose(f);
    }
    return ok;
}
static int cp(const char *a, const char *b) {
    FILE *i = fopen(a, "rb"), *o = i ? fopen(b, "wb") : NULL; long n = -1;
    if (o) { n = copyn(i, o, -1, NULL, NULL); if (fclose(o)) n = -1; }
    if (i) fclose(i);
    return n >= 0;
}
int MMC_Exec(MMC *m, int flags, const char *cmd, const char *in, const char *out) {
    char dst[PATH_MAX], rep[PATH_MAX], to[256], nm[512]; struct stat s; int env;
    if (!m->logged) return fail(m, "Usuário não logado no servidor");
    cmd = cmd ? cmd : ""; in = in ? in : ""; out = out ? out : "";
    snprintf(m->name, sizeof m->name, "%s", base(in)); m->size = m->transf = 0; *m->resp = 0;
    prog(m, 400);
    if ((flags & 1) && (stat(in, &s) || !S_ISREG(s.st_mode))) return fail(m, "Arquivo de entrada não encontrado: %s", in);
    if ((env = !strcmp(cmd, "envproc"))) {
        LME *h = CSNLME_reset(in);
        if (!h) return fail(m, "envproc: %s não é um envelope", base(in));
        snprintf(nm, sizeof nm, "%s", lme_get_to(h) ? lme_get_to(h) : ""); CSNLME_lme_close(h);
        if (!finduser(m, nm, NULL, to)) return fail(m, "envproc: destinatário desconhecido: %s", nm);
        if (!rpath(m, to, 6, base(in), dst)) return 0;
    } else if (known(m, cmd)) {
        const char *e = strrchr(base(out), '.');
        snprintf(nm, sizeof nm, "%s%s", cmd, e ? e : "");
        if ((flags & 4) && (!rpath(m, m->user, 7, nm, rep) || !isfile(rep))) return fail(m, "%s: o servidor não tem retorno (%s)", cmd, nm);
        for (int n = 1; ; n++) {
            snprintf(nm, sizeof nm, "%s_%s_%d_%s", m->user, cmd, n, base(in));
            if (!rpath(m, m->user, 2, nm, dst)) return 0;
            if (!(flags & 1) || !isfile(dst)) break;
        }
    } else return fail(m, "Comando desconhecido: %s", cmd);
    prog(m, 401);
    snprintf(m->resp, sizeof m->resp, "%d", (int)getpid()); prog(m, 403);
    if (flags & 1) {
        m->size = s.st_size;
        if (!cp(in, dst)) return fail(m, "Não foi possível enviar %s", base(in));
        m->transf = s.st_size; prog(m, 404);
    }
    prog(m, 405);
    if ((flags & 4) && !env) {
        snprintf(m->name, sizeof m->name, "%s", base(out));
        if (!cp(rep, out)) return fail(m, "Não foi possível gravar %s", out);
        prog(m, 406);
    }
    prog(m, 407); dbg(m, cmd);
    return 1;
}
