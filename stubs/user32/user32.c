/* Stand-in for Windows' user32.dll MessageBox (Program.cs P/Invoke, CharSet.Unicode), built by
 * stubs/setup into stubs/.out/libuser32.so: prints caption and text (UTF-16 -> UTF-8), returns 1 (IDOK). */
#include <stdio.h>
#include <uchar.h>

static void put_utf8(FILE *f, const char16_t *s)
{
    for (; s && *s; s++) {
        unsigned long c = *s;
        if (c >= 0xD800 && c < 0xDC00 && s[1] >= 0xDC00 && s[1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (*++s - 0xDC00);
        if (c < 0x80) fputc((int)c, f);
        else if (c < 0x800) fprintf(f, "%c%c", (int)(0xC0 | c >> 6), (int)(0x80 | (c & 0x3F)));
        else if (c < 0x10000) fprintf(f, "%c%c%c", (int)(0xE0 | c >> 12), (int)(0x80 | (c >> 6 & 0x3F)), (int)(0x80 | (c & 0x3F)));
        else fprintf(f, "%c%c%c%c", (int)(0xF0 | c >> 18), (int)(0x80 | (c >> 12 & 0x3F)), (int)(0x80 | (c >> 6 & 0x3F)), (int)(0x80 | (c & 0x3F)));
    }
}

int MessageBox(void *hwnd, const char16_t *text, const char16_t *caption, unsigned type)
{
    (void)hwnd; (void)type;
    fputs("MessageBox: ", stdout);
    put_utf8(stdout, caption);
    fputs(": ", stdout);
    put_utf8(stdout, text);
    fputc('\n', stdout);
    fflush(stdout);
    return 1;
}
