/*
 * Value type holding one bubble's transforms, category and motion numbers; changing a copy leaves
 * the stored original untouched.
 */
using UnityEngine;
public struct Bubble
{
    public RectTransform RectTransform;
    public RectTransform ShadowTransform;
    public BubbleCategory Category;
    public float X;
    public float CreationTime;
    public float SinAmplitude;
    public float SinSpeed;
    public float UpwardSpeed;
}
