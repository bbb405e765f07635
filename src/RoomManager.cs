/*
 * Holds six public sprite arrays, one per color name, reachable through a static instance.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class RoomManager : MonoBehaviour
{
    public static RoomManager Instance { get; private set; }
    public Sprite[] texWhite;
    public Sprite[] texBlack;
    public Sprite[] texGold;
    public Sprite[] texRed;
    public Sprite[] texGreen;
    public Sprite[] texViolet;

    void Awake()
    {
        // Each Awake replaces Instance, so the most recently awakened manager is returned.
        Instance = this;
    }
}
