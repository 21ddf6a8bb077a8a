/*
 * Serializable set of prefabs; Rune.Initialize instantiates the three shadow prefabs from it.
 */
using System;
using UnityEngine;

[Serializable]
public class RuneSharedData
{
	public GameObject[] RunePrefab;

    public GameObject RuneDropShadowPrefab;
    public GameObject RuneLongShadowPrefab;
    public GameObject RuneTileShadowPrefab;
}
