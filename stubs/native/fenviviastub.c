/* Stand-in for the Windows DLLs the app names in [DllImport]: png-process.dll (convert2bitpng),
 * user32.dll (MessageBox) and msi.dll (MsiQueryProductState). Linked beside the app as libpng-process.so,
 * libuser32.so and libmsi.so, names Mono's own lookup tries for those DLL names (no <dllmap> in the app's
 * config, which the program rewrites). */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <stdint.h>
#include <setjmp.h>
#include <png.h>
#include <jpeglib.h>

/* Gray pixels of a decoded image plus its resolution in dots per metre (0 when unknown). */
typedef struct { int w, h; unsigned char *px; png_uint_32 xres, yres; } gray_t;

static int read_png(FILE *f, gray_t *g)
{
    png_structp p = png_create_read_struct(PNG_LIBPNG_VER_STRING, NULL, NULL, NULL);
    png_infop info = png_create_info_struct(p);
    png_bytep *volatile rows = NULL;
    if (setjmp(png_jmpbuf(p))) { free(rows); png_destroy_read_struct(&p, &info, NULL); return -1; }
    png_init_io(p, f);
    png_read_info(p, info);
    int unit;
    if (png_get_pHYs(p, info, &g->xres, &g->yres, &unit) && unit != PNG_RESOLUTION_METER) g->xres = g->yres = 0;
    /* Everything becomes 8-bit gray: palettes expanded, alpha dropped, colour weighted to gray. */
    png_set_expand(p);
    png_set_strip_16(p);
    png_set_strip_alpha(p);
    png_set_rgb_to_gray_fixed(p, 1, -1, -1);
    png_read_update_info(p, info);
    g->w = png_get_image_width(p, info);
    g->h = png_get_image_height(p, info);
    g->px = malloc((size_t)g->w * g->h);
    rows = malloc(sizeof(png_bytep) * g->h);
    for (int y = 0; y < g->h; y++) rows[y] = g->px + (size_t)y * g->w;
    png_read_image(p, rows);
    free(rows);
    png_destroy_read_struct(&p, &info, NULL);
    return 0;
}

struct jerr { struct jpeg_error_mgr mgr; jmp_buf jb; };
static void jpeg_fail(j_common_ptr c) { longjmp(((struct jerr *)c->err)->jb, 1); }

static int read_jpeg(FILE *f, gray_t *g)
{
    struct jpeg_decompress_struct c;
    struct jerr e;
    c.err = jpeg_std_error(&e.mgr);
    e.mgr.error_exit = jpeg_fail;
    if (setjmp(e.jb)) { jpeg_destroy_decompress(&c); free(g->px); g->px = NULL; return -1; }
    jpeg_create_decompress(&c);
    jpeg_stdio_src(&c, f);
    jpeg_read_header(&c, TRUE);
    c.out_color_space = JCS_GRAYSCALE;
    jpeg_start_decompress(&c);
    g->w = c.output_width;
    g->h = c.output_height;
    if (c.density_unit == 1) { g->xres = (png_uint_32)(c.X_density / 0.0254 + 0.5); g->yres = (png_uint_32)(c.Y_density / 0.0254 + 0.5); }
    else if (c.density_unit == 2) { g->xres = c.X_density * 100; g->yres = c.Y_density * 100; }
    g->px = malloc((size_t)g->w * g->h);
    while (c.output_scanline < c.output_height) {
        JSAMPROW row = g->px + (size_t)c.output_scanline * g->w;
        jpeg_read_scanlines(&c, &row, 1);
    }
    jpeg_finish_decompress(&c);
    jpeg_destroy_decompress(&c);
    return 0;
}

/* Otsu's threshold over the gray histogram: pixels above it become white. */
static int otsu(const gray_t *g)
{
    double hist[256] = {0}, n = (double)g->w * g->h, sum = 0, sumB = 0, wB = 0, best = -1;
    int t = 127;
    for (size_t i = 0; i < (size_t)g->w * g->h; i++) hist[g->px[i]]++;
    for (int i = 0; i < 256; i++) sum += i * hist[i];
    for (int i = 0; i < 256; i++) {
        wB += hist[i];
        if (wB == 0 || wB == n) continue;
        sumB += i * hist[i];
        double mB = sumB / wB, mF = (sum - sumB) / (n - wB);
        double v = wB * (n - wB) * (mB - mF) * (mB - mF);
        if (v > best) { best = v; t = i; }
    }
    return t;
}

static int write_1bit_png(const char *path, const gray_t *g, int t)
{
    FILE *f = fopen(path, "wb");
    if (!f) return -1;
    png_structp p = png_create_write_struct(PNG_LIBPNG_VER_STRING, NULL, NULL, NULL);
    png_infop info = png_create_info_struct(p);
    unsigned char *row = calloc((g->w + 7) / 8, 1);
    if (setjmp(png_jmpbuf(p))) { free(row); png_destroy_write_struct(&p, &info); fclose(f); return -1; }
    png_init_io(p, f);
    png_set_IHDR(p, info, g->w, g->h, 1, PNG_COLOR_TYPE_GRAY, PNG_INTERLACE_NONE,
                 PNG_COMPRESSION_TYPE_DEFAULT, PNG_FILTER_TYPE_DEFAULT);
    if (g->xres && g->yres) png_set_pHYs(p, info, g->xres, g->yres, PNG_RESOLUTION_METER);
    png_write_info(p, info);
    for (int y = 0; y < g->h; y++) {
        memset(row, 0, (g->w + 7) / 8);
        const unsigned char *s = g->px + (size_t)y * g->w;
        for (int x = 0; x < g->w; x++)
            if (s[x] > t) row[x >> 3] |= 0x80 >> (x & 7);
        png_write_row(p, row);
    }
    png_write_end(p, info);
    png_destroy_write_struct(&p, &info);
    free(row);
    return fclose(f) == 0 ? 0 : -1;
}

/* png-process.dll: reads a PNG or JPEG and writes it as a 1-bit gray PNG (dst may equal src).
 * Returns 0 on success, -1 on failure. */
int convert2bitpng(const char *src, const char *dst)
{
    unsigned char sig[8] = {0};
    gray_t g = {0};
    FILE *f = fopen(src, "rb");
    if (!f) return -1;
    size_t n = fread(sig, 1, 8, f);
    rewind(f);
    int r = -1;
    if (n == 8 && !png_sig_cmp(sig, 0, 8)) r = read_png(f, &g);
    else if (n >= 2 && sig[0] == 0xFF && sig[1] == 0xD8) r = read_jpeg(f, &g);
    fclose(f);
    if (r == 0) r = write_1bit_png(dst, &g, otsu(&g));
    free(g.px);
    return r;
}

/* user32.dll MessageBox (CharSet.Unicode: UTF-16 strings): no window here, so caption and text
 * go to stderr and the answer is IDOK. */
static void put_utf16(const uint16_t *s)
{
    for (; s && *s; s++) {
        uint32_t c = *s;
        if (c >= 0xD800 && c < 0xDC00 && s[1] >= 0xDC00 && s[1] < 0xE000) c = 0x10000 + ((c - 0xD800) << 10) + (*++s - 0xDC00);
        if (c < 0x80) fputc(c, stderr);
        else if (c < 0x800) fprintf(stderr, "%c%c", 0xC0 | c >> 6, 0x80 | (c & 0x3F));
        else if (c < 0x10000) fprintf(stderr, "%c%c%c", 0xE0 | c >> 12, 0x80 | (c >> 6 & 0x3F), 0x80 | (c & 0x3F));
        else fprintf(stderr, "%c%c%c%c", 0xF0 | c >> 18, 0x80 | (c >> 12 & 0x3F), 0x80 | (c >> 6 & 0x3F), 0x80 | (c & 0x3F));
    }
}

int MessageBox(void *hwnd, const uint16_t *text, const uint16_t *caption, unsigned int type)
{
    fputs("[MessageBox] ", stderr);
    put_utf16(caption);
    fputs(": ", stderr);
    put_utf16(text);
    fputc('\n', stderr);
    return 1; /* IDOK */
}

/* msi.dll: no Windows Installer products exist on this machine. */
int MsiQueryProductState(const char *product)
{
    return -1; /* INSTALLSTATE_UNKNOWN */
}
