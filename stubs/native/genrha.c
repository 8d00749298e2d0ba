/*
 * Stand-in for genrha.dll (native RHA generator of the original install, not available here).
 * int genrha(drhs, diris, mois, an, typt, noVersion, drha, dtable), Cdecl, all char*, called by
 * traitement/sejour/OAnoSej through CommunAgrafSSR.AppelDllExternes.goGenrha with the sorted,
 * re-typed RHS file (13-character grouping prefix: GME (0,6), return code (6,3), "M17"/"M18" at
 * 10; then the RHS from 13), the base name F.A.P, the period, the year, the kind of run, the
 * version, the work folder and the tables folder. It does not group with the tables: the grouping
 * is the one of each line's prefix, replaced by the error group 9096Z0 when genrha finds an error
 * on the line (return code = the code's digits) or when the prefix holds no grouping (999).
 * Stays (25,7) are numbered 1, 2, ... in order of appearance (anonymous RHA sequence number);
 * the RHS of a stay are numbered 1, 2, ... Each line is checked against the first RHS of its
 * stay: S600 sex (88), S601 birth date (80), S602 entry date (64), S603 exit date (72, blank
 * allowed), S604 hospitalisation type (94, 1-4), S605 week (115,2: 01-53) and year (117,4: the
 * year or the one before).
 * Writes in drha: <diris>.rha and .tra (one line per input line, same order), .leg, .sta, .log,
 * .dif and .ssrha.tmp (layouts below, 0-based offset/length).
 * Returns -1 when the input (or an output) cannot be opened, 1 when a line is not a re-typed RHS
 * (shorter than 180 or no M17/M18 at 10), 0 otherwise.
 *
 * RHA (228 characters, then the RHS from 135): FINESS 0/9, period 9/2, year 11/4, RHS seq 15/5,
 *   RHA seq 20/9 (right-aligned), GME 29/6 (CM 29/2), return code 35/3, error flag 38/1 ("E"),
 *   blanks 39/13 (OAnoSej.AjouterUm writes authorisation, type and 9 blanks there), RHA seq 52/7,
 *   RHS seq 59/3, week 62/2, week year 64/4, hosp. type 68/1, sex 69/1, entry mode 70/2, exit
 *   mode 72/2, days present in the week 74/1, blanks 75/3, number of genrha errors 78/1, blanks
 *   79/6, blanks 85/9 (AjouterUm writes the geographic FINESS there), blanks 94/7, days present
 *   (Monday first) 101/7, blanks 108/120.
 * TRA (53): RHA seq 0/7, stay no 7/7, RHS seq 14/3, admin no 17/20, week 37/2, week year 39/4,
 *   RHS line number (1-based) 43/10.
 * LEG, one line per RHA line with errors: FINESS;PP;YYYY;RHA seq(7);RHS seq(3);count;code;...
 * DIF, one line per RHA line whose grouping differs from the file's (27): stay no 0/7, week 7/2,
 *   year 9/4, file CM 13/2, file GME 15/3 (GME 2,3), file return 18/2 (last two), genrha CM 20/2,
 *   genrha GME 22/3, genrha return 25/2.
 * SSRHA, one line per stay (79): stay no 0/7, Monday of its first week 7/8, entry date 15/8, exit
 *   date 23/8 (DDMMYYYY, the first one filled in; blank when not out), TYPSEJ 31/1 (1 = out, hospitalisation type 1;
 *   2 = out, other type; 3 = not out), blanks 32/5, then the SHA from 37: FINESS 37/9, period
 *   46/2, year 48/4, RHA seq 52/7, number of RHS 59/3, days present 62/4, hosp. type 66/1, sex
 *   67/1, blanks 68/11.
 * STA: "NAME;count" lines. LOG: short report.
 */
#include <ctype.h>
#include "chemin.h"

#define NB_CODES 6
static const char *CODES[NB_CODES] = {"S600", "S601", "S602", "S603", "S604", "S605"};
static const char *LIBELLES[NB_CODES] = {"Sexe", "Date de naissance", "Date d'entree",
                                        "Date de sortie", "Type d'hospitalisation", "Semaine / annee"};
static const char *EXT[] = {"rha", "tra", "leg", "sta", "log", "dif", "ssrha.tmp"};
enum { RHA, TRA, LEG, STA, LOG, DIF, SSRHA, NB_FIC };

typedef struct {
    long premiere, nb_rhs, jours;
    char sortie[9];
} Sejour;

static int chiffres(const char *s, int n)
{
    int i;
    for (i = 0; i < n; i++)
        if (!isdigit((unsigned char)s[i])) return 0;
    return 1;
}

static int nombre(const char *s, int n)
{
    char tmp[16];
    snprintf(tmp, sizeof tmp, "%.*s", n, s);
    return atoi(tmp);
}

/* days since 1970-01-01 (proleptic Gregorian) and back */
static long jours_depuis(int a, int m, int j)
{
    long era, yoe, doy, doe;
    a -= m <= 2;
    era = (a >= 0 ? a : a - 399) / 400;
    yoe = a - era * 400;
    doy = (153 * (m + (m > 2 ? -3 : 9)) + 2) / 5 + j - 1;
    doe = yoe * 365 + yoe / 4 - yoe / 100 + doy;
    return era * 146097 + doe - 719468;
}

static void date_de(long z, int *a, int *m, int *j)
{
    long era, doe, yoe, doy, mp;
    z += 719468;
    era = (z >= 0 ? z : z - 146096) / 146097;
    doe = z - era * 146097;
    yoe = (doe - doe / 1460 + doe / 36524 - doe / 146096) / 365;
    doy = doe - (365 * yoe + yoe / 4 - yoe / 100);
    mp = (5 * doy + 2) / 153;
    *j = (int)(doy - (153 * mp + 2) / 5 + 1);
    *m = (int)(mp < 10 ? mp + 3 : mp - 9);
    *a = (int)(yoe + era * 400 + (*m <= 2));
}

/* DDMMYYYY */
static int date_valide(const char *s)
{
    int j, m, a, ja, ma, aa;
    if (!chiffres(s, 8)) return 0;
    j = nombre(s, 2); m = nombre(s + 2, 2); a = nombre(s + 4, 4);
    if (m < 1 || m > 12 || j < 1 || a < 1900) return 0;
    date_de(jours_depuis(a, m, j), &aa, &ma, &ja);
    return ja == j && ma == m && aa == a;
}

/* Monday of ISO week sem of year an, as DDMMYYYY (blanks when the week is not valid) */
static void lundi(int an, int sem, char *dst)
{
    long j4 = jours_depuis(an, 1, 4);
    int a, m, j, js = (int)((j4 + 3) % 7 + 7) % 7; /* 0 = lundi (1970-01-01 was a Thursday) */
    if (an < 1900 || sem < 1 || sem > 53) { strcpy(dst, "        "); return; }
    date_de(j4 - js + 7L * (sem - 1), &a, &m, &j);
    sprintf(dst, "%02d%02d%04d", j, m, a);
}

static int est_blanc(const char *s, int n)
{
    int i;
    for (i = 0; i < n; i++)
        if (s[i] != ' ') return 0;
    return 1;
}

int genrha(const char *drhs, const char *diris, const char *mois, const char *an, const char *typt,
           const char *noVersion, const char *drha, const char *dtable)
{
    char **lignes, *tout, chemin[LG_CHEMIN], pp[3], gme[7], ret[4], lu[9];
    long n, i, k, nb_sej = 0, nb_err_rha = 0, nb_dif = 0, nb_termines = 0, nb_jours = 0;
    long par_code[NB_CODES] = {0}, *sej_de, *seq_rhs;
    int *codes, annee = atoi(an), f, ok = 1;
    Sejour *sejours;
    FILE *fic[NB_FIC];

    if ((n = lire_lignes(drhs, &lignes, &tout)) < 0) return -1;
    snprintf(pp, sizeof pp, "%02d", atoi(mois));
    for (f = 0; f < NB_FIC; f++) {
        snprintf(chemin, sizeof chemin, "%s/%s.%s", drha, diris, EXT[f]);
        if ((fic[f] = ouvrir(chemin, "wb")) == NULL) ok = 0;
    }
    if (ok) {
        fprintf(fic[LOG], "------------------------------------------------------------------------\r\n");
        fprintf(fic[LOG], "\t\t\tCOMPTE-RENDU DE GENRHA\r\n\r\n");
        fprintf(fic[LOG], "  Fichier RHS        : %s\r\n  Periode / annee    : %s / %s\r\n", drhs, pp, an);
        fprintf(fic[LOG], "  Type de traitement : %s\r\n  Version            : %s\r\n", typt, noVersion);
        fprintf(fic[LOG], "  Tables             : %s (non utilisees : groupage du fichier)\r\n", dtable);
        fprintf(fic[LOG], "------------------------------------------------------------------------\r\n\r\n");
    }
    for (i = 0; ok && i < n; i++)
        if (strlen(lignes[i]) < 180 || (strncmp(lignes[i] + 10, "M17", 3) && strncmp(lignes[i] + 10, "M18", 3))) {
            fprintf(fic[LOG], "  FORMAT INCORRECT ligne %ld (RHS retraite attendu : M17/M18 en 11, 180 car. au moins)\r\n", i + 1);
            ok = -1;
        }
    if (ok != 1) {
        for (f = 0; f < NB_FIC; f++)
            if (fic[f]) fclose(fic[f]);
        free(tout); free(lignes);
        return ok ? 1 : -1;
    }

    sejours = calloc(n + 1, sizeof(Sejour));
    sej_de = calloc(n + 1, sizeof(long));
    seq_rhs = calloc(n + 1, sizeof(long));
    codes = calloc(n + 1, sizeof(int));
    /* stays, numbering and checks against the first RHS of the stay */
    for (i = 0; i < n; i++) {
        const char *l = lignes[i], *p;
        Sejour *s;
        for (k = nb_sej - 1; k >= 0 && strncmp(lignes[sejours[k].premiere] + 25, l + 25, 7); k--) ;
        if (k < 0) { k = nb_sej++; sejours[k].premiere = i; }
        s = &sejours[k];
        p = lignes[s->premiere];
        sej_de[i] = k;
        seq_rhs[i] = ++s->nb_rhs;
        for (f = 121; f < 128; f++) s->jours += l[f] == '1';
        if ((l[88] != '1' && l[88] != '2') || l[88] != p[88]) codes[i] |= 1;
        if (!date_valide(l + 80) || strncmp(l + 80, p + 80, 8)) codes[i] |= 2;
        if (!date_valide(l + 64) || strncmp(l + 64, p + 64, 8)) codes[i] |= 4;
        if (!est_blanc(l + 72, 8) && (!date_valide(l + 72) || (s->sortie[0] && strncmp(l + 72, s->sortie, 8))))
            codes[i] |= 8;
        if (!est_blanc(l + 72, 8) && !s->sortie[0]) memcpy(s->sortie, l + 72, 8);
        if (l[94] < '1' || l[94] > '4' || l[94] != p[94]) codes[i] |= 16;
        if (!chiffres(l + 115, 6) || nombre(l + 115, 2) < 1 || nombre(l + 115, 2) > 53
            || (nombre(l + 117, 4) != annee && nombre(l + 117, 4) != annee - 1))
            codes[i] |= 32;
    }
    for (i = 0; i < n; i++) {
        const char *l = lignes[i];
        long seq = sej_de[i] + 1;
        int nb = 0, premier = -1, jours = 0;
        for (f = 0; f < NB_CODES; f++)
            if (codes[i] & (1 << f)) { nb++; par_code[f]++; if (premier < 0) premier = f; }
        for (f = 121; f < 128; f++) jours += l[f] == '1';
        nb_jours += jours;
        /* grouping: the file's, unless genrha finds an error or the file has none */
        if (nb) { strcpy(gme, "9096Z0"); memcpy(ret, CODES[premier] + 1, 4); }
        else if (chiffres(l, 4) && l[4] != ' ' && l[5] != ' ' && chiffres(l + 6, 3)) {
            snprintf(gme, sizeof gme, "%.6s", l);
            snprintf(ret, sizeof ret, "%.3s", l + 6);
        }
        else { strcpy(gme, "9096Z0"); strcpy(ret, "999"); }
        fprintf(fic[RHA], "%.9s%s%.4s%05ld  %07ld%-6.6s%-3.3s%c%13s%07ld%03ld%.2s%.4s%c%c%.2s%.2s%d%3s%d%6s%9s%7s%.7s%120s%s\r\n",
                l + 13, pp, an, seq_rhs[i], seq, gme, ret, nb ? 'E' : ' ', "", seq, seq_rhs[i] % 1000,
                l + 115, l + 117, l[94], l[88], l + 103, l + 113, jours, "", nb, "", "", "", l + 121, "", l + 135);
        fprintf(fic[TRA], "%07ld%.7s%03ld%.20s%.2s%.4s%010ld\r\n", seq, l + 25, seq_rhs[i] % 1000, l + 32,
                l + 115, l + 117, i + 1);
        if (nb) {
            nb_err_rha++;
            fprintf(fic[LEG], "%.9s;%s;%.4s;%07ld;%03ld;%d", l + 13, pp, an, seq, seq_rhs[i] % 1000, nb);
            for (f = 0; f < NB_CODES; f++)
                if (codes[i] & (1 << f)) fprintf(fic[LEG], ";%s", CODES[f]);
            fprintf(fic[LEG], "\r\n");
        }
        if (strncmp(gme, l, 6) || strncmp(ret, l + 6, 3)) {
            nb_dif++;
            fprintf(fic[DIF], "%.7s%.2s%.4s%.2s%.3s%.2s%.2s%.3s%.2s\r\n", l + 25, l + 115, l + 117,
                    l, l + 2, l + 7, gme, gme + 2, ret + 1);
        }
    }
    for (k = 0; k < nb_sej; k++) {
        Sejour *s = &sejours[k];
        const char *p = lignes[s->premiere];
        char typsej = !s->sortie[0] ? '3' : p[94] == '1' ? '1' : '2';
        nb_termines += typsej != '3';
        lundi(nombre(p + 117, 4), nombre(p + 115, 2), lu);
        fprintf(fic[SSRHA], "%.7s%s%.8s%-8s%c%5s%.9s%s%.4s%07ld%03ld%04ld%c%c%11s\r\n", p + 25, lu, p + 64,
                s->sortie, typsej, "", p + 13, pp, an, k + 1, s->nb_rhs % 1000, s->jours % 10000,
                p[94], p[88], "");
    }

    fprintf(fic[STA], "NB_RHS_LUS;%ld\r\nNB_SEJOURS;%ld\r\nNB_SEJOURS_TERMINES;%ld\r\n", n, nb_sej, nb_termines);
    fprintf(fic[STA], "NB_RHA;%ld\r\nNB_RHA_EN_ERREUR;%ld\r\nNB_JOURS_PRESENCE;%ld\r\n", n, nb_err_rha, nb_jours);
    for (f = 0; f < NB_CODES; f++) fprintf(fic[STA], "%s;%ld\r\n", CODES[f], par_code[f]);
    fprintf(fic[STA], "NB_GROUPAGES_DIFFERENTS;%ld\r\n", nb_dif);

    fprintf(fic[LOG], "  NB DE RHS LUS                    : %ld\r\n", n);
    fprintf(fic[LOG], "  NB DE SEJOURS                    : %ld (dont %ld termines)\r\n", nb_sej, nb_termines);
    fprintf(fic[LOG], "  NB DE RHA ECRITS                 : %ld\r\n", n);
    fprintf(fic[LOG], "  NB DE RHA EN ERREUR              : %ld\r\n", nb_err_rha);
    for (f = 0; f < NB_CODES; f++)
        if (par_code[f]) fprintf(fic[LOG], "     - [%s - %s] : %ld\r\n", CODES[f], LIBELLES[f], par_code[f]);
    fprintf(fic[LOG], "  NB DE GROUPAGES DIFFERENTS (.dif): %ld\r\n\r\n", nb_dif);
    fprintf(fic[LOG], "  Fichiers ecrits dans %s : %s.rha, .tra, .leg, .sta, .dif, .ssrha.tmp\r\n", drha, diris);

    for (f = 0; f < NB_FIC; f++)
        if (fclose(fic[f]) != 0) ok = 0;
    free(sejours); free(sej_de); free(seq_rhs); free(codes);
    free(tout); free(lignes);
    return ok ? 0 : -1;
}
