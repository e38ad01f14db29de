/*
 * Sets up the list screen as the store: not the zoo, with a gold main tint and a green top tint.
 */
using UnityEngine;
public class StoreScreen : ListScreen
{
	public StoreScreen()
	{
		this.isZoo = false;
		this.tintMain = new Color(0.87f, 0.73f, 0f, 1f);
		this.tintTop = new Color(0f, 0.5f, 0.1f, 1f);
	}
}
