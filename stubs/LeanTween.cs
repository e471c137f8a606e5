// Stand-in for LeanTween: delayedCall, run by the engine stand-in's frames.
using System;
using System.Collections;
using UnityEngine;

public static class LeanTween
{
    public static void delayedCall(GameObject gameObject, float delayTime, Action callback) => Engine.Start(gameObject, null, Delayed(delayTime, callback));

    static IEnumerator Delayed(float delayTime, Action callback)
    {
        yield return new WaitForSeconds(delayTime);
        callback();
    }
}
