// Stand-in for the Android share intent of the Android Native plugin: AndroidSocialGate. Not the service; only what the game calls.
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Sharing. There is no other app here: a share prints its message and saves its picture as a PNG
/// in Application.persistentDataPath; the last share is kept for tests to read.
/// </summary>
public static class AndroidSocialGate
{
    /// <summary>
    /// One share as it was asked for. PicturePath and Picture are null when no picture was given.
    /// </summary>
    public class Share
    {
        public string Message;
        public string PackageNamePattern;
        public string PicturePath;
        public byte[] Picture;
    }

    public static Share LastShare { get; private set; }
    public static int ShareCount { get; private set; }

    public static void StartShareIntent(string caption, string message, Texture2D texture, string packageNamePattern = "")
    {
        ShareCount++;

        Share share = new Share();
        share.Message = message;
        share.PackageNamePattern = packageNamePattern;

        if (texture != null)
        {
            share.Picture = texture.EncodeToPNG();
            Directory.CreateDirectory(Application.persistentDataPath);
            share.PicturePath = Path.Combine(Application.persistentDataPath, "share_" + ShareCount + ".png");
            File.WriteAllBytes(share.PicturePath, share.Picture);
        }

        LastShare = share;
        Console.WriteLine("share (" + packageNamePattern + "): " + message + (share.PicturePath != null ? " [picture " + share.PicturePath + "]" : ""));
    }

    /// <summary>
    /// For tests: no share made yet.
    /// </summary>
    public static void ResetForTest()
    {
        LastShare = null;
        ShareCount = 0;
    }
}
