using System.Collections;
using UnityEngine;

public static class CustomInvoke
{
    // Runs action after seconds of scaled time on behaviour; stop it with StopCoroutine.
    public static Coroutine Invoke(MonoBehaviour behaviour, System.Action action, float seconds)
    {
        return behaviour.StartCoroutine(Delay(action, seconds));
    }

    private static IEnumerator Delay(System.Action action, float seconds)
    {
        yield return new WaitForSeconds(seconds);
        action();
    }
}
