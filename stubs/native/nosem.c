/*
 * Stand-in for nosem.dll (native DLL of the original install, not available here).
 * int no_semaine(const char* ddMMyyyy): ISO-8601 year and week of the date, as YYYYWW
 * (callers read Substring(0,4) = year and Substring(4,2) = week). Returns 0 on a bad date.
 */
#include <string.h>
#include <stdlib.h>

static int jour_semaine(int a, int m, int j) /* 1 = lundi ... 7 = dimanche */
{
    static const int t[] = {0, 3, 2, 5, 0, 3, 5, 1, 4, 6, 2, 4};
    int w;
    if (m < 3) a -= 1;
    w = (a + a / 4 - a / 100 + a / 400 + t[m - 1] + j) % 7; /* 0 = dimanche */
    return w == 0 ? 7 : w;
}

static int bissextile(int a) { return (a % 4 == 0 && a % 100 != 0) || a % 400 == 0; }

static int quantieme(int a, int m, int j)
{
    static const int cumul[] = {0, 31, 59, 90, 120, 151, 181, 212, 243, 273, 304, 334};
    return cumul[m - 1] + j + (m > 2 && bissextile(a) ? 1 : 0);
}

static int nb_semaines(int a) /* 53 quand le 1er janvier est un jeudi, ou un mercredi d'une année bissextile */
{
    int p = jour_semaine(a, 1, 1);
    return (p == 4 || (p == 3 && bissextile(a))) ? 53 : 52;
}

int no_semaine(const char *date)
{
    char buf[5];
    int j, m, a, sem;
    if (date == NULL || strlen(date) < 8) return 0;
    memcpy(buf, date, 2); buf[2] = 0; j = atoi(buf);
    memcpy(buf, date + 2, 2); buf[2] = 0; m = atoi(buf);
    memcpy(buf, date + 4, 4); buf[4] = 0; a = atoi(buf);
    if (m < 1 || m > 12 || j < 1 || j > 31 || a < 1) return 0;
    sem = (quantieme(a, m, j) - jour_semaine(a, m, j) + 10) / 7;
    if (sem < 1) { a -= 1; sem = nb_semaines(a); }
    else if (sem > nb_semaines(a)) { a += 1; sem = 1; }
    return a * 100 + sem;
}
