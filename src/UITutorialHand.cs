using UnityEngine;

// The pointing hand of a tutorial step.
public class UITutorialHand : MonoBehaviour
{
    public void Set(Vector2 position, Vector3 angle)
    {
        RectTransform rtm = transform as RectTransform;
        rtm.anchoredPosition = position;
        rtm.localEulerAngles = angle;
    }
}
