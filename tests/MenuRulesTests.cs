using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class MenuRulesTests : GameTest
{
    static MenuPanel Menu { get { return CanvasManager.Instance.MenuPanel; } }

    // A drag on the menu's pages: one OnDrag per pointer step of dx pixels, the last step's delta at the end.
    static int Swipe(int steps, float dx)
    {
        HorizontalSlidePanel pages = Menu.HorizontalSlidePanel;
        PointerEventData data = new PointerEventData(null) { delta = new Vector2(dx, 0.0f) };
        pages.OnBeginDrag(data);
        for (int i = 0; i < steps; ++i)
            pages.OnDrag(data);
        pages.OnEndDrag(data);
        return pages.GetCurrentPanel();
    }

    [Fact]
    public void PageFlip_NeedsHalfAPageOrAFlick_AndNeverPassesTheFirstOrLastPage()
    {
        // Without a second skin the menu has two pages: options (0) and main (1), main first.
        Assert.Equal(2, Menu.HorizontalSlidePanel.GetNumActiveChildren());
        float page = CanvasManager.Instance.GetScreenWidth();
        Assert.Equal(1, Menu.HorizontalSlidePanel.GetCurrentPanel());

        // Slow drags: a page flips only past half a page.
        Assert.Equal(1, Swipe(60, page * 0.45f / 60));
        Assert.Equal(0, Swipe(60, page * 0.55f / 60));
        // Nothing lies before the first page, however far or fast.
        Assert.Equal(0, Swipe(10, page * 0.2f));
        // Slow and short to the left: stays; a short fast flick flips.
        Assert.Equal(0, Swipe(60, -page * 0.45f / 60));
        Assert.Equal(1, Swipe(3, -30.0f));
        // Nothing lies after the last page.
        Assert.Equal(1, Swipe(10, -page * 0.2f));
        // A short flick to the right flips back.
        Assert.Equal(0, Swipe(3, 30.0f));
    }

    [Fact]
    public void ChangePuzzle_NeverLeavesTheUnlockedPuzzles()
    {
        // A new player has only the first puzzle: neither button may leave it or unlock another.
        Host.Tap("MenuButton");
        Host.RunSeconds(1f);
        foreach (ChangePuzzleButton button in new[] { Menu.PreviousLevelButton, Menu.NextLevelButton })
        {
            button.OnPointerDown(new PointerEventData(null));
            Assert.Equal("1", Menu.PuzzleNumberText.text);
            button.OnPointerUp(new PointerEventData(null));
            Assert.Equal(0, Info.GetCurrentPuzzleIndex());
            Assert.Equal(0, Info.GetLastUnlockedPuzzleIndex());
        }
    }

    [Fact]
    public void ChangePuzzle_HoldRepeatsAfterASecondFasterAndFasterAndCommitsOnRelease()
    {
        RestartAt(40);
        Host.Tap("MenuButton");
        Host.RunSeconds(1f);

        // One step on the press; the change is only shown while held.
        Host.Press("PreviousPuzzleButton");
        Assert.Equal("40", Menu.PuzzleNumberText.text);
        Assert.Equal(40, Info.GetCurrentPuzzleIndex());

        // Frames between steps while held for 2 s.
        List<int> gaps = new List<int>();
        string shown = Menu.PuzzleNumberText.text;
        int frames = 0;
        for (int i = 0; i < 120; ++i)
        {
            Host.RunFrame();
            ++frames;
            if (Menu.PuzzleNumberText.text != shown)
            {
                shown = Menu.PuzzleNumberText.text;
                gaps.Add(frames);
                frames = 0;
            }
        }
        // The first repeat comes after 1 s, then every 0.1 s shrinking by a tenth each time, never under 0.02 s.
        Assert.InRange(gaps[0], 59, 61);
        Assert.InRange(gaps[1], 6, 7);
        for (int i = 2; i < gaps.Count; ++i)
            Assert.True(gaps[i] <= gaps[i - 1] && gaps[i] >= 2, string.Join(",", gaps));
        Assert.Equal(2, gaps[gaps.Count - 1]);
        Assert.Equal(40, Info.GetCurrentPuzzleIndex());

        Host.Release();
        int index = int.Parse(Menu.PuzzleNumberText.text) - 1;
        Assert.Equal(39 - gaps.Count, index);
        Assert.Equal(index, Info.GetCurrentPuzzleIndex());
        Assert.Equal(40, Info.GetLastUnlockedPuzzleIndex());
    }
}
