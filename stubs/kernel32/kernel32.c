/* Stand-in for Windows' kernel32.dll console calls that ConsoleLogTarget makes in the -d debug
   mode (AllocConsole, FreeConsole): a process here already writes to its terminal, so there is no
   console to allocate or free. Mono finds this libkernel32.so through a dllmap. */
int AllocConsole(void) { return 0; }
int FreeConsole(void) { return 0; }
