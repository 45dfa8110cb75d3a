/*
 * Stand-in for the Windows API entry points that the project imports, for Mono on Linux
 * (mapped by the dllmap entries in Bon.StreamService.exe.config and Bon.InteropServices.dll.config):
 *   kernel32 GetCurrentThreadId, SetThreadExecutionState
 *   shell32  SHGetSpecialFolderPath
 *   winscard SCardEstablishContext, SCardConnectW, SCardDisconnect, SCardReleaseContext:
 *            a smart card reader in which no card is ever inserted.
 */
#define _GNU_SOURCE
#include <stdint.h>
#include <unistd.h>
#include <sys/syscall.h>

typedef uint32_t DWORD;
typedef int32_t LONG;
typedef int32_t BOOL;

#define ES_SYSTEM_REQUIRED   0x00000001u
#define ES_DISPLAY_REQUIRED  0x00000002u
#define ES_USER_PRESENT      0x00000004u
#define ES_CONTINUOUS        0x80000000u

#define SCARD_S_SUCCESS       0x00000000
#define SCARD_E_INVALID_HANDLE ((LONG)0x80100003)
#define SCARD_E_NO_SMARTCARD  ((LONG)0x8010000C)

DWORD GetCurrentThreadId(void)
{
	return (DWORD)syscall(SYS_gettid);
}

/* The continuous state of the calling thread; there is no power manager to tell. */
static __thread DWORD execution_state = ES_CONTINUOUS;

DWORD SetThreadExecutionState(DWORD flags)
{
	DWORD previous = execution_state;
	if (flags & ~(ES_SYSTEM_REQUIRED | ES_DISPLAY_REQUIRED | ES_USER_PRESENT | ES_CONTINUOUS))
		return 0;
	if (flags & ES_CONTINUOUS)
		execution_state = flags;
	return previous;
}

/* Linux has no common (all users) special folders, so every CSIDL is reported as missing. */
BOOL SHGetSpecialFolderPath(void *hwnd, char *path, int csidl, BOOL create)
{
	(void)hwnd; (void)csidl; (void)create;
	if (path)
		path[0] = '\0';
	return 0;
}

LONG SCardEstablishContext(DWORD scope, const void *reserved1, const void *reserved2, intptr_t *context)
{
	(void)scope; (void)reserved1; (void)reserved2;
	*context = 1;
	return SCARD_S_SUCCESS;
}

LONG SCardConnectW(intptr_t context, const uint16_t *reader, DWORD share, DWORD protocols, intptr_t *card, DWORD *active)
{
	(void)reader; (void)share; (void)protocols;
	*card = 0;
	*active = 0;
	return context == 1 ? SCARD_E_NO_SMARTCARD : SCARD_E_INVALID_HANDLE;
}

LONG SCardDisconnect(intptr_t card, DWORD disposition)
{
	(void)disposition;
	return card ? SCARD_S_SUCCESS : SCARD_E_INVALID_HANDLE;
}

LONG SCardReleaseContext(intptr_t context)
{
	return context == 1 ? SCARD_S_SUCCESS : SCARD_E_INVALID_HANDLE;
}
