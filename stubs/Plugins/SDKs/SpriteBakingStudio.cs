// Stand-in for the Sprite Baking Studio editor plug-in (global namespace): the studio component's
// settings and sample store, and StudioModel, the base of a model the studio bakes. Only the
// members the game's own studio scripts (FrameSampler, StudioUtility, Studio*Model) use.
using System.Collections.Generic;
using UnityEngine;

public class SpriteBakingStudio : MonoBehaviour
{
    public enum ViewType
    {
        Top,
        Quarter
    }

    public enum GridType
    {
        Diamond,
        HorizontalHexagon,
        VerticalHexagon
    }

    // One captured frame.
    public class SamplingData
    {
        public Texture2D tex;
        public float time;
    }

    public StudioModel targetModel;
    public Camera targetCamera;
    public Light targetLight;
    public ViewType viewType;
    public GridType gridType;
    public Vector2 gridRatio = new Vector2(2f, 1f);
    public float topViewAngle = 30f;
    public bool adjustCameraSize = true;
    public float adjustTightness = 0.1f;
    public Vector2 textureResolution = new Vector2(256f, 256f);
    public int samplingCount = 16;

    // The game's FrameUpdater components (a type of the game, so held here as MonoBehaviour).
    public MonoBehaviour[] updaters = new MonoBehaviour[0];

    public List<int> recommendedFrames = new List<int>();
    public List<int> selectedFrames = new List<int>();
    public List<SamplingData> smpDataList = new List<SamplingData>();
}

/// <summary>
/// A model the studio can turn, size up and step through time.
/// </summary>
public abstract class StudioModel : MonoBehaviour
{
    public enum ForwardType
    {
        PositiveX
    }

    public ForwardType forwordType;

    private bool shadow;

    public abstract Vector3 GetSize();
    public abstract Vector3 GetMinPos();
    public abstract Vector3 GetMaxPos();
    public abstract bool IsReady();
    public abstract float GetTimeForRatio(float ratio);
    public abstract void UpdateModel(int frame, float time);

    // The middle of the model's bounds.
    public Vector3 RealCenter
    {
        get { return (GetMinPos() + GetMaxPos()) / 2f; }
    }

    // The middle of the bounds' floor.
    public Vector3 RealBottom
    {
        get
        {
            Vector3 c = RealCenter;
            return new Vector3(c.x, GetMinPos().y, c.z);
        }
    }

    // The way the model faces before any turn: its forward type's axis.
    public Vector3 OriForward
    {
        get { return Vector3.right; }
    }

    // The way the model faces now: its local forward-type axis in world space.
    public Vector3 RealForward
    {
        get { return transform.right; }
    }

    // The model's right hand, a quarter turn clockwise from RealForward seen from above.
    public Vector3 RealRight
    {
        get { return -transform.forward; }
    }

    public Vector3 GetExactSize()
    {
        return GetSize();
    }

    public Vector3 GetPivotPosition()
    {
        return transform.position;
    }

    // No tile art comes with the stand-in.
    public bool IsTileAvailable()
    {
        return false;
    }

    public void SetShadow(bool on)
    {
        shadow = on;
    }
}
