using UnityEngine;

// SKELETON: to be filled.
public class Guy
{
    public int CurrentPerson;
    public bool Going;
    public void AddControl() { }
    public void RemoveControl() { }
    public void UpdateControl(Color colour) { }
    public void OnPressed() { }
    public void Update(float elapsed, Color colour) { }
}
