/// <summary>
/// Toggles the menu. With no handler, a click opens MenuPanel and turns the icon into a close
/// button. With a handler, the icon morphs back and the handler is notified, but it stays set until
/// OnMenuClosed clears it.
/// </summary>
public class MenuButton : BaseButton {
    public MenuPanel MenuPanel;
    public MenuIcon MenuIcon;
    public LongShadow LongShadow;

    IMenuButtonHandler m_CurrentHandler;

    public void OnBoardCreated() {
        // Puts the shadow last among its siblings so it draws above them.
        LongShadow.transform.SetAsLastSibling();
    }

    public override void OnClick() {
        if (m_CurrentHandler == null) {
            //Change it to close
            MenuPanel.Open();
            TransformToCloseButton(MenuPanel);
        } else {
            // Change it to menu
            TransformToMenuButton();
            m_CurrentHandler.OnMenuButtonClicked();
        }
    }

    public void TransformToCloseButton(IMenuButtonHandler handler) {
        m_CurrentHandler = handler;
        MenuIcon.TransformToCloseButton(handler.GetMenuTransform());
    }

    public void TransformToMenuButton() {
        MenuIcon.TransformToMenuButton();
    }

    public void OnMenuClosed() {
        m_CurrentHandler = null;
        MenuIcon.OnMenuClosed();
    }
}
