/*
 * Builds character avatars from a prefab, either by picking random sprite parts for a character
 * type or by rebuilding an earlier pick from its combination string. Awake indexes the part sets
 * and single-image avatars by their type string, and every later lookup goes through those
 * indexes, so Awake must run before any generation call. GenerateTypedAvatar writes the string
 * that GenerateById reads back, so both must agree on field order.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using JetBrains.Annotations;
using UnityEngine;

public class CharacterAvatarsGenerator : SingletonMonoBehaviour<CharacterAvatarsGenerator>
{
    [SerializeField, UsedImplicitly]
    private CharacterAvatar avatarPrefab;

    [SerializeField, UsedImplicitly]
    private List<AvatarTypePartsPair> avatarParts;

    [SerializeField, UsedImplicitly]
    private List<AvatarTypePair> singleAvatars;

    /// <summary>
    /// Maps a type string to its position in avatarParts. Add throws on a duplicate key, so each
    /// type in the list must be unique.
    /// </summary>
    private readonly OrderedDictionary charTypeIndexDict = new OrderedDictionary();

    /// <summary>
    /// Same mapping for singleAvatars. GenerateById checks it first, so an id equal to a
    /// single-avatar type is shown as that one image.
    /// </summary>
    private readonly OrderedDictionary singleImageIndexDict = new OrderedDictionary();

    protected override void Awake()
    {
        base.Awake();
        for (var i = 0; i < avatarParts.Count; i++)
        {
            charTypeIndexDict.Add(avatarParts[i].type, i);
        }

        for (var i = 0; i < singleAvatars.Count; i++)
        {
            singleImageIndexDict.Add(singleAvatars[i].type, i);
        }
    }

    public Sprite GetSingleImageAvatar(string type)
    {
        // An unknown type makes the indexer return null, and unboxing null to int throws.
        return singleAvatars[(int) singleImageIndexDict[type]].sprite;
    }

    public CharacterAvatar GenerateTypedAvatar(string type)
    {
        var avatar = Instantiate(avatarPrefab);
        var partNumb = (int) charTypeIndexDict[type];
        var parts = avatarParts[partNumb].parts;
        // Integer Random.Range excludes its upper bound, so each pick is 0 to Count-1; an empty
        // part list makes the indexing throw.
        var _body = UnityEngine.Random.Range(0, parts.bodies.Count);
        avatar.body.sprite = parts.bodies[_body];
        var _head = UnityEngine.Random.Range(0, parts.heads.Count);
        avatar.head.sprite = parts.heads[_head];
        var _hair = UnityEngine.Random.Range(0, parts.hairs.Count);
        avatar.hair.sprite = parts.hairs[_hair];
        var _eyes = UnityEngine.Random.Range(0, parts.eyes.Count);
        avatar.eyes.sprite = parts.eyes[_eyes];
        var _nose = UnityEngine.Random.Range(0, parts.noses.Count);
        avatar.nose.sprite = parts.noses[_nose];
        var _mouth = UnityEngine.Random.Range(0, parts.mouths.Count);
        avatar.mouth.sprite = parts.mouths[_mouth];

        // Field order is type index, a constant 0, body, head, eyes, nose, mouth, hair. Example:
        // type 2 with body 1, head 3, eyes 0, nose 4, mouth 2, hair 5 gives "2_0_1_3_0_4_2_5".
        avatar.combinationID = string.Format("{0}_{1}_{2}_{3}_{4}_{5}_{6}_{7}",
            partNumb, "0", _body, _head, _eyes, _nose, _mouth, _hair);
        return avatar;
    }

    public CharacterAvatar GenerateById(string combinationId)
    {
        var avatar = Instantiate(avatarPrefab);
        // The sprite goes on the body renderer and every other part renderer is disabled, so the
        // avatar shows a single picture.
        if (singleImageIndexDict.Contains(combinationId)
            && singleAvatars[(int) singleImageIndexDict[combinationId]].sprite != null)
        {
            avatar.body.sprite = singleAvatars[(int) singleImageIndexDict[combinationId]].sprite;
            avatar.hair.enabled = false;
            avatar.head.enabled = false;
            avatar.eyes.enabled = false;
            avatar.nose.enabled = false;
            avatar.mouth.enabled = false;
            return avatar;
        }

        // A piece that isn't an integer makes int.Parse throw. Field 1 is read by nothing here;
        // the others map [0] type, [2] body, [3] head, [4] eyes, [5] nose, [6] mouth, [7] hair.
        var splitCombID = combinationId.Split(new[] {'_'});
        var intCombID = Array.ConvertAll(splitCombID, int.Parse);
        avatar.body.sprite = avatarParts[intCombID[0]].parts.bodies[intCombID[2]];
        avatar.hair.sprite = avatarParts[intCombID[0]].parts.hairs[intCombID[7]];
        avatar.head.sprite = avatarParts[intCombID[0]].parts.heads[intCombID[3]];
        avatar.eyes.sprite = avatarParts[intCombID[0]].parts.eyes[intCombID[4]];
        avatar.nose.sprite = avatarParts[intCombID[0]].parts.noses[intCombID[5]];
        avatar.mouth.sprite = avatarParts[intCombID[0]].parts.mouths[intCombID[6]];
        return avatar;
    }

    [Serializable]
    private class AvatarParts
    {
        public List<Sprite> bodies;

        public List<Sprite> heads;

        public List<Sprite> hairs;

        public List<Sprite> eyes;

        public List<Sprite> noses;

        public List<Sprite> mouths;
    }

    [Serializable]
    private class AvatarTypePair
    {
        public string type;
        public Sprite sprite;
    }

    [Serializable]
    private class AvatarTypePartsPair
    {
        public string type;
        public AvatarParts parts;
    }
}
