using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A nation's name on its colour; clicking it selects that nation and moves the camera to it.
/// </summary>
public class NationLink : MonoBehaviour
{
    [SerializeField] private Button button;
    [SerializeField] private Image background;
    [SerializeField] private TextMeshProUGUI nameText;

    private Nation nation;

    private void Start()
    {
        button.onClick.AddListener(Click);
    }

    public void SetNation(Nation n)
    {
        nation = n;
        nameText.text = n.name;
        nameText.color = n.GetTextColor();
        background.color = n.color;
    }

    private void Click()
    {
        if (nation == null) return;
        UISounds.Instance.PlaySmallButtonClick();
        // A destroyed nation may have no capital left to look at.
        if (nation.capital != null)
            Inputs.Instance.FocusNationCamera(nation);
        Session.Instance.SetSelectedNation(nation);
    }
}
