/*
 * Shows and hides a popup whose child named Box pulses in scale while it opens or closes, and
 * keeps a per-type list of open popups so the newest can be closed from code. Show and Close only
 * set a timer and a flag; Update then runs the animation and, once a close finishes, deactivates
 * the object. The OK and Cancel buttons capture their subscribed handler, close the popup, and
 * only then invoke it.
 */
using UnityEngine;
using System.Collections.Generic;

public class BasePopup<T> : SSingleton<T> where T : MonoBehaviour
{
    public delegate void EventHandler();
    public event EventHandler OnOK;
    public event EventHandler OnCancel;
    protected Transform tm;
    protected Transform box;
    protected float time;
    protected bool show;
    protected bool animate = true;
    protected float duration = 0.15f;
    public bool Visible
    {
        get { return show; }
        private set { }
    }
    /// <summary>
    /// Static in a generic class, so each popup type T has its own list; ClosePopup closes that
    /// list's last entry.
    /// </summary>
    private static List<BasePopup<T>> list = new List<BasePopup<T>>();
    protected virtual void Awake()
    {
        _instance = this as T;
        tm = transform;
        box = tm.FindChild("Box");
        if (box != null)
        {
            box.localScale = Vector3.one * 0.01f;
        }
        Vector3 pos = tm.localPosition;
        pos.x = 0;
        tm.localPosition = pos;
    }
    protected virtual void Start()
    {
        gameObject.SetActive(false);
    }
    protected virtual void Update()
    {
        if (animate)
        {
            if (time > 0)
            {
                // The factor runs from 1 up to 1.05 at half the duration and back, e.g. time 0.075
                // of 0.15 gives sin(pi/2), so the scale is 1.05.
                box.localScale = Vector3.one * (1 + Mathf.Sin(Mathf.PI * time / duration) * 0.05f);
                time -= Time.deltaTime;
                // An exact zero would leave the timer idle with a close unfinished, so it is
                // pushed negative to reach the finishing branch on the next frame.
                if (time == 0) time = -1;
            }
            else if (time < 0)
            {
                if (show)
                {
                    box.localScale = Vector3.one;
                    time = 0;
                }
                else
                {
                    gameObject.SetActive(false);
                }
            }
        }
        else
        {
            if (show)
            {
                box.localScale = Vector3.one;
                time = 0;
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
    }
    protected virtual void Close()
    {
        time = duration;
        show = false;
        // Handlers are dropped on close, so each Show needs fresh subscriptions.
        OnOK = null;
        OnCancel = null;
        list.Remove(this);
    }
    public virtual void OnBtnOK()
    {
        EventHandler handle = OnOK;
        // Closing before invoking lets the handler show this popup again and subscribe new
        // handlers without them being cleared.
        Close();
        if (handle != null)
        {
            handle();
        }
    }
    public void OnBtnCancel()
    {
        EventHandler handle = OnCancel;
        SoundManager.Instance.Play("button");
        Close();
        if (handle != null)
        {
            handle();
        }
    }
    protected virtual void OnBtnClose()
    {
        Close();
    }
    public virtual void Show()
    {
        time = duration;
        show = true;
        gameObject.SetActive(true);
        box.localScale = Vector3.one;
        list.Add(this);
    }

    public static bool ClosePopup()
    {
        if (list.Count > 0)
        {
            list[list.Count - 1].Close();
            return true;
        }
        return false;
    }
}
