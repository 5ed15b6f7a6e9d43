/*
 * Fires the Animator's FadeIn trigger on pointer down and FadeOut on pointer up; the Animator is
 * fetched in Start.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Animator))]
public class SliderFade : MonoBehaviour
{
    Animator animator;

    void Start()
    {
        animator = GetComponent<Animator>();
    }

    public void OnPointDown()
    {
        animator.SetTrigger("FadeIn");
    }

    public void OnPointUp()
    {
        animator.SetTrigger("FadeOut");
    }
}
