/*
 * Calls OnUpdate on each registered rune in registration order from one Unity Update, and exposes
 * the most recently awakened instance through the static Instance property.
 */
using UnityEngine;
using System.Collections.Generic;

public class UpdateManager : MonoBehaviour {
	private static UpdateManager m_Instance;
	private List<Rune> m_Runes = new List<Rune>();

	public void RegisterRune(Rune rune) {
		m_Runes.Add(rune);
	}

	public void UnregisterRune(Rune rune) {
		m_Runes.Remove(rune);
	}

	void Update () {
		for (int i = 0; i < m_Runes.Count; i++) {
			m_Runes[i].OnUpdate();
		}
	}

	public static UpdateManager Instance {
		get { return m_Instance; }
	}

	void Awake() {
		m_Instance = this;
	}
}
