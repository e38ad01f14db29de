using UnityEngine;

/// <summary>
/// Keeps one singly linked list of particles per layer, using each particle's Next field.
/// </summary>
public class ParticleManager2D
{
	protected Particle2D[] particleList;
	protected int numLayers;

	public ParticleManager2D (int layers)
	{
		particleList = new Particle2D[layers];
		numLayers = layers;
	}

	public void RemoveParticle(Particle2D but)
	{
		// Layer -1 marks a particle that is in no list, so removing it twice does nothing.
		int layer = but.Layer;

		if(layer < 0)
		{
			return;
		}

		but.Layer = -1;

		if(particleList[layer] == but)
		{
			particleList[layer] = but.Next;
			but.Next = null;
		}
		else
		{
			Particle2D curr = particleList[layer];

			while(curr.Next != null)
			{
				if(curr.Next == but)
				{
					curr.Next = but.Next;
					but.Next = null;
					break;
				}

				curr = curr.Next;
			}
		}
	}

	public void RemoveAllParticles()
	{
		for (int i = 0; i < numLayers; i++)
			RemoveAllParticles(i);
	}

    public void RemoveAllParticles(int layer)
    {
        Particle2D currBut = particleList[layer];
        Particle2D nextBut;

        while (currBut != null)
        {
            // Next is read before removal, because removal clears it. Expiring the particle takes
            // its image out of the UI system and then removes it from the layer.
            nextBut = currBut.Next;

            currBut.Timer = -1f;
            currBut.Update(0f);

            currBut = nextBut;
        }
    }

	public void AddParticle(Particle2D but, int layer)
	{		
		// New particles go to the end, so each layer updates in the order particles were added.
		if(particleList[layer] == null)
		{
			particleList[layer] = but;
		}
		else
		{		
			Particle2D currBut = particleList[layer];
			while(currBut.Next != null)
			{
				currBut = currBut.Next;
			}
			currBut.Next = but;
		}
		
		but.Layer = layer;
	}
	
    public void UpdateAllParticles(float elapsed)
    {
        for (int i = 0; i < numLayers; i++)
            UpdateParticles(i, elapsed);
    }

	public void UpdateParticles(int layer, float elapsed)
	{	
		Particle2D currBut = particleList[layer];
		Particle2D nextBut;
		
		while(currBut != null)
		{
			// Next is saved first, since Update may unlink the current particle when it expires.
			nextBut = currBut.Next;
			
			currBut.Update(elapsed);
			
			currBut = nextBut;
		}   
	}
}
