/// <summary>
/// Keeps the toggle in sync with the saved music setting and writes changes back.
/// </summary>
public class MusicToggle : BaseToggle {
    protected override void Awake() {
        base.Awake();
        isOn = GameInfo.Instance.IsMusicEnabled();

        onValueChanged.AddListener(value => {
            GameInfo.Instance.SetMusicEnabled(value);
        });
    }
}
