/*
 * One animated group: its tag, UI nodes and auto-play flag.
 */
using System;

[Serializable]
public class AnimNode
{
    public bool autoPlay;
    public UIAnimController.AnimNodeTag tag;
    public UINode[] nodes;
}
