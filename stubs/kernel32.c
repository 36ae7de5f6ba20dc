/* Stand-in for Windows' Kernel32, which Form1.DriveSpace calls through [DllImport("Kernel32")]:
   only GetDiskFreeSpaceEx, computed with statvfs. Mono loads it as libKernel32.so beside the exe. */

#include <string.h>
#include <sys/statvfs.h>

int GetDiskFreeSpaceEx( const char *path, long long *freeBytesAvailable, long long *totalBytes, long long *totalFreeBytes )
{
	char folder[4096];
	struct statvfs fs;

	strncpy( folder, path, sizeof folder - 1 );
	folder[ sizeof folder - 1 ] = 0;

	// A drive root such as "C:\": drop the backslash
	size_t length = strlen( folder );
	if ( length > 0 && '\\' == folder[ length - 1 ] )
		folder[ length - 1 ] = 0;

	// Walk up to the nearest folder that exists
	while ( 0 != statvfs( folder, &fs ) )
	{
		char *slash = strrchr( folder, '/' );
		if ( NULL == slash )
			strcpy( folder, "." );
		else if ( slash == folder )
			folder[1] = 0;
		else
			*slash = 0;
	}

	*freeBytesAvailable = (long long)fs.f_bavail * fs.f_frsize;
	*totalBytes = (long long)fs.f_blocks * fs.f_frsize;
	*totalFreeBytes = (long long)fs.f_bfree * fs.f_frsize;
	return 1;
}
