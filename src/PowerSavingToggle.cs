/// <summary>
/// Keeps the toggle in sync with the saved power-saving setting and stores each change.
/// </summary>
public class PowerSavingToggle : BaseToggle {
    protected override void Awake() {
        base.Awake();
        isOn = GameInfo.Instance.IsPowerSavingEnabled();

        onValueChanged.AddListener((bool value) => {
            GameInfo.Instance.SetPowerSavingEnabled(value);
        });
    }
}
