/*
 * Converts between grid points, flat array indices and world positions for a width by height grid
 * centred on the origin, with cells spaced size units apart. The width and height fields are
 * shared statics, so changing them changes every conversion.
 */
using UnityEngine;

public class Coordinate
{
	public static int width = 5;
	public static int height = 5;


	public static float size = 2.655f;

	public static bool Contains(Point point)
	{
		if (point.x < 0) {
			return false;
		}
		if (point.x >= Coordinate.width) {
			return false;
		}
		if (point.y < 0) {
			return false;
		}
		if (point.y >= Coordinate.height) {
			return false;
		}
		return true;
	}
	public static Point IndexToPuzzle(int index)
	{
		Point point;
		// Row-major order: with width 5, index 12 gives (2,2).
		point.x = index % width;
		point.y = index / width;
		return point;
	}
	public static int PuzzleToIndex(int x, int y)
	{
		return x + y * width;
	}
	public static int PuzzleToIndex(Point point)
	{
		return Coordinate.PuzzleToIndex(point.x, point.y);
	}
	//world좌표를 Puzzle좌표로
	public static Point WorldToPuzzle(Vector3 position)
	{
		Point point;
		// Rounds to the nearest cell. The result can fall outside the grid, so check it with
		// Contains before using it.
		point.x = (int)Mathf.Round((position.x / size) + width / 2.0f - 0.5f);
		point.y = (int)Mathf.Round((position.y / size) + height / 2.0f - 0.5f);
		return point;
	}
	//Point를 world좌표 변경
	public static Vector3 PuzzleToWorld(Point point)
	{
		return PuzzleToWorld(point.x, point.y);
	}

	public static Vector3 PuzzleToWorld(float x, float y)
	{
		Vector3 position = Vector3.zero;
		// With width 5 and size 2.655, x 0 maps to (0 - 2.5 + 0.5) * 2.655 = -5.31, and x 2 maps
		// to 0.
		position.x = (x - width / 2.0f + 0.5f) * size;
		position.y = (y - height / 2.0f + 0.5f) * size;
		position.z = 0f;
		return position;
	}
}
