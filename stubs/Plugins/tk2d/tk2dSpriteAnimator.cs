// Stand-in for 2D Toolkit's sprite animation types (tk2d): a clip is a list of frames, a frame
// may carry event text, and the animator only remembers the clip it was asked to play.
using UnityEngine;

public class tk2dSpriteAnimationFrame
{
    public string eventInfo = "";
}

public class tk2dSpriteAnimationClip
{
    public tk2dSpriteAnimationFrame[] frames = new tk2dSpriteAnimationFrame[0];
}

public class tk2dSpriteAnimator : MonoBehaviour
{
    private string playing;

    public bool Playing
    {
        get { return playing != null; }
    }

    public void Play(string name)
    {
        playing = name;
    }
}
