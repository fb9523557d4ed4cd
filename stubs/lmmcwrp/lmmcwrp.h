/* Stand-in for the sync library lmmcwrp.so: what its parts (lmmcwrp.c, zfx.c, lme.c) share. */
#ifndef LMMCWRP_H
#define LMMCWRP_H
#include <stdio.h>

typedef void (*lmm_cb)(void *);

#pragma GCC visibility push(hidden)
/* Números e textos gravados nos pacotes e envelopes: int32, int64 e texto com tamanho. */
void wi32(FILE *f, int v);
int ri32(FILE *f);
void wstr(FILE *f, const char *s, int n);
char *rstr(FILE *f, int *n);
/* Copia n bytes (n < 0: até o fim) de in para out; blk, se dado, é chamado a cada bloco. */
long copyn(FILE *in, FILE *out, long n, void (*blk)(void *, long), void *arg);
const char *base(const char *p);
#pragma GCC visibility pop

typedef struct lme LME;
LME *CSNLME_reset(const char *file);
const char *lme_get_to(LME *h);
void CSNLME_lme_close(LME *h);
#endif
