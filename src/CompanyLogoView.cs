/*
 * Plays a startup splash sequence. The background fades to white, then the logo fades in, then the
 * "Title" scene loads additively; one second after the load finishes, the logo and the background
 * fade out and the object destroys itself. Each step starts from the previous tween's DOTween
 * OnComplete callback, so the order depends on each tween finishing. Start also records the native
 * screen size in a shared static before forcing a 1280-wide resolution.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using DG.Tweening;
using UnityEngine.UI;

public class CompanyLogoView : MonoBehaviour
{
    public CanvasGroup group;
    public Image Background;
    public Image CompanyLogo;

    AsyncOperation sync = null;

    Color bg_color;
    float logo_alpha;

    float fade_time = 0.5f;


    // Use this for initialization
    void Start()
    {
        g.original_screen_size = new Vector2(Screen.width, Screen.height);
        // For a 1920x1080 screen the scale is 1280/1920 ≈ 0.667, so the resolution becomes
        // 1280x720 and the aspect ratio is kept.
        float default_resize_scale = 1280.0f / g.original_screen_size.x;

        Screen.SetResolution(1280, (int)(g.original_screen_size.y * default_resize_scale), true); 


        startLogoAnimation();
    }

    void Update()
    {
        if(sync!=null)
            Debug.Log(sync.progress);
    }

    void startLogoAnimation()
    {
        Background.DOColor(Color.white, fade_time).OnComplete(onCompanyLogo);
    }

    void onCompanyLogo()
    {
        CompanyLogo.DOFade(1, fade_time).OnComplete(LoadTitle);
    }


    void LoadTitle()
    {
        StartCoroutine("LoadTitleCoroutine");
    }

    IEnumerator LoadTitleCoroutine()
    {
        // Additive loading keeps this splash object alive, so it can fade out over the newly
        // loaded title scene.
        AsyncOperation sync_oper = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("Title", LoadSceneMode.Additive);

        while(!sync_oper.isDone)
        {
            yield return new WaitForSeconds(0.01f);
        }

        // Holds the logo on screen for one more second after loading completes.
        yield return new WaitForSeconds(1.0f);

        Debug.Log("End Logo Start");

        offCompanyLogo();
    }

    void offCompanyLogo()
    {
        CompanyLogo.DOFade(0, fade_time).OnComplete(offBackground);
    }

    void offBackground()
    {
        Background.DOFade(0, fade_time).OnComplete(endLogoAnimation);
    }

    void endLogoAnimation()
    {
        // Destroying the object ends the splash and removes its canvas.
        Destroy(this.gameObject);
    }
}
