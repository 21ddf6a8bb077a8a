/*
 * Central UI singleton that sets which panels are visible at start and converts screen pixels to
 * canvas units. Each frame it routes the Escape key and fades the shadow layer. Escape goes to the
 * menu panel first, then the hint panel, and the application quits only if neither handles it.
 */
using UnityEngine;

public class CanvasManager : MonoBehaviour
{
    public static CanvasManager Instance { get { return m_Instance; } }

    public RectTransform CanvasTransform;
    public GameObject StartupSequencePanel;
    public GamePanel GamePanel;
    public MenuPanel MenuPanel;
    public EndGamePanel EndGamePanel;
    public SkinPanel SkinPanel;
    public HintPanel HintPanel;
    public RectTransform BubblesTransform;
    public RectTransform BackgroundTransform;

    public RectTransform ShadowsLayer;
    public CanvasGroup ShadowsCanvasGroup;

    void Start()
    {
        StartupSequencePanel.SetActive( true );
        GamePanel.gameObject.SetActive( false );
        MenuPanel.Initialize();
        EndGamePanel.gameObject.SetActive( false );
    }

    public float GetScreenWidth()
    {
        // Pixels divided by the canvas scale, e.g. 1080 px at scale 2 gives 540 canvas units.
        return Screen.width / CanvasTransform.localScale.x;
    }

    public float GetDarkenerAlpha()
    {
        return Mathf.Max( Mathf.Max( GamePanel.GetDarkenerAlpha(), MenuPanel.GetDarkenerAlpha() ), HintPanel.GetDarkenerAlpha() );
    }

    public void Update()
    {
        if ( Input.GetKeyUp( KeyCode.Escape ) && !MenuPanel.OnBackPressed() && !HintPanel.OnBackPressed() )
        {
            Application.Quit();
        }

        // Shadows fade as the strongest darkener rises, and the layer is deactivated once it is
        // nearly invisible.
        ShadowsCanvasGroup.alpha = Mathf.Clamp01(1 - GetDarkenerAlpha());
        ShadowsLayer.gameObject.SetActive(ShadowsCanvasGroup.alpha > 0.00390625f);
    }

    static CanvasManager m_Instance;
    void Awake()
    {
        m_Instance = this;
    }
}
