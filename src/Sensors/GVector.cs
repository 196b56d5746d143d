namespace Sensors
{
	/// <summary>
	/// Acceleration in m/s² along the phone's axes; 9.8 is 1 g.
	/// </summary>
	public struct GVector
	{
		public const double G = 9.8;

		public double X;

		public double Y;

		public double Z;

		public static GVector FromG(double x, double y, double z)
		{
			GVector v = new GVector();
			v.X = x * G;
			v.Y = y * G;
			v.Z = z * G;
			return v;
		}
	}
}
