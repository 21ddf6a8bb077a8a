using UnityEngine;

public abstract class ShareButton : BaseButton
{
	public SharePanel SharePanel;
	public Camera RefCamera;
	public Canvas Canvas;
	public GamePanel GamePanel;

	private Texture2D m_Texture;

	/// <summary>
	/// The camera is added to this object because OnPostRender, which reads the pixels, is only
	/// called on scripts sitting beside the rendering camera.
	/// </summary>
	protected Texture2D GetScreenshot()
	{
		Camera tempCamera = null;
		Vector3 menuPos = transform.localPosition;
		try
		{
			PuzzleInfo puzzleInfo = GamePanel.GetPuzzleManager().GetPuzzleInfo();

			SharePanel.gameObject.SetActive(true); // make sure panel is active so it takes a screenshot
			SharePanel.Initialize(puzzleInfo);

			// camera is needed for the rendering pipeline to render the entire canvas into the render texture.
			// if we just call Render on a canvas we won't get collision detection data, so we need a render call
			// to go through the camera
			RenderTexture rt = new RenderTexture(Screen.width, Screen.height, 24, RenderTextureFormat.ARGB32);

			tempCamera = gameObject.AddComponent<Camera>();
			tempCamera.CopyFrom(RefCamera);
			// One world unit per pixel: at 1080x1920 the camera sits at (540, 960) with
			// orthographic size 960.
			tempCamera.transform.position = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, tempCamera.transform.position.z);
			tempCamera.orthographicSize = Screen.height * 0.5f;
			tempCamera.targetTexture = rt;

			// We need to call the render and then assign it to the render texture manually.
			// This is because otherwise it'll render the HUD also, which we don't want here.
			Camera prevWorldCamera = Canvas.worldCamera;
			Canvas.worldCamera = tempCamera;
			// Must be set before Render so OnPostRender copies into it, and it is cleared
			// afterwards.
			m_Texture = new Texture2D(rt.width, rt.height, TextureFormat.RGB24, false);
			tempCamera.Render();
			Canvas.worldCamera = prevWorldCamera;
			Destroy(rt);

			Texture2D tex = m_Texture;
			m_Texture = null;
			return tex;
		}
		finally
		{
			// Runs even on failure: removes the camera, hides the panel and restores the position
			// captured on entry.
			if (tempCamera != null)
				DestroyImmediate(tempCamera);

			SharePanel.gameObject.SetActive(false);

			transform.localPosition = menuPos;
		}
	}

	private void OnPostRender()
	{
		if (m_Texture != null)
		{
			m_Texture.ReadPixels(new Rect(0, 0, m_Texture.width, m_Texture.height), 0, 0);
			m_Texture.Apply();
		}
	}

	protected string GetPostString(string localizationTag)
	{
		int puzzleIdx = GameInfo.Instance.GetCurrentPuzzleIndex();

		// Inserts the current puzzle index for the {puzzlenumber} placeholder.
		return LocalizationManager.Instance.Localize(localizationTag).Replace("{puzzlenumber}", puzzleIdx.ToString());
	}
}
