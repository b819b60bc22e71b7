/*
 * Stand-in for shlwapi.dll on machines without Windows: StrCmpLogicalW only. Two UTF-16 strings
 * are compared with case ignored, and each run of digits is compared by its numeric value, so
 * "item2" comes before "Item10". The result is below, at or above zero.
 */
#include <stdint.h>
#include <wctype.h>

static int is_digit(uint16_t c)
{
    return c >= '0' && c <= '9';
}

/* Compares the digit runs at *a and *b by value and moves both past their run. */
static int compare_numbers(const uint16_t **a, const uint16_t **b)
{
    const uint16_t *x = *a, *y = *b;
    while (*x == '0')
        x++;
    while (*y == '0')
        y++;
    const uint16_t *x_start = x, *y_start = y;
    while (is_digit(*x))
        x++;
    while (is_digit(*y))
        y++;
    *a = x;
    *b = y;
    if (x - x_start != y - y_start)
        return (x - x_start) < (y - y_start) ? -1 : 1;
    for (; x_start < x; x_start++, y_start++) {
        if (*x_start != *y_start)
            return *x_start < *y_start ? -1 : 1;
    }
    return 0;
}

int StrCmpLogicalW(const uint16_t *a, const uint16_t *b)
{
    while (*a && *b) {
        if (is_digit(*a) && is_digit(*b)) {
            int result = compare_numbers(&a, &b);
            if (result != 0)
                return result;
            continue;
        }
        wint_t x = towlower(*a), y = towlower(*b);
        if (x != y)
            return x < y ? -1 : 1;
        a++;
        b++;
    }
    return *a ? 1 : *b ? -1 : 0;
}
