/*
 * Runs a queue of tokens in which index 0 is the active, interactable token and the others wait at
 * a smaller scale. NextToken copies token 1 into 0 and token 2 into 1, while OnUndo shifts
 * transforms back one slot. Both then call StartAnimation, which records each token's current
 * position and scale. OnUpdate, which must be called every frame, eases those values toward the
 * stored base positions and scales. OnUpdate also slides every token downward while the tokens are
 * hidden.
 */
using UnityEngine;
 
public class TokenManager {
	private const float NEXT_TOKEN_SCALE = 0.55f;
	private UndoButton m_UndoButton;
	private Token[] m_Tokens;

	/// <summary>
	/// Base positions are the world positions the tokens had at construction, and every animation
	/// and idle frame returns the tokens to them.
	/// </summary>
	private Vector2[] m_BasePosition;
	private Vector2[] m_InitialAnimPosition;
	private Vector2[] m_BaseScale;
	private Vector2[] m_InitialAnimScale;
	private RectTransform[] m_RectTransform;

	private float m_AnimationTimeStart = -1f;
	private float m_AnimationSpeed = 2f;
	private float m_NormalizedTokenHiding;
	private bool m_TokensVisible = true;
	private bool m_Undoing;
	private bool m_Pause;
	
	/// <summary>
	/// Assumes at least three tokens, since slots 0 to 2 are written directly.
	/// </summary>
	public TokenManager(Token[] tokens, UndoButton undoButton) {
		m_Tokens = new Token[tokens.Length];
		m_BasePosition = new Vector2[tokens.Length];
		m_InitialAnimPosition = new Vector2[tokens.Length];
		m_BaseScale = new Vector2[tokens.Length];
		m_InitialAnimScale = new Vector2[tokens.Length];
		m_RectTransform = new RectTransform[tokens.Length];

		for (int index = 0; index < tokens.Length; index++) {
			m_Tokens[index] = tokens[index];
			m_RectTransform[index] = tokens[index].transform as RectTransform;
			m_BasePosition[index] = m_RectTransform[index].position;
			// The active token casts no shadow and waiting tokens cast a full one, the same end
			// state OnUpdate restores when an animation finishes.
			m_Tokens[index].SetShadowLength(index == 0 ? 0 : 1);
		}

		m_UndoButton = undoButton;

		tokens[0].transform.localScale = m_BaseScale[0] = new Vector2(Token.STANDARD_SCALE, Token.STANDARD_SCALE);
		tokens[1].transform.localScale = m_BaseScale[1] = new Vector2(NEXT_TOKEN_SCALE, NEXT_TOKEN_SCALE);
		tokens[2].transform.localScale = m_BaseScale[2] = new Vector2(NEXT_TOKEN_SCALE, NEXT_TOKEN_SCALE);
	}

	public Vector2 GetActiveTokenBasePosition() {
		return m_BasePosition[0];
	}

	public void InitializeTokens(Board board) {
		for (int i = 0; i < m_Tokens.Length; i++) {
			Token token = m_Tokens[i];
			token.Initialize(board);
			token.SetInteractable(i == 0);
			token.SetHovering(i == 0 ? 1f : 0f);
			token.SetRuneType(0, RuneType.None);
			token.SetRuneType(1, RuneType.None);
		}
	}
	
	public Token GetActiveToken() {
		return m_Tokens[0];
	}
	
	public Token GetToken(int index) {
		return m_Tokens[index];
	}

	public int GetNumTokens() {
		return m_Tokens.Length;
	}

	public void SetTokensVisible(bool visible) {
		m_TokensVisible = visible;
	}

	public void SetForcedToken(int index, RuneType horizontal, RuneType vertical) {
		m_Tokens[index].SetRuneType(0, horizontal);
		m_Tokens[index].SetRuneType(1, vertical);
	}

	public void SetInitialToken(int index, RuneType horizontal, RuneType vertical) {
		m_Tokens[index].SetRotated(false);
		m_Tokens[index].SetRuneType(0, horizontal);
		m_Tokens[index].SetRuneType(1, vertical);
		if (m_Tokens[index].AreRunesSwapped()) {
			m_Tokens[index].SwapRunes();
		}
		// Moves the token to its base and then 550 units left, so an animation started afterwards
		// slides it in; without one, OnUpdate's idle branch snaps it back on the next frame.
		m_RectTransform[index].position = m_BasePosition[index];
		m_RectTransform[index].anchoredPosition += new Vector2(-550f, 0);
	}

	public void OnGameOver() {
		for (int i = 0; i < m_Tokens.Length; i++) {
			m_Tokens[i].gameObject.SetActive(false);
		}
	}

	public void Reset(Board board) {
		m_UndoButton.Reset(board, this);
	}

	public void NextToken() {
		// The rotation is read from token 1 before CopyFrom overwrites token 0.
		m_Tokens[0].SetRotated(m_Tokens[1].AreRunesSwapped());
		m_Tokens[0].CopyFrom(m_Tokens[1]);
		m_Tokens[1].CopyFrom(m_Tokens[2]);
		m_Tokens[2].SetRuneType(0, RuneType.None);
		m_Tokens[2].SetRuneType(1, RuneType.None);
		
		m_Tokens[0].EndHover();
		m_Tokens[0].SetCurrentPositionAsTargetPosition();

		// Tokens 0 and 1 jump to their successor's slot and scale, so the animation visibly
		// carries them forward to their own base. Token 2 stays where it is.
		for (int i = 0; i < 2; i++) {
			m_RectTransform[i].position = m_RectTransform[i + 1].position;
			m_RectTransform[i].localScale = m_RectTransform[i + 1].localScale;
		}

		StartAnimation(false, 1.5f);
	}

	public void OnUndo() {
		// Runs back to front so each slot copies its predecessor before that predecessor is
		// overwritten.
		for (int i = m_Tokens.Length - 1; i > 0; i--) {
			m_RectTransform[i].position = m_RectTransform[i - 1].position;
			m_RectTransform[i].localScale = m_RectTransform[i - 1].localScale;
		}

		StartAnimation(true, 1.5f);
	}

	public void StartAnimation(bool undoing, float speed) {
		m_Undoing = undoing;
		m_AnimationTimeStart = Time.time;
		m_AnimationSpeed = speed;
		
		for (int i = 0; i < m_Tokens.Length; i++) {
			m_InitialAnimPosition[i] = m_RectTransform[i].position;
			m_InitialAnimScale[i] = m_RectTransform[i].localScale;

			// On undo, token 1 starts fully hovering so OnUpdate can fade it out from 1 to 0.
			if (m_Undoing && i == 1) {
				m_Tokens[i].SetHovering(1f);
				m_Tokens[i].GetVisualRune(0).UpdateHoveringImmediate();
				m_Tokens[i].GetVisualRune(1).UpdateHoveringImmediate();
			}
		}
	}

	public void PauseAnimation() {
		m_Pause = true;
	}

	public void UnpauseAnimation() {
		m_Pause = false;
	}

	public bool IsAnimating() {
		// -1 marks no animation, since any real start time is taken from Time.time.
		return m_AnimationTimeStart > 0f;
	}

	private float EvaluateCurve(float position) {
		return  GameData.Instance.SmoothCurve.Evaluate(position);
	}

	public void OnUpdate() {
		if (m_AnimationTimeStart > 0f) {
			if (!m_Pause) {
				float t = (Time.time - m_AnimationTimeStart) * m_AnimationSpeed;
				// The animation ends when t reaches 1 + (n-1)*0.15. With 3 tokens that is t = 1.3,
				// about 0.87 s at speed 1.5.
				if ((t - (m_Tokens.Length - 1) * 0.15f) < 1f) {
					for (int i = 0; i < m_Tokens.Length; i++) {
						// Tokens 0 and 1 move together and token 2 lags by 0.15. At t = 0.5, token
						// 2 is at 0.35.
						float delay = Mathf.Max(0f, (i - 1) * 0.15f);
						float position = Mathf.Clamp01(t - delay);
						m_RectTransform[i].position = Vector2.Lerp(m_InitialAnimPosition[i], m_BasePosition[i], EvaluateCurve(position));
						if (m_Undoing) {
							// When undoing, scale leads position by 15%. Otherwise it trails by
							// 15%.
							m_RectTransform[i].localScale = Vector2.Lerp(m_InitialAnimScale[i], m_BaseScale[i], EvaluateCurve(position * 1.15f));
						}
						else {
							m_RectTransform[i].localScale = Vector2.Lerp(m_InitialAnimScale[i], m_BaseScale[i], EvaluateCurve(position * 0.85f));
						}

						
						if (m_Undoing && i == 1) {
							m_Tokens[i].SetHovering(1f - position);
						}
						else if (!m_Undoing && i == 0) {
							m_Tokens[i].SetHovering(position);
							m_Tokens[i].SetShadowLength(1f - position);
						}
					}
				}
				else {
					for (int i = 0; i < m_Tokens.Length; i++) {
						m_RectTransform[i].position = m_BasePosition[i];
						m_RectTransform[i].localScale = m_BaseScale[i];
						m_Tokens[i].SetHovering(i == 0 ? 1f : 0f);
						m_Tokens[i].SetShadowLength(i == 0 ? 0f : 1f);
					}

					m_AnimationTimeStart = -1f;
				}
			}
			else {
				// Pushing the start time forward by each frame's delta keeps t constant while
				// paused.
				m_AnimationTimeStart += Time.deltaTime;
			}
		}
		else {
			// Validate token positions

			for (int i = 0; i < m_Tokens.Length; i++) {
				// While idle, this snap also clears the hiding offset added on the previous frame.
				m_RectTransform[i].position = m_BasePosition[i];
			}
		}

		if (m_TokensVisible) {
			// Tokens show at 1.5 per second (about 0.67 s) and hide at 2 per second (0.5 s).
			m_NormalizedTokenHiding -= Time.deltaTime * 1.5f;
		}
		else {
			m_NormalizedTokenHiding += Time.deltaTime * 2f;
		}

		m_NormalizedTokenHiding = Mathf.Clamp01(m_NormalizedTokenHiding);
		if (m_NormalizedTokenHiding > 0f) {
			for (int i = 0; i < m_Tokens.Length; i++) {
				float tokenHiding;
				if (m_TokensVisible) {
					// Later tokens stay hidden longer when showing and lag behind when hiding. At
					// 0.5, tokens 0 to 2 get 0.5, 0.6, 0.7 when showing and 0.5, 0.4, 0.3 when
					// hiding.
					tokenHiding = Mathf.Clamp01(m_NormalizedTokenHiding + i * 0.1f);
				}
				else {
					tokenHiding = Mathf.Clamp01(m_NormalizedTokenHiding - i * 0.1f);
				}

				float offsetY = Mathf.Lerp(0f, -200f, EvaluateCurve(tokenHiding));
				// The offset is added on top of the position written earlier this frame, reaching
				// 200 units down.
				m_RectTransform[i].anchoredPosition += new Vector2(0f, offsetY);
			}
		}
	}
}
