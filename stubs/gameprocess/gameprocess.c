/*
 * Stand-in for a running game, whose memory the process-memory modules read. Copied (or linked)
 * under the game's process name and started with an image file, it maps memory at the given
 * addresses, writes the given values there, prints "ready" and waits; the image's samples are
 * written one after the other, each after the wait it names, over and over.
 *
 * Image file, one command a line ('#' starts a comment):
 *   map ADDRESS SIZE [rw|r|rx] [FILE]  memory at ADDRESS (private and anonymous, or FILE in the
 *                                      working folder mapped, so it shows as a module of that name);
 *                                      the protection applies after the first values are written
 *   ADDRESS TYPE VALUE...              values in a row: TYPE is hex (bytes), i8 u8 i16 u16 i32 u32
 *                                      i64 u64 f32 f64; with a '+' (f32+) each value is added
 *   sample MS                          the lines after it form a sample written MS ms after the
 *                                      previous one
 *   window CLASS [TITLE]               an X11 window of this class (WM_CLASS) and title on $DISPLAY,
 *                                      owned by this process (_NET_WM_PID), as a game's window; a
 *                                      CLASS in double quotes may hold spaces ("Core Window Class")
 */
#define _GNU_SOURCE
#include <stdio.h>
#include <stdlib.h>
#include <stdint.h>
#include <string.h>
#include <fcntl.h>
#include <unistd.h>
#include <sys/mman.h>
#include <dlfcn.h>

#define MAX_LINES 4096
#define PAGE 4096UL

static char *lines[MAX_LINES];
static int count;

static struct { uintptr_t address; size_t size; int prot; } maps[64];
static int mapCount;

static void put(uintptr_t address, const char *type, char *values)
{
    int add = strchr(type, '+') != NULL;
    for (char *v = strtok(values, " \t\r\n"); v; v = strtok(NULL, " \t\r\n"))
    {
        if (!strcmp(type, "hex"))
        {
            *(uint8_t *)address = (uint8_t)strtoul(v, NULL, 16);
            address += 1;
            continue;
        }
#define PUT(name, ctype, parse) \
        if (!strncmp(type, name, strlen(name)) && (type[strlen(name)] == 0 || type[strlen(name)] == '+')) \
        { \
            ctype x = (ctype)parse; \
            *(ctype *)address = add ? (ctype)(*(ctype *)address + x) : x; \
            address += sizeof(ctype); \
            continue; \
        }
        PUT("i8", int8_t, strtoll(v, NULL, 0))
        PUT("u8", uint8_t, strtoull(v, NULL, 0))
        PUT("i16", int16_t, strtoll(v, NULL, 0))
        PUT("u16", uint16_t, strtoull(v, NULL, 0))
        PUT("i32", int32_t, strtoll(v, NULL, 0))
        PUT("u32", uint32_t, strtoull(v, NULL, 0))
        PUT("i64", int64_t, strtoll(v, NULL, 0))
        PUT("u64", uint64_t, strtoull(v, NULL, 0))
        PUT("f32", float, strtod(v, NULL))
        PUT("f64", double, strtod(v, NULL))
        fprintf(stderr, "unknown type %s\n", type);
        exit(2);
    }
}

/* An X11 window of this class and title (Xlib is loaded at run time). */
static void window(const char *className, const char *title)
{
    void *x11 = dlopen("libX11.so.6", RTLD_NOW);
    void *(*open)(const char *) = x11 ? dlsym(x11, "XOpenDisplay") : NULL;
    void *display = open ? open(NULL) : NULL;
    if (!display)
    {
        fprintf(stderr, "no X display for the window\n");
        exit(2);
    }
    unsigned long (*root)(void *) = dlsym(x11, "XDefaultRootWindow");
    unsigned long (*create)(void *, unsigned long, int, int, unsigned, unsigned, unsigned, unsigned long, unsigned long) = dlsym(x11, "XCreateSimpleWindow");
    int (*setClass)(void *, unsigned long, char **) = dlsym(x11, "XSetClassHint");
    int (*storeName)(void *, unsigned long, const char *) = dlsym(x11, "XStoreName");
    unsigned long (*atom)(void *, const char *, int) = dlsym(x11, "XInternAtom");
    int (*change)(void *, unsigned long, unsigned long, unsigned long, int, int, const void *, int) = dlsym(x11, "XChangeProperty");
    int (*flush)(void *) = dlsym(x11, "XFlush");
    unsigned long w = create(display, root(display), 0, 0, 64, 48, 0, 0, 0);
    char *hint[2] = { (char *)className, (char *)className };
    long pid = getpid();
    setClass(display, w, hint);
    storeName(display, w, title);
    change(display, w, atom(display, "_NET_WM_PID", 0), 6 /* XA_CARDINAL */, 32, 0 /* PropModeReplace */, &pid, 1);
    flush(display);
}

/* Runs one line: a map, a window or a row of values. */
static void run(const char *text)
{
    char line[4096], cmd[64], type[16], prot[256] = "rw", file[256] = "";
    unsigned long long address, size;
    int n = 0;
    strncpy(line, text, sizeof line - 1);
    line[sizeof line - 1] = 0;
    if (sscanf(line, "%63s", cmd) != 1 || cmd[0] == '#')
        return;
    if (!strcmp(cmd, "window"))
    {
        char className[256] = "", title[256] = "";
        if (sscanf(line, "window \"%255[^\"]\" %255[^\r\n]", className, title) < 1)
            sscanf(line, "window %255s %255[^\r\n]", className, title);
        window(className, title);
        return;
    }
    if (!strcmp(cmd, "map"))
    {
        sscanf(line, "map %llx %llx %255s %255s", &address, &size, prot, file);
        if (strcmp(prot, "r") && strcmp(prot, "rw") && strcmp(prot, "rx"))
        {
            strcpy(file, prot);
            strcpy(prot, "rw");
        }
        size = (size + PAGE - 1) & ~(PAGE - 1);
        void *at;
        if (file[0])
        {
            int fd = open(file, O_RDWR | O_CREAT | O_TRUNC, 0644);
            if (fd < 0 || ftruncate(fd, (off_t)size) != 0)
            {
                perror(file);
                exit(2);
            }
            at = mmap((void *)(uintptr_t)address, size, PROT_READ | PROT_WRITE, MAP_SHARED | MAP_FIXED_NOREPLACE, fd, 0);
            close(fd);
        }
        else
        {
            /* a no-access page on each side keeps the region apart from its neighbours */
            at = mmap((void *)(uintptr_t)(address - PAGE), size + 2 * PAGE, PROT_NONE, MAP_PRIVATE | MAP_ANONYMOUS | MAP_FIXED_NOREPLACE, -1, 0);
            if (at != MAP_FAILED)
                at = mprotect((char *)at + PAGE, size, PROT_READ | PROT_WRITE) == 0 ? (char *)at + PAGE : MAP_FAILED;
        }
        if (at != (void *)(uintptr_t)address)
        {
            fprintf(stderr, "cannot map 0x%llx\n", address);
            exit(2);
        }
        maps[mapCount].address = address;
        maps[mapCount].size = size;
        maps[mapCount++].prot = PROT_READ | (strchr(prot, 'w') ? PROT_WRITE : 0) | (strchr(prot, 'x') ? PROT_EXEC : 0);
        return;
    }
    if (sscanf(line, "%llx %15s %n", &address, type, &n) < 2)
    {
        fprintf(stderr, "bad line: %s", text);
        exit(2);
    }
    put((uintptr_t)address, type, line + n);
}

int main(int argc, char **argv)
{
    char buffer[4096];
    FILE *image = argc > 1 ? fopen(argv[1], "r") : NULL;
    if (!image)
    {
        fprintf(stderr, "usage: %s IMAGE\n", argv[0]);
        return 2;
    }
    while (count < MAX_LINES && fgets(buffer, sizeof buffer, image))
        lines[count++] = strdup(buffer);
    fclose(image);

    int first = 0, i;
    while (first < count && strncmp(lines[first], "sample", 6))
        run(lines[first++]);
    /* the first sample is written at the start */
    for (i = first + 1; i < count && strncmp(lines[i], "sample", 6); i++)
        run(lines[i]);
    for (int m = 0; m < mapCount; m++)
        mprotect((void *)maps[m].address, maps[m].size, maps[m].prot);
    printf("ready\n");
    fflush(stdout);

    if (first >= count)
        for (;;)
            pause();
    for (;; i++)
    {
        if (i >= count)
            i = first;
        if (!strncmp(lines[i], "sample", 6))
            usleep((useconds_t)(atoi(lines[i] + 6) * 1000));
        else
            run(lines[i]);
    }
}
