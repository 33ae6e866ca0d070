/*
 * Stand-in for the product's main app, passwordexposuretest.exe, a WPF program that is not rebuilt
 * here. stubs/env builds it as a native program beside the binaries, since Mono names a process
 * after its executable file (a managed program run by mono is named mono-sgen), so only a native
 * file of that name shows up as the process "passwordexposuretest". It waits until it is ended.
 */
#include <unistd.h>

int main(void)
{
    for (;;)
        pause();
}
