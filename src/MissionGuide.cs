/*
 * Drives a mission guide panel with an icon chosen by speaker Type, text that can be typed out
 * with a DOTween animation, a blinking next sign and a skip button. Touches on the background and
 * presses of the skip button are passed to the MissionManger on g.flight_mgr, when one exists.
 */
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

public class MissionGuide : MonoBehaviour {
    
    public enum Type {
        Captain,
        ControlTower
    }

    public Image imageIcon;
    public Text textContent;
    public Sprite[] spriteIcons;
    public GameObject buttonSkip;
    public Image imageNextSign;

    MissionManger mission_mgr;

    void Awake () {
        mission_mgr = g.flight_mgr.GetComponent<MissionManger> ();
        if ( g.gl.FreeFlight || g.gl.SelectedMission > 5 ) {
            buttonSkip.SetActive ( false );
        }
        imageNextSign.gameObject.SetActive ( false );
    }

    public void InitType ( Type type ) {
        // The enum value indexes spriteIcons, so the sprites must follow the Type order: Captain
        // at 0, ControlTower at 1.
        imageIcon.sprite = spriteIcons [ ( int ) type ];
    }

    public void UpdateContent ( string content, bool animation = false ) {
        if ( animation ) {
            // Killing the running tween first stops an earlier typing animation from overwriting
            // the new text, which is then typed out over one second.
            textContent.DOKill ();
            textContent.text = string.Empty;
            textContent.DOText ( content, 1f );
        } else {
            textContent.text = content;
        }
    }

    public void SetSkipButtonActive ( bool active ) {
        buttonSkip.SetActive ( active );
    }

    public void ClearText () {
        textContent.DOKill ();
        textContent.text = string.Empty;
    }

    public void AnimateNextSign () {
        imageNextSign.gameObject.SetActive ( true );
        imageNextSign.DOKill ();
        // Fades alpha to 0.2 and back without end in 0.6-second legs. The DOKill before it keeps
        // repeated calls from stacking loops.
        imageNextSign.DOFade ( 0.2f, 0.6f ).SetLoops ( -1, LoopType.Yoyo );
    }

    public void SetNextSignActive ( bool active ) {
        if ( !active ) {
            // The endless fade is stopped on hide so it does not keep running on the hidden image.
            imageNextSign.DOKill ();
        }
        imageNextSign.gameObject.SetActive ( active );
    }

    public void OnTouchBackground () {
        if ( mission_mgr != null ) {
            mission_mgr.TouchMissionGuide ();
        }
    }

    public void OnSkip () {
        g.gl.PlaySound_button ();
        if ( mission_mgr != null ) {
            mission_mgr.SkipTutorial ();
        }
    }
}
