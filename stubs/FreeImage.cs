// Binding to the real FreeImage library (Debian's libfreeimage3), standing in for the FreeImageAPI
// .NET wrapper, which no reachable registry serves. It holds only the members that CMS.Util calls.
// CMS.Util passes bitmaps around as uint, while a native bitmap is a pointer, so this keeps a
// table from its uint handles to the native ones.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace FreeImageAPI
{
    public enum FIF { FIF_JPEG = 2 }

    public enum FI_FILTER { FILTER_BICUBIC = 1, FILTER_CATMULLROM = 4 }

    public static class FreeImage
    {
        private const string Lib = "libfreeimage.so.3";
        private static readonly Dictionary<uint, IntPtr> bitmaps = new Dictionary<uint, IntPtr>();
        private static uint lastHandle;

        [DllImport(Lib)] private static extern IntPtr FreeImage_Load(FIF fif, string filename, int flags);
        [DllImport(Lib)] private static extern bool FreeImage_Save(FIF fif, IntPtr dib, string filename, int flags);
        [DllImport(Lib)] private static extern uint FreeImage_GetWidth(IntPtr dib);
        [DllImport(Lib)] private static extern uint FreeImage_GetHeight(IntPtr dib);
        [DllImport(Lib)] private static extern IntPtr FreeImage_Copy(IntPtr dib, int left, int top, int right, int bottom);
        [DllImport(Lib)] private static extern IntPtr FreeImage_Rescale(IntPtr dib, int width, int height, FI_FILTER filter);
        [DllImport(Lib)] private static extern IntPtr FreeImage_Allocate(int width, int height, int bpp, uint red, uint green, uint blue);
        [DllImport(Lib)] private static extern bool FreeImage_Invert(IntPtr dib);
        [DllImport(Lib)] private static extern bool FreeImage_Paste(IntPtr dst, IntPtr src, int left, int top, int alpha);
        [DllImport(Lib)] private static extern void FreeImage_Unload(IntPtr dib);

        private static uint Handle(IntPtr dib)
        {
            if (dib == IntPtr.Zero) return 0;
            lock (bitmaps)
            {
                bitmaps[++lastHandle] = dib;
                return lastHandle;
            }
        }

        private static IntPtr Native(uint handle)
        {
            lock (bitmaps)
            {
                IntPtr dib;
                return bitmaps.TryGetValue(handle, out dib) ? dib : IntPtr.Zero;
            }
        }

        public static uint Load(FIF fif, string filename, int flags) { return Handle(FreeImage_Load(fif, filename, flags)); }
        public static bool Save(FIF fif, uint dib, string filename, int flags) { return FreeImage_Save(fif, Native(dib), filename, flags); }
        public static uint GetWidth(uint dib) { return FreeImage_GetWidth(Native(dib)); }
        public static uint GetHeight(uint dib) { return FreeImage_GetHeight(Native(dib)); }
        public static uint Copy(uint dib, int left, int top, int right, int bottom) { return Handle(FreeImage_Copy(Native(dib), left, top, right, bottom)); }
        public static uint Rescale(uint dib, int width, int height, FI_FILTER filter) { return Handle(FreeImage_Rescale(Native(dib), width, height, filter)); }
        public static uint Allocate(int width, int height, int bpp, uint red, uint green, uint blue) { return Handle(FreeImage_Allocate(width, height, bpp, red, green, blue)); }
        public static bool Invert(uint dib) { return FreeImage_Invert(Native(dib)); }
        public static bool Paste(uint dst, uint src, int left, int top, int alpha) { return FreeImage_Paste(Native(dst), Native(src), left, top, alpha); }

        public static void Unload(uint dib)
        {
            IntPtr native = Native(dib);
            lock (bitmaps) bitmaps.Remove(dib);
            if (native != IntPtr.Zero) FreeImage_Unload(native);
        }
    }
}
