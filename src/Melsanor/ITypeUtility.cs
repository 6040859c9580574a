namespace Melsanor
{
	// Converts a value of T to bytes and back, and gives its size in bytes.
	public interface ITypeUtility<T>
	{
		byte[] FromValue(T value);
		T ToValue(byte[] value);
		int SizeOf(T value);
		int SizeOf(byte[] value);
	}
}
