/*
 * Saves and loads PNG images under the app's persistent data folder, at paths of the form
 * persistentDataPath/name.png. Saving always uses the avatar name, so
 * loadImageFromMemory("avatar") reads that file back.
 */
using UnityEngine;
using System.IO;

public class MemoryUtil
{
    public static readonly string AVATAR_NAME = "avatar";
    public static readonly int avatarWidth = 192;
    public static readonly int avatarHeight = 192;

    public static void saveImageToMemory(Texture2D image)
    {
        byte[] bytes = image.EncodeToPNG();
        var path = Application.persistentDataPath + "/" + AVATAR_NAME + ".png";
        System.IO.File.WriteAllBytes(path, bytes);
    }

    public static Texture2D loadImageFromMemory(string name)
    {
        // The 192x192 size is only the starting size; LoadImage resizes the texture to the PNG's
        // dimensions.
        Texture2D image = new Texture2D(avatarWidth, avatarHeight);
        var path = Application.persistentDataPath + "/" + name + ".png";

        image.LoadImage(System.IO.File.ReadAllBytes(path));
        return image;
    }
}
