/*
 * Stand-in for the two Windows INI calls of kernel32 that Ini/IniFile.cs imports
 * ([DllImport("kernel32")], Winapi = Cdecl here, strings marshalled by Mono as UTF-8 char*).
 * Built as libkernel32.so, the name Mono looks for when asked for "kernel32".
 *
 * int GetPrivateProfileString(section, key, default, char* buffer, int size, file):
 *   the value of key= in [section] (names compared without regard to case, blanks around the
 *   value dropped), else the default; at most size-1 bytes and a 0 are copied; returns the
 *   number of bytes copied.
 * long long WritePrivateProfileString(section, key, value, file): sets key=value in [section],
 *   adding the key at the end of the section, or the section at the end of the file, or creating
 *   the file. The other lines are kept as they are. Returns 1, or 0
 *   when the file cannot be written.
 */
#include <ctype.h>
#include "chemin.h"

static char *sans_blancs(char *s)
{
    char *fin;
    while (isspace((unsigned char)*s)) s++;
    fin = s + strlen(s);
    while (fin > s && isspace((unsigned char)fin[-1])) *--fin = 0;
    return s;
}

/* 1 when the line is "[section]" */
static int est_section(const char *ligne, const char *section)
{
    char tmp[1024], *s;
    snprintf(tmp, sizeof tmp, "%s", ligne);
    s = sans_blancs(tmp);
    if (*s != '[') return 0;
    if (!section) return 1;
    s = strchr(s + 1, ']') ? s + 1 : NULL;
    if (!s) return 0;
    *strchr(s, ']') = 0;
    return strcasecmp(sans_blancs(s), section) == 0;
}

/* Value of the line when it is "key=value" (in a copy), else NULL. */
static char *valeur_cle(const char *ligne, const char *cle, char *tmp, size_t lg)
{
    char *egal;
    snprintf(tmp, lg, "%s", ligne);
    if ((egal = strchr(tmp, '=')) == NULL) return NULL;
    *egal = 0;
    return strcasecmp(sans_blancs(tmp), cle) == 0 ? sans_blancs(egal + 1) : NULL;
}

int GetPrivateProfileString(const char *section, const char *cle, const char *defaut,
                            char *tampon, int taille, const char *fichier)
{
    char **lignes, *tout = NULL, tmp[4096];
    const char *val = defaut;
    long n, i;
    int dans = 0, lg;
    n = lire_lignes(fichier, &lignes, &tout);
    for (i = 0; i < n; i++) {
        char *v;
        if (est_section(lignes[i], NULL)) dans = est_section(lignes[i], section);
        else if (dans && (v = valeur_cle(lignes[i], cle, tmp, sizeof tmp)) != NULL) { val = v; break; }
    }
    lg = (int)strlen(val);
    if (lg > taille - 1) {
        lg = taille - 1;
        while (lg > 0 && ((unsigned char)val[lg] & 0xC0) == 0x80) lg--; /* whole UTF-8 characters */
    }
    memcpy(tampon, val, lg);
    tampon[lg] = 0;
    if (n >= 0) { free(tout); free(lignes); }
    return lg;
}

long long WritePrivateProfileString(const char *section, const char *cle, const char *valeur,
                                    const char *fichier)
{
    char **lignes = NULL, *tout = NULL, tmp[4096];
    long n, i, fin_section = -1, trouvee = -1;
    int dans = 0;
    FILE *f;
    n = lire_lignes(fichier, &lignes, &tout);
    for (i = 0; i < n; i++) {
        if (est_section(lignes[i], NULL)) {
            dans = est_section(lignes[i], section);
            if (dans) fin_section = i;
        }
        else if (dans) {
            if (trouvee < 0 && valeur_cle(lignes[i], cle, tmp, sizeof tmp)) trouvee = i;
            snprintf(tmp, sizeof tmp, "%s", lignes[i]);
            if (*sans_blancs(tmp)) fin_section = i;
        }
    }
    if ((f = ouvrir(fichier, "wb")) == NULL) {
        if (n >= 0) { free(tout); free(lignes); }
        return 0;
    }
    for (i = 0; i < n; i++) {
        if (i == trouvee) {
            fprintf(f, "%s=%s\r\n", cle, valeur);
            continue;
        }
        fprintf(f, "%s\r\n", lignes[i]);
        if (i == fin_section && trouvee < 0) fprintf(f, "%s=%s\r\n", cle, valeur);
    }
    if (fin_section < 0) fprintf(f, "[%s]\r\n%s=%s\r\n", section, cle, valeur);
    fclose(f);
    if (n >= 0) { free(tout); free(lignes); }
    return 1;
}
