/*
 * Frees a UI Image's override sprite together with its texture at runtime, and leaves the Image's
 * own sprite alone.
 */
using UnityEngine;
using UnityEngine.UI;

public static class ImageExt
{
    public static void DestroyOverrideSprite(this Image image)
    {
        if (image == null)
            return;

        // When the override and the base sprite are the same object, nothing is destroyed, so the
        // base sprite survives.
        if (image.overrideSprite != image.sprite)
        {
            DestroySpriteAndTexture(image.overrideSprite);
            image.overrideSprite = null;
        }
    }

    static private void DestroySpriteAndTexture(Sprite sprite)
    {
        if (sprite == null)
            return;

        Texture oldTexture = sprite.texture;
        Object.Destroy(sprite);
        Object.Destroy(oldTexture);
        Resources.UnloadUnusedAssets();
    }
}
