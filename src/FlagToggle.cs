/*
 * A list toggle for either one flag or one flag group, chosen by which setup method is called. Its
 * background and on-state sprites show state: deleted over edited over normal for flags, and
 * edited or normal for groups by their unsaved changes. Flag toggles listen to the static
 * ModalFlagDefaultFlags event and match by name, while group toggles listen to their own group's
 * events. OnDestroy removes whichever subscription the mode made, telling them apart by whether
 * flagGroup is set.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;
using System;


public class FlagToggle : MonoBehaviour
{
    #region ScriptReferences
    RectTransform rectTransform;
    RectTransform scrollContent;
    ScrollRect scrollRect;
    #endregion

    public string flagName;
    public FlagGroup flagGroup;


    [SerializeField] Image groupDataSourceImage;
    [SerializeField] Color premadeColor;
    [SerializeField] Color customColor;
    [SerializeField] Color workshopColor;

    [SerializeField] Sprite normalSprite;
    [SerializeField] Sprite editedSprite;
    [SerializeField] Sprite deletedSprite;

    [SerializeField] Toggle toggle;
    [SerializeField] Image onImage;
    [SerializeField] Sprite onSpriteGreen;
    [SerializeField] Sprite onSpriteYellow;
    [SerializeField] Sprite onSpriteRed;



    public void SetupFlagToggle(string name, bool edited, bool deleted) 
    {
        flagName = name;

        GetComponent<Image>().sprite = deleted ? deletedSprite : (edited ? editedSprite : normalSprite);
        onImage.sprite = deleted ? onSpriteRed : (edited? onSpriteYellow : onSpriteGreen);

        // Each call adds another listener and static subscription, so call this once per toggle;
        // the object also needs a ButtonSoundTrigger.
        toggle.onValueChanged.AddListener(OnToggled);

        ModalFlagDefaultFlags.onFlagEditedOrDeleted += OnFlagEdits;
        rectTransform = GetComponent<RectTransform>();
        scrollContent = transform.parent.GetComponent<RectTransform>();
        scrollRect = transform.GetComponentInParent<ScrollRect>();

        GetComponent<ButtonSoundTrigger>().bigSound = false;
    }

    public void SetupGroupToggle(FlagGroup flagGroup) 
    {
        this.flagGroup = flagGroup;
        rectTransform = GetComponent<RectTransform>();

        GetComponent<Image>().sprite = flagGroup.unsavedChanges ? editedSprite : normalSprite;
        onImage.sprite = flagGroup.unsavedChanges ? onSpriteYellow : onSpriteGreen;

        // Any source other than Premade or Custom gets the workshop colour.
        groupDataSourceImage.color = flagGroup.dataSource == DataSource.Premade ? premadeColor : (flagGroup.dataSource == DataSource.Custom ? customColor : workshopColor);

        //flag scroll list things
        scrollContent = transform.parent.GetComponent<RectTransform>();
        scrollRect = transform.GetComponentInParent<ScrollRect>();

        //react to data change, and deletion
        this.flagGroup.unsavedChangesStateChanged += UnsavedStateChanged;
        this.flagGroup.onGroupDeleted += OnGroupDeleted;
    }

    void OnGroupDeleted()
    {
        Transform parent = rectTransform.parent;
        int siblingIndex = rectTransform.transform.GetSiblingIndex();

        // The first toggle in the list passes selection to no other toggle before it is destroyed.
        if (siblingIndex > 0)
        {
            //get the sibling above an activate it instead
            parent.GetChild(siblingIndex - 1).GetComponent<Toggle>().isOn = true;
            toggle.isOn = false;
        }
        Destroy(gameObject);
    }

    void UnsavedStateChanged()
    {
        GetComponent<Image>().sprite = flagGroup.unsavedChanges ? editedSprite : normalSprite;
        onImage.sprite = flagGroup.unsavedChanges ? onSpriteYellow : onSpriteGreen;
    }

    private void OnFlagEdits(string flagName, bool edited, bool deleted)
    {
        // Every flag toggle receives each event, so only the one whose name matches updates.
        if (this.flagName.Equals(flagName))
        {
            GetComponent<Image>().sprite = deleted ? deletedSprite : (edited ? editedSprite : normalSprite);
            onImage.sprite = deleted ? onSpriteRed : (edited? onSpriteYellow : onSpriteGreen);
        }
    }

    void ScrollToTarget()
    {
        //cross multiplying
        float sizeOfContent = scrollContent.rect.height;
        float offsetInContentFromTop = -rectTransform.anchoredPosition.y;

        // verticalNormalizedPosition is 1 at the top, hence 1 minus; e.g. content 1000 high with
        // the item at y = -250 gives 0.25 and scrolls to 0.75.
        float normalizedScroll = 1 - Mathf.Clamp01(offsetInContentFromTop / sizeOfContent);

        scrollRect.verticalNormalizedPosition = normalizedScroll;
    }


    void OnToggled(bool isOn)
    {

    }
    private void OnDestroy()
    {
        // Only SetupGroupToggle sets flagGroup, so null here means the toggle took the flag path.
        if (flagGroup != null)
        {
            flagGroup.unsavedChangesStateChanged -= UnsavedStateChanged;
            flagGroup.onGroupDeleted -= OnGroupDeleted;
        }
        else
        {
            ModalFlagDefaultFlags.onFlagEditedOrDeleted -= OnFlagEdits;

        }
    }
}
