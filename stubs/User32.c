/* Stand-in for the three calls of Windows' User32 that Deploy makes to take away its close box
 * (GetSystemMenu, GetMenuItemCount, RemoveMenu). Windows here have no system menu, so each call
 * answers as User32 does when there is none. stubs/prepare builds it into libUser32.so. */
#include <stddef.h>

void *GetSystemMenu(void *hWnd, int bRevert)
{
	return NULL;
}

int GetMenuItemCount(void *hMenu)
{
	return -1;
}

int RemoveMenu(void *hMenu, int nPosition, unsigned int wFlags)
{
	return 0;
}
