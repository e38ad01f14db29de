/*
 * Holds one sloped platform in screen-fraction units. UpdateControl shifts it by the jump screen's
 * offset and removes its sprite while it is off screen; otherwise it creates the sprite and sets
 * its rectangle, rotation and tint.
 */
using UnityEngine;

public class Platform
{
	public UIControl_TextureRegion currentControl;
	public Vector2 position;
	public float width;
	public float depthPerc;
	public float rotation;
	
	public float heightDif;
	
	public Platform ()
	{
		heightDif = 0;
	}
	
	public void AddControl()
	{
		if(currentControl != null)
		{
			return;
		}
		
		string imageName = "Jump_Platform" + game.jumpPlatform;
		currentControl = UIControlFactory.Instance().CreateControl( imageName ) as UIControl_TextureRegion;
		
		UISystem.AddControl( currentControl );
	}
	
	public void RemoveControl()
	{
		if(currentControl == null)
		{
			return;
		}
		
		UISystem.RemoveControl( currentControl );
		currentControl = null;
	}
	
	public float GetHeightAt(float pos)
	{
		// Height is linear and centred: at the platform's middle it is position.y, and at the
		// right edge it is position.y plus half of heightDif.
		float relpos = pos - (position.x + (width*0.5f));
		float relperc = relpos/width;
		return position.y + (relperc*heightDif);
	}

	public void UpdateControl(Color tint)
	{
		float offset = game.jumpScreen.PosOffset();
		float xOffset = 0.0f;
		
		float xPos = position.x - offset;
		if(xPos > 1 || xPos < -width)
		{
			RemoveControl();
			return;   
		}
		else
		{
			AddControl();
			
			float heightDif = (this.heightDif * Screen.height);
			float widthDif = width * Screen.width;
			float heightPerc = heightDif/widthDif;
			// The slope is measured in pixels, so heightDif 0.1 and width 0.5 on an 800 by 480
			// screen give 48 and 400, a rotation of -atan(0.12) and a length of about 403.
			rotation = -Mathf.Atan(heightPerc);
			float length = Mathf.Sqrt((heightDif*heightDif) + (widthDif*widthDif));
			
			Rect cont = new Rect(xPos * Screen.width, ((1 - (position.y - xOffset))) * Screen.height, length, widthDif * depthPerc);
			
			currentControl.SetDimensions(cont);
			currentControl.SetColour(tint);
			currentControl.SetRotation(rotation);
		}
	}
	
	public void Update(float elapsed, Color tint)
	{
		UpdateControl(tint);
	}
}
