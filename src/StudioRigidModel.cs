/*
 * Gives a mesh-based animated model its size and corner positions from its MeshRenderer's
 * world-space bounds, and reports it ready once both a clip and a renderer are assigned.
 */
using UnityEngine;

/*
 * StudioRigidModel
 * Targeted for MonoBehaviour.
 */

public class StudioRigidModel : StudioAnimatedModel
{
    public MeshRenderer meshRndr;


    public override Vector3 GetSize ()
    {
        return meshRndr.bounds.size;
    }

    public override Vector3 GetMinPos ()
    {
        return meshRndr.bounds.min;
    }

    public override Vector3 GetMaxPos ()
    {
        return meshRndr.bounds.max;
    }


    public override bool IsReady ()
    {
        return (targetAnimClip != null && meshRndr != null);
    }


}
