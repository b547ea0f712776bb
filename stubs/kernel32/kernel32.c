/*
 * Stand-in for the Windows kernel's process-memory calls (kernel32.dll), which Linux lacks.
 * PlatformCommon's ProcessMemory calls them as on Windows; Mono maps "kernel32" to this library
 * off Windows (PlatformCommon.dll.config). A process handle is the process id; memory is read
 * and written with process_vm_readv/writev (through /proc/<pid>/mem for pages the process
 * itself may not write, as WriteProcessMemory patches code), and regions come from
 * /proc/<pid>/maps.
 */
#define _GNU_SOURCE
#include <stdio.h>
#include <stdint.h>
#include <string.h>
#include <signal.h>
#include <fcntl.h>
#include <unistd.h>
#include <sys/uio.h>

typedef struct
{
    uint64_t BaseAddress;
    uint64_t AllocationBase;
    uint32_t AllocationProtect;
    uint64_t RegionSize;
    uint32_t State;
    uint32_t Protect;
    uint32_t Type;
} MEMORY_BASIC_INFORMATION;

void *OpenProcess(uint32_t access, int inherit, uint32_t pid)
{
    return kill((pid_t)pid, 0) == 0 ? (void *)(uintptr_t)pid : NULL;
}

int CloseHandle(void *handle)
{
    return 1;
}

int ReadProcessMemory(void *process, uint64_t address, void *buffer, size_t size, size_t *read)
{
    struct iovec local = { buffer, size }, remote = { (void *)address, size };
    ssize_t n = process_vm_readv((pid_t)(uintptr_t)process, &local, 1, &remote, 1, 0);
    if (read)
        *read = n < 0 ? 0 : (size_t)n;
    return n == (ssize_t)size;
}

int WriteProcessMemory(void *process, uint64_t address, const void *buffer, size_t size, size_t *written)
{
    struct iovec local = { (void *)buffer, size }, remote = { (void *)address, size };
    ssize_t n = process_vm_writev((pid_t)(uintptr_t)process, &local, 1, &remote, 1, 0);
    if (n < 0)
    {
        char path[64];
        snprintf(path, sizeof path, "/proc/%d/mem", (int)(uintptr_t)process);
        int fd = open(path, O_RDWR);
        n = fd < 0 ? -1 : pwrite(fd, buffer, size, (off_t)address);
        if (fd >= 0)
            close(fd);
    }
    if (written)
        *written = n < 0 ? 0 : (size_t)n;
    return n == (ssize_t)size;
}

/* The region holding address, or the free gap before the next region. */
size_t VirtualQueryEx(void *process, uint64_t address, MEMORY_BASIC_INFORMATION *info, size_t length)
{
    char path[64], line[512], perms[8];
    unsigned long long start, end, offset, inode;
    snprintf(path, sizeof path, "/proc/%d/maps", (int)(uintptr_t)process);
    FILE *maps = fopen(path, "r");
    if (!maps || length < sizeof *info)
    {
        if (maps)
            fclose(maps);
        return 0;
    }
    memset(info, 0, sizeof *info);
    while (fgets(line, sizeof line, maps))
    {
        if (sscanf(line, "%llx-%llx %7s %llx %*s %llu", &start, &end, perms, &offset, &inode) < 5)
            continue;
        if (end <= address)
            continue;
        if (start > address)
        {
            /* MEM_FREE up to the next region */
            info->BaseAddress = address & ~0xFFFULL;
            info->RegionSize = start - info->BaseAddress;
            info->State = 0x10000;
            info->Protect = 0x01;
            fclose(maps);
            return sizeof *info;
        }
        int r = perms[0] == 'r', w = perms[1] == 'w', x = perms[2] == 'x';
        info->BaseAddress = start;
        info->AllocationBase = start - offset;
        info->RegionSize = end - start;
        info->State = 0x1000; /* MEM_COMMIT */
        info->Protect = x ? (w ? 0x40 : r ? 0x20 : 0x10) : (w ? 0x04 : r ? 0x02 : 0x01);
        info->AllocationProtect = info->Protect;
        /* a file's mappings are its image (MEM_IMAGE), the rest MEM_PRIVATE */
        info->Type = inode ? 0x1000000 : 0x20000;
        if (!inode)
            info->AllocationBase = start;
        fclose(maps);
        return sizeof *info;
    }
    fclose(maps);
    return 0;
}
