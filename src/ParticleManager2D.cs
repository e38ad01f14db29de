/*
 * Keeps particles in one singly linked list per layer: each array slot holds a layer's head, and
 * the particles chain through Next. Adding appends at the tail and records the layer on the
 * particle. Removal unlinks by that recorded layer and resets it to -1, and particles call removal
 * themselves when they expire during an update pass.
 */
using UnityEngine;

public class ParticleManager2D
{
	protected Particle2D[] particleList;
	protected int numLayers;

	public ParticleManager2D (int layers)
	{
		particleList = new Particle2D[layers];
		numLayers = layers;
	}

	public void RemoveParticle(Particle2D particle)
	{
		int layer = particle.Layer;

		// A particle with layer -1 is in no list, so a repeated removal returns here.
		if(layer < 0)
		{
			return;
		}

		particle.Layer = -1;

		if(particleList[layer] == particle)
		{
			particleList[layer] = particle.Next;
			particle.Next = null;
		}
		else
		{
			Particle2D curr = particleList[layer];

			while(curr.Next != null)
			{
				if(curr.Next == particle)
				{
					curr.Next = particle.Next;
					particle.Next = null;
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
        Particle2D currParticle = particleList[layer];
        Particle2D nextParticle;

        while (currParticle != null)
        {
            // Next is read before removal, because removal clears it. Expiring the particle takes
            // its image out of the UI system and then removes it from the layer.
            nextParticle = currParticle.Next;

            currParticle.Timer = -1f;
            currParticle.Update(0f);

            currParticle = nextParticle;
        }
    }

	public void AddParticle(Particle2D particle, int layer)
	{		
		// layer must be from 0 to one less than the layer count given to the constructor, and the
		// tail walk makes each add cost the length of the list.
		if(particleList[layer] == null)
		{
			particleList[layer] = particle;
		}
		else
		{		
			Particle2D currParticle = particleList[layer];
			while(currParticle.Next != null)
			{
				currParticle = currParticle.Next;
			}
			currParticle.Next = particle;
		}
		
		particle.Layer = layer;
	}
	
    public void UpdateAllParticles(float elapsed)
    {
        for (int i = 0; i < numLayers; i++)
            UpdateParticles(i, elapsed);
    }

	public void UpdateParticles(int layer, float elapsed)
	{	
		Particle2D currParticle = particleList[layer];
		Particle2D nextParticle;
		
		while(currParticle != null)
		{
			// Saved before Update, since an expiring particle unlinks itself.
			nextParticle = currParticle.Next;
			
			currParticle.Update(elapsed);
			
			currParticle = nextParticle;
		}   
	}
}
