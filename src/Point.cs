/// <summary>
/// Cell position on the board: x is the column, y the row.
/// </summary>
public struct Point {
	public int x;
	public int y;

	public static readonly Point Empty = new Point(0, 0);

	public Point(int x, int y){
		this.x = x;
		this.y = y;
	}

	public int X { get { return x; } set { x = value; } }
	public int Y { get { return y; } set { y = value; } }

	public static bool operator ==(Point a, Point b){ return a.x == b.x && a.y == b.y; }
	public static bool operator !=(Point a, Point b){ return !(a == b); }
	public override bool Equals(object obj){ return obj is Point && this == (Point)obj; }
	public override int GetHashCode(){ return x * 397 ^ y; }
}
