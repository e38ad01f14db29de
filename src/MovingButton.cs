/*
 * Holds one prompt that needs up to four buttons, with A, B, X and Y as indices 0 to 3 of a flag
 * array, plus note numbers, a time and an in-range flag. AddControls shows a texture for each
 * required button, UpdateControl places one by index, and RemoveControls removes them all and
 * clears the in-range flag.
 */
using UnityEngine;

public class MovingButton
{
	public const int ButtonType_ButtonA = 0;
	public const int ButtonType_ButtonB = 1;
	public const int ButtonType_ButtonX = 2;
	public const int ButtonType_ButtonY = 3;

	float time;
	bool[] requires = new bool[4];
	int numNotes;
	int[] notes;
	int uniqueID = 0;
	bool inRange = false;

	UIControl_TextureRegion[] buttonContols = new UIControl_TextureRegion[4];
	
	public MovingButton(int tpe, int note, int idx)
	{
		for(int i=0; i<4; i++)
		{
			requires[i] = false;
			buttonContols[i] = null;
		}

		requires[tpe] = true;

		numNotes = 1;

		notes = new int[numNotes];
		notes[0] = note;

		time = -1;
		uniqueID = idx;

		inRange = false;
	}

	public MovingButton(bool[] req, int id)
	{
		for(int i=0; i<4; i++)
		{
			buttonContols[i] = null;
		}

		uniqueID = id;

		// Keeps the caller's array itself, and notes gets one zeroed slot per true flag.
		requires = req;
		time = -1;
		numNotes = 0;
		for(int i=0; i<4; i++)
		{
			if(requires[i])
			{
				numNotes++;
			}
		}

		notes = new int[numNotes];
	}

	public bool[] Requires
	{
		get{ return requires; }
		set{ requires = value; }
	}

	public float Time
	{
		get{ return time; }
		set{ time = value; }
	}

	public int NumNotes
	{
		get{ return numNotes; }
		set{ numNotes = value; }
	}

	public bool InRange
	{
		get{ return inRange; }
		set{ inRange = value; }
	}

	public int[] Notes
	{
		get{ return notes; }
		set{ notes = value; }
	}

	public void AddControls()
	{
		for(int button=0; button<4; button++)
		{
			// Controls already made are skipped, so none is added twice; the name appends the ID
			// with no separator, so button X with ID 12 becomes Button_312.
			if(requires[button] && buttonContols[button] == null)
			{
				string imageName = "Button_" + (button+1);
				buttonContols[button] = UIControlFactory.Instance().CreateControl(imageName) as UIControl_TextureRegion;

				imageName = imageName + uniqueID;

				buttonContols[button].SetName(imageName);

				UISystem.AddControl(buttonContols[button]);
			}
		}
	}

	public void RemoveControls()
	{
		for(int button=0; button<4; button++)
		{
			if(buttonContols[button] != null)
			{
				UISystem.RemoveControl(buttonContols[button]);
				buttonContols[button] = null;
			}
		}
		inRange = false;
	}

	public void UpdateControl(int idx, Vector2 pos, float size, float alpha)
	{
		// Centres a square of side size on pos, so pos (100, 50) with size 20 gives the rect (90,
		// 40, 20, 20); an index with no control is ignored.
		Rect dim = new Rect(pos.x - (size/2), pos.y - (size/2), size, size);
		if(buttonContols[idx] != null)
		{
			buttonContols[idx].SetDimensions(dim);
			buttonContols[idx].SetColour(new Color(1,1,1,alpha));
		}
	}
}
