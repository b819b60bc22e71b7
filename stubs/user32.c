/*
 * Stand-in for user32.dll on machines without Windows: SendMessage only, which hands the message
 * to the procedure of the stand-in window it is given (window.h) and returns what that returns.
 */
#include <stddef.h>
#include "window.h"

intptr_t SendMessage(stub_window *window, uint32_t msg, intptr_t wparam, intptr_t lparam)
{
    if (window == NULL || window->proc == NULL)
        return 0;
    return window->proc(window, msg, wparam, lparam);
}
