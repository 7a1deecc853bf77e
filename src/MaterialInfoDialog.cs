/*
 * Shows a popup with the sprite, name and description ItemMaterial gives for one material type,
 * then places it near refPos, kept within the screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class MaterialInfoDialog : MyDialog {
	public GameObject	picture;
	public GameObject	lblDesc;

	ItemMaterial.Type 	matType;
	
	public MaterialInfoDialog() {
	}
	
	protected override void Awake() {
		base.Awake();
	}
	
	public bool show(ItemMaterial.Type aMatType,
	                 Vector2 refPos)
	{
		this.matType = aMatType;

		if (!base.show()) {
			return false;
		}

		// set sprite
		var sprite = ItemMaterial.getSpriteByType(aMatType);
		if (sprite != null) {
			Utils.changeImage(picture, sprite);
		}

		// title
		string title = ItemMaterial.getNameByType(aMatType);
		Utils.changeText(lblTitle, title);

		// desc
		string desc = ItemMaterial.getDescByType(aMatType);
		Utils.changeText(lblDesc, desc);

		// reset position
		float yOffset = 80f;
		var boundarySize = this.getBoundarySize();
		var ss = Utils.getScreenSize();
		var pos = refPos;

		// If the dialog would extend past the right screen edge, it is shifted left to leave a
		// 10-unit margin.
		if (pos.x + boundarySize.x > ss.x) {
			pos.x = ss.x - boundarySize.x - 10;
		}

		// Moves 80 down when there is room, otherwise up by the dialog height; with refPos.y 300
		// and height 200 it lands at 220.
		if (pos.y - yOffset > boundarySize.y) {
			pos.y -= yOffset;
		} else {
			pos.y += boundarySize.y;
		}

		this.transform.position = pos;

		return true;
	}
}
