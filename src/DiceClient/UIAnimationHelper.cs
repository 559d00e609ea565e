/*
 * Gives index-based calls, such as animation events, control over one UISprite, a set of particle
 * systems, a set of GameObjects and the Animation on the same object. The sprite and the Animation
 * are fetched in Start. Before Start, setSprite finds no sprite and returns, and Play needs Start
 * to have run.
 */
using UnityEngine;
using System.Collections.Generic;

namespace DiceClient {
public class UIAnimationHelper : MonoBehaviour
{
	private UISprite sprite;
    public ParticleSystem [] particles;
    public GameObject [] gameObjects;
    private Animation anim;
    
    public Vector2 spriteSize = Vector2.zero;

    public List<string> lString = new List<string>();
    
	void Start ()
    {
        sprite = GetComponent<UISprite>();
        anim = GetComponent<Animation>();
	}
    
    public void setSprite(int idx)
    {
        if (sprite == null)
            return;

        // An index past the end of lString is ignored, and the sprite keeps its current name.
        if (idx >= lString.Count)
        { 
            return; 
        }

        sprite.spriteName = lString[idx];

        // A zero spriteSize means the sprite's native size is used. Any other value, e.g. (64.7,
        // 32), is truncated to (64, 32) and set as width and height.
        if (spriteSize == Vector2.zero)
        {
            sprite.MakePixelPerfect();
        }
        else
        {
            sprite.SetDimensions((int)spriteSize.x, (int)spriteSize.y);
        }
    }

    public void playPaticle(int idx)
    {
        if (particles.Length == 0)
        {
            return;
        }

        if (idx >= particles.Length)
            return;

        // Stopping first makes a repeated call restart the effect from the beginning rather than
        // continue one that is already running.
        particles[idx].Stop();
        particles[idx].Play();
    }

    public void stopPaticle(int idx)
    {
        if (particles.Length == 0)
        {
            return;
        }

        if (idx >= particles.Length)
            return;

        particles[idx].Stop();
        particles[idx].gameObject.SetActive(false);
        particles[idx].gameObject.SetActive(true);
    }

    public void EnableGameObject(int idx)
    {
        if (gameObjects.Length == 0 )
        {
            return;
        }

        if (idx >= gameObjects.Length)
            return;

        gameObjects[idx].SetActive(true);
    }

    public void DisableGameObject(int idx)
    {
        if (gameObjects.Length == 0)
        {
            return;
        }

        if (idx >= gameObjects.Length)
            return;

        gameObjects[idx].SetActive(false);
    }

    public void Play()
    {
        anim.Play();
    }
}
}
