/*
 * A UI graphic that draws a rectangle with separately rounded corners by cutting it into a 3x3
 * grid. Edge and centre cells are plain quads. Each corner cell is a square textured with the
 * quarter-corner sprite plus a filler strip. Per-corner roundedness, raised toward 1 by
 * GlobalRoundedness and halved, places the grid lines. While registered with SkinManager, its
 * colour follows the active skin.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.Sprites;
using UnityEngine.UI;

[ExecuteInEditMode]
public class RoundedCornersRect : Graphic, ISkinnedElement
{
	public SkinColor SkinColor;
	public Sprite QuarterCornerSprite;

	[Range(0f, 1f)]
	public float TopLeftRoundedness;
	[Range(0f, 1f)]
	public float TopRightRoundedness;
	[Range(0f, 1f)]
	public float BottomLeftRoundedness;
	[Range(0f, 1f)]
	public float BottomRightRoundedness;

	[Range(0f, 1f)]
	public float GlobalRoundedness;

	public override Texture mainTexture
	{
		get
		{
			// With no sprite the built-in white texture is used, and corner squares get zero UVs.
			return QuarterCornerSprite == null ? s_WhiteTexture : QuarterCornerSprite.texture;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		SkinManager skinManager = SkinManager.Instance;
		if (skinManager != null)
			skinManager.Register(this);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		SkinManager skinManager = SkinManager.Instance;
		if (skinManager != null)
			skinManager.Unregister(this);
	}

	public void OnSkinChanged(Skin skin)
	{
		// SkinColor.None keeps whatever colour is already set.
		if (SkinColor != SkinColor.None)
		{
			color = skin.GetColor(SkinColor);
		}
	}

	public void SetSkinColor(SkinColor skinColor)
	{
		// An unchanged colour does nothing; a new one is applied at once if a skin is active.
		if (skinColor != SkinColor)
		{
			SkinColor = skinColor;

			Skin skin = SkinManager.Instance.GetActiveSkin();
			if (skin != null)
				OnSkinChanged(skin);
		}
	}
	public void SetRuneType(RuneType runeType)
	{
		if (runeType != RuneType.None)
		{
			// Relies on the RuneColor colours being consecutive and in RuneType order, with
			// RuneType 1 mapping to RuneColor1; RuneType 3 gives RuneColor1 + 2.
			SetSkinColor(SkinColor.RuneColor1 + ((int)runeType - 1));
		}
	}

	protected override void OnPopulateMesh(VertexHelper toFill)
	{
		toFill.Clear();

		Vector2 corner1 = new Vector2(0, 0);
		Vector2 corner2 = new Vector2(1, 1);

		// The unit corners are moved into local space around the pivot: pivot (0.5, 0.5) on a
		// 200x100 rect gives (-100, -50) and (100, 50).
		corner1.x -= rectTransform.pivot.x;
		corner1.y -= rectTransform.pivot.y;
		corner2.x -= rectTransform.pivot.x;
		corner2.y -= rectTransform.pivot.y;

		corner1.x *= rectTransform.rect.width;
		corner1.y *= rectTransform.rect.height;
		corner2.x *= rectTransform.rect.width;
		corner2.y *= rectTransform.rect.height;

		Vector4 uv = QuarterCornerSprite == null ? Vector4.zero : DataUtility.GetOuterUV(QuarterCornerSprite);

		// if we have 30% roundedness, then 30% of the rectangle will be rounded
		// each half of the rounding are is angled, half squared

		// but, if we overlap rounded corners, increase actual roundedness so that the maximum roundedness is still 30%
		// instead of 15% from both sides.

		// we do this by generating a 3x3 grid of cells
		// if we have rounded corners, we use smaller cells of the pattern
		float y;
		for (int gridY = 0; gridY < 3; gridY++)
		{
			y = GetCellYStart(gridY);
			float yEnd = GetCellYEnd(gridY);
			for (int gridX = 0; gridX < 3; gridX++)
			{
				Vector2 cellCorner1 = new Vector2(Mathf.Lerp(corner1.x, corner2.x, GetCellXStart(gridX, gridY)), Mathf.Lerp(corner1.y, corner2.y, y));
				Vector2 cellCorner2 = new Vector2(Mathf.Lerp(corner1.x, corner2.x, GetCellXEnd(gridX, gridY)), Mathf.Lerp(corner1.y, corner2.y, yEnd));

				// Cells in the middle row or middle column are untextured quads.
				if (gridX == 1 || gridY == 1)
				{
					FillRect(toFill, cellCorner1, cellCorner2, Vector4.zero);
				}
				else
				{
					Vector2 size = cellCorner2 - cellCorner1;
					// The corner sprite gets a square whose side is the smaller cell dimension.
					// Because X is scaled by GetAspectRatio, a corner cell is never wider than it
					// is tall, so only a vertical remainder is left over.
					float roundedness = Mathf.Min(size.x, size.y);

					Vector2 intersectStart;
					// The square is anchored at the rect's outer corner: intersectEnd.y is the
					// outer edge, and intersectStart.y is the inner edge.
					intersectStart.x = gridX == 0 ? cellCorner1.x : cellCorner2.x;
					Vector2 intersectEnd;
					intersectEnd.x = gridX == 0 ? intersectStart.x + roundedness : intersectStart.x - roundedness;
					intersectEnd.y = gridY == 0 ? cellCorner1.y : cellCorner2.y;
					intersectStart.y = gridY == 0 ? intersectEnd.y + roundedness : intersectEnd.y - roundedness;
					FillRect(toFill, intersectStart, intersectEnd, uv);

					// The filler strip spans the full cell width, between the square's inner edge
					// and the cell's inner edge.
					if (gridY == 0)
					{
						FillRect(toFill, new Vector2(cellCorner1.x, cellCorner2.y), new Vector2(cellCorner2.x, intersectStart.y), Vector4.zero);
					}
					else
					{
						FillRect(toFill, new Vector2(cellCorner1.x, cellCorner1.y), new Vector2(cellCorner2.x, intersectStart.y), Vector4.zero);
					}
				}
			}
		}
	}

	public float GetTopLeftRoundedness()
	{
		// Lerp toward 1 by GlobalRoundedness, then halve: corner 0.2 with global 0.5 gives 0.6, so
		// 0.3. The cap of 0.5 keeps opposite corners from crossing.
		return Mathf.Lerp(TopLeftRoundedness, 1f, GlobalRoundedness) * 0.5f;
	}

	public float GetTopRightRoundedness()
	{
		return Mathf.Lerp(TopRightRoundedness, 1f, GlobalRoundedness) * 0.5f;
	}

	public float GetBottomLeftRoundedness()
	{
		return Mathf.Lerp(BottomLeftRoundedness, 1f, GlobalRoundedness) * 0.5f;
	}

	public float GetBottomRightRoundedness()
	{
		return Mathf.Lerp(BottomRightRoundedness, 1f, GlobalRoundedness) * 0.5f;
	}

	private float GetCellYStart(int y)
	{
		switch (y)
		{
		case 0:
			return 0;
		case 1:
			// The bottom row is as tall as the larger of the two bottom corners, so both fit.
			return Mathf.Max(GetBottomLeftRoundedness(), GetBottomRightRoundedness());
		case 2:
			return 1 - Mathf.Max(GetTopLeftRoundedness(), GetTopRightRoundedness());
		}

		return 0;
	}

	private float GetCellYEnd(int y)
	{
		switch (y)
		{
		case 0:
			return GetCellYStart(1);
		case 1:
			return GetCellYStart(2);
		case 2:
			return 1f;
		}

		return GetCellYStart(1);
	}

	private float GetCellXStart(int x, int y)
	{
		switch (x)
		{
		case 0:
			return 0f;
		case 1:
			switch (y)
			{
			case 2:
				// The fraction is converted from height to width. On a 200x100 rect, 0.3 is 30 px
				// tall and 0.3*0.5 = 0.15 of the width, also 30 px.
				return GetTopLeftRoundedness() * GetAspectRatio();
			default:
				return GetBottomLeftRoundedness() * GetAspectRatio();
			}
		case 2:
			switch (y)
			{
			case 2:
				return 1 - GetTopRightRoundedness() * GetAspectRatio();
			default:
				return 1 - GetBottomRightRoundedness() * GetAspectRatio();
			}
		}

		return 0;
	}

	public float GetAspectRatio()
	{
		// Rects that are taller than wide return 1, so their corner fractions apply to the width
		// directly. A zero width also returns 1, which avoids dividing by zero.
		if (rectTransform.rect.width < rectTransform.rect.height)
			return 1;
		if (rectTransform.rect.width > Mathf.Epsilon)
			return rectTransform.rect.height / rectTransform.rect.width;
		return 1;
	}

	private float GetCellXEnd(int x, int y)
	{
		switch (x)
		{
		case 0:
			return GetCellXStart(1, y);
		case 1:
			return GetCellXStart(2, y);
		case 2:
			return 1f;
		}

		return GetCellXStart(1, y);
	}

	private void FillRect(VertexHelper vh, Vector2 corner1, Vector2 corner2, Vector4 uv)
	{
		// Triangle indices are offset by the vertex count already present. The vertices go
		// (x1,y1), (x1,y2), (x2,y2), (x2,y1), forming two triangles.
		int start = vh.currentVertCount;
		Color32 clr = color;

		vh.AddVert(new Vector3(corner1.x, corner1.y), clr, new Vector2(uv.x, uv.y));
		vh.AddVert(new Vector3(corner1.x, corner2.y), clr, new Vector2(uv.x, uv.w));
		vh.AddVert(new Vector3(corner2.x, corner2.y), clr, new Vector2(uv.z, uv.w));
		vh.AddVert(new Vector3(corner2.x, corner1.y), clr, new Vector2(uv.z, uv.y));

		vh.AddTriangle(start, start + 1, start + 2);
		vh.AddTriangle(start + 2, start + 3, start);
	}

	public void SetGlobalRoundedness(float value)
	{
		// The mesh is rebuilt only when the value actually changes.
		if (value != GlobalRoundedness)
		{
			GlobalRoundedness = value;
			SetVerticesDirty();
		}
	}
}
