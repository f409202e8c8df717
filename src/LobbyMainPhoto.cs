/*
 * Cross-fades lobby photos. Show leaves only the previous and the new photo active, gives each a
 * fade material, and DoOverLap moves their alpha in opposite directions. Awake hides every photo
 * and disables the component, which has no per-frame update; the coroutine does all the timing.
 */
using UnityEngine;

public class LobbyMainPhoto : MonoBehaviour
{
    public Material on, off;
    public Material on2, off2;
    public float speed = 10;

    public GameObject[] photos;

    /// <summary>
    /// -1 means no photo has been shown yet, which skips the fade-out.
    /// </summary>
    private int oldIndex;
    private int currentIndex;

    private Color onColor;
    private Color offColor;

    private Material tmpOn;
    private Material tmpOff;

    void Awake()
    {
        currentIndex = -1;
        oldIndex = -1;

        onColor = new Color(1, 1, 1, 1);
        offColor = new Color(1, 1, 1, 0);

        for (int i = 0, count = photos.Length; i < count; ++i)
        {
            photos[i].SetActive(false);
        }

        enabled = false;
    }

    public void Show(int index)
    {
        Debug.Log("LobbyMainPhoto : Show = " + index + " from " + currentIndex);

        oldIndex = currentIndex;

        // The index wraps, so with 10 photos an index of 12 shows photo 2.
        currentIndex = index % photos.Length;

        // Indices for which checkFirstAtals is true use on/off, the others on2/off2.
        if( checkFirstAtals( oldIndex ) )
        {
            tmpOff = off;
        }
        else
        {
            tmpOff = off2;
        }
        if(checkFirstAtals( currentIndex ) )
        {
            tmpOn = on;
        }
        else
        {
            tmpOn = on2;
        }

        if (oldIndex != -1)
        {
            offColor.a = 1;
            tmpOff.SetColor("_Color", offColor);
            photos[oldIndex].renderer.material = tmpOff;
        }

        // The new photo starts fully transparent and the old one fully opaque, so the fade begins
        // from those values.
        onColor.a = 0;
        tmpOn.SetColor("_Color", onColor);
        photos[currentIndex].renderer.material = tmpOn;



        for (int i = 0, count = photos.Length; i < count; ++i)
        {
            if (i == oldIndex || i == currentIndex)
            {
                photos[i].SetActive(true);
            }
            else
            {
                photos[i].SetActive(false);
            }
        }

        StartCoroutine(DoOverLap());
    }

    System.Collections.IEnumerator DoOverLap()
    {
        yield return null;

        float phase = 0;
        // Phase grows by fixedDeltaTime times speed each fixed update. At 0.02 and speed 10 that
        // is 0.2 a step, so the fade takes five steps.
        while (phase < 1)
        {
            phase += Time.fixedDeltaTime * speed;
            if (phase > 1)
                phase = 1;

            if (oldIndex != -1)
            {
                offColor.a = 1 - phase;
                // Reads back the renderer material that Show has just assigned.
                photos[oldIndex].renderer.material.SetColor("_Color", offColor);
            }

            onColor.a = phase;
            photos[currentIndex].renderer.material.SetColor("_Color", onColor);

            yield return new WaitForFixedUpdate();
        }

    }

    private bool checkFirstAtals(int index)
    {
        if (index == 2 || index == 9 || index == 8 || index == 6)
        {
            return true;
        }
        return false;
    }
}
