using UnityEngine;

// SKELETON: to be filled.
public class JumpGuy
{
    public Vector2 position;
    public float aimSpeed;
    public float halfSize = 0.05f;
    public string soundName;
    public int CurrentPerson;
    public bool Going;
    public void Reset() { }
    public void AddControl() { }
    public void RemoveControl() { }
    public void UpdateControl(Color colour) { }
    public void LoadSounds() { }
    public void StartJump() { }
    public void Update(float elapsed, Color colour) { }
}
