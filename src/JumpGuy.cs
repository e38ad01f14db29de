using UnityEngine;

/// <summary>
/// The runner of the jump game. Positions are world units: x in screen widths, y in screen heights
/// from the bottom, at the runner's centre. It runs right, falls, stands on the tops of the jump
/// screen's platforms and jumps on a tap.
/// </summary>
public class JumpGuy : Guy
{
    /// <summary>
    /// GRAVITY in screen heights per second squared, JUMP_SPEED in screen heights per second. The
    /// apex is JUMP_SPEED^2 / (2 * GRAVITY) = 0.81 / 2.4 = 0.34 above the take-off, over the 0.25
    /// to the level above. The runner is back at the take-off height after 2 * JUMP_SPEED / GRAVITY
    /// = 1.5 s, 0.6 screen widths on at the starting speed of 0.4; the widest hole is the missed
    /// column plus holeSize 3, 4 * 0.13 = 0.52.
    /// </summary>
    private const float GRAVITY = 1.2f;
    private const float JUMP_SPEED = 0.9f;
    /// <summary>
    /// The run speed closes this part of its gap to aimSpeed each second.
    /// </summary>
    private const float SPEED_EASE = 2f;

    public Vector2 position;
    public float aimSpeed;
    public float halfSize = 0.05f;
    public string soundName;

    private float speed;
    private float ySpeed;
    private int airJumps;
    private bool standing;

    private AudioClip jumpNoise;
    private AudioSource audioSource;

    public void Reset()
    {
        Going = false;
        speed = 0f;
        ySpeed = 0f;
        airJumps = 0;
        standing = false;
    }

    /// <summary>
    /// The camera keeps the runner 0.2 of the screen width from the left edge.
    /// </summary>
    public override void UpdateControl(Color colour)
    {
        float size = 2f * halfSize * Screen.height;

        currentControl.SetDimensions(new Rect(0.2f * Screen.width - size * 0.5f, (1f - position.y) * Screen.height - size * 0.5f, size, size));
        currentControl.SetColour(colour);
    }

    public void LoadSounds()
    {
        if (audioSource == null)
        {
            GameObject soundObj = new GameObject("JumpGuy");
            audioSource = soundObj.AddComponent<AudioSource>();
        }

        string path = "Sounds/" + soundName;
        jumpNoise = Resources.Load(path) as AudioClip;

        if (jumpNoise == null)
        {
            Debug.LogError("Error loading sound " + path);
        }
    }

    public void StartJump()
    {
        ySpeed = JUMP_SPEED;
        standing = false;

        if (!game.SOUND_OFF)
        {
            audioSource.clip = jumpNoise;
            audioSource.Play();
        }
    }

    public override void Update(float elapsed, Color colour)
    {
        if (Going)
        {
            speed += (aimSpeed - speed) * SPEED_EASE * elapsed;

            // On a platform a tap always jumps; in the air only while extra jumps are left.
            if (Input.GetMouseButtonDown(0))
            {
                if (standing)
                {
                    StartJump();
                }
                else if (airJumps < game.jumpScreen.ExtraJumps())
                {
                    ++airJumps;
                    StartJump();
                }
            }

            float oldY = position.y;

            ySpeed -= GRAVITY * elapsed;
            position.x += speed * elapsed;
            position.y += ySpeed * elapsed;

            standing = false;
            CheckLanding(oldY);
        }

        UpdateControl(colour);
    }

    /// <summary>
    /// Lands on the highest platform whose top the runner's feet fell through this frame, with its
    /// centre over the platform. Standing, it falls onto the same top again every frame until it
    /// runs off the edge.
    /// </summary>
    private void CheckLanding(float oldY)
    {
        if (ySpeed > 0f)
        {
            return;
        }

        Platform[] platforms = game.jumpScreen.platforms;
        bool landed = false;
        float landY = 0f;

        for (int i = 0; i < platforms.Length; ++i)
        {
            Platform platform = platforms[i];

            if (platform != null && position.x >= platform.position.x && position.x <= platform.position.x + platform.width)
            {
                float standY = platform.GetHeightAt(position.x) + halfSize;

                if (oldY >= standY && position.y <= standY && (!landed || standY > landY))
                {
                    landed = true;
                    landY = standY;
                }
            }
        }

        if (landed)
        {
            position.y = landY;
            ySpeed = 0f;
            airJumps = 0;
            standing = true;

            if (game.jumpScreen.CheckSpring())
            {
                StartJump();
            }
        }
    }
}
