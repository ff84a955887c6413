using UnityEngine;

/// <summary>
/// Base of the scene's one-of-a-kind scripts: Instance finds the one active T in the scene and keeps
/// it, and finds it again once that one is destroyed.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour {

    private static T m_instance;

    public static T Instance {
        get {
            if(m_instance == null) {
                m_instance = FindObjectOfType(typeof(T)) as T;
            }
            return m_instance;
        }
    }
}
