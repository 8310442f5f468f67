/*
 * Holds page width, height, left edge, scale factors, flags, offset, length, a handle and a
 * checksum, kept in declaration order in memory.
 */
using System;
using System.Runtime.InteropServices;

namespace About;

[StructLayout(LayoutKind.Sequential)]
internal struct PageInfo {
    public int Width;
    public int Height;
    public int Left;
    public float ScaleX;
    public float ScaleY;
    public int Flags;
    public int Offset;
    public int Length;
    public IntPtr Handle;
    public int Checksum;
}
