// Stand-in for Unity's Camera, Canvas, audio and asset types (Sprite, AudioClip, TextAsset, Resources): no renderer or sound device, blank assets.
using System;
using System.IO;

namespace UnityEngine;

// An orthographic camera at its transform's position: linear maps, no renderer.
public class Camera : Behaviour
{
    public float orthographicSize = 5;

    // The first enabled camera tagged MainCamera on an active object, else null.
    public static Camera main
    {
        get
        {
            var go = GameLoop.objects.Find(g => g.tag == "MainCamera" && g.activeInHierarchy && g.GetComponent<Camera>()?.enabled == true);
            return go?.GetComponent<Camera>();
        }
    }

    public Vector3 WorldToViewportPoint(Vector3 p)
    {
        var c = transform.position;
        return new Vector3((p.x - c.x) / Width() + 0.5f, (p.y - c.y) / (2 * orthographicSize) + 0.5f, p.z - c.z);
    }

    public Vector3 ViewportToWorldPoint(Vector3 v)
    {
        var c = transform.position;
        return new Vector3(c.x + (v.x - 0.5f) * Width(), c.y + (v.y - 0.5f) * 2 * orthographicSize, c.z + v.z);
    }

    float Width() => 2 * orthographicSize * Screen.width / (float)Screen.height;
}

public class Canvas : Behaviour
{
    public Camera worldCamera;
}

// A blank, named sprite (the art is missing).
public class Sprite : Object
{
}

public class AudioClip : Object
{
}

// No sound device: Play prints the clip's name and counts as playing until Stop.
public class AudioSource : Behaviour
{
    public AudioClip clip;

    public bool isPlaying { get; private set; }

    public void Play()
    {
        if (clip)
        {
            Debug.Log("AudioSource.Play: " + clip.name);
            isPlaying = true;
        }
    }

    public void Stop() => isPlaying = false;
}

public class TextAsset : Object
{
    public TextAsset(string text)
    {
        this.text = text;
    }

    public string text { get; }
}

public static class Resources
{
    // Only text: the first file "path.*" under the output's Resources folder; null when missing.
    public static T Load<T>(string path) where T : Object
    {
        var file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
        var dir = Path.GetDirectoryName(file);
        if (!typeof(T).IsAssignableFrom(typeof(TextAsset)) || !Directory.Exists(dir))
        {
            return null;
        }
        var found = Directory.GetFiles(dir, Path.GetFileName(file) + ".*");
        Array.Sort(found, StringComparer.Ordinal);
        return found.Length == 0 ? null : (T)(Object)new TextAsset(File.ReadAllText(found[0])) { name = Path.GetFileName(path) };
    }
}
