/*
 * On Awake, when isClosed is set, replaces the sibling UIImageButton's normal, hover and pressed
 * sprites with the closed-state names. Hover reuses the normal closed sprite.
 */
using UnityEngine;

public class GuiMiniGameButton : MonoBehaviour {
	public bool isClosed = true;
	public string miniGameName;

	public string normalSpriteCloseName;
	public string pressedSpriteCloseName;

	private UIImageButton m_imageButton;

	// Use this for initialization
	void Awake () {
		m_imageButton = GetComponent<UIImageButton> ();
		if (isClosed) {
			m_imageButton.normalSprite = normalSpriteCloseName;
			m_imageButton.hoverSprite = normalSpriteCloseName;
			m_imageButton.pressedSprite = pressedSpriteCloseName;
		}
	}
	
	// Update is called once per frame
	void Update () {
	}
}
