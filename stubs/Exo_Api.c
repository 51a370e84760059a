/*
 * Stand-in for the printer vendor's Exo_Api.dll and its printer, for running the wrapper on Linux.
 * Built as a shared object named Exo_Api.dll. It exports the ten functions that ExoApiWrapper binds.
 * A printer is a plain folder: the subfolders of $EXO_API_PRINTERS (else "printers" in the current
 * directory) are the printers, by name. What a printer is sent is appended to its file "received";
 * what it sends back is read from its file "reply". When a call fails, errno is set to its error.
 */
#include <dirent.h>
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

#define D_EXO_API_PIO_ERR_INVALIDPARAMETER 0x40000003u
#define D_EXO_API_PIO_ERR_ENDOFENUM 0x40000004u
#define D_EXO_API_PIO_ERR_OPENPRINTERFAILED 0x40000005u
#define D_EXO_API_PIO_ERR_READPRINTERFAILED 0x40000006u
#define D_EXO_API_PIO_ERR_WRITEPRINTERFAILED 0x40000007u

typedef struct
{
    char path[4096];
    long replyRead; /* bytes of "reply" this handle has read or dropped */
} Printer;

typedef struct
{
    struct dirent **names;
    int count;
    int next;
} PrinterEnum;

static uint32_t fail(uint32_t error)
{
    errno = (int)error;
    return error;
}

static const char *printers_folder(void)
{
    const char *folder = getenv("EXO_API_PRINTERS");
    return folder != NULL ? folder : "printers";
}

/* Writes the printer's folder into path; 0 when the printer does not exist. */
static int printer_path(const char *name, char *path, size_t size)
{
    struct stat st;
    if (name == NULL || name[0] == '\0' || strchr(name, '/') != NULL || strcmp(name, ".") == 0 || strcmp(name, "..") == 0)
        return 0;
    snprintf(path, size, "%s/%s", printers_folder(), name);
    if (stat(path, &st) != 0 || !S_ISDIR(st.st_mode))
        return 0;
    return 1;
}

static uint32_t append_received(Printer *printer, const void *data, size_t size)
{
    char path[4200];
    snprintf(path, sizeof(path), "%s/received", printer->path);
    FILE *f = fopen(path, "ab");
    if (f == NULL)
        return fail(D_EXO_API_PIO_ERR_WRITEPRINTERFAILED);
    size_t written = fwrite(data, 1, size, f);
    if (fclose(f) != 0 || written != size)
        return fail(D_EXO_API_PIO_ERR_WRITEPRINTERFAILED);
    return 0;
}

void *Exo_Api_Pio_PrinterOpen(const char *strPrinterName, uint32_t dwOptions, uint32_t dwTimeOutMs)
{
    Printer *printer = calloc(1, sizeof(Printer));
    if (printer == NULL || !printer_path(strPrinterName, printer->path, sizeof(printer->path)))
    {
        free(printer);
        fail(D_EXO_API_PIO_ERR_OPENPRINTERFAILED);
        return NULL;
    }
    return printer;
}

uint32_t Exo_Api_Pio_PrinterClose(void *hPrinterIo)
{
    if (hPrinterIo == NULL)
        return 0;
    free(hPrinterIo);
    return 1;
}

uint32_t Exo_Api_Pio_PrinterWrite(void *hPrinterIo, const uint8_t *pubData, uint32_t nData, uint32_t dwTimeOutMs)
{
    if (hPrinterIo == NULL || pubData == NULL)
        return fail(D_EXO_API_PIO_ERR_INVALIDPARAMETER);
    return append_received(hPrinterIo, pubData, nData);
}

uint32_t Exo_Api_Pio_PrinterPrintImage(void *hPrinterIo, const char *strFileName, uint32_t dwTimeOutMs)
{
    FILE *f = (hPrinterIo != NULL && strFileName != NULL) ? fopen(strFileName, "rb") : NULL;
    if (f == NULL)
        return fail(D_EXO_API_PIO_ERR_INVALIDPARAMETER);
    long size = fseek(f, 0, SEEK_END) == 0 ? ftell(f) : -1;
    char *image = size >= 0 ? malloc((size_t)size + 1) : NULL;
    int read = image != NULL && fseek(f, 0, SEEK_SET) == 0 && fread(image, 1, (size_t)size, f) == (size_t)size;
    fclose(f);
    uint32_t result = read ? append_received(hPrinterIo, image, (size_t)size) : fail(D_EXO_API_PIO_ERR_INVALIDPARAMETER);
    free(image);
    return result;
}

uint32_t Exo_Api_Pio_PrinterRead(void *hPrinterIo, uint8_t *pubData, uint32_t nData, uint32_t dwTimeoutMs)
{
    Printer *printer = hPrinterIo;
    if (printer == NULL)
        return fail(D_EXO_API_PIO_ERR_READPRINTERFAILED);
    char path[4200];
    snprintf(path, sizeof(path), "%s/reply", printer->path);
    FILE *f = fopen(path, "rb");
    if (f == NULL)
        return 0;
    size_t n = 0;
    if (fseek(f, printer->replyRead, SEEK_SET) == 0 && pubData != NULL)
        n = fread(pubData, 1, nData, f);
    fclose(f);
    printer->replyRead += (long)n;
    return (uint32_t)n;
}

uint32_t Exo_Api_Pio_PrinterReadClear(void *hPrinterIo)
{
    Printer *printer = hPrinterIo;
    if (printer == NULL)
        return 0;
    char path[4200];
    struct stat st;
    snprintf(path, sizeof(path), "%s/reply", printer->path);
    if (stat(path, &st) == 0 && st.st_size > printer->replyRead)
        printer->replyRead = (long)st.st_size;
    return 1;
}

void *Exo_Api_Pe_PrinterEnumStart(void)
{
    PrinterEnum *printerEnum = calloc(1, sizeof(PrinterEnum));
    if (printerEnum != NULL)
    {
        printerEnum->count = scandir(printers_folder(), &printerEnum->names, NULL, alphasort);
        if (printerEnum->count < 0)
            printerEnum->count = 0;
    }
    return printerEnum;
}

uint32_t Exo_Api_Pe_PrinterEnumEnd(void *hPrinterEnum)
{
    PrinterEnum *printerEnum = hPrinterEnum;
    if (printerEnum == NULL)
        return 0;
    for (int i = 0; i < printerEnum->count; i++)
        free(printerEnum->names[i]);
    free(printerEnum->names);
    free(printerEnum);
    return 1;
}

uint32_t Exo_Api_Pe_PrinterEnumName(void *hPrinterEnum, uint8_t *pubData, uint32_t nData, uint32_t fReset)
{
    PrinterEnum *printerEnum = hPrinterEnum;
    char path[4096];
    if (printerEnum == NULL || pubData == NULL || nData == 0)
        return fail(D_EXO_API_PIO_ERR_INVALIDPARAMETER);
    if (fReset != 0)
        printerEnum->next = 0;
    while (printerEnum->next < printerEnum->count)
    {
        const char *name = printerEnum->names[printerEnum->next++]->d_name;
        if (printer_path(name, path, sizeof(path)))
        {
            snprintf((char *)pubData, nData, "%s", name);
            return 1;
        }
    }
    return fail(D_EXO_API_PIO_ERR_ENDOFENUM);
}

uint32_t Exo_Api_Pe_ValidatePrinterName(const char *strPrinter)
{
    char path[4096];
    return (uint32_t)printer_path(strPrinter, path, sizeof(path));
}
