/// <summary>
/// Lets a menu button notify its handler and fetch the handler's menu Transform.
/// </summary>
public interface IMenuButtonHandler
{
	void OnMenuButtonClicked();
	UnityEngine.Transform GetMenuTransform();
}
