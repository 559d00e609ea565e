using UnityEngine;

/*
 * What is FrameUpdater?
 * The class is similar to MonoBehaviour.
 * UpdateFrame is called for each sampled frame with the frame index and the time.
 * By overriding the method, we can customize a model.
 * 
 * check callings: 'UpdateModel' in 'StudioAnimatedModel', 'UpdateFrame' in 'FrameSampler'
 */

public abstract class FrameUpdater : MonoBehaviour
{
    /// <summary>
    /// Called for every sampled frame, and with frame 0 and time 0 when sampling starts and ends.
    /// </summary>
    public abstract void UpdateFrame (int frame, float time = 0.0f);
}
