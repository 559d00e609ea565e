/*
 * Keeps every enabled arrow's "CardArrow" animation in step by starting each from the phase of the
 * earliest still-registered arrow.
 */
using System.Collections.Generic;
using UnityEngine;

public class SyncArrow : MonoBehaviour
{
    private Animation anim = null;
    private static List<Animation> lActiveAnim = new List<Animation>();

    public void Sync()
    {
        if(anim == null)
        {
            anim = gameObject.GetComponent<Animation>();
        }
        if(anim == null)
            return;

        anim.Stop();
        lActiveAnim.Add(anim);
        // Added before reading index 0, so a lone arrow copies its own time.
        anim["CardArrow"].normalizedTime = lActiveAnim[0]["CardArrow"].normalizedTime;
        anim.Play();
    }

    void OnEnable()
    {
        Sync();
    }

    void OnDisable()
    {
        if(anim == null)
            return;

        lActiveAnim.Remove(anim);
    }
}
