/*
 * Unpacks packed integer colors into 0–255 channels: one struct reads three 5-bit fields and fixes
 * alpha at 255, and the other reads three 4-bit fields and a 3-bit alpha.
 */
namespace GameCube
{
	public struct RGB5A1_COLOR
	{
		private int Value;
		public RGB5A1_COLOR(int color)
		{
			Value = color;
		}
		
		public int R()
		{
			// Integer scaling truncates, so a field of 16 gives 4080/31 = 131.
			return (Value & 31) * 255 / 31;
		}
		
		public int G()
		{
			return ((Value >> 5) & 31) * 255 / 31;
		}
		
		public int B()
		{
			return ((Value >> 10) & 31) * 255 / 31;
		}
		
		public int A()
		{
			return 255;
		}
		
	}
	
	public struct RGB4A3_COLOR
	{
		private int Value;
		public RGB4A3_COLOR(int color)
		{
			Value = color;
		}
		
		public int R()
		{
			return (Value & 15) * 255 / 15;
		}
		
		public int G()
		{
			return ((Value >> 4) & 15) * 255 / 15;
		}
		
		public int B()
		{
			return ((Value >> 8) & 15) * 255 / 15;
		}
		
		public int A()
		{
			return ((Value >> 12) & 7) * 255 / 7;
		}
		
	}
}
