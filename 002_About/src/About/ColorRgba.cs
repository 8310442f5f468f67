/*
 * Holds a four-byte color whose fields stay in declaration order: alpha, red, green, blue.
 */
using System.Runtime.InteropServices;

namespace About;

[StructLayout(LayoutKind.Sequential)]
internal struct ColorRgba {
    public byte Alpha;
    public byte Red;
    public byte Green;
    public byte Blue;
}
