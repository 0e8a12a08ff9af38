/* Stand-in for DllDrawManContour.dll, a Windows DLL that draws a person's outline on the photo
   at src into re. This plain stand-in writes the photo from src to re unchanged. The paths come
   in Windows form; each is tried as given and with its backslashes turned into slashes. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

static FILE *open_path(const char *path, const char *mode)
{
    char *unix_path = strdup(path);
    for (char *c = unix_path; *c; c++)
        if (*c == '\\') *c = '/';
    FILE *f = fopen(unix_path, mode);
    if (f == NULL) f = fopen(path, mode);
    free(unix_path);
    return f;
}

void ContourDraw(const char *src, const char *re)
{
    char buffer[65536];
    size_t n;
    FILE *in = open_path(src, "rb");
    if (in == NULL) return;
    FILE *out = open_path(re, "wb");
    if (out != NULL) {
        while ((n = fread(buffer, 1, sizeof buffer, in)) > 0)
            fwrite(buffer, 1, n, out);
        fclose(out);
    }
    fclose(in);
}
