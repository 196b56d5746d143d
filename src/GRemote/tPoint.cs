/*
 * A plain pair of integer coordinates, X and Y.
 */
namespace GRemote
{
	public struct tPoint
	{
		public int X;
		public int Y;
	}
}
