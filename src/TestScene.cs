/*
 * Test scene that initialises SoundManager and builds the assigned navigator when it starts.
 */
using UnityEngine;


public class TestScene : MonoBehaviour
{
    public GameObject dest;
    public GameObject src;
    public DiceClient.Navigator navi;

    void Start()
    {
        DiceClient.MonoSingleton<DiceClient.SoundManager>.Instance.Oninit();       

        navi.Create(50);
        
    }

    public void Update()
    {

    }
}
