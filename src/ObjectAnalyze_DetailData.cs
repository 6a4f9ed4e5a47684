/*
 * Per-detail tuning: crop offset, localized description and crop scale factor.
 */
using ELRENOR;
using UnityEngine;

public class ObjectAnalyze_DetailData : ScriptableObject
{
	public Vector2 offset;
	[LocalizedText]
	public string description;
    public float foundImageScaleFactor = 2.5f;
}
