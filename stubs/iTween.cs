// Stand-in for the iTween animation library: not iTween, only the calls that the game makes. Each tween
// is a coroutine on an iTween component of its target, run by the engine's frames; easing is left out.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { easeInCubic }

    public static Hashtable Hash(params object[] args)
    {
        Hashtable hash = new Hashtable();
        for (int i = 0; i < args.Length; i += 2)
        {
            hash[args[i]] = args[i + 1];
        }
        return hash;
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        Vector3 from = target.transform.position;
        float x = (float)args["x"], y = (float)args["y"];
        Tween(target, (float)args["time"], t =>
            target.transform.position = new Vector3(from.x + (x - from.x) * t, from.y + (y - from.y) * t, from.z));
    }

    // Shakes less and less, and ends on the scale it began with.
    public static void ShakeScale(GameObject target, Hashtable args)
    {
        Vector3 scale = target.transform.localScale;
        float x = (float)args["x"], y = (float)args["y"];
        Tween(target, (float)args["time"], t => target.transform.localScale = new Vector3(
            scale.x + x * (1f - t) * UnityEngine.Random.Range(-1f, 1f), scale.y + y * (1f - t) * UnityEngine.Random.Range(-1f, 1f), scale.z));
    }

    public static void ColorTo(GameObject target, Color color, float time)
    {
        SpriteRenderer renderer = target.GetComponent<SpriteRenderer>();
        Color from = renderer.color;
        Tween(target, time, t => renderer.color = new Color(
            from.r + (color.r - from.r) * t, from.g + (color.g - from.g) * t, from.b + (color.b - from.b) * t, from.a + (color.a - from.a) * t));
    }

    private static void Tween(GameObject target, float time, Action<float> apply)
    {
        target.AddComponent<iTween>().StartCoroutine(Play(time, apply));
    }

    private static IEnumerator Play(float time, Action<float> apply)
    {
        float start = Time.time;
        while (Time.time < start + time)
        {
            apply((Time.time - start) / time);
            yield return null;
        }
        apply(1f);
    }
}
