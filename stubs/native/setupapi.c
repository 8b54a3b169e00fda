/* Stand-in for Windows' setupapi.dll: the device lists are the `Device` lines of machine.txt in
 * the current directory whose Interface is the GUID asked for (InstanceId, LocationInformation).
 * Errors are left in errno, which Mono hands to Marshal.GetLastWin32Error. */
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_INVALID_PARAMETER 87
#define ERROR_NO_MORE_ITEMS 259
#define SPDRP_LOCATION_INFORMATION 0x0D

typedef struct { uint32_t data1; uint16_t data2, data3; uint8_t data4[8]; } GUID;
typedef struct { int cbSize; GUID classGuid; int devInst; void *reserved; } SP_DEVINFO_DATA;
typedef struct { int count; char (*instanceId)[512]; char (*location)[512]; } DeviceSet;

/* Copies the value of `name=` from a tab-separated line, or "" when the line has none. */
static void field(const char *line, const char *name, char *out, size_t size)
{
    size_t n = strlen(name);
    const char *p = line;
    out[0] = '\0';
    while ((p = strchr(p, '\t')) != NULL) {
        p++;
        if (strncmp(p, name, n) == 0 && p[n] == '=') {
            size_t len = strcspn(p + n + 1, "\t\r\n");
            if (len >= size)
                len = size - 1;
            memcpy(out, p + n + 1, len);
            out[len] = '\0';
            return;
        }
    }
}

void *SetupDiGetClassDevs(const GUID *classGuid, const char *enumerator, void *hwndParent, int flags)
{
    char wanted[64], line[4096], iface[64];
    DeviceSet *set = calloc(1, sizeof *set);
    FILE *f = fopen("machine.txt", "r");

    snprintf(wanted, sizeof wanted, "{%08x-%04x-%04x-%02x%02x-%02x%02x%02x%02x%02x%02x}",
             classGuid->data1, classGuid->data2, classGuid->data3, classGuid->data4[0],
             classGuid->data4[1], classGuid->data4[2], classGuid->data4[3], classGuid->data4[4],
             classGuid->data4[5], classGuid->data4[6], classGuid->data4[7]);
    while (f && fgets(line, sizeof line, f)) {
        if (strncmp(line, "Device\t", 7) != 0)
            continue;
        field(line, "Interface", iface, sizeof iface);
        if (strcasecmp(iface, wanted) != 0)
            continue;
        set->instanceId = realloc(set->instanceId, (set->count + 1) * sizeof *set->instanceId);
        set->location = realloc(set->location, (set->count + 1) * sizeof *set->location);
        field(line, "InstanceId", set->instanceId[set->count], sizeof set->instanceId[0]);
        field(line, "LocationInformation", set->location[set->count], sizeof set->location[0]);
        set->count++;
    }
    if (f)
        fclose(f);
    return set;
}

int SetupDiEnumDeviceInfo(DeviceSet *set, int index, SP_DEVINFO_DATA *data)
{
    if (index < 0 || index >= set->count) {
        errno = ERROR_NO_MORE_ITEMS;
        return 0;
    }
    data->devInst = index;
    return 1;
}

/* Both calls follow the size-query-then-read protocol: a buffer too small reports the size
 * needed, with its terminating NUL, and fails. */
static int copyOut(const char *value, char *buffer, unsigned size, unsigned *required)
{
    unsigned needed = (unsigned)strlen(value) + 1;
    if (required)
        *required = needed;
    if (buffer == NULL || size < needed) {
        errno = ERROR_INSUFFICIENT_BUFFER;
        return 0;
    }
    memcpy(buffer, value, needed);
    return 1;
}

int SetupDiGetDeviceInstanceId(DeviceSet *set, SP_DEVINFO_DATA *data, char *buffer, int size, int *required)
{
    return copyOut(set->instanceId[data->devInst], buffer, (unsigned)size, (unsigned *)required);
}

int SetupDiGetDeviceRegistryProperty(DeviceSet *set, SP_DEVINFO_DATA *data, unsigned property,
                                     unsigned *regDataType, char *buffer, unsigned size, unsigned *required)
{
    *regDataType = 1; /* REG_SZ */
    if (property != SPDRP_LOCATION_INFORMATION) {
        *required = 0;
        errno = ERROR_INVALID_PARAMETER;
        return 0;
    }
    return copyOut(set->location[data->devInst], buffer, size, required);
}

int SetupDiDestroyDeviceInfoList(DeviceSet *set)
{
    if (set == NULL)
        return 0;
    free(set->instanceId);
    free(set->location);
    free(set);
    return 1;
}
