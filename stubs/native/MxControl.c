/* Stand-in for the board's I/O driver MxControl.dll. CMOS byte N is byte N of cmos.bin in the
 * current directory (256 bytes, read on each get and written through on each set; a missing file
 * reads as zeros). Plain ports are held in memory, so a read gives back what was last written.
 * Speaker (ports 0x42/0x61) and other port writes are reported on stderr. */
#include <stdio.h>
#include <stdint.h>

static uint8_t ports[0x10000];
static int divisor, divisorHigh;

void *mxGeneralIoOpen(void)
{
    return ports;
}

void mxGeneralIoClose(void *handle)
{
}

int mxGetIndexedIoData(void *handle, uint8_t indexAddr, uint8_t index, uint8_t dataAddr, uint8_t *pData)
{
    FILE *f = fopen("cmos.bin", "rb");
    *pData = 0;
    if (f) {
        if (fseek(f, index, SEEK_SET) != 0 || fread(pData, 1, 1, f) != 1)
            *pData = 0;
        fclose(f);
    }
    return 1;
}

int mxSetIndexedIoData(void *handle, uint8_t indexAddr, uint8_t index, uint8_t dataAddr, uint8_t data)
{
    uint8_t cmos[256] = { 0 };
    FILE *f = fopen("cmos.bin", "rb");
    if (f) {
        fread(cmos, 1, sizeof cmos, f);
        fclose(f);
    }
    cmos[index] = data;
    f = fopen("cmos.bin", "wb");
    if (!f)
        return 0;
    fwrite(cmos, 1, sizeof cmos, f);
    fclose(f);
    return 1;
}

int mxGetIoData(void *handle, int addr, uint8_t *pData, int dataLength)
{
    int i;
    for (i = 0; i < dataLength; i++)
        pData[i] = ports[(addr + i) & 0xFFFF];
    return 1;
}

int mxSetIoData(void *handle, int addr, int data, int dataLength)
{
    ports[addr & 0xFFFF] = (uint8_t)data;

    if (addr == 0x42) {
        /* The timer divisor comes low byte first, then high byte. */
        divisor = divisorHigh ? (divisor & 0xFF) | ((data & 0xFF) << 8) : (data & 0xFF);
        divisorHigh = !divisorHigh;
    }
    if (addr == 0x61 && (data & 3) == 3)
        fprintf(stderr, "speaker on %d Hz\n", divisor ? 1193180 / divisor : 0);
    else if (addr == 0x61 && (data & 3) == 0)
        fprintf(stderr, "speaker off\n");
    else
        fprintf(stderr, "port 0x%02X <- 0x%02X\n", addr, data & 0xFF);
    fflush(stderr);
    return 1;
}
