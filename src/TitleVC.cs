/*
 * Shows the title screen. The message text pulses between full and 0.4 alpha in an endless yoyo.
 * After four seconds, a white overlay fades in over half a second and then the Center scene loads.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

public class TitleVC : MonoBehaviour {

    public CanvasGroup imageWhite;
    public Text textMessage;

	// Use this for initialization
	void Start () {
        // 텍스트 페이드 인, 아웃
        textMessage.DOFade(0.4f, 0.6f).SetLoops(-1, LoopType.Yoyo);
                
        // 4초 후 Center씬으로 넘어간다.
        StartCoroutine("LoadCenter");
    }

    public IEnumerator LoadCenter()
    {
        yield return new WaitForSeconds(4.0f);
        
        imageWhite.DOFade(1, 0.5f).OnComplete(OnEndFade);
    }

    void OnEndFade()
    {
        SceneManager.LoadScene("Center");
    }
}
