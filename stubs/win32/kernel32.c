/* Stand-in for kernel32.dll's IsWow64Process (Utils.Win32.NativeMethods), answered from the
   process itself: a 32-bit process on a 64-bit kernel is the WOW64 case. */
#include <string.h>
#include <sys/utsname.h>

int IsWow64Process(void *process, int *wow64)
{
	struct utsname u;
	if (uname(&u) != 0)
		return 0;
	*wow64 = sizeof(void *) == 4 && strstr(u.machine, "64") != NULL;
	return 1;
}
