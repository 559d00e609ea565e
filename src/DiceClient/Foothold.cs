/*
 * Tints, sorts and flips the sprite of a child SpriteRenderer cached in Awake; the color is
 * written to the material's "_ColorTint" property.
 */
using UnityEngine;

namespace DiceClient
{
	public class Foothold : MonoBehaviour
	{
		private new Transform transform;
		private SpriteRenderer sprRenderer;
		private Color color;

		private void Awake()
		{
			transform = GetComponent<Transform>();
			sprRenderer = GetComponentInChildren<SpriteRenderer>();
		}
		public void SetColor(Color color)
		{
			this.color = color;
			sprRenderer.material.SetColor("_ColorTint", color);
		}
		public void SetDepth(int depth)
        {
			sprRenderer.sortingOrder = depth;
        }
        public void FlipX(bool flip)
        {
			sprRenderer.flipX = flip;
        }
    }
}
