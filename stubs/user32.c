/* Stand-in for Windows' user32.dll under Mono, which has none.
 * Only DestroyIcon, as MainForm.TryLoadWindowIcon calls it: on Mono the handle that
 * Bitmap.GetHicon returns is a GDI+ image, so it is freed with libgdiplus' GdipDisposeImage.
 * Built by start.sh and test.sh into libuser32.so and found through LD_LIBRARY_PATH. */
extern int GdipDisposeImage(void *image);

int DestroyIcon(void *icon)
{
    return GdipDisposeImage(icon) == 0;
}
