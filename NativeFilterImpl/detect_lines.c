/*
 * NativeFilterImpl: the line detector the measurement plug-in calls for snap-to-edge.
 *
 * detect_lines_y800 finds straight line segments in an 8-bit grey image: edge pixels from the
 * Sobel gradient (thinned to the gradient's local maxima), a Hough transform over them, and for
 * each strong line, in falling order of votes, the runs of edge pixels along it. Each segment is
 * written as x1, y1, x2, y2 in pixel coordinates.
 */
#include <math.h>
#include <stdlib.h>
#include <string.h>

#define EDGE_THRESHOLD 64   /* |gx| + |gy| of the Sobel kernels */
#define MIN_VOTES 16        /* edge pixels a Hough line needs */
#define MIN_LENGTH 12       /* pixels a segment needs */
#define MAX_GAP 3           /* pixels a segment may skip */
#define THETAS 180

#define EXPORT __attribute__((visibility("default")))

static int magnitude(const unsigned char *s, int w, int x, int y, int *gx, int *gy)
{
    const unsigned char *p = s + y * w + x;
    *gx = (p[-w + 1] + 2 * p[1] + p[w + 1]) - (p[-w - 1] + 2 * p[-1] + p[w - 1]);
    *gy = (p[w - 1] + 2 * p[w] + p[w + 1]) - (p[-w - 1] + 2 * p[-w] + p[-w + 1]);
    return abs(*gx) + abs(*gy);
}

static void vote(int *acc, int rhos, int diag, const float *cs, const float *sn, int x, int y, int delta)
{
    for (int t = 0; t < THETAS; t++)
    {
        int r = (int)lroundf(x * cs[t] + y * sn[t]) + diag;
        acc[t * rhos + r] += delta;
    }
}

EXPORT void detect_lines_y800(unsigned char *src, int width, int height, float *out_lines, int *out_count, int max_lines)
{
    *out_count = 0;
    if (width < 3 || height < 3 || max_lines <= 0)
        return;

    int n = width * height, diag = (int)ceil(sqrt((double)width * width + (double)height * height));
    int rhos = 2 * diag + 1;
    int *mag = calloc(n, sizeof(int));
    unsigned char *edge = calloc(n, 1);
    unsigned char *across_x = calloc(n, 1); /* the gradient runs more along x than along y */
    int *acc = calloc((size_t)THETAS * rhos, sizeof(int));
    float cs[THETAS], sn[THETAS];
    for (int t = 0; t < THETAS; t++)
    {
        cs[t] = (float)cos(t * M_PI / THETAS);
        sn[t] = (float)sin(t * M_PI / THETAS);
    }

    int gx, gy;
    for (int y = 1; y < height - 1; y++)
        for (int x = 1; x < width - 1; x++)
        {
            mag[y * width + x] = magnitude(src, width, x, y, &gx, &gy);
            across_x[y * width + x] = abs(gx) >= abs(gy);
        }

    /* An edge pixel is strong and not weaker than its neighbours across the edge. */
    for (int y = 1; y < height - 1; y++)
        for (int x = 1; x < width - 1; x++)
        {
            int m = mag[y * width + x];
            if (m < EDGE_THRESHOLD)
                continue;
            int dx = across_x[y * width + x], dy = 1 - dx;
            if (m >= mag[(y - dy) * width + x - dx] && m >= mag[(y + dy) * width + x + dx])
            {
                edge[y * width + x] = 1;
                vote(acc, rhos, diag, cs, sn, x, y, 1);
            }
        }

    while (*out_count < max_lines)
    {
        int best = 0, bt = 0, br = 0;
        for (int i = 0; i < THETAS * rhos; i++)
            if (acc[i] > best)
            {
                best = acc[i];
                bt = i / rhos;
                br = i % rhos;
            }
        if (best < MIN_VOTES)
            break;

        /* Walk the line x*cos + y*sin = rho through the image, one pixel a step. */
        float rho = (float)(br - diag), c = cs[bt], s = sn[bt];
        float x0 = rho * c, y0 = rho * s, ux = -s, uy = c;
        int found = 0, run_start = 0, run_end = 0, gap = 0, in_run = 0;
        for (int k = -diag; k <= diag + MAX_GAP + 1; k++)
        {
            int hit = 0;
            if (k <= diag)
            {
                float fx = x0 + k * ux, fy = y0 + k * uy;
                for (int d = -1; d <= 1 && !hit; d++)
                {
                    int px = (int)lroundf(fx + d * c), py = (int)lroundf(fy + d * s);
                    if (px >= 0 && py >= 0 && px < width && py < height && edge[py * width + px])
                    {
                        /* Each edge pixel serves one line: it is taken out of the vote. */
                        edge[py * width + px] = 0;
                        vote(acc, rhos, diag, cs, sn, px, py, -1);
                        hit = 1;
                    }
                }
            }
            if (hit)
            {
                if (!in_run)
                    run_start = k;
                in_run = 1;
                run_end = k;
                gap = 0;
            }
            else if (in_run && ++gap > MAX_GAP)
            {
                in_run = 0;
                if (run_end - run_start >= MIN_LENGTH && *out_count < max_lines)
                {
                    float *l = out_lines + 4 * (*out_count)++;
                    l[0] = x0 + run_start * ux;
                    l[1] = y0 + run_start * uy;
                    l[2] = x0 + run_end * ux;
                    l[3] = y0 + run_end * uy;
                    found = 1;
                }
            }
        }
        /* A peak that gave no segment is spent, so the search moves on. */
        if (!found)
            acc[bt * rhos + br] = 0;
    }

    free(mag);
    free(edge);
    free(across_x);
    free(acc);
}
