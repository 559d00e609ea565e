// Stand-in for 2D Toolkit's sprite components (tk2d): tk2dBaseSprite and tk2dSprite keep the
// sprite name, tint color and sorting order they are given; there is no mesh to build.
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
    [SerializeField]
    private Color _color = Color.white;

    [SerializeField]
    private string spriteName;

    public Color color
    {
        get { return _color; }
        set { _color = value; }
    }

    public void SetSprite(string spriteName)
    {
        this.spriteName = spriteName;
    }

    /// <summary>The sprite shown (the host's show prints it).</summary>
    public string CurrentSpriteName
    {
        get { return spriteName; }
    }
}

public class tk2dSprite : tk2dBaseSprite
{
    [SerializeField]
    private int sortingOrder;

    public int SortingOrder
    {
        get { return sortingOrder; }
        set { sortingOrder = value; }
    }

    // Rebuilding the sprite mesh has nothing to do without a renderer.
    public void ForceBuild()
    {
    }
}

public class tk2dSpriteCollectionData : MonoBehaviour
{
}
