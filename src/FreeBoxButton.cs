/*
 * When freeBox is set at start, an endless MEC coroutine restarts this object's "FreeBox" DOTween
 * animations every 2.5 seconds until StopTween or destruction kills it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using MEC;

public class FreeBoxButton : MonoBehaviour
{
    public bool freeBox = true;
    private Tween shopNotAnim;
    private CoroutineHandle btnAnim;
    // Start is called before the first frame update
    void Start()
    {
        if(freeBox)
            btnAnim = Timing.RunCoroutine(HyperBtnAnim());
    }

    public void StopTween()
    {
        shopNotAnim.Kill();
        // The loop never ends on its own, so the handle must be killed explicitly.
        Timing.KillCoroutines(btnAnim);
    }

    private void OnDestroy()
    {
        StopTween();
    }

    IEnumerator<float> HyperBtnAnim()
    {
        do
        {
            // The wait comes before the restart, so the first pulse happens 2.5 seconds after
            // start, not immediately.
            yield return Timing.WaitForSeconds(2.5f);
            foreach (DOTweenAnimation dot in GetComponents<DOTweenAnimation>())
            {
                dot.DORestartAllById("FreeBox");
            }
        }
        while (true);
    }
}
