using UnityEngine;

// Container for misc functions
internal class StoreUtil
{
	// Compute scaling factor, depending on the available screen height.
	public static float ComputeUIScale()
	{
		// UI scale grows linearly with screen height: 0.5 at 500 px, 1.0 at 1228 px, and 0.75 at
		// 864 px. Heights below 500 px give values under 0.5.
		return (0.5f + ((Screen.height - 500.0f) / 728.0f) * 0.5f);
		
	}
	
	/// <summary>
	/// Columns are a quarter of the screen wide. The control is centred across count columns
	/// starting at the given column.
	/// </summary>
	public static void CentreInColumn(UIControl0 c, int column, int count)
	{
		if (c != null)
		{
			float w = Screen.width / 4.0f;
			float x = (w * count - c.Width()) * 0.5f;
			float nx = (column * w) + x;
			c.SetPos(nx, c.GetPos().y);
		}
	}
}
