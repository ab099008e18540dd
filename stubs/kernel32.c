/* Stand-in for kernel32.dll, the Windows system library: only the two calls EnviraCL makes
 * (GetDiskFreeSpaceEx, GlobalMemoryStatus), answered from statvfs and sysinfo. Built by
 * Stubs.csproj into libkernel32.so, where Mono finds kernel32 on Linux. */
#include <stdint.h>
#include <sys/statvfs.h>
#include <sys/sysinfo.h>

int GetDiskFreeSpaceEx(const char *directory, uint64_t *freeBytesAvailable, uint64_t *totalBytes, uint64_t *totalFreeBytes)
{
	struct statvfs fs;
	if (statvfs(directory, &fs) != 0)
	{
		*freeBytesAvailable = *totalBytes = *totalFreeBytes = 0;
		return 0;
	}
	*freeBytesAvailable = (uint64_t)fs.f_bavail * fs.f_frsize;
	*totalBytes = (uint64_t)fs.f_blocks * fs.f_frsize;
	*totalFreeBytes = (uint64_t)fs.f_bfree * fs.f_frsize;
	return 1;
}

typedef struct
{
	uint32_t Length, MemoryLoad, TotalPhysical, AvailablePhysical, TotalPageFile, AvailablePageFile, TotalVirtual, AvailableVirtual;
} MemoryStatus;

static uint32_t Cap(uint64_t value)
{
	return value > UINT32_MAX ? UINT32_MAX : (uint32_t)value;
}

void GlobalMemoryStatus(MemoryStatus *status)
{
	struct sysinfo info;
	sysinfo(&info);
	uint64_t total = (uint64_t)info.totalram * info.mem_unit, free = (uint64_t)info.freeram * info.mem_unit;
	uint64_t swap = (uint64_t)info.totalswap * info.mem_unit, freeSwap = (uint64_t)info.freeswap * info.mem_unit;
	status->Length = sizeof(MemoryStatus);
	status->MemoryLoad = total ? (uint32_t)(100 - free * 100 / total) : 0;
	status->TotalPhysical = Cap(total);
	status->AvailablePhysical = Cap(free);
	status->TotalPageFile = Cap(total + swap);
	status->AvailablePageFile = Cap(free + freeSwap);
	status->TotalVirtual = Cap(total);
	status->AvailableVirtual = Cap(free);
}
