/*
 * Shows a dialog with an equipment's icon, its customer target setting, and two statistic rows
 * (visit count and income). show() fits the icon into a 50-unit box while keeping its aspect
 * ratio, then builds the rows with showInfo, which sizes the panel to match. doSwitchTarget cycles
 * the equipment's target type and refreshes the target label through updateTargetText.
 */
using UnityEngine;
using UnityEngine.UI;

public class EquipmentInfoDialog : MyDialog
{
	public GameObject lblTarget;

    private Equipment equipment;

	public EquipmentInfoDialog() : base()
    {
    }

	// Awake
	protected override void Awake()
	{
		base.Awake();

        // Only clones of the template are shown; the template itself stays inactive.
        templateBlock.SetActive(false);
    }

	// Use this for initialization
	protected override void Start()
	{
		base.Start();
	}

    public bool show(Equipment aEq)
    {
        // Nothing is changed, not even the stored equipment, when the base dialog refuses to open.
        if (base.show(AnimationMode.Slide, true) == false)
        {
            return false;
        }

        equipment = aEq;

        // remove all tickets first!
        Utils.removeAllChildren(displayPanel);

        {
            // 이미지
            Sprite sprite = equipment.getSprite();
            Utils.changeImage(icon, sprite);

            {
                // 판매 대상
                updateTargetText();
            }

            const float size = 50f;
            float width = sprite.rect.width;
            float height = sprite.rect.height;
            float ratio = height / width;
            // The longer side becomes 50 and the other side is scaled to match: 100x50 gives
            // 50x25, and 40x80 gives 25x50.
            if (width > height)
            {
                width = size;
                height = width * ratio;
            }
            else
            {
                height = size;
                width = height / ratio;
            }

            RectTransform rt = icon.GetComponent<RectTransform>();
            rt.SetSize(new Vector2(width, height));
        }

        string title = Utils.getString("S_EQUIPMENT_INFO_DLG_TITLE");
        Utils.changeText(lblTitle, title);

        // showInfo adds the rows and returns the height they need, which becomes the panel height.
        float totalHeight = showInfo();

        // adjust display panel size by the number of items
        RectTransform dprt = displayPanel.GetComponent<RectTransform>();
        dprt.sizeDelta = new Vector2(dprt.sizeDelta.x, totalHeight);

        // change position of the panels.
        displayPanel.transform.localPosition = new Vector2(0f, 0f);

        return true;
    }

	/// <summary>
	/// Places each row directly below the previous one using that row's height, and returns the row
	/// count times the last row's height plus a small margin, e.g. two 30-unit rows give 2 * 30 + 7
	/// = 67.
	/// </summary>
	float showInfo()
	{
		string field;
		string value;
		GameObject block;
        float yPos = 0f;
        int lineCount = 0;

		// 방문 횟수
		field = Utils.getString("S_EQUIPMENT_VISIT_COUNT") + ":";
		value = equipment.visitCount.ToString();
		block = createFieldAndValue(field, value);
        block.transform.SetParent(displayPanel.transform);
        yPos = Utils.getBoundarySize(block).y;
        // Row n spans from -h*(n+1) at the bottom to h*n at the top, with zero left and right
        // offsets so it fills the panel's width.
        Utils.setRTLeftRightBottomTop(block, 0, 0, (-yPos * (lineCount + 1)), (yPos * lineCount));
        lineCount++;

        // 수입
		field = Utils.getString("S_EQUIPMENT_INCOME") + ":";
        value = equipment.income + " G";
        block = createFieldAndValue(field, value);
        block.transform.SetParent(displayPanel.transform);
        yPos = Utils.getBoundarySize(block).y;
        Utils.setRTLeftRightBottomTop(block, 0, 0, (-yPos * (lineCount + 1)), (yPos * lineCount));
        lineCount++;

		return ((lineCount * yPos) + 7f);
	}

	private GameObject createFieldAndValue(string fieldStr, string valueStr)
	{
		GameObject block = Instantiate(templateBlock);
		block.SetActive(true);

		// field
		GameObject field = block.transform.Find("Field").gameObject;
		Utils.changeText(field, fieldStr);

		// value
		GameObject value = block.transform.Find("Value").gameObject;
		Utils.changeText(value, valueStr);

		const float width = 10f;
		float fieldWidth = Utils.getActualWidth(field);
		Vector3 pos = value.transform.localPosition;
		// Places the value 10 units to the right of the field label's rendered width, so it never
		// overlaps a long label.
		pos.x = field.transform.localPosition.x + fieldWidth + width;
		value.transform.localPosition = pos;

		return block;
	}

	public void doSwitchTarget()
	{
		equipment.targetType++;
		// Steps to the next target type and wraps back to All after Normal.
		if (equipment.targetType > Equipment.TargetType.Normal)
		{
			equipment.targetType = Equipment.TargetType.All;
		}

		updateTargetText();
	}

    private void updateTargetText()
    {
        string textCode = null;

        switch (equipment.targetType)
        {
            case Equipment.TargetType.All: textCode = "S_EQUIPMENT_TARGET_ALL"; break;
            case Equipment.TargetType.Vip: textCode = "S_EQUIPMENT_TARGET_VIP"; break;
            case Equipment.TargetType.Normal: textCode = "S_EQUIPMENT_TARGET_NORMAL"; break;
        }

        // A target type outside All, Vip and Normal leaves textCode null when it is looked up.
        string text = Utils.getString(textCode);
        Utils.changeText(lblTarget, text);
    }
}
