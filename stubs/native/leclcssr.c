/*
 * Stand-in for leclcssr.dll (native RSF check of the original install, not available here).
 * int leclcssr(const char* sRep, const char* sFicEntree, const char* sFicSortie), Cdecl, called by
 * traitement/facture/OControl.ControlFact with the sorted RSF lines: line number (0,9),
 * administrative number (9,20), RSF record from 29 (type at 29). Each record's type must be one
 * of A B C I M P H L and its length the one ORSFType gives (iLongSus). Writes in sRep:
 *  - fact.err: counts, then one readable line per error;
 *  - rsfa.$$$: one line per input line, same order, the line as read except that in A records
 *    the insured person's number (record 21,13) and the birth date (record 53,8) are blanked;
 *  - lsterrfact.txt: one line per error: line number (0,9), administrative number (9,20), then
 *    at 29 the sort key (the line number, 9), the record type (1) and the error code (3):
 *    001 unknown type, 002 wrong length;
 *  - sFicSortie: the lines found without error.
 * Returns 0, 1 when the input cannot be read, 2 when an output cannot be written.
 */
#include <ctype.h>
#include "chemin.h"

static const char TYPES[] = "ABCIMPHL";
static const int LONGUEURS[] = {152, 132, 112, 66, 102, 101, 82, 141};

static FILE *ouvrir_dans(const char *rep, const char *nom)
{
    char chemin[LG_CHEMIN];
    size_t n = strlen(rep);
    snprintf(chemin, sizeof chemin, "%s%s%s", rep,
             n && rep[n - 1] != '\\' && rep[n - 1] != '/' ? "/" : "", nom);
    return ouvrir(chemin, "wb");
}

/* 0 when the line is right, 1 unknown type, 2 wrong length; *attendu = the expected length */
static int controler(const char *l, char *type, int *attendu)
{
    long lg = (long)strlen(l) - 29;
    const char *t;
    *type = lg > 0 ? (char)toupper((unsigned char)l[29]) : ' ';
    t = *type != ' ' ? strchr(TYPES, *type) : NULL;
    if (!t) return 1;
    *attendu = LONGUEURS[t - TYPES];
    return lg != *attendu ? 2 : 0;
}

int leclcssr(const char *sRep, const char *sFicEntree, const char *sFicSortie)
{
    char **lignes, *tout, adm[21], type;
    const char *t;
    long n, i, nb_err = 0, par_type[8] = {0};
    FILE *err, *rsfa, *lst, *sor;
    int ok, code, attendu = 0;

    if ((n = lire_lignes(sFicEntree, &lignes, &tout)) < 0) return 1;
    err = ouvrir_dans(sRep, "fact.err");
    rsfa = ouvrir_dans(sRep, "rsfa.$$$");
    lst = ouvrir_dans(sRep, "lsterrfact.txt");
    sor = ouvrir_dans(sRep, sFicSortie);
    ok = err && rsfa && lst && sor;
    for (i = 0; ok && i < n; i++) {
        if (controler(lignes[i], &type, &attendu)) nb_err++;
        if (type != ' ' && (t = strchr(TYPES, type)) != NULL) par_type[t - TYPES]++;
    }
    if (ok) {
        fprintf(err, "NB D'ENREGISTREMENTS LUS         : %ld\r\n", n);
        for (i = 0; i < 8; i++)
            if (par_type[i]) fprintf(err, "   DONT TYPE %c                 : %ld\r\n", TYPES[i], par_type[i]);
        fprintf(err, "NB D'ENREGISTREMENTS EN ERREUR   : %ld\r\n\r\n", nb_err);
    }
    for (i = 0; ok && i < n; i++) {
        char *l = lignes[i];
        long lg = (long)strlen(l) - 29;
        if ((code = controler(l, &type, &attendu)) != 0) {
            snprintf(adm, sizeof adm, "%.20s", lg > -20 ? l + 9 : "");
            fprintf(lst, "%.9s%20s%.9s%c%03d\r\n", l, adm, l, type, code);
            for (t = adm; *t == ' '; t++) ;
            if (code == 1)
                fprintf(err, "ligne %.9s admin %s [TYPE INCONNU '%c']\r\n", l, t, type);
            else
                fprintf(err, "ligne %.9s admin %s [LONGUEUR INCORRECTE %c : %ld car. trouves, %d attendus]\r\n",
                        l, t, type, lg, attendu);
        }
        else fprintf(sor, "%s\r\n", l);
        if (type == 'A' && lg >= 61) {
            memset(l + 29 + 21, ' ', 13);
            memset(l + 29 + 53, ' ', 8);
        }
        fprintf(rsfa, "%s\r\n", l);
    }
    if (err && fclose(err) != 0) ok = 0;
    if (rsfa && fclose(rsfa) != 0) ok = 0;
    if (lst && fclose(lst) != 0) ok = 0;
    if (sor && fclose(sor) != 0) ok = 0;
    free(tout);
    free(lignes);
    return ok ? 0 : 2;
}
