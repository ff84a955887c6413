using UnityEngine;

/// <summary>
/// Tab buttons and their pages: selecting a tab button's name shows its page and hides the others.
/// </summary>
public class GuiTabController : MonoBehaviour {

    public GameObject[] tabButtons;
    public GameObject[] pages;

    public void SelectTab(string buttonName) {
        for (int i = 0; i < tabButtons.Length; i++) {
            pages[i].SetActive(tabButtons[i].name == buttonName);
        }
    }

    void OnTabPressed(GameObject button) {
        SelectTab(button.name);
    }
}
