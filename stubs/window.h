/*
 * Stand-in for a Windows window handle, shared by the user32 and dsuiext stand-ins: a window is
 * a small struct that holds its procedure, and SendMessage hands a message to that procedure.
 */
#ifndef STUB_WINDOW_H
#define STUB_WINDOW_H

#include <stdint.h>

struct stub_window;

typedef intptr_t (*stub_window_proc)(struct stub_window *window, uint32_t msg, intptr_t wparam, intptr_t lparam);

typedef struct stub_window {
    stub_window_proc proc;
} stub_window;

#endif
