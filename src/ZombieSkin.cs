/*
 * Gives a skeleton its zombie look from a cached or freshly built runtime skin. ChangeZombieSkin
 * looks up sixteen body, face and ground sprites, plus up to ten box sprites, by name suffix and
 * passes them to UpdateRuntimeSkin. That method returns early with the cached skin when the name
 * is already in zombieSkins. Otherwise it clones the template skin's attachments with each sprite
 * found, repacks them into one atlas, caches and applies the result, and then unloads the name's
 * sprites.
 */
using Spine;
using Spine.Unity;
using Spine.Unity.Modules.AttachmentTools;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds one zombie skin per name from named zombie sprites and caches it statically. Unlike team
/// looks, sources are released right after the first build.
/// </summary>
public class ZombieSkin
{
    /// <summary>
    /// Holds one entry per built skin. No code in this class removes entries, so each name is built
    /// at most once and later calls reuse it.
    /// </summary>
    static Dictionary<string, Skin> zombieSkins = new Dictionary<string, Skin>();
    /// <summary>
    /// Keys here are the bare skin name, because each skin has only one zombie look.
    /// </summary>
    public static bool CheckIfPooled(string skinName)
    {
        return zombieSkins.ContainsKey(skinName);
    }

    /// <summary>
    /// Unlike the team version there is no mouth sprite; ground, dead head, scream head and two
    /// eyebrow sprites are added. Sprites that come back null are left out of the built skin.
    /// </summary>
    public static void ChangeZombieSkin(string skinName, SkeletonAnimation skeletonAnimation)
    {
        Sprite armSprite = ServiceSprites.Instance.GetZombieSkinByName(skinName + "_arm");
        Sprite eyeSprite = ServiceSprites.Instance.GetZombieSkinByName(skinName + "_eye");
        Sprite headSprite = ServiceSprites.Instance.GetZombieSkinByName(skinName + "_head");
        Sprite kickLfSprite = ServiceSprites.Instance.GetZombieSkinByName(skinName + "_kickLf");
        Sprite kickRtSprite = ServiceSprites.Instance.GetZombieSkinByName(skinName + "_kickRt");
        Sprite legsSprite = ServiceSprites.Instance.GetZombieSkinByName(skinName + "_legs");
        Sprite stepLfSprite = ServiceSprites.Instance.GetZombieSkinByName(skinName + "_stepLf");
        Sprite stepRtSprite = ServiceSprites.Instance.GetZombieSkinByName(skinName + "_stepRt");
        Sprite torsoSprite = ServiceSprites.Instance.GetZombieSkinByName(skinName + "_torso");
        Sprite tailSprite = ServiceSprites.Instance.GetZombieSkinByName(skinName + "_tail");
        Sprite groundFGSprite = ServiceSprites.Instance.GetZombieSkinByName(skinName + "_groundFG");
        Sprite groundBGSprite = ServiceSprites.Instance.GetZombieSkinByName(skinName + "_groundBG");
        Sprite headDeadSprite = ServiceSprites.Instance.GetZombieSkinByName(skinName + "_headDead");
        Sprite headScreamSprite = ServiceSprites.Instance.GetZombieSkinByName(skinName + "_headScream");
        Sprite eyeBrowSprite = ServiceSprites.Instance.GetZombieSkinByName(skinName + "_eyeBrow");
        Sprite eyeBrow2Sprite = ServiceSprites.Instance.GetZombieSkinByName(skinName + "_eyeBrow2");
        
        // Box sprites are tried as _box1 through _box10 and only non-null ones are kept, so the
        // list is compacted. If only _box1 and _box3 exist, the list holds two sprites, and slots
        // box1 and box2 receive them.
        List<Sprite> boxSprites = new List<Sprite>();
        for (int i = 1; i <= 10; i++)
        {
            Sprite boxSprite = ServiceSprites.Instance.GetZombieSkinByName(skinName + "_box" + i);
            
            if (boxSprite != null)
            {
                boxSprites.Add(boxSprite);
            }
        }

        // Argument order matters here. The parameters take groundBG before groundFG, the reverse
        // of the order in which the locals were fetched, and this call passes them to match.
        UpdateRuntimeSkin(skinName, skeletonAnimation, armSprite, eyeSprite, headSprite, kickLfSprite, kickRtSprite, 
            legsSprite, stepLfSprite, stepRtSprite, torsoSprite, tailSprite, groundBGSprite, groundFGSprite, 
            headDeadSprite, headScreamSprite, eyeBrowSprite, eyeBrow2Sprite, boxSprites);
    }

    /// <summary>
    /// Follows the same build-or-reuse flow as the team version, keyed by skin name alone. A cached
    /// skin returns before any template or material is read.
    /// </summary>
    static void UpdateRuntimeSkin(string skinName, SkeletonAnimation skeletonAnimation, Sprite arm, Sprite eye, Sprite head, 
        Sprite kickLf, Sprite kickRt, Sprite legs, Sprite stepLf, Sprite stepRt, Sprite torso, Sprite tail, 
        Sprite groundBG, Sprite groundFG, Sprite headDead, Sprite headScream, Sprite eyeBrow, Sprite eyeBrow2, List<Sprite> boxSprites)
    {
        // Activated first, so the object is active on both the cached path and the building path.
        skeletonAnimation.gameObject.SetActive(true);
        var skeleton = skeletonAnimation.skeleton;
        // Cache hit: the early return also skips the unload below, so sprites for a name are
        // released only after its build.
        if (zombieSkins.ContainsKey(skinName))
        {
            skeletonAnimation.Skeleton.Skin = zombieSkins[skinName];
            skeleton.SetSlotsToSetupPose();
            skeletonAnimation.AnimationState.Apply(skeletonAnimation.Skeleton);
            return;
        }

        Skin resultSkin = new Skin("my new skin");
        // The skeleton data asset needs at least one atlas with at least one material; its first
        // material is the base for every clone and for the repack.
        var originalAtlasMaterial = skeletonAnimation.skeletonDataAsset.atlasAssets[0].materials[0];

        // The template skin must hold, for every slot filled below, an attachment named after that
        // slot. Box slots are looked up as box1, box2 and so on.
        Skin coreSkin = skeleton.Data.FindSkin("template");

        // Each block finds the slot by name, clones its template attachment with the sprite on the
        // atlas material, and adds the clone to the new skin under the same slot and name. A null
        // sprite skips the block.
        if (arm != null)
        {
            int slotIndex = skeleton.FindSlotIndex("arm");
            Attachment original = coreSkin.GetAttachment(slotIndex, "arm");
            var clone = original.GetRemappedClone(arm, originalAtlasMaterial);
            resultSkin.AddAttachment(slotIndex, "arm", clone);
        }

        // One eye sprite is cloned into both eyeLf and eyeRt.
        if (eye != null)
        {
            int slotIndex = skeleton.FindSlotIndex("eyeLf");
            Attachment original = coreSkin.GetAttachment(slotIndex, "eyeLf");
            var clone = original.GetRemappedClone(eye, originalAtlasMaterial);
            resultSkin.AddAttachment(slotIndex, "eyeLf", clone);
        }

        if (eye != null)
        {
            int slotIndex = skeleton.FindSlotIndex("eyeRt");
            Attachment original = coreSkin.GetAttachment(slotIndex, "eyeRt");
            var clone = original.GetRemappedClone(eye, originalAtlasMaterial);
            resultSkin.AddAttachment(slotIndex, "eyeRt", clone);
        }

        if (head != null)
        {
            int slotIndex = skeleton.FindSlotIndex("head");
            Attachment original = coreSkin.GetAttachment(slotIndex, "head");
            var clone = original.GetRemappedClone(head, originalAtlasMaterial);
            resultSkin.AddAttachment(slotIndex, "head", clone);
        }

        if (kickLf != null)
        {
            int slotIndex = skeleton.FindSlotIndex("kickLf");
            Attachment original = coreSkin.GetAttachment(slotIndex, "kickLf");
            var clone = original.GetRemappedClone(kickLf, originalAtlasMaterial);
            resultSkin.AddAttachment(slotIndex, "kickLf", clone);
        }

        if (kickRt != null)
        {
            int slotIndex = skeleton.FindSlotIndex("kickRt");
            Attachment original = coreSkin.GetAttachment(slotIndex, "kickRt");
            var clone = original.GetRemappedClone(kickRt, originalAtlasMaterial);
            resultSkin.AddAttachment(slotIndex, "kickRt", clone);
        }

        if (legs != null)
        {
            int slotIndex = skeleton.FindSlotIndex("legs");
            Attachment original = coreSkin.GetAttachment(slotIndex, "legs");
            var clone = original.GetRemappedClone(legs, originalAtlasMaterial);
            resultSkin.AddAttachment(slotIndex, "legs", clone);
        }

        if (stepLf != null)
        {
            int slotIndex = skeleton.FindSlotIndex("stepLf");
            Attachment original = coreSkin.GetAttachment(slotIndex, "stepLf");
            var clone = original.GetRemappedClone(stepLf, originalAtlasMaterial);
            resultSkin.AddAttachment(slotIndex, "stepLf", clone);
        }

        if (stepRt != null)
        {
            int slotIndex = skeleton.FindSlotIndex("stepRt");
            Attachment original = coreSkin.GetAttachment(slotIndex, "stepRt");
            var clone = original.GetRemappedClone(stepRt, originalAtlasMaterial);
            resultSkin.AddAttachment(slotIndex, "stepRt", clone);
        }

        if (torso != null)
        {
            int slotIndex = skeleton.FindSlotIndex("torso");
            Attachment original = coreSkin.GetAttachment(slotIndex, "torso");
            var clone = original.GetRemappedClone(torso, originalAtlasMaterial);
            resultSkin.AddAttachment(slotIndex, "torso", clone);
        }

        if (tail != null)
        {
            int slotIndex = skeleton.FindSlotIndex("tail");
            Attachment original = coreSkin.GetAttachment(slotIndex, "tail");
            var clone = original.GetRemappedClone(tail, originalAtlasMaterial);
            resultSkin.AddAttachment(slotIndex, "tail", clone);
        }

        // The ground, head variant and eyebrow slots follow the same pattern; each sprite fills
        // the one slot whose name matches its suffix.
        if (groundFG != null)
        {
            int slotIndex = skeleton.FindSlotIndex("groundFG");
            Attachment original = coreSkin.GetAttachment(slotIndex, "groundFG");
            var clone = original.GetRemappedClone(groundFG, originalAtlasMaterial);
            resultSkin.AddAttachment(slotIndex, "groundFG", clone);
        }

        if (groundBG != null)
        {
            int slotIndex = skeleton.FindSlotIndex("groundBG");
            Attachment original = coreSkin.GetAttachment(slotIndex, "groundBG");
            var clone = original.GetRemappedClone(groundBG, originalAtlasMaterial);
            resultSkin.AddAttachment(slotIndex, "groundBG", clone);
        }

        if (headDead != null)
        {
            int slotIndex = skeleton.FindSlotIndex("headDead");
            Attachment original = coreSkin.GetAttachment(slotIndex, "headDead");
            var clone = original.GetRemappedClone(headDead, originalAtlasMaterial);
            resultSkin.AddAttachment(slotIndex, "headDead", clone);
        }

        if (headScream != null)
        {
            int slotIndex = skeleton.FindSlotIndex("headScream");
            Attachment original = coreSkin.GetAttachment(slotIndex, "headScream");
            var clone = original.GetRemappedClone(headScream, originalAtlasMaterial);
            resultSkin.AddAttachment(slotIndex, "headScream", clone);
        }

        if (eyeBrow != null)
        {
            int slotIndex = skeleton.FindSlotIndex("eyeBrow");
            Attachment original = coreSkin.GetAttachment(slotIndex, "eyeBrow");
            var clone = original.GetRemappedClone(eyeBrow, originalAtlasMaterial);
            resultSkin.AddAttachment(slotIndex, "eyeBrow", clone);
        }

        if (eyeBrow2 != null)
        {
            int slotIndex = skeleton.FindSlotIndex("eyeBrow2");
            Attachment original = coreSkin.GetAttachment(slotIndex, "eyeBrow2");
            var clone = original.GetRemappedClone(eyeBrow2, originalAtlasMaterial);
            resultSkin.AddAttachment(slotIndex, "eyeBrow2", clone);
        }

        // Box i takes boxSprites[i-1], so slot box1 takes the first found sprite, box2 the second,
        // and so on, one slot per found sprite.
        if (boxSprites.Count > 0)
        {
            // The skeleton needs a box slot for each found sprite, up to box10 when all ten exist.
            for (int i = 1; i <= boxSprites.Count; i++ )
            {
                int slotIndex = skeleton.FindSlotIndex("box" + i);
                Attachment original = coreSkin.GetAttachment(slotIndex, "box" + i);
                Attachment clone = original.GetRemappedClone(boxSprites[i-1], originalAtlasMaterial);
                resultSkin.AddAttachment(slotIndex, "box" + i, clone);
            }
        }

        // The repack copies every clone's image into one new texture and material and returns a
        // skin that draws from it; the temporary skin is then cleared.
        if (resultSkin.Attachments.Count > 0)
        {
            Material runtimeMaterial;
            Texture2D runtimeAtlas;
            Skin finalSkin = resultSkin.GetRepackedSkin("Repacked skin", originalAtlasMaterial, out runtimeMaterial, out runtimeAtlas);
            resultSkin.Clear();
            skeletonAnimation.Skeleton.Skin = finalSkin;
            // Add throws on a duplicate skin name. The early return above keeps each name from
            // being added twice.
            zombieSkins.Add(skinName, finalSkin);
        }
        else
        {
            // With no sprites found, an empty skin is still cached, so later calls for this skin
            // reuse it.
            skeletonAnimation.Skeleton.Skin = resultSkin;
            zombieSkins.Add(skinName, resultSkin);
        }

        // Resets slots to setup pose so they take the new skin's attachments, then re-applies the
        // running animations over them.
        skeleton.SetSlotsToSetupPose();
        skeletonAnimation.AnimationState.Apply(skeletonAnimation.Skeleton);

        // Reached on every build, including one with no sprites, and never on a cache hit.
        UnloadZombieSkins(skinName);
    }

    /// <summary>
    /// Releases the base part, ground, face and box sprites for this zombie skin.
    /// </summary>
    static void UnloadZombieSkins(string skinName)
    {
        ServiceSprites.Instance.UnloadZombieSkinSprite(skinName + "_arm");
        ServiceSprites.Instance.UnloadZombieSkinSprite(skinName + "_eye");
        ServiceSprites.Instance.UnloadZombieSkinSprite(skinName + "_head");
        ServiceSprites.Instance.UnloadZombieSkinSprite(skinName + "_kickLf");
        ServiceSprites.Instance.UnloadZombieSkinSprite(skinName + "_kickRt");
        ServiceSprites.Instance.UnloadZombieSkinSprite(skinName + "_legs");
        ServiceSprites.Instance.UnloadZombieSkinSprite(skinName + "_stepLf");
        ServiceSprites.Instance.UnloadZombieSkinSprite(skinName + "_stepRt");
        ServiceSprites.Instance.UnloadZombieSkinSprite(skinName + "_torso");
        ServiceSprites.Instance.UnloadZombieSkinSprite(skinName + "_tail");
        ServiceSprites.Instance.UnloadZombieSkinSprite(skinName + "_groundFG");
        ServiceSprites.Instance.UnloadZombieSkinSprite(skinName + "_groundBG");
        ServiceSprites.Instance.UnloadZombieSkinSprite(skinName + "_headDead");
        ServiceSprites.Instance.UnloadZombieSkinSprite(skinName + "_headScream");
        ServiceSprites.Instance.UnloadZombieSkinSprite(skinName + "_eyeBrow");
        ServiceSprites.Instance.UnloadZombieSkinSprite(skinName + "_eyeBrow2");

        // Tries all ten box names, however many boxes were found.
        for (int i = 1; i <= 10; i++) 
        {
            ServiceSprites.Instance.UnloadZombieSkinSprite(skinName + "_box" + i);
        }
    }
}
