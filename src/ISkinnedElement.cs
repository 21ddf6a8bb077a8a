/// <summary>
/// Implemented by elements that update their own appearance when handed a new Skin.
/// </summary>
public interface ISkinnedElement
{
    void OnSkinChanged(Skin skin);
}
