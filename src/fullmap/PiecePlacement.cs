/*
 * Holds a piece number, a byte x/y position and visibility values; visible defaults to true.
 */
namespace Ralrator.fullmap {
	public class PiecePlacement {
		public ushort piecenum;
		public byte x, y;
		public byte visibilityFlag, visMinimum, visMaximum;
		public bool visible = true;

		public PiecePlacement() {
		}
	}
}
