/* Stand-in for the four user32 calls that Util makes: there is no window system menu here,
   so each returns 0 or NULL. Built by gcc as libUser32.so beside the program. */
#include <stddef.h>

void *GetSystemMenu(void *hWnd, int bRevert) { return NULL; }
int GetMenuItemCount(void *hMenu) { return 0; }
void *GetMenuItemID(void *hMenu, int nPos) { return NULL; }
int EnableMenuItem(void *hMenu, void *hMenuItem, int nEnable) { return 0; }
