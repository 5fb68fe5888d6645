/* Stand-in for a real serial line's modem-control ioctls: a pseudo-terminal refuses TIOCMGET and
   TIOCMSET, which Mono's SerialPort.Open uses to set DTR and RTS. Preloaded, this answers those two
   with success where the fd refuses them, and passes every other call on. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int Fd, unsigned long Request, ...)
{
    static int (*Real_Ioctl)(int, unsigned long, void *);
    va_list Arguments;
    void *Argument;
    int Result;

    va_start(Arguments, Request);
    Argument = va_arg(Arguments, void *);
    va_end(Arguments);

    if (!Real_Ioctl)
        Real_Ioctl = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
    Result = Real_Ioctl(Fd, Request, Argument);

    if (Result == -1 && errno == ENOTTY && (Request == TIOCMGET || Request == TIOCMSET))
    {
        if (Request == TIOCMGET)
            *(int *)Argument = 0;
        return 0;
    }

    return Result;
}
