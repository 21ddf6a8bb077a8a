/*
 * Shows a highlight marker on a board tile during a drag, with corner images tinted by move state.
 */
using UnityEngine;


public class DragFX : MonoBehaviour
{

    public SkinnedImage[] Corners;


    /// <summary>
    /// Reparents into the given layer at the tile's board position at 0.6 scale, and moves to the
    /// first sibling so it draws beneath the layer's other children.
    /// </summary>
    public void Initialize(Transform layer, Tile tile)
    {
        transform.SetParent(layer);
        transform.localScale = Vector3.one * 0.6f;
        transform.localPosition = UIUtils.TileSpace2BoardSpace(tile);
        transform.SetAsFirstSibling();
    }


    /// <summary>
    /// Gives every corner the same color. A drag source picks the primary or secondary color from
    /// the tile, while legal and illegal moves ignore the tile argument.
    /// </summary>
    public void SetType(DragFXType type, Tile tile)
    {
        switch(type)
        {
            case DragFXType.LegalMove:
                {
                    for (int i = 0; i < Corners.Length; ++i)
                    {
                        Corners[i].SetSkinColor(SkinColor.LegalMove);
                    }
                }
                break;

            case DragFXType.IllegalMove:
                {
                    for (int i = 0; i < Corners.Length; ++i)
                    {
                        Corners[i].SetSkinColor(SkinColor.IllegalMove);
                    }
                }
                break;

            case DragFXType.DragSource:
                {
                    for (int i = 0; i < Corners.Length; ++i)
                    {
                        Corners[i].SetSkinColor(tile.IsPrimaryColor() ? SkinColor.DragSourcePrimary : SkinColor.DragSourceSecondary);
                    }
                }
                break;
        }
        
    }
}


public enum DragFXType
{
    LegalMove,
    IllegalMove,
    DragSource
}
public enum GADBannerSize
{
    BANNER = 1,
    SMART_BANNER = 2,
    FULL_BANNER = 3,
    LEADERBOARD = 4,
    MEDIUM_RECTANGLE = 5
};
public enum GADInAppResolution
{
    RESOLUTION_SUCCESS,
    RESOLUTION_FAILURE,
    RESOLUTION_INVALID_PRODUCT,
    RESOLUTION_CANCELLED
};
