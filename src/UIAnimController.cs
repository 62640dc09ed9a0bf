using DG.Tweening;
using UnityEngine;


/// <summary>
/// Tweens UI RectTransforms with DOTween using groups of UINode settings. Groups flagged autoPlay
/// start in Start, and PlayTag starts every group with a matching tag. Each node moves according to
/// its AnimType: back from an offset to its current spot, by an offset from its current spot, or to
/// the offset as an absolute anchored position. The duration, ease and delay come from the node's
/// speed, ease and delay fields.
/// </summary>
public class UIAnimController : MonoBehaviour
{
    public AnimNode[] AnimNodes;

    /// <summary>
    /// One scratch target is reused for every node; DOAnchorPos receives it by value, so
    /// overwriting it for the next node leaves earlier tweens unchanged.
    /// </summary>
    Vector2 nodeNewPos = Vector2.zero;

    void Start()
    {
        for (int i = 0; i < AnimNodes.Length; i++)
        {
            if (AnimNodes[i].autoPlay)
            {
                for (int j = 0; j < AnimNodes[i].nodes.Length; j++)
                {
                    // FromOffset example: a node at (0, 0) with offsetPos (0, −500) jumps to (0,
                    // −500) and slides back to (0, 0), so the target must be captured before the
                    // jump.
                    if (AnimNodes[i].nodes[j].type == AnimType.FromOffset)
                    {
                        nodeNewPos.x = AnimNodes[i].nodes[j].node.anchoredPosition.x;
                        nodeNewPos.y = AnimNodes[i].nodes[j].node.anchoredPosition.y;

                        AnimNodes[i].nodes[j].node.anchoredPosition += AnimNodes[i].nodes[j].offsetPos;
                        AnimNodes[i].nodes[j].node.DOAnchorPos(nodeNewPos, AnimNodes[i].nodes[j].speed, false)
                            .SetEase(AnimNodes[i].nodes[j].ease).SetDelay(AnimNodes[i].nodes[j].delay);
                    }
                    else if (AnimNodes[i].nodes[j].type == AnimType.AddOffset)
                    {
                        // AddOffset example: from (10, 20) with offsetPos (0, 100), the node
                        // tweens to (10, 120); a later play starts from wherever the node is at
                        // that moment.
                        nodeNewPos.x = AnimNodes[i].nodes[j].node.anchoredPosition.x + AnimNodes[i].nodes[j].offsetPos.x;
                        nodeNewPos.y = AnimNodes[i].nodes[j].node.anchoredPosition.y + AnimNodes[i].nodes[j].offsetPos.y;
                        AnimNodes[i].nodes[j].node.DOAnchorPos(nodeNewPos, AnimNodes[i].nodes[j].speed, false)
                            .SetEase(AnimNodes[i].nodes[j].ease).SetDelay(AnimNodes[i].nodes[j].delay);
                    }
                    else if (AnimNodes[i].nodes[j].type == AnimType.ToOffset)
                    {
                        // ToOffset ignores the current position and uses offsetPos as the final
                        // anchored position.
                        nodeNewPos.x = AnimNodes[i].nodes[j].offsetPos.x;
                        nodeNewPos.y = AnimNodes[i].nodes[j].offsetPos.y;
                        AnimNodes[i].nodes[j].node.DOAnchorPos(nodeNewPos, AnimNodes[i].nodes[j].speed, false)
                            .SetEase(AnimNodes[i].nodes[j].ease).SetDelay(AnimNodes[i].nodes[j].delay);
                    }
                }
            }
        }

    }

    /// <summary>
    /// Handles each node the same way as Start but chooses groups by tag instead of autoPlay; every
    /// group with the tag plays, and nothing happens if no group matches.
    /// </summary>
    public void PlayTag(AnimNodeTag tag)
    {
        for (int i = 0; i < AnimNodes.Length; i++)
        {
            if (AnimNodes[i].tag == tag)
            {
                for (int j = 0; j < AnimNodes[i].nodes.Length; j++)
                {
                    // Replaying while this tween is still running captures the mid-tween position
                    // as the new target.
                    if (AnimNodes[i].nodes[j].type == AnimType.FromOffset)
                    {
                        nodeNewPos.x = AnimNodes[i].nodes[j].node.anchoredPosition.x;
                        nodeNewPos.y = AnimNodes[i].nodes[j].node.anchoredPosition.y;

                        AnimNodes[i].nodes[j].node.anchoredPosition += AnimNodes[i].nodes[j].offsetPos;
                        AnimNodes[i].nodes[j].node.DOAnchorPos(nodeNewPos, AnimNodes[i].nodes[j].speed, false)
                            .SetEase(AnimNodes[i].nodes[j].ease).SetDelay(AnimNodes[i].nodes[j].delay);
                    }
                    else if (AnimNodes[i].nodes[j].type == AnimType.AddOffset)
                    {
                        nodeNewPos.x = AnimNodes[i].nodes[j].node.anchoredPosition.x + AnimNodes[i].nodes[j].offsetPos.x;
                        nodeNewPos.y = AnimNodes[i].nodes[j].node.anchoredPosition.y + AnimNodes[i].nodes[j].offsetPos.y;
                        AnimNodes[i].nodes[j].node.DOAnchorPos(nodeNewPos, AnimNodes[i].nodes[j].speed, false)
                            .SetEase(AnimNodes[i].nodes[j].ease).SetDelay(AnimNodes[i].nodes[j].delay);
                    }
                    else if (AnimNodes[i].nodes[j].type == AnimType.ToOffset)
                    {
                        nodeNewPos.x = AnimNodes[i].nodes[j].offsetPos.x;
                        nodeNewPos.y = AnimNodes[i].nodes[j].offsetPos.y;
                        AnimNodes[i].nodes[j].node.DOAnchorPos(nodeNewPos, AnimNodes[i].nodes[j].speed, false)
                            .SetEase(AnimNodes[i].nodes[j].ease).SetDelay(AnimNodes[i].nodes[j].delay);
                    }
                }
            }
        }
    }

    public enum AnimNodeTag
    {
        Udefined,
        Start,
        Store,
        ToGame
    } 

    public enum AnimType
    {
        AddOffset,
        ToOffset,
        FromOffset
    }
}
