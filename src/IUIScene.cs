/*
 * Contract for scenes that handle next and previous button actions.
 */
using UnityEngine;

public interface IUIScene {

    void OnBtnNext();

    void OnBtnPrev();
}
