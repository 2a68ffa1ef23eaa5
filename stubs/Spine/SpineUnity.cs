// Stand-in for spine-unity 3.6 (Spine.Unity and its AttachmentTools module): components that advance their
// AnimationState each Update, and skin helpers that copy attachments instead of drawing textures.
using System;
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        // Made in field initialisers so other scripts can use them before this component's Awake.
        public Spine.AnimationState state = new Spine.AnimationState();
        public Skeleton skeleton = new Skeleton();
        public SkeletonDataAsset skeletonDataAsset = new SkeletonDataAsset();

        // The inspector's starting animation, set in Awake.
        public string AnimationName { get; set; }
        public bool loop;

        public Spine.AnimationState AnimationState => state;
        public Skeleton Skeleton => skeleton;

        void Awake()
        {
            if (!string.IsNullOrEmpty(AnimationName) && state.GetCurrent(0) == null)
            {
                state.SetAnimation(0, AnimationName, loop);
            }
        }

        void Update()
        {
            state.Update(Time.deltaTime);
        }
    }

    public class SkeletonGraphic : MonoBehaviour
    {
        public Spine.AnimationState AnimationState { get; } = new Spine.AnimationState();

        void Update()
        {
            AnimationState.Update(Time.deltaTime);
        }
    }

    public class SkeletonDataAsset
    {
        public AtlasAsset[] atlasAssets = { new AtlasAsset() };
    }

    public class AtlasAsset
    {
        public Material[] materials = { new Material() };
    }
}

namespace Spine.Unity.Modules.AttachmentTools
{
    public static class AttachmentCloneExtensions
    {
        public static Attachment GetRemappedClone(this Attachment o, Sprite sprite, Material sourceMaterial,
            bool premultiplyAlpha = true, bool cloneMeshAsLinked = true, bool useOriginalRegionSize = false)
        {
            return new Attachment(o.Name);
        }
    }

    public static class AtlasUtilities
    {
        // Placeholder packing: a square of 64-pixel regions, as many as the skin holds.
        public static Skin GetRepackedSkin(this Skin o, string newName, Material materialPropertySource,
            out Material outputMaterial, out Texture2D outputTexture, int maxAtlasSize = 1024, int padding = 2,
            TextureFormat textureFormat = TextureFormat.RGBA32, bool mipmaps = false)
        {
            int size = Math.Min(maxAtlasSize, 64 * (int)Math.Ceiling(Math.Sqrt(o.Attachments.Count)));
            outputMaterial = new Material(materialPropertySource);
            outputTexture = new Texture2D(size, size, textureFormat, mipmaps);
            var skin = new Skin(newName);
            foreach (var pair in o.Attachments)
            {
                skin.AddAttachment(pair.Key.slotIndex, pair.Key.name, new Attachment(pair.Value.Name));
            }
            return skin;
        }
    }

    public static class SkinUtilities
    {
        public static void Clear(this Skin o)
        {
            o.Attachments.Clear();
        }
    }
}
