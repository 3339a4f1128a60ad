/* Stand-in for mscoree.dll's GetRequestedRuntimeInfo (Utils.Framework.FrameworkManager). As the
   framework's shim does, the install root is the environment variable COMPLUS_InstallRoot and the
   runtimes are its v* folders: the requested version, or with RUNTIME_INFO_UPGRADE_VERSION (or no
   version asked) the newest one above it. Answers the root as the directory and the folder's name
   (e.g. v4.0.30319) as the version. Strings are UTF-16, as CharSet.Unicode passes them. */
#define _GNU_SOURCE
#include <dirent.h>
#include <iconv.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

#define UPGRADE_VERSION 1
#define DONT_RETURN_DIRECTORY 16
#define DONT_RETURN_VERSION 32
#define CLR_E_SHIM_RUNTIMELOAD 0x80131700
#define E_INSUFFICIENT_BUFFER 0x8007007A

/* Copies s into out as UTF-16 when cap holds it; *length gets the characters with the NUL. */
static int put(const char *s, uint16_t *out, uint32_t cap, uint32_t *length)
{
	uint16_t buf[4096];
	char *in = (char *)s, *o = (char *)buf;
	size_t size = strlen(s), room = sizeof buf - 2;
	iconv_t cd = iconv_open("UTF-16LE", "UTF-8");
	iconv(cd, &in, &size, &o, &room);
	iconv_close(cd);
	*length = (o - (char *)buf) / 2 + 1;
	if (!out || *length > cap)
		return 0;
	memcpy(out, buf, *length * 2 - 2);
	out[*length - 1] = 0;
	return 1;
}

int GetRequestedRuntimeInfo(const uint16_t *exe, const uint16_t *version, const uint16_t *config,
	uint32_t startupFlags, uint32_t flags, uint16_t *directory, uint32_t directorySize,
	uint32_t *directoryLength, uint16_t *versionOut, uint32_t versionSize, uint32_t *versionLength)
{
	const char *root = getenv("COMPLUS_InstallRoot");
	char wanted[64] = "", found[256] = "";
	struct dirent *e;
	struct stat st;
	DIR *dir;
	int i, exact = 0;
	for (i = 0; version && version[i] && i < 63; i++)
		wanted[i] = (char)version[i];
	if (!root || !(dir = opendir(root)))
		return CLR_E_SHIM_RUNTIMELOAD;
	while ((e = readdir(dir)))
		if (e->d_name[0] == 'v' && e->d_name[1] >= '0' && e->d_name[1] <= '9'
			&& !fstatat(dirfd(dir), e->d_name, &st, 0) && S_ISDIR(st.st_mode)) {
			exact |= !strcmp(e->d_name, wanted);
			if (strverscmp(e->d_name, found) > 0 && strlen(e->d_name) < sizeof found)
				strcpy(found, e->d_name);
		}
	closedir(dir);
	if (exact && !(flags & UPGRADE_VERSION))
		strcpy(found, wanted);
	else if (!*found || (!exact && *wanted && (!(flags & UPGRADE_VERSION) || strverscmp(found, wanted) < 0)))
		return CLR_E_SHIM_RUNTIMELOAD;
	*directoryLength = *versionLength = 0;
	if (!(flags & DONT_RETURN_DIRECTORY) && !put(root, directory, directorySize, directoryLength))
		return E_INSUFFICIENT_BUFFER;
	if (!(flags & DONT_RETURN_VERSION) && !put(found, versionOut, versionSize, versionLength))
		return E_INSUFFICIENT_BUFFER;
	return 0;
}
