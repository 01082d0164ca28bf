/*
 * Stand-in for Windows' iphlpapi.dll (Windows only): GetIpNetTable with the Windows signature
 * and row layout, filled from Linux's /proc/net/arp. Mono finds it as libiphlpapi.so on
 * LD_LIBRARY_PATH. Build: gcc -shared -fPIC -o libiphlpapi.so iphlpapi.c
 */
#include <arpa/inet.h>
#include <net/if.h>
#include <net/if_arp.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define NO_ERROR 0
#define ERROR_INVALID_PARAMETER 87
#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_NO_DATA 232

typedef struct {
    unsigned int dwIndex;
    unsigned int dwPhysAddrLen;
    unsigned char bPhysAddr[8];
    unsigned int dwAddr;
    unsigned int dwType; /* 1 other, 2 invalid, 3 dynamic, 4 static */
} MIB_IPNETROW;

typedef struct {
    unsigned int dwNumEntries;
    MIB_IPNETROW table[1];
} MIB_IPNETTABLE;

static int compare_rows(const void *a, const void *b)
{
    unsigned int x = ntohl(((const MIB_IPNETROW *)a)->dwAddr);
    unsigned int y = ntohl(((const MIB_IPNETROW *)b)->dwAddr);
    return x < y ? -1 : x > y;
}

static unsigned int read_rows(MIB_IPNETROW **rows)
{
    char line[256], ip[64], mac[64], mask[64], dev[64];
    unsigned int hwtype, flags, count = 0;
    FILE *f = fopen("/proc/net/arp", "r");

    *rows = NULL;
    if (f == NULL || fgets(line, sizeof line, f) == NULL) {
        if (f != NULL)
            fclose(f);
        return 0;
    }
    while (fgets(line, sizeof line, f) != NULL) {
        MIB_IPNETROW row;
        unsigned int b[6];

        if (sscanf(line, "%63s %x %x %63s %63s %63s", ip, &hwtype, &flags, mac, mask, dev) != 6)
            continue;
        memset(&row, 0, sizeof row);
        if (inet_pton(AF_INET, ip, &row.dwAddr) != 1)
            continue;
        if (sscanf(mac, "%x:%x:%x:%x:%x:%x", &b[0], &b[1], &b[2], &b[3], &b[4], &b[5]) == 6) {
            row.dwPhysAddrLen = 6;
            for (int i = 0; i < 6; i++)
                row.bPhysAddr[i] = (unsigned char)b[i];
        }
        row.dwIndex = if_nametoindex(dev);
        row.dwType = (flags & ATF_PERM) ? 4 : (flags & ATF_COM) ? 3 : 2;
        *rows = realloc(*rows, (count + 1) * sizeof row);
        (*rows)[count++] = row;
    }
    fclose(f);
    return count;
}

unsigned int GetIpNetTable(MIB_IPNETTABLE *pIpNetTable, unsigned int *pdwSize, int bOrder)
{
    MIB_IPNETROW *rows;
    unsigned int count, needed, result = NO_ERROR;

    if (pdwSize == NULL)
        return ERROR_INVALID_PARAMETER;
    count = read_rows(&rows);
    needed = sizeof(unsigned int) + count * sizeof(MIB_IPNETROW);
    if (count == 0) {
        result = ERROR_NO_DATA;
    } else if (pIpNetTable == NULL || *pdwSize < needed) {
        *pdwSize = needed;
        result = ERROR_INSUFFICIENT_BUFFER;
    } else {
        if (bOrder)
            qsort(rows, count, sizeof(MIB_IPNETROW), compare_rows);
        pIpNetTable->dwNumEntries = count;
        memcpy(pIpNetTable->table, rows, count * sizeof(MIB_IPNETROW));
    }
    free(rows);
    return result;
}
