using UnityEngine;

public abstract class StudioAnimatedModel : StudioModel
{
    // Assign the target animation clip from Inspector panel manually.
    public AnimationClip targetAnimClip;

    public FrameUpdater customizer;


    /// <summary>
    /// Samples the clip onto this GameObject, then applies the customizer. Either one may be null
    /// and is then skipped.
    /// </summary>
    public override void UpdateModel (int frame, float time)
    {
        if (targetAnimClip != null) {
            // By calling Animation's API, you can animate specified object according to the specified time.
			targetAnimClip.SampleAnimation (gameObject, time);
        }

        if (customizer != null) {
            customizer.UpdateFrame (frame, time);
        }
    }


    // Specify Clip's seconds that user wants to scan according to the ratio.
    public override float GetTimeForRatio (float ratio)
    {
        // Maps a ratio from 0 to 1 onto the clip: a 2 s clip at ratio 0.25 gives 0.5 s. Throws
        // when no clip is assigned.
        return targetAnimClip.length * ratio;
    }
}
