/*
 * Stand-in for trific.dll (native sort DLL of the original install, not available here).
 * int trific(const char* ctlFile, unsigned long long* nbIn, unsigned long long* nbOut), Cdecl.
 * The control file (written by CTrier's callers) holds INPUTFILE(path), OUTPUTFILE(path),
 * FILETYPE(DELIMITED,"0x00" ,"0x0D,0x0A") (records are lines, written with CRLF),
 * one or more KEY(String,ASC,0,offset,length) (0-based; compared byte by byte, a key
 * running past the end of a line is shorter) and optionally FILTER(DUPLICATES,RECORD), which
 * drops records identical to one already kept. The sort is stable. nbIn = records read,
 * nbOut = records written. Returns 0, or 1 (control file), 2 (input), 3 (output).
 */
#include "chemin.h"

#define NB_CLES 16

static int nb_cles, cle_pos[NB_CLES], cle_lg[NB_CLES];

static int comparer_cle(const char *a, const char *b, int k)
{
    size_t la = strlen(a), lb = strlen(b), p = cle_pos[k], n = cle_lg[k];
    size_t na = la > p ? la - p : 0, nb = lb > p ? lb - p : 0;
    int r;
    if (na > n) na = n;
    if (nb > n) nb = n;
    r = memcmp(na ? a + p : "", nb ? b + p : "", na < nb ? na : nb);
    if (r == 0) r = (na > nb) - (na < nb);
    return r;
}

static int comparer(const char *a, const char *b)
{
    int k, r;
    for (k = 0; k < nb_cles; k++)
        if ((r = comparer_cle(a, b, k)) != 0) return r;
    return 0;
}

/* Stable merge sort of the line pointers. */
static void trier(char **t, char **tmp, long n)
{
    long m = n / 2, i = 0, j = m, k = 0;
    if (n < 2) return;
    trier(t, tmp, m);
    trier(t + m, tmp, n - m);
    while (i < m && j < n) tmp[k++] = comparer(t[j], t[i]) < 0 ? t[j++] : t[i++];
    while (i < m) tmp[k++] = t[i++];
    while (j < n) tmp[k++] = t[j++];
    memcpy(t, tmp, n * sizeof(char *));
}

/* Argument of "MOT(...)" on the line, or NULL. */
static char *argument(char *ligne, const char *mot)
{
    size_t n = strlen(mot);
    char *fin;
    while (*ligne == ' ' || *ligne == '\t') ligne++;
    if (strncasecmp(ligne, mot, n) != 0 || ligne[n] != '(') return NULL;
    fin = strrchr(ligne, ')');
    if (fin) *fin = 0;
    return ligne + n + 1;
}

int trific(const char *ctl, unsigned long long *nbIn, unsigned long long *nbOut)
{
    char **cfg, *tcfg, **lignes, *tlig, **tmp, *arg, *entree = NULL, *sortie = NULL;
    char *q;
    long nc, n, i, j, debut = 0, ecrits = 0;
    int filtre = 0;
    FILE *f;

    *nbIn = *nbOut = 0;
    nb_cles = 0;
    if ((nc = lire_lignes(ctl, &cfg, &tcfg)) < 0) return 1;
    for (i = 0; i < nc; i++) {
        if ((arg = argument(cfg[i], "INPUTFILE")) != NULL) entree = arg;
        else if ((arg = argument(cfg[i], "OUTPUTFILE")) != NULL) sortie = arg;
        else if ((arg = argument(cfg[i], "FILTER")) != NULL) filtre = strncasecmp(arg, "DUPLICATES", 10) == 0;
        else if ((arg = argument(cfg[i], "KEY")) != NULL && nb_cles < NB_CLES) {
            char *champ[5];
            int nf = 0;
            for (q = strtok(arg, ","); q && nf < 5; q = strtok(NULL, ",")) champ[nf++] = q;
            if (nf < 2) continue;
            cle_pos[nb_cles] = atoi(champ[nf - 2]);
            cle_lg[nb_cles] = atoi(champ[nf - 1]);
            nb_cles++;
        }
    }
    if (!entree || !sortie) { free(tcfg); free(cfg); return 1; }
    if ((n = lire_lignes(entree, &lignes, &tlig)) < 0) { free(tcfg); free(cfg); return 2; }
    tmp = malloc((n + 1) * sizeof(char *));
    trier(lignes, tmp, n);
    f = ouvrir(sortie, "wb");
    if (f) {
        for (i = 0; i < n; i++) {
            if (i > 0 && comparer(lignes[i], lignes[i - 1]) != 0) debut = i;
            if (filtre) {
                /* identical records have equal keys: look back within this run of equal keys */
                for (j = debut; j < i && strcmp(lignes[j], lignes[i]) != 0; j++) ;
                if (j < i) continue;
            }
            fputs(lignes[i], f);
            fputs("\r\n", f);
            ecrits++;
        }
        if (fclose(f) != 0) f = NULL;
    }
    *nbIn = (unsigned long long)n;
    *nbOut = (unsigned long long)ecrits;
    free(tmp); free(tlig); free(lignes); free(tcfg); free(cfg);
    return f ? 0 : 3;
}
