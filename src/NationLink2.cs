using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A nation's flag and name; clicking selects that nation and moves the camera to it, unless an
/// own click action was given.
/// </summary>
public class NationLink2 : MonoBehaviour
{
    [SerializeField] private Button button;
    [SerializeField] private FlagImage flag;
    [SerializeField] private Image background;
    [SerializeField] private TextMeshProUGUI nameText;

    private Nation nation;
    private Action onClick;

    private void Start()
    {
        button.onClick.AddListener(Click);
    }

    public void SetNation(Nation n, Action onClick = null)
    {
        nation = n;
        this.onClick = onClick;
        nameText.text = n.name;
        nameText.color = n.GetTextColor();
        background.color = n.color;
        flag.UpdateFlag(n.flag);
    }

    private void Click()
    {
        if (nation == null) return;
        UISounds.Instance.PlaySmallButtonClick();
        if (onClick != null)
        {
            onClick();
            return;
        }
        if (nation.capital != null)
            Inputs.Instance.FocusNationCamera(nation);
        Session.Instance.SetSelectedNation(nation);
    }
}
