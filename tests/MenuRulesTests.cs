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
}
