using UnityEngine;

// A full-screen panel: laid out aside in the editor, it is brought to the centre when it wakes.
public abstract class BasePanel : MonoBehaviour
{
    protected RectTransform rtm;

    protected virtual void Awake()
    {
        rtm = transform as RectTransform;
        rtm.anchoredPosition = Vector2.zero;
    }

    protected abstract void Start();

    protected virtual void Update()
    {
    }
}
