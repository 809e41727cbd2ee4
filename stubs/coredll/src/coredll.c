/* Stand-in for coredll.dll, the Windows CE OS library, on this host: the OS calls that the code
 * P/Invokes, built by coredll.csproj into libcoredll.so (Mono resolves "coredll"/"coredll.dll"
 * to it beside the program). Plain values: there is no CE window manager or native registry here. */
#include <stdint.h>

#define ERROR_SUCCESS 0
#define ERROR_FILE_NOT_FOUND 2

/* The window that has the mouse capture, as set through this library. */
static intptr_t capture;

intptr_t SetCapture(intptr_t hWnd)
{
	intptr_t previous = capture;
	capture = hWnd;
	return previous;
}

intptr_t GetCapture(void)
{
	return capture;
}

/* Window styles belong to the host's window manager: nothing changes, no previous value. */
int32_t SetWindowLong(intptr_t hWnd, int32_t nIndex, int32_t dwNewLong)
{
	return 0;
}

/* The settings live in Mono's registry, which writes its own files. */
int32_t RegFlushKey(intptr_t hKey)
{
	return ERROR_SUCCESS;
}

/* No native CE registry on this host: every key is absent. */
int32_t RegOpenKeyEx(uintptr_t hKey, const void *lpSubKey, uint32_t ulOptions, int32_t samDesired, uintptr_t *phkResult)
{
	return ERROR_FILE_NOT_FOUND;
}

int32_t RegQueryValueEx(uintptr_t hKey, const void *lpValueName, intptr_t lpReserved, int32_t *lpType, uint8_t *lpData, uint32_t *lpcbData)
{
	return ERROR_FILE_NOT_FOUND;
}

int32_t RegCloseKey(uintptr_t hKey)
{
	return ERROR_SUCCESS;
}

/* The host has a full keyboard: present, enabled, with Enter/Esc and letters. */
uint32_t GetKeyboardStatus(void)
{
	return 0x0001 | 0x0002 | 0x0004 | 0x0008;
}
