/*
 * Serializes a sequential struct to bytes in network order: the struct is marshalled into
 * unmanaged memory and copied out, and on little-endian hosts each field's bytes are then reversed
 * in place.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
public struct ShortStruct
{
    public short Value;
}

public static class NetworkConversions
{
    /// <summary>
    /// The struct's bytes as laid out in memory, each field in network (big-endian) order.
    /// </summary>
    public static byte[] StructToBytes<T>(T value) where T : struct
    {
        var size = Marshal.SizeOf(typeof(T));
        var bytes = new byte[size];
        var pointer = Marshal.AllocHGlobal(size);
        try
        {
            Marshal.StructureToPtr(value, pointer, false);
            Marshal.Copy(pointer, bytes, 0, size);
        }
        finally
        {
            Marshal.FreeHGlobal(pointer);
        }
        if (BitConverter.IsLittleEndian)
        {
            foreach (var field in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                // Reverses only this field's span at its marshalled offset; for ShortStruct with
                // Value 0x0102 the copy holds 02 01 and becomes 01 02.
                Array.Reverse(bytes, (int)Marshal.OffsetOf(typeof(T), field.Name), Marshal.SizeOf(field.FieldType));
            }
        }
        return bytes;
    }
}
