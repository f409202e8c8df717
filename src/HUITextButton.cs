/*
 * Button with a text label placed over its image, recoloured on press and release.
 */
using UnityEngine;

public class HUITextButton : HUIButton {

	public int numberPerLine = 55;
	public string text;
	public GUIText uiText;
	public Color pressedColor;
	public Color releasedColor;

	protected override void Start () {
		base.Start();

		uiText.text = this.text;
		Vector3 newPos = new Vector3();
		newPos.x = buttonImg.transform.position.x / Screen.width + 0.5f;
		newPos.y = buttonImg.transform.position.y / Screen.height + 0.5f;
		newPos.z = 0.0f;
		// Font size follows screen width, e.g. 1100 pixels wide at 55 per line gives size 20.
		uiText.fontSize = Screen.width / numberPerLine;
		uiText.transform.position = newPos;
	}

	public override void PressButton() {
		base.PressButton();
		uiText.color = pressedColor;
	}
	
	public override void ReleaseButton() {
		base.ReleaseButton();
		uiText.color = releasedColor;
	}

}
