/// <summary>
/// Shows the saved sound-effects setting and saves each change. The listener is added after isOn is
/// loaded, so the loaded value is not written back.
/// </summary>
public class SoundFXToggle : BaseToggle
{
    protected override void Awake()
    {
        base.Awake();

        isOn = GameInfo.Instance.IsSoundFXEnabled();
        onValueChanged.AddListener((value) => { GameInfo.Instance.SetSoundFXEnabled(value); });
    }
}
