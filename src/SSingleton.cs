using UnityEngine;

// A component that the scene holds once: Instance is the one that set _instance in its Awake, or the
// first one found in the scene.
public class SSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    protected static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
                _instance = FindObjectOfType<T>();
            return _instance;
        }
    }
}
