/*
 * Builds a still picture of a puzzle from its board shape, rune bars and tokens. Initialize
 * destroys the runes spawned last time and lays out each tile from its index. It then shows or
 * hides the token slots and forces the token layout and shadows to update at once, so the picture
 * is correct in the same frame. Tile and rune lookups read flat arrays indexed by x + y *
 * Board.BOARD_SIZE and treat any cell off the board as empty.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class SharePanel : MonoBehaviour
{
    /// <summary>
    /// Length added to a rune bar for each side that continues into a rune of the same type on the
    /// neighbouring tile, so joined runes read as one bar.
    /// </summary>
    private const float EXTEND_OFFSET = 10.0f;

    public Text PuzzleNumber;
    public RoundedCornersRect[] Tiles;
    public RectTransform TokensLayout;
    public RectTransform[] Tokens;
    public RoundedCornersRect[] HRunes;
    public RoundedCornersRect[] VRunes;

    public GameObject FakeRunePrefab;

    /// <summary>
    /// Rune objects spawned by SetupTile. They are tracked so the next Initialize can remove them
    /// before drawing another puzzle.
    /// </summary>
    private List<GameObject> m_InstantiatedRunes = new List<GameObject>();

    public void Initialize(PuzzleInfo puzzleInfo)
    {
        foreach (GameObject rune in m_InstantiatedRunes)
        {
            // The destruction is immediate so the old runes are gone from the tiles before the
            // layout and shadows are rebuilt later in this same call.
            DestroyImmediate(rune);
        }
        m_InstantiatedRunes.Clear();

        PuzzleNumber.text = GameInfo.Instance.GetCurrentPuzzleIndex().ToString();

        for (int j = 0; j < Tiles.Length; ++j)
        {
            // Tiles are in row order. With a board size of 3, index 5 maps to x = 2, y = 1.
            SetupTile(puzzleInfo, Tiles[j], j % Board.BOARD_SIZE, j / Board.BOARD_SIZE);
        }

        for (int j = 0; j < Tokens.Length; ++j)
        {
            SetupToken(puzzleInfo, Tokens[j], j);
        }

        // Recalculates the token layout now instead of at the next layout pass, so the shadows
        // updated below see the final positions.
        LayoutRebuilder.ForceRebuildLayoutImmediate(TokensLayout);

        LongShadow[] shadows = GetComponentsInChildren<LongShadow>();
        foreach (var shadow in shadows)
        {
            // Calling LateUpdate directly updates each shadow now rather than at the end of the
            // frame.
            shadow.LateUpdate();
        }

        CameraManager.Instance.UpdateShadows();
    }

    private void SetupTile(PuzzleInfo puzzleInfo, RoundedCornersRect tile, int x, int y)
    {
        // Tiles outside the puzzle's shape are only disabled, so the same tile set serves every
        // puzzle.
        tile.enabled = HasTileAt(puzzleInfo, x, y);

        if (tile.enabled)
        {
            bool leftNeighbour = HasTileAt(puzzleInfo, x - 1, y);
            bool rightNeighbour = HasTileAt(puzzleInfo, x + 1, y);
            bool topNeighbour = HasTileAt(puzzleInfo, x, y + 1);
            bool bottomNeighbour = HasTileAt(puzzleInfo, x, y - 1);
            bool hardCorner = puzzleInfo != null && puzzleInfo.IsHardCorner(x, y);

            // A corner is square (0) when a tile touches either adjoining side and rounded (0.64)
            // otherwise. A hard corner also squares the board's outer corner at that cell, such as
            // top-left at x = 0, y = 2, since y grows upward.
            tile.TopLeftRoundedness = (hardCorner && x == 0 && y == 2 || (leftNeighbour || topNeighbour)) ? 0.0f : 0.64f;
            tile.TopRightRoundedness = (hardCorner && x == 2 && y == 2 || (rightNeighbour || topNeighbour)) ? 0.0f : 0.64f;
            tile.BottomLeftRoundedness = (hardCorner && x == 0 && y == 0 || (leftNeighbour || bottomNeighbour)) ? 0.0f : 0.64f;
            tile.BottomRightRoundedness = (hardCorner && x == 2 && y == 0 || (rightNeighbour || bottomNeighbour)) ? 0.0f : 0.64f;

            RuneType hRune = GetHRune(puzzleInfo, x, y);
            if (hRune != RuneType.None)
            {
                var fakeRune = Instantiate(FakeRunePrefab).GetComponent<RoundedCornersRect>();
                fakeRune.transform.SetParent(tile.transform, false);
                // Horizontal bars start at 90 by 33. Vertical bars below use the swapped size.
                fakeRune.rectTransform.sizeDelta = new Vector2(90.0f, 33.0f);
                fakeRune.SetRuneType(hRune);

                m_InstantiatedRunes.Add(fakeRune.gameObject);

                RuneType leftRune = GetHRune(puzzleInfo, x - 1, y);
                // An off-board neighbour returns None, which never equals hRune here, so bars on
                // edge tiles never extend outward.
                if (leftRune == hRune)
                {
                    // Growing by the offset while shifting by half of it moves only the left edge;
                    // with both neighbours matching the bar grows by 20 and stays centred.
                    fakeRune.rectTransform.sizeDelta += new Vector2(EXTEND_OFFSET, 0.0f);
                    fakeRune.rectTransform.anchoredPosition += new Vector2(-EXTEND_OFFSET * 0.5f, 0.0f);
                }
                RuneType rightRune = GetHRune(puzzleInfo, x + 1, y);
                if (rightRune == hRune)
                {
                    fakeRune.rectTransform.sizeDelta += new Vector2(EXTEND_OFFSET, 0.0f);
                    fakeRune.rectTransform.anchoredPosition += new Vector2(EXTEND_OFFSET * 0.5f, 0.0f);
                }
            }

            RuneType vRune = GetVRune(puzzleInfo, x, y);
            if (vRune != RuneType.None)
            {
                var fakeRune = Instantiate(FakeRunePrefab).GetComponent<RoundedCornersRect>();
                fakeRune.transform.SetParent(tile.transform, false);
                fakeRune.rectTransform.sizeDelta = new Vector2(33.0f, 90.0f);
                fakeRune.SetRuneType(vRune);

                m_InstantiatedRunes.Add(fakeRune.gameObject);

                RuneType topRune = GetVRune(puzzleInfo, x, y + 1);
                // Same extension along y: top is y + 1, so a match above moves the bar's top edge
                // up and a match below moves its bottom edge down.
                if (topRune == vRune)
                {
                    fakeRune.rectTransform.sizeDelta += new Vector2(0.0f, EXTEND_OFFSET);
                    fakeRune.rectTransform.anchoredPosition += new Vector2(0.0f, EXTEND_OFFSET * 0.5f);
                }
                RuneType bottomRune = GetVRune(puzzleInfo, x, y - 1);
                if (bottomRune == vRune)
                {
                    fakeRune.rectTransform.sizeDelta += new Vector2(0.0f, EXTEND_OFFSET);
                    fakeRune.rectTransform.anchoredPosition += new Vector2(0.0f, -EXTEND_OFFSET * 0.5f);
                }
            }
        }
    }

    private bool HasTileAt(PuzzleInfo puzzleInfo, int x, int y)
    {
        // The bounds check keeps edge probes from wrapping rows. Without it, x = -1, y = 1 would
        // read index 2 on a board of size 3, which is the last cell of the row below.
        if (x >= 0 && x < Board.BOARD_SIZE && y >= 0 && y < Board.BOARD_SIZE)
        {
            return puzzleInfo.BoardShape[x + y * Board.BOARD_SIZE];
        }

        return false;
    }

    private RuneType GetHRune(PuzzleInfo puzzleInfo, int x, int y)
    {
        if (x >= 0 && x < Board.BOARD_SIZE && y >= 0 && y < Board.BOARD_SIZE)
        {
            return puzzleInfo.HRunes[x + y * Board.BOARD_SIZE];
        }

        return RuneType.None;
    }

    private RuneType GetVRune(PuzzleInfo puzzleInfo, int x, int y)
    {
        if (x >= 0 && x < Board.BOARD_SIZE && y >= 0 && y < Board.BOARD_SIZE)
        {
            return puzzleInfo.VRunes[x + y * Board.BOARD_SIZE];
        }

        return RuneType.None;
    }

    private void SetupToken(PuzzleInfo puzzleInfo, RectTransform tokenTransform, int tokenIndex)
    {
        // Slots beyond the puzzle's token count are hidden. Each shown slot takes the matching
        // token's rune types, so HRunes and VRunes are indexed with the same slot index.
        if (tokenIndex >= puzzleInfo.Tokens.Count)
        {
            tokenTransform.gameObject.SetActive(false);
            return;
        }

        tokenTransform.gameObject.SetActive(true);

        HRunes[tokenIndex].SetRuneType(puzzleInfo.Tokens[tokenIndex].HorizontalRuneType);
        VRunes[tokenIndex].SetRuneType(puzzleInfo.Tokens[tokenIndex].VerticalRuneType);
    }
}
