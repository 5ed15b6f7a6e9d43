/*
 * Runs a full-screen white fade that survives scene loads. Only one instance is kept, because a
 * newly awakened one destroys the previous GameObject. InitView fades the image in over 1 second.
 * It then either loads the next level or fades straight back out and starts the real flight. Both
 * paths end by fading out and destroying the object, and IsTransition reports the static flag.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class TransitionVC : MonoBehaviour
{
    public Image imageBackground;

    static bool transition = false;
    static GameObject self = null;

    void Awake()
    {
        if (self != null)
        {
            Destroy(self);
        }
        self = gameObject;
        DontDestroyOnLoad(this.gameObject);
    }

	public void InitView(bool level_transition)
    {
        transition = true;

        // set background image of entire area
        imageBackground = GetComponentInChildren<Image>(); 

        // Fade out, Fade in.
        var new_color = new Color(1f, 1f, 1f, 1f);
        if (level_transition)
        {
            imageBackground.DOColor(new_color, 1f).OnComplete(LoadLevel);
        }
        else
        {
            imageBackground.DOColor(new_color, 1f).OnComplete(FadeIn);
        }
	}

    void LoadLevel()
    {
        StartCoroutine(LoadLevelCoroutine());
    }

    IEnumerator LoadLevelCoroutine()
    {
        string nextLevelName = string.Empty;
        // Without g.gl the object is destroyed and nothing is loaded.
        if (g.gl == null)
        {
            Destroy(gameObject);
            transition = false;
            yield break;
        }
        else if (g.gl.FreeFlight)
        {
            nextLevelName = g.gl.AirportInfo[g.gl.SelectedAirport[1]].scene_name;
        }
        else
        {
            nextLevelName = g.gl.MissionInfo[g.gl.SelectedMission].scene_name1;
        }

        // The single-mode load replaces the open scenes, and FlightSimulator is then added on top.
        // This coroutine keeps running because the object is kept with DontDestroyOnLoad.
        SceneManager.LoadScene(nextLevelName);
        SceneManager.LoadScene("FlightSimulator", LoadSceneMode.Additive);

        yield return new AsyncOperation();    // necessary to wait a frame, because it loads scene in async mode

        var new_color = new Color(1f, 1f, 1f, 0f);
        imageBackground.DOColor(new_color, 1f).OnComplete(DestroyObject);
        // The flag is cleared as the fade-out starts, so IsTransition is already false during the
        // final second.
        transition = false;
    }

    void FadeIn()
    {
        var new_color = new Color(1f, 1f, 1f, 0f);
        imageBackground.DOColor(new_color, 1f).OnComplete(DestroyObject);

        g.flight_mgr.GetComponent<MissionManger>().StartRealFlight();

        transition = false;
    }

    void DestroyObject()
    {
        Destroy(gameObject);
    }

    public static bool IsTransition()
    {
        return transition;
    }
}
