/*
 * Reads, sets, clears or flips one bit of an int, with positions counted from 1, so position 1 is
 * the lowest bit.
 */
namespace CALBETEC.Mercury.Common
{
	public static class BitWise
	{
		public static bool IsSet(int flags, int bitPosition)
		{
			// Example: IsSet(5, 3) tests 5 & 4, which is nonzero, so it returns true.
			long bitval = flags & 1<<(bitPosition-1);
			if(bitval == 0)
				return false;
			return true;
		}
		public static int Set(int flags, int bitPosition)
		{
			return (flags | (1<<(bitPosition-1)));
		}
		public static int Unset(int flags, int bitPosition)
		{
			// Example: Unset(7, 2) = 7 & ~2 = 5.
			return (flags & ~(1<<(bitPosition-1)));
		}
		public static int Flip(int flags, int bitPosition)
		{
			return (flags ^ (1<<(bitPosition-1)));			
		}
	}
}
