/*
 * Captures the main camera by rendering it into a temporary RenderTexture and reading the pixels
 * back into a new Texture2D. Static callers either get that texture, or also have it written to
 * disk as PNG. Separately, pressing G saves a screen capture at twice the screen resolution under
 * a random number name.
 */
using System.IO;
using UnityEngine;

public class ScreenShoot : MonoBehaviour
{
    public static Texture2D TakeScreenShot()
    {
        return Screenshot();
    }
    
        private static  Texture2D Screenshot ()
        {

            int imageWidth  = Camera.main.pixelWidth;
            int imageHeight = Camera.main.pixelHeight;

            Camera cam = Camera.main;
            RenderTexture rt  = new RenderTexture(imageWidth, imageHeight, 32);
            cam.targetTexture = rt;
            Texture2D image   = new Texture2D(imageWidth, imageHeight, TextureFormat.ARGB32, false);

            cam.Render();
            RenderTexture.active = rt;
            image.ReadPixels(new Rect(0, 0, imageWidth, imageHeight), 0, 0);
            image.Apply();
            // Clearing targetTexture and the active texture before destroying rt makes the camera
            // draw to the screen again.
            cam.targetTexture    = null;
            RenderTexture.active = null;
            Destroy(rt);
            return image;
        }

        public static Texture2D SaveScreenshotToFile(string fileName)
        {
            Texture2D tex = Screenshot();
            byte[] bytes = tex.EncodeToPNG();
            
            File.WriteAllBytes(fileName, bytes);
            return tex;
        }

        public void Update()
        {
            if (Input.GetKeyDown(KeyCode.G))
            {
                ScreenCapture.CaptureScreenshot(("Test" + Random.Range(0, 1000000) +".png"),2);
            }
        }
    }
