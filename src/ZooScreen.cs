/*
 * Sets up the list screen as the zoo, with lilac and purple tints, and shows a hint when nothing
 * is owned.
 */
using UnityEngine;
public class ZooScreen : ListScreen
{
	public ZooScreen()
	{
		this.isZoo = true;
		this.tintMain = new Color(0.75f, 0.7f, 1f);
		this.tintTop = new Color(71f / 255f, 31f / 255f, 172f / 255f, 1f);
	}
	public override void AddSpecificOverlays()
	{
		if (this.menuOptions.Length == 0)
		{
			UIControl0 hint = UISystem.CreateAndAddControl("Store_Hint_No_Owned");
			// The hint fills the right half below the top box; integer division makes a 1030-wide
			// screen give 514.
			hint.SetDimensions(new Rect(Screen.width / 4 * 2, this.topBox.GetDimensions().height, Screen.width / 4 * 2, Screen.height - this.topBox.GetDimensions().height));
		}
	}
}
