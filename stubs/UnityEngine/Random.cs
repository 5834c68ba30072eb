// Stand-in for Unity 4's Random (Range(int,int) excludes max, Range(float,float) includes it).
namespace UnityEngine
{
	public sealed class Random
	{
		static System.Random s_random = new System.Random();

		public static float value { get { return (float)(s_random.Next(0, 16777217) / 16777216.0); } }

		public static float Range(float min, float max) { return min + (max - min) * value; }

		public static int Range(int min, int max)
		{
			if (max <= min) return min;
			return s_random.Next(min, max);
		}
	}
}
