/*
 * Declares value types marked NativeCppClass, each sized by its StructLayout Size attribute rather
 * than by its fields. Each type has a single private field, and the runtime pads the struct out to
 * the declared Size. For example, CDllAccess holds an 8-byte long but takes 536 bytes.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// interop structs

[StructLayout(LayoutKind.Sequential, Size = 536), NativeCppClass, UnsafeValueType]
struct CDllAccess
{
    /// <summary>
    /// One 8-byte field; the remaining bytes up to 536 are padding.
    /// </summary>
    long CVarTypePointer;
}

[StructLayout(LayoutKind.Sequential, Size = 32), NativeCppClass]
struct CRegTool
{
    long CVarTypePointer;
}

[StructLayout(LayoutKind.Sequential, Size = 64), NativeCppClass]
struct EHExceptionRecord
{
    long CVarTypePointer;
}

/// <summary>
/// UnsafeValueType marks the type as holding an unmanaged array that may overflow, in addition to
/// the 31-byte size.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 31), NativeCppClass, UnsafeValueType]
struct NativeBlock31
{
    long CVarTypePointer;
}

/// <summary>
/// Size equals the single 4-byte int, so no padding is added.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass]
struct HINSTANCE__
{
    int dummy;
}

[StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass]
struct HKEY__
{
    int dummy;
}

[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
struct ICLRRuntimeHost
{
    long CVarTypePointer;
}

[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
struct ICorRuntimeHost
{
    long CVarTypePointer;
}

[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
struct IUnknown
{
    long CVarTypePointer;
}

/// <summary>
/// A 2-byte short padded to 8 bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
struct _ACL
{
    short CVarTypePointer;
}

[StructLayout(LayoutKind.Sequential, Size = 47), NativeCppClass, UnsafeValueType]
struct NativeBlock47
{
    long CVarTypePointer;
}

[StructLayout(LayoutKind.Sequential, Size = 36), NativeCppClass, UnsafeValueType]
struct NativeBlock36
{
    long CVarTypePointer;
}

[StructLayout(LayoutKind.Sequential, Size = 33), NativeCppClass, UnsafeValueType]
struct NativeBlock33
{
    long CVarTypePointer;
}

/// <summary>
/// One 4-byte int padded to 28 bytes; the same holds for the 20- and 12-byte types that follow.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 28), NativeCppClass]
struct NativeBlock28
{
    int dummy;
}

[StructLayout(LayoutKind.Sequential, Size = 20), NativeCppClass]
struct NativeBlock20
{
    int dummy;
}

[StructLayout(LayoutKind.Sequential, Size = 12), NativeCppClass]
struct NativeBlock12
{
    int dummy;
}
