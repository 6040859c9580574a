namespace Melsanor
{
	// Two settable values; a class, so an element of a list can be changed in place.
	public class Pair<T1, T2>
	{
		public T1 First;
		public T2 Second;
	}
}
