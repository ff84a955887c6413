/*
 * Unity base component holding a name and two empty overridable hooks.
 */
using UnityEngine;

public class MiniGameController : MonoBehaviour
{

    public string name;


    public virtual void OnToMiniGame()
    {
    }

    public virtual void OnOutMiniGame()
    {
    }
}
