/*
 * Static helpers that format times and convert tile coordinates and screen points into board-local
 * positions.
 */
using UnityEngine;

public class UIUtils
{
    public static string ProcessEmphasisTags(string str)
    {
        return str;
    }

    public static void TimeToMinSec(float time, out int mins, out int secs)
    {
        // Fractions are dropped, so 125.9 seconds gives 2 minutes and 5 seconds.
        int intTime = (int)time;
        mins = intTime / 60;
        secs = intTime % 60;
    }

    public static string TimeToText(int mins, int secs)
    {
        // Seconds below 10 get a leading zero, so (2, 5) gives "2:05"; minutes are never padded.
        if (secs >= 10)
        {
            return mins.ToString() + ":" + secs;
        }
        else
        {
            return mins.ToString() + ":0" + secs;
        }
    }

    public static Vector2 TileSpace2BoardSpace(Vector2 tileCoordinates)
    {
        // Tiles are 100 units apart around the board centre. With a board size of 3 the centre is
        // 1, so tile (0, 2) maps to (-100, 100).
        float boardCentre = (Board.BOARD_SIZE - 1) * 0.5f;
        return new Vector2((tileCoordinates.x - boardCentre) * 100.0f, (tileCoordinates.y - boardCentre) * 100.0f);
    }

    public static Vector2 TileSpace2BoardSpace(int x, int y)
    {
        return TileSpace2BoardSpace(new Vector2(x, y));
    }

    public static Vector2 TileSpace2BoardSpace(Tile tile)
    {
        return TileSpace2BoardSpace(tile.GetX(), tile.GetY());
    }

    public static Vector2 ScreenSpace2BoardSpace(Board board, Vector2 position)
    {
        Vector2 localPointerPos;
        // A null camera is the form used for screen-space-overlay canvases.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(board.transform as RectTransform, position, null, out localPointerPos);
        return localPointerPos;
    }
}
