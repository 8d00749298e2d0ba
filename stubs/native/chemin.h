/*
 * Shared by the native stand-ins (included, not built on its own).
 * The callers build Windows paths ('\' separators) and MONO_IOMAP does not reach native code:
 * chemin_local turns '\' into '/' and, where a part of the path does not exist as written,
 * takes the entry of that folder whose name matches it without regard to case.
 * lire_lignes reads a whole text file as lines (LF or CRLF; the end of line is dropped, and a
 * UTF-8 byte order mark at the start is skipped).
 */
#ifndef CHEMIN_H
#define CHEMIN_H
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <dirent.h>
#include <unistd.h>

#define LG_CHEMIN 4096

static void chemin_local(const char *src, char *dst)
{
    char brut[LG_CHEMIN], *part, *suite;
    size_t i, n = strlen(src);
    if (n >= LG_CHEMIN) n = LG_CHEMIN - 1;
    for (i = 0; i < n; i++) brut[i] = src[i] == '\\' ? '/' : src[i];
    brut[n] = 0;
    strcpy(dst, brut);
    if (access(dst, F_OK) == 0) return;
    strcpy(dst, brut[0] == '/' ? "/" : "");
    for (part = strtok_r(brut, "/", &suite); part; part = strtok_r(NULL, "/", &suite)) {
        size_t lg = strlen(dst);
        DIR *d;
        struct dirent *e;
        snprintf(dst + lg, LG_CHEMIN - lg, "%s", part);
        if (access(dst, F_OK) != 0) {
            dst[lg] = 0;
            d = opendir(lg ? dst : ".");
            while (d && (e = readdir(d)) != NULL)
                if (strcasecmp(e->d_name, part) == 0) break;
            snprintf(dst + lg, LG_CHEMIN - lg, "%s", d && e ? e->d_name : part);
            if (d) closedir(d);
        }
        if (suite && *suite) strncat(dst, "/", LG_CHEMIN - strlen(dst) - 1);
    }
}

static FILE *ouvrir(const char *chemin, const char *mode)
{
    char local[LG_CHEMIN];
    chemin_local(chemin, local);
    return fopen(local, mode);
}

/* Reads the whole file; returns the number of lines (-1 when it cannot be opened).
 * The lines point into *tampon: free(*tampon) and free(*lignes) when done. */
static long lire_lignes(const char *chemin, char ***lignes, char **tampon)
{
    FILE *f = ouvrir(chemin, "rb");
    char *tout, *p, *fin;
    long lg, nb = 0, cap = 64;
    if (!f) return -1;
    fseek(f, 0, SEEK_END);
    lg = ftell(f);
    fseek(f, 0, SEEK_SET);
    tout = malloc(lg + 1);
    lg = (long)fread(tout, 1, lg, f);
    fclose(f);
    tout[lg] = 0;
    *tampon = tout;
    *lignes = malloc(cap * sizeof(char *));
    p = (lg >= 3 && memcmp(tout, "\xEF\xBB\xBF", 3) == 0) ? tout + 3 : tout;
    for (; p < tout + lg; p = fin + 1) {
        fin = memchr(p, '\n', tout + lg - p);
        if (!fin) fin = tout + lg;
        *fin = 0;
        if (fin > p && fin[-1] == '\r') fin[-1] = 0;
        if (nb == cap) *lignes = realloc(*lignes, (cap *= 2) * sizeof(char *));
        (*lignes)[nb++] = p;
    }
    return nb;
}
#endif
