using UnityEngine;

public static class UIHelper
{
    /// <summary>
    /// Builds the character's face under parent, at offset and size pixels wide and high. The face
    /// is drawn at random the first time and its combination kept in data.avatarID, so the same
    /// character always shows the same face.
    /// </summary>
    public static CharacterAvatar SetupCharacterAvatar(CharacterData data, Transform parent, Vector2 offset, float size)
    {
        CharacterAvatarsGenerator generator = SingletonMonoBehaviour<CharacterAvatarsGenerator>.Instance;
        CharacterAvatar avatar;
        if (string.IsNullOrEmpty(data.avatarID))
        {
            avatar = generator.GenerateTypedAvatar(data.characterSkin);
            data.avatarID = avatar.combinationID;
        }
        else
        {
            avatar = generator.GenerateById(data.avatarID);
        }

        avatar.transform.SetParent(parent, false);
        RectTransform rectTransform = avatar.GetComponent<RectTransform>();
        if (rectTransform != null)
        {
            rectTransform.anchoredPosition = offset;
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size);
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size);
        }
        return avatar;
    }
}
