/*
 * If hyperMode is set, an MEC coroutine restarts target's "HyperAnimate" animations every 2.5
 * seconds, and destroying this object kills that loop. Separately, a Unity coroutine reveals
 * target after checkTime seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using MEC;

public class showHyperModeBUtton : MonoBehaviour
{
    public GameObject target;
    public bool hyperMode = false;
    public bool showHyper = true;
    public float checkTime = 30;
    private CoroutineHandle btnAnim;
    // Start is called before the first frame update
    void Start()
    {
        if (hyperMode)
            btnAnim = Timing.RunCoroutine(HyperBtnAnim());

        StartCoroutine(ShowHyperModeButton(checkTime));
    }

    private void OnDestroy()
    {
        Timing.KillCoroutines(btnAnim);
    }

    IEnumerator<float> HyperBtnAnim()
    {
        do
        {
            yield return Timing.WaitForSeconds(2.5f);
            foreach (DOTweenAnimation dot in target.GetComponents<DOTweenAnimation>())
            {
                dot.DORestartAllById("HyperAnimate");
            }
        }
        while (true);
    }

    IEnumerator ShowHyperModeButton(float waitTime) {

        // The loop body runs at most once: showHyper is checked only before the wait, so clearing
        // it during the wait doesn't stop the reveal.
        while (showHyper) {
            yield return new WaitForSeconds(waitTime);
            target.SetActive(true);
            break;
        }
    }
}
