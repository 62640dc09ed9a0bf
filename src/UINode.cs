using DG.Tweening;
using UnityEngine;

/// <summary>
/// Per-node tween settings read by UIAnimController; speed is passed as the tween duration in
/// seconds.
/// </summary>
[System.Serializable]
public class UINode
{
    public RectTransform node;
    public Vector2 offsetPos;
    public float speed;
    public float delay;
    public Ease ease;
    public UIAnimController.AnimType type;
}
