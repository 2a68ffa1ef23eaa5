/*
 * Gives a team's players and keepers their kit look on a Spine skeleton by building runtime skins
 * from per-team sprites and caching them in static dictionaries. Each public Change method looks
 * up that team's sprites by name suffix, taking keeper arm and torso variants where needed, and
 * hands them to UpdateRuntimeSkin. UpdateRuntimeSkin reuses a cached skin for the team and look
 * when there is one. Otherwise it clones template attachments with the new sprites, repacks them
 * into one atlas, and then caches and applies the result. Once three looks have been built for a
 * team, its source sprites are released through ServiceSprites.
 */
using Spine;
using Spine.Unity;
using Spine.Unity.Modules.AttachmentTools;
using System.Collections.Generic;
using UnityEngine;

public class TeamUniform
{
    /// <summary>
    /// Built skins, keyed by the team name followed by the look name; for example "Reds" with
    /// "KeeperTop" gives "RedsKeeperTop". No code in this class removes entries.
    /// </summary>
    static Dictionary<string, Skin> teamSkins = new Dictionary<string, Skin>();
    /// <summary>
    /// Number of skins built per team. It rises only when a new skin is created, never on a cache
    /// hit, and decides when the team's sprites are released.
    /// </summary>
    static Dictionary<string, int> teamLoadInfo = new Dictionary<string, int>();
    public static bool CheckIfPooled(string team)
    {
        return teamSkins.ContainsKey(team);
    }

    /// <summary>
    /// Fetches the eleven outfield sprites by team plus suffix. A sprite that comes back null is
    /// skipped when the skin is built, so that slot gets no clone in the new skin.
    /// </summary>
    public static void ChangePlayerSkin(string team, SkeletonAnimation skeletonAnimation)
    {
        Sprite armSprite = ServiceSprites.Instance.GetTeamSkinByName(team + "_arm");
        Sprite eyeSprite = ServiceSprites.Instance.GetTeamSkinByName(team + "_eye");
        Sprite headSprite = ServiceSprites.Instance.GetTeamSkinByName(team + "_head");
        Sprite kickLfSprite = ServiceSprites.Instance.GetTeamSkinByName(team + "_kickLf");
        Sprite kickRtSprite = ServiceSprites.Instance.GetTeamSkinByName(team + "_kickRt");
        Sprite legsSprite = ServiceSprites.Instance.GetTeamSkinByName(team + "_legs");
        Sprite mouthSprite = ServiceSprites.Instance.GetTeamSkinByName(team + "_mouth");
        Sprite stepLfSprite = ServiceSprites.Instance.GetTeamSkinByName(team + "_stepLf");
        Sprite stepRtSprite = ServiceSprites.Instance.GetTeamSkinByName(team + "_stepRt");
        Sprite torsoSprite = ServiceSprites.Instance.GetTeamSkinByName(team + "_torso");
        Sprite tailSprite = ServiceSprites.Instance.GetTeamSkinByName(team + "_tail");

        UpdateRuntimeSkin(team, "Player" , skeletonAnimation, armSprite, eyeSprite, headSprite, kickLfSprite, kickRtSprite, legsSprite, mouthSprite, stepLfSprite, stepRtSprite, torsoSprite, tailSprite);
    }

    /// <summary>
    /// Same sprite set as the outfield look except arm and torso, which come from _keeperArmBot and
    /// _keeperTorsoBot. These still fill the template's arm and torso slots, and the result is
    /// cached under the KeeperBottom look.
    /// </summary>
    public static void ChangePlayerSkinKeeperBottom(string team, SkeletonAnimation skeletonAnimation)
    {
        Sprite armSprite = ServiceSprites.Instance.GetTeamSkinByName(team + "_keeperArmBot");
        Sprite eyeSprite = ServiceSprites.Instance.GetTeamSkinByName(team + "_eye");
        Sprite headSprite = ServiceSprites.Instance.GetTeamSkinByName(team + "_head");
        Sprite kickLfSprite = ServiceSprites.Instance.GetTeamSkinByName(team + "_kickLf");
        Sprite kickRtSprite = ServiceSprites.Instance.GetTeamSkinByName(team + "_kickRt");
        Sprite legsSprite = ServiceSprites.Instance.GetTeamSkinByName(team + "_legs");
        Sprite mouthSprite = ServiceSprites.Instance.GetTeamSkinByName(team + "_mouth");
        Sprite stepLfSprite = ServiceSprites.Instance.GetTeamSkinByName(team + "_stepLf");
        Sprite stepRtSprite = ServiceSprites.Instance.GetTeamSkinByName(team + "_stepRt");
        Sprite torsoSprite = ServiceSprites.Instance.GetTeamSkinByName(team + "_keeperTorsoBot");
        Sprite tailSprite = ServiceSprites.Instance.GetTeamSkinByName(team + "_tail");

        UpdateRuntimeSkin(team, "KeeperBottom" , skeletonAnimation, armSprite, eyeSprite, headSprite, kickLfSprite, kickRtSprite, legsSprite, mouthSprite, stepLfSprite, stepRtSprite, torsoSprite, tailSprite);
    }

    /// <summary>
    /// As the bottom keeper look, but arm and torso come from _keeperArmTop and _keeperTorsoTop,
    /// and the result is cached under KeeperTop.
    /// </summary>
    public static void ChangePlayerSkinKeeperTop(string team, SkeletonAnimation skeletonAnimation)
    {
        Sprite armSprite = ServiceSprites.Instance.GetTeamSkinByName(team + "_keeperArmTop");
        Sprite eyeSprite = ServiceSprites.Instance.GetTeamSkinByName(team + "_eye");
        Sprite headSprite = ServiceSprites.Instance.GetTeamSkinByName(team + "_head");
        Sprite kickLfSprite = ServiceSprites.Instance.GetTeamSkinByName(team + "_kickLf");
        Sprite kickRtSprite = ServiceSprites.Instance.GetTeamSkinByName(team + "_kickRt");
        Sprite legsSprite = ServiceSprites.Instance.GetTeamSkinByName(team + "_legs");
        Sprite mouthSprite = ServiceSprites.Instance.GetTeamSkinByName(team + "_mouth");
        Sprite stepLfSprite = ServiceSprites.Instance.GetTeamSkinByName(team + "_stepLf");
        Sprite stepRtSprite = ServiceSprites.Instance.GetTeamSkinByName(team + "_stepRt");
        Sprite torsoSprite = ServiceSprites.Instance.GetTeamSkinByName(team + "_keeperTorsoTop");
        Sprite tailSprite = ServiceSprites.Instance.GetTeamSkinByName(team + "_tail");

        UpdateRuntimeSkin(team, "KeeperTop" , skeletonAnimation, armSprite, eyeSprite, headSprite, kickLfSprite, kickRtSprite, legsSprite, mouthSprite, stepLfSprite, stepRtSprite, torsoSprite, tailSprite);
    }

    /// <summary>
    /// Applies the look for the team, building and caching it on first use under the key team +
    /// skinName. Every sprite argument is optional: a null sprite just leaves its slot out of the
    /// built skin.
    /// </summary>
    static void UpdateRuntimeSkin(
     string team,
     string skinName,
     SkeletonAnimation skeletonAnimation,
     Sprite arm,
     Sprite eye,
     Sprite head,
     Sprite kickLf,
     Sprite kickRt,
     Sprite legs,
     Sprite mouth,
     Sprite stepLf,
     Sprite stepRt,
     Sprite torso,
     Sprite tail)
    {
        // The object is switched on before its skeleton is read or its skin is set, on both the
        // cached path and the building path.
        skeletonAnimation.gameObject.SetActive(true);
        var skeleton = skeletonAnimation.skeleton;
        // Cache hit: reuse the built skin and return early. This skips the build, the Add below
        // that would throw on a duplicate key, and the load counter.
        if (teamSkins.ContainsKey(team + skinName))
        {
            skeletonAnimation.Skeleton.Skin = teamSkins[team + skinName];
            // Resetting slots to setup pose makes them pick up the new skin's attachments;
            // applying the animation state then poses the skeleton again for the current
            // animation.
            skeleton.SetSlotsToSetupPose();
            skeletonAnimation.AnimationState.Apply(skeletonAnimation.Skeleton);
            return;
        }

        // Temporary skin that gathers the remapped clones; its name plays no part in the cache
        // key.
        Skin resultSkin = new Skin("my new skin");
        // Clones and the repack use the first material of the first atlas asset, so the data asset
        // needs at least one atlas with at least one material.
        var originalAtlasMaterial = skeletonAnimation.skeletonDataAsset.atlasAssets[0].materials[0];
        // The skeleton data must contain a skin named template that holds, for each slot filled
        // below, an attachment with the same name as the slot.
        Skin coreSkin = skeleton.Data.FindSkin("template");

        // Each block below follows one pattern. It finds the slot index by name, takes that slot's
        // template attachment, clones it with the team sprite as its image on the atlas material,
        // and adds the clone to the new skin under the same slot and name.
        if (arm != null)
        {
            int slotIndex = skeleton.FindSlotIndex("arm");
            Attachment original = coreSkin.GetAttachment(slotIndex, "arm");
            var clone = original.GetRemappedClone(arm, originalAtlasMaterial);
            resultSkin.AddAttachment(slotIndex, "arm", clone);
        }
        // The single eye sprite fills both eye slots: the left one here and the right one in the
        // next block.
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
        if (mouth != null)
        {
            int slotIndex = skeleton.FindSlotIndex("mouth");
            Attachment original = coreSkin.GetAttachment(slotIndex, "mouth");
            var clone = original.GetRemappedClone(mouth, originalAtlasMaterial);
            resultSkin.AddAttachment(slotIndex, "mouth", clone);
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

        // The repack copies the images of all added attachments into one new texture and material
        // and returns a skin that points at them, so the kit draws from one atlas.
        if (resultSkin.Attachments.Count > 0)
        {
            Material runtimeMaterial;
            Texture2D runtimeAtlas;
            Skin finalSkin = resultSkin.GetRepackedSkin("Repacked skin", originalAtlasMaterial, out runtimeMaterial, out runtimeAtlas);
            // Once the repacked skin exists, the temporary skin's attachments are dropped; the
            // skeleton and the cache hold only the repacked skin.
            resultSkin.Clear();
            skeletonAnimation.Skeleton.Skin = finalSkin;
            
            teamSkins.Add(team + skinName, finalSkin);
        }
        else
        {
            // With no sprites found, the empty skin is applied and cached as it is, and Spine
            // falls back to the default skin's attachments for every slot.
            skeletonAnimation.Skeleton.Skin = resultSkin;
            teamSkins.Add(team + skinName, resultSkin);
        }

        // Same reset and re-apply as on the cached path, now for the freshly built skin.
        skeleton.SetSlotsToSetupPose();
        skeletonAnimation.AnimationState.Apply(skeletonAnimation.Skeleton);

        // Counts this build for the team; the first build creates the entry at 1.
        if (!teamLoadInfo.ContainsKey(team))
        {
            teamLoadInfo.Add(team, 1);
        }
        else
        {
            teamLoadInfo[team]++;
        }

        // Example: building Player, then KeeperBottom, then KeeperTop for one team brings the
        // count to 1, 2 and 3, and only the third build releases the sprites. Cached calls return
        // before this point, so repeating one look does not count.
        if (teamLoadInfo[team] == 3)
        {
            UnloadTeamSkins(team);
        }
    }
    /// <summary>
    /// Releases all fifteen sprite names this class can request for the team: the eleven outfield
    /// names plus both keeper arm and torso pairs. It does this whichever of them were actually
    /// used.
    /// </summary>
    static void UnloadTeamSkins(string team)
    {
        ServiceSprites.Instance.UnloadTeamSkinSprite(team + "_arm");
        ServiceSprites.Instance.UnloadTeamSkinSprite(team + "_eye");
        ServiceSprites.Instance.UnloadTeamSkinSprite(team + "_head");
        ServiceSprites.Instance.UnloadTeamSkinSprite(team + "_kickLf");
        ServiceSprites.Instance.UnloadTeamSkinSprite(team + "_kickRt");
        ServiceSprites.Instance.UnloadTeamSkinSprite(team + "_legs");
        ServiceSprites.Instance.UnloadTeamSkinSprite(team + "_mouth");
        ServiceSprites.Instance.UnloadTeamSkinSprite(team + "_stepLf");
        ServiceSprites.Instance.UnloadTeamSkinSprite(team + "_stepRt");
        ServiceSprites.Instance.UnloadTeamSkinSprite(team + "_torso");
        ServiceSprites.Instance.UnloadTeamSkinSprite(team + "_tail");

        ServiceSprites.Instance.UnloadTeamSkinSprite(team + "_keeperArmBot");
        ServiceSprites.Instance.UnloadTeamSkinSprite(team + "_keeperTorsoBot");
        ServiceSprites.Instance.UnloadTeamSkinSprite(team + "_keeperArmTop");
        ServiceSprites.Instance.UnloadTeamSkinSprite(team + "_keeperTorsoTop");
    }
}
