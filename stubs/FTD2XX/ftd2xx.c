/* Stand-in for FTDI's native D2XX driver library (FTD2XX.dll / libftd2xx), built as libFTD2XX.so so
 * that Communication.Ftdi's own [DllImport("FTD2XX")] declarations bind to it under Mono unchanged.
 * It holds only the entry points that Communication.Ftdi declares, and behaves as the driver does
 * when no FTDI device is plugged in: the device list is empty, opening by serial number finds no
 * device, and every call on a device handle fails with FT_INVALID_HANDLE, since no handle was ever
 * opened. The vid/pid pair registered through FT_SetVIDPID is kept as the driver keeps it. */
#include <stdint.h>
#include <stddef.h>

typedef uint32_t FT_STATUS;
typedef void *FT_HANDLE;

enum { FT_OK = 0, FT_INVALID_HANDLE = 1, FT_DEVICE_NOT_FOUND = 2 };

/* This stand-in's own version, 1.0.0, in the driver's 0x00MMmmbb layout. */
#define STUB_LIBRARY_VERSION 0x00010000u

static uint32_t registered_vid, registered_pid;

FT_STATUS FT_SetVIDPID(uint32_t vid, uint32_t pid) { registered_vid = vid; registered_pid = pid; return FT_OK; }
FT_STATUS FT_GetLibraryVersion(uint32_t *version) { *version = STUB_LIBRARY_VERSION; return FT_OK; }

/* No device is attached, so the info list the driver builds is empty. */
FT_STATUS FT_CreateDeviceInfoList(uint32_t *count) { *count = 0; return FT_OK; }
FT_STATUS FT_GetDeviceInfoDetail(uint32_t index, uint32_t *flags, uint32_t *type, uint32_t *id, uint32_t *locId,
                                 char *serial, char *description, FT_HANDLE *handle) { return FT_DEVICE_NOT_FOUND; }
FT_STATUS FT_OpenEx(const char *serial, uint32_t flags, FT_HANDLE *handle) { return FT_DEVICE_NOT_FOUND; }

/* Calls on a device: no handle was ever handed out, so none is valid. */
FT_STATUS FT_Close(FT_HANDLE h) { return FT_INVALID_HANDLE; }
FT_STATUS FT_GetDriverVersion(FT_HANDLE h, uint32_t *version) { return FT_INVALID_HANDLE; }
FT_STATUS FT_Read(FT_HANDLE h, void *buffer, uint32_t toRead, uint32_t *read) { return FT_INVALID_HANDLE; }
FT_STATUS FT_Write(FT_HANDLE h, const void *buffer, uint32_t toWrite, uint32_t *written) { return FT_INVALID_HANDLE; }
FT_STATUS FT_SetBaudRate(FT_HANDLE h, uint32_t baud) { return FT_INVALID_HANDLE; }
FT_STATUS FT_SetDataCharacteristics(FT_HANDLE h, uint8_t wordLength, uint8_t stopBits, uint8_t parity) { return FT_INVALID_HANDLE; }
FT_STATUS FT_SetFlowControl(FT_HANDLE h, uint16_t flow, uint8_t xon, uint8_t xoff) { return FT_INVALID_HANDLE; }
FT_STATUS FT_SetTimeouts(FT_HANDLE h, uint32_t readMs, uint32_t writeMs) { return FT_INVALID_HANDLE; }
FT_STATUS FT_SetLatencyTimer(FT_HANDLE h, uint8_t latency) { return FT_INVALID_HANDLE; }
FT_STATUS FT_GetLatencyTimer(FT_HANDLE h, uint8_t *latency) { return FT_INVALID_HANDLE; }
FT_STATUS FT_SetEventNotification(FT_HANDLE h, uint32_t mask, void *event) { return FT_INVALID_HANDLE; }
FT_STATUS FT_SetBreakOn(FT_HANDLE h) { return FT_INVALID_HANDLE; }
FT_STATUS FT_SetBreakOff(FT_HANDLE h) { return FT_INVALID_HANDLE; }
FT_STATUS FT_Purge(FT_HANDLE h, uint32_t mask) { return FT_INVALID_HANDLE; }
FT_STATUS FT_GetQueueStatus(FT_HANDLE h, uint32_t *rx) { return FT_INVALID_HANDLE; }
FT_STATUS FT_GetStatus(FT_HANDLE h, uint32_t *rx, uint32_t *tx, uint32_t *events) { return FT_INVALID_HANDLE; }
FT_STATUS FT_ResetDevice(FT_HANDLE h) { return FT_INVALID_HANDLE; }
FT_STATUS FT_ResetPort(FT_HANDLE h) { return FT_INVALID_HANDLE; }
FT_STATUS FT_StopInTask(FT_HANDLE h) { return FT_INVALID_HANDLE; }
FT_STATUS FT_RestartInTask(FT_HANDLE h) { return FT_INVALID_HANDLE; }
