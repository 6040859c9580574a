/*
 * Converts nine primitive and string types to and from byte arrays through explicitly implemented
 * ITypeUtility<T> interfaces, so callers reach each overload only through a reference of the
 * matching interface type. Numbers go through BitConverter, which uses the machine's byte order.
 * Strings use UTF-16 little-endian via Encoding.Unicode. SizeOf(value) gives the byte count
 * FromValue would produce, while SizeOf(byte[]) just reports the array's length.
 */
using ProtoBuf;
using System;
using System.Runtime.CompilerServices;

namespace Melsanor
{
	public class TypeUtility : ITypeUtility<short>, ITypeUtility<ushort>, ITypeUtility<int>, ITypeUtility<uint>, ITypeUtility<long>, ITypeUtility<ulong>, ITypeUtility<float>, ITypeUtility<double>, ITypeUtility<string>
	{
		byte[] ITypeUtility<short>.FromValue(short value)
		{
			// On a little-endian machine, 258 becomes {0x02, 0x01}.
			return BitConverter.GetBytes(value);
		}

		byte[] ITypeUtility<ushort>.FromValue(ushort value)
		{
			return BitConverter.GetBytes(value);
		}

		byte[] ITypeUtility<int>.FromValue(int value)
		{
			return BitConverter.GetBytes(value);
		}

		byte[] ITypeUtility<uint>.FromValue(uint value)
		{
			return BitConverter.GetBytes(value);
		}

		byte[] ITypeUtility<long>.FromValue(long value)
		{
			return BitConverter.GetBytes(value);
		}

		byte[] ITypeUtility<ulong>.FromValue(ulong value)
		{
			return BitConverter.GetBytes(value);
		}

		byte[] ITypeUtility<float>.FromValue(float value)
		{
			return BitConverter.GetBytes(value);
		}
		byte[] ITypeUtility<double>.FromValue(double value)
		{
			return BitConverter.GetBytes(value);
		}

		byte[] ITypeUtility<string>.FromValue(string value)
		{
			// An empty string is encoded as a single space (two bytes), so ToValue gives back " "
			// rather than an empty string. A null string throws on Length. Example: "AB" gives
			// {0x41, 0, 0x42, 0}.
			return (value.Length <= 0) ? System.Text.Encoding.Unicode.GetBytes(" ") : System.Text.Encoding.Unicode.GetBytes(value);
		}

		short ITypeUtility<short>.ToValue(byte[] value)
		{
			// Each numeric ToValue reads from index 0 and ignores extra bytes; an array shorter
			// than the type's width makes BitConverter throw.
			return BitConverter.ToInt16(value, 0);
		}

		ushort ITypeUtility<ushort>.ToValue(byte[] value)
		{
			return BitConverter.ToUInt16(value, 0);
		}

		int ITypeUtility<int>.ToValue(byte[] value)
		{
			return BitConverter.ToInt32(value, 0);
		}

		uint ITypeUtility<uint>.ToValue(byte[] value)
		{
			return BitConverter.ToUInt32(value, 0);
		}

		long ITypeUtility<long>.ToValue(byte[] value)
		{
			return BitConverter.ToInt64(value, 0);
		}

		ulong ITypeUtility<ulong>.ToValue(byte[] value)
		{
			return BitConverter.ToUInt64(value, 0);
		}

		float ITypeUtility<float>.ToValue(byte[] value)
		{
			return BitConverter.ToSingle(value, 0);
		}

		double ITypeUtility<double>.ToValue(byte[] value)
		{
			return BitConverter.ToDouble(value, 0);
		}

		string ITypeUtility<string>.ToValue(byte[] value)
		{
			return System.Text.Encoding.Unicode.GetString(value);
		}

		/// <summary>
		/// These fixed widths match the arrays BitConverter returns for each type.
		/// </summary>
		int ITypeUtility<short>.SizeOf(short value)
		{
			return 2;
		}

		int ITypeUtility<ushort>.SizeOf(ushort value)
		{
			return 2;
		}

		int ITypeUtility<int>.SizeOf(int value)
		{
			return 4;
		}

		int ITypeUtility<uint>.SizeOf(uint value)
		{
			return 4;
		}

		int ITypeUtility<long>.SizeOf(long value)
		{
			return 8;
		}

		int ITypeUtility<ulong>.SizeOf(ulong value)
		{
			return 8;
		}

		int ITypeUtility<float>.SizeOf(float value)
		{
			return 4;
		}

		int ITypeUtility<double>.SizeOf(double value)
		{
			return 8;
		}

		int ITypeUtility<string>.SizeOf(string value)
		{
			// Follows FromValue's empty-string rule, so an empty string counts as 2 bytes.
			return (value.Length <= 0) ? System.Text.Encoding.Unicode.GetByteCount(" ") : System.Text.Encoding.Unicode.GetByteCount(value);
		}

		/// <summary>
		/// Each byte[] overload ignores the type and returns the length of whatever array is
		/// passed.
		/// </summary>
		int ITypeUtility<short>.SizeOf(byte[] value)
		{
			return value.Length;
		}

		int ITypeUtility<ushort>.SizeOf(byte[] value)
		{
			return value.Length;
		}

		int ITypeUtility<int>.SizeOf(byte[] value)
		{
			return value.Length;
		}

		int ITypeUtility<uint>.SizeOf(byte[] value)
		{
			return value.Length;
		}

		int ITypeUtility<long>.SizeOf(byte[] value)
		{
			return value.Length;
		}

		int ITypeUtility<ulong>.SizeOf(byte[] value)
		{
			return value.Length;
		}

		int ITypeUtility<float>.SizeOf(byte[] value)
		{
			return value.Length;
		}

		int ITypeUtility<double>.SizeOf(byte[] value)
		{
			return value.Length;
		}

		int ITypeUtility<string>.SizeOf(byte[] value)
		{
			return value.Length;
		}
	}
}
