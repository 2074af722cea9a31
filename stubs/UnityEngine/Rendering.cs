// Stands in for Unity's engine: sprites, animators, canvas groups, audio, the immediate-mode GUI, cameras and
// textures. Nothing is drawn: GUI labels are kept as text, and screenshots are blank PNG files of the right size.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine;

public class Sprite : Object
{
}

public class SpriteRenderer : Component
{
    public Color color = Color.white;
    public bool flipX, flipY;
    public Sprite sprite;
}

public class Animator : Behaviour
{
    public string currentState;

    public void Play(string stateName) => currentState = stateName;
}

public class CanvasGroup : Component
{
    public float alpha = 1f;
    public bool interactable = true;
    public bool blocksRaycasts = true;
}

public class AudioClip : Object
{
    public float length = 0.5f;
}

public class AnimationCurve
{
}

public enum AudioRolloffMode
{
    Linear
}

public enum AudioSourceCurveType
{
    CustomRolloff
}

public class AudioSource : Behaviour
{
    public AudioClip clip;
    public bool isPlaying;
    public float spatialBlend;
    public AudioRolloffMode rolloffMode;
    public float maxDistance = 500f;

    /// <summary>
    /// isPlaying stays true for good here, whereas Unity clears it when the clip ends or the source
    /// stops.
    /// </summary>
    public void Play() => isPlaying = true;

    public void SetCustomCurve(AudioSourceCurveType type, AnimationCurve curve)
    {
    }
}

public enum TextAnchor
{
    UpperLeft
}

public class GUIStyleState
{
    public Color textColor;
}

public class GUIStyle
{
    public TextAnchor alignment;
    public int fontSize;
    public GUIStyleState normal = new GUIStyleState();
}

public static class GUI
{
    /// <summary>
    /// The labels drawn in the last frame's OnGUI pass.
    /// </summary>
    public static List<string> labels = new List<string>();

    public static void Label(Rect position, string text, GUIStyle style) => labels.Add(text);
}

public class Camera : Behaviour
{
    public RenderTexture targetTexture;

    public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();

    public int pixelWidth => Screen.width;

    public int pixelHeight => Screen.height;

    /// <summary>
    /// This draws nothing, whereas Unity renders the camera's view into targetTexture or the
    /// screen.
    /// </summary>
    public void Render()
    {
    }
}

public enum TextureFormat
{
    ARGB32
}

public class RenderTexture : Object
{
    public static RenderTexture active;

    public RenderTexture(int width, int height, int depth)
    {
    }
}

public class Texture2D : Object
{
    readonly int width, height;

    public Texture2D(int width, int height, TextureFormat format, bool mipChain)
    {
        this.width = width;
        this.height = height;
    }

    /// <summary>
    /// This copies nothing, so EncodeToPNG always gives a blank image, whereas Unity reads the
    /// pixels from the active render target.
    /// </summary>
    public void ReadPixels(Rect source, int destX, int destY)
    {
    }

    public void Apply()
    {
    }

    public byte[] EncodeToPNG() => Png(width, height);

    // A blank (transparent) RGBA image.
    internal static byte[] Png(int width, int height)
    {
        var header = new byte[13];
        BinaryPrimitives.WriteInt32BigEndian(header, width);
        BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
        header[8] = 8;
        header[9] = 6;
        var data = new MemoryStream();
        using (var z = new ZLibStream(data, CompressionLevel.Fastest))
        {
            var row = new byte[width * 4 + 1];
            for (var y = 0; y < height; y++)
            {
                z.Write(row);
            }
        }
        var png = new MemoryStream();
        png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
        Chunk(png, "IHDR", header);
        Chunk(png, "IDAT", data.ToArray());
        Chunk(png, "IEND", new byte[0]);
        return png.ToArray();
    }

    static void Chunk(Stream png, string type, byte[] data)
    {
        var chunk = new byte[data.Length + 12];
        BinaryPrimitives.WriteInt32BigEndian(chunk, data.Length);
        Encoding.ASCII.GetBytes(type, 0, 4, chunk, 4);
        data.CopyTo(chunk, 8);
        uint crc = 0xFFFFFFFF;
        for (var i = 4; i < chunk.Length - 4; i++)
        {
            crc ^= chunk[i];
            for (var k = 0; k < 8; k++)
            {
                crc = (crc & 1) != 0 ? 0xEDB88320 ^ crc >> 1 : crc >> 1;
            }
        }
        BinaryPrimitives.WriteUInt32BigEndian(chunk.AsSpan(chunk.Length - 4), ~crc);
        png.Write(chunk);
    }
}

public static class ScreenCapture
{
    public static void CaptureScreenshot(string filename, int superSize) => File.WriteAllBytes(filename, Texture2D.Png(Screen.width * superSize, Screen.height * superSize));
}
