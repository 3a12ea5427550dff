// Stand-in for Unity's Camera, Canvas, audio and asset types (Sprite, AudioClip, TextAsset, Resources): no renderer or sound device, blank assets.
using System;
using System.IO;

namespace UnityEngine
{
    /// <summary>An orthographic camera: linear maps between world and viewport, no renderer.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        /// <summary>The first enabled camera tagged MainCamera on an active object, else null.</summary>
        public static Camera main
        {
            get
            {
                foreach (var go in GameLoop.objects)
                {
                    var cam = go.tag == "MainCamera" && go.activeInHierarchy ? go.GetComponent<Camera>() : null;
                    if (cam != null && cam.enabled)
                    {
                        return cam;
                    }
                }
                return null;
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

        float Width()
        {
            return 2 * orthographicSize * Screen.width / (float)Screen.height;
        }
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
    }

    /// <summary>A blank, named sprite (the art is missing).</summary>
    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    /// <summary>No sound device: Play prints the clip's name and counts as playing until Stop.</summary>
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

        public void Stop()
        {
            isPlaying = false;
        }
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
        /// <summary>Only text: the first file named path plus any extension under the output's Resources folder; null when missing.</summary>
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
}
