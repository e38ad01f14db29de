/*
 * Animates one 2D sprite that moves, resizes and fades between start and end states over a fixed
 * lifetime, counting its timer down from the total time. The constructor creates and shows the
 * image but does not join a manager list. Once the timer drops below zero, Update removes the
 * image and asks the manager to unlink the particle, and Layer -1 means it is in no list.
 */
using UnityEngine;

public class Particle2D
{
	protected float timer;
	protected float totalTime;
	protected Vector2 startPosition;
	protected Vector2 endPosition;
	protected Particle2D next;
	protected float startSize;
	protected float endSize;
	protected string imageName;

	private UIControl_TextureRegion particleImage = null;
	protected Color tint;
	protected int layer;
	private ParticleManager2D manager;

	public Particle2D()
	{
		Layer = -1;
	}

	public Particle2D(ParticleManager2D manager, Vector2 startPos, Vector2 endPos, float time, string imageName, float startSize, float endSize)
	{
		this.manager = manager;
		startPosition = startPos;
		endPosition = endPos;
		totalTime = time;
		Layer = -1;
		timer = totalTime;
		this.imageName = imageName;
		this.startSize = startSize;
		this.endSize = endSize;

		tint = Color.white;

		particleImage = UIControlFactory.Instance().CreateControl(imageName) as UIControl_TextureRegion;
		UISystem.AddControl(particleImage);

		UpdateControl();
	}
	
	public Vector2 StartPosition
	{
		get{ return startPosition;}
		set{ startPosition = value;}
	}

	public Color Tint
	{
		get{ return tint;}
		set{ tint = value;}
	}
	
	public Vector2 EndPosition
	{
		get{ return endPosition;}
		set{ endPosition = value;}
	}
	
	public Particle2D Next
	{
		get{ return next;}
		set{ next = value;}
	}

	public float Timer
	{
		get{ return timer;}
		set{ timer = value;}
	}

	public int Layer
	{
		get{ return layer;}
		set{ layer = value;}
	}

	public void Update(float elapsed)
	{
		timer -= elapsed;
		if(timer < 0)
		{
			UISystem.RemoveControl(particleImage);
			manager.RemoveParticle(this);
		}
		else
		{
			UpdateControl();
		}
	}

	public void UpdateControl()
	{
		// timePerc runs from 1 at birth to 0 at expiry, and alpha falls with its square, so at
		// half life the alpha is a quarter of the tint's alpha.
		float timePerc = (timer/totalTime);
		float timeDif = 1.0f - timePerc;

		// timePerc is the weight on the start: at half life, pos is the midpoint.
		Vector2 pos = (startPosition * (timePerc)) + (endPosition * (timeDif));
		float size = (startSize + ((endSize - startSize) * timeDif));
		float alpha = (timePerc * timePerc) * tint.a;

		// size acts as a half-width, so a size of 8 at (100, 60) gives the rect (92, 52, 16, 16),
		// with values truncated to whole pixels.
		Rect cont = new Rect((int)pos.x - (int)size, (int)pos.y - (int)size, 2 * (int)size, 2 * (int)size);

		Color col = tint;
		col.a = alpha;

		particleImage.SetDimensions(cont);
		particleImage.SetColour(col);
	}
}
