/*
 * Holds a skill type and switches its block's color between an orange highlight and gray.
 */
using UnityEngine;

public class SkillBlock : MonoBehaviour
{
	public PlayerSkill.Type skillType;

	public void highlight()
	{
		gameObject.setColor(MyColor.orange);
	}

	public void restoreColor()
	{
		gameObject.setColor(MyColor.gray);
	}
}
